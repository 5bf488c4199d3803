/*
 * Turns knock-back immunity on or off for the caster as a skill step. A START step adds the
 * KNOCK_BACK ignore to the caster's model in Init, and an END step removes it. The two are
 * therefore used as a pair around the part of a skill that should not be knocked back; START
 * without a later END leaves the ignore in place.
 */
using UnityEngine;
using System.Collections.Generic;


//--------------------------------------------------------------------------
/// <summary>
/// 引き寄せスキルの吹っ飛ばし無視データ
/// </summary>
//--------------------------------------------------------------------------
namespace Saga
{
	[System.Serializable]
	public class SkillSeqHeavyIgnore : SkillSequence
	{
		public enum HeavyType
		{
			START,
			END,
		};
		public HeavyType					type								= HeavyType.START;

		public override void Copy(SkillSequence _base)
		{
			base.Copy(_base);
			SkillSeqHeavyIgnore heavyIgnore = (SkillSeqHeavyIgnore)_base;
			type							= heavyIgnore.type;
		}
		public override void Init(List<BattleCommand> _commandList)
		{
			CharacterBaseModel model = ownerActor.model as CharacterBaseModel;

			if (type == HeavyType.START)
			{
				model.AddAilmentIgnore(SkillConst.Ignore.KNOCK_BACK);
			}

			if (type == HeavyType.END)
			{
				model.RemoveAilmentIgnore(SkillConst.Ignore.KNOCK_BACK);
			}
		}
	}
}
