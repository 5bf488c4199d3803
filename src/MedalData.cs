using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// One medal (token) of the shop master: its token id, the shop that takes it, its constant
	/// name and the scenes where it can be earned.
	/// </summary>
	public class MedalData
	{
		public MedalData(Dictionary<string, object> _row)
		{
			this.medalId = Master.GetInt(_row, "medal_id");
			this.shopId = Master.GetInt(_row, "shop_id");
			this.name = Master.GetString(_row, "name");
			this.sceneIdList = new List<SceneManager.SceneId>();
			IList scenes = _row.ContainsKey("scene_ids") ? _row["scene_ids"] as IList : null;
			if (scenes != null)
			{
				foreach (object scene in scenes)
				{
					SceneManager.SceneId sceneId;
					if (scene != null && Enum.TryParse<SceneManager.SceneId>(scene.ToString(), out sceneId))
					{
						this.sceneIdList.Add(sceneId);
					}
				}
			}
		}

		public int medalId { get; private set; }
		public int shopId { get; private set; }
		public string name { get; private set; }
		public List<SceneManager.SceneId> sceneIdList { get; private set; }
	}
}
