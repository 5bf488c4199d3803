using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Master entry of one medal (a shop token): the shop that sells for it and the scenes where
	/// it is earned. The shop master builds one per row of its "medals" list.
	/// </summary>
	/// <remarks>
	/// Row keys: medal_id, shop_id, name (the constant name the code looks a medal up by),
	/// scene_ids (SceneManager.SceneId names or numbers, in button order).
	/// </remarks>
	public class MedalData
	{
		/// <summary>Token id of the medal.</summary>
		public int medalId { get; protected set; }

		/// <summary>Shop that sells for this medal; 0 for none.</summary>
		public int shopId { get; protected set; }

		/// <summary>Constant name of the medal, for example TOKEN_ID_SOUL_MEDAL.</summary>
		public string name { get; protected set; }

		/// <summary>Scenes where the medal is earned; a name the client does not know reads as NONE, which gets no button.</summary>
		public List<SceneManager.SceneId> sceneIdList { get; protected set; }

		public MedalData(Dictionary<string, object> _row)
		{
			this.medalId = _row.ContainsKey("medal_id") ? _row["medal_id"].ToInt() : 0;
			this.shopId = _row.ContainsKey("shop_id") ? _row["shop_id"].ToInt() : 0;
			this.name = _row.ContainsKey("name") && _row["name"] != null ? _row["name"].ToString() : string.Empty;
			this.sceneIdList = new List<SceneManager.SceneId>();

			IList sceneIds = _row.ContainsKey("scene_ids") ? _row["scene_ids"] as IList : null;
			if (sceneIds == null)
			{
				return;
			}
			foreach (object sceneId in sceneIds)
			{
				this.sceneIdList.Add(ToSceneId(sceneId));
			}
		}

		private static SceneManager.SceneId ToSceneId(object _value)
		{
			if (_value == null)
			{
				return SceneManager.SceneId.NONE;
			}
			SceneManager.SceneId sceneId;
			string text = _value.ToString();
			if (Enum.TryParse<SceneManager.SceneId>(text, true, out sceneId) && Enum.IsDefined(typeof(SceneManager.SceneId), sceneId))
			{
				return sceneId;
			}
			return SceneManager.SceneId.NONE;
		}
	}
}
