/*
 * Builds guild emblem icons from one shared UI prefab, taking the emblem equipment and skill ids
 * from raw values, a GuildData or an OtherPlayer.
 */
using UnityEngine;

namespace Saga
{
	public static class GuildHelper
	{
// アイコン生成
		public static GuildIcon CreateIcon( int? _equipmentId, int? _skillId )
		{
			GameObject targetObject = Resources.Load<GameObject>("UI/Common/GuildIcon");
			
			GameObject createdObject = GameObject.Instantiate( targetObject ) as GameObject;
			GuildIcon icon = createdObject.GetComponent<GuildIcon>();
			
			// Returns null when the prefab lacks a GuildIcon component.
			if(icon == null)
			{
				return null;
			}
			
			icon.Initialize( _equipmentId, _skillId );
			
			return icon;
		}

// ギルドデータからアイコン生成
		public static GuildIcon CreateIcon( GuildData _data )
		{
			return CreateIcon( _data.emblemEquipmentId, _data.emblemSkillId );
		}

// 相手プレイヤー情報からアイコン生成
		public static GuildIcon CreateIcon( OtherPlayer _data )
		{
			return CreateIcon( _data.guildEmblemEquipmentId, _data.guildEmblemSkillId );
		}
	}
}
