using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Master data (the game's fixed tables), loaded at start-up by GameManager.InitializeGameData
	/// before any request that needs it.
	///
	/// Each table is one TextAsset in its own asset bundle, loaded through ResourceManager
	/// (AssetType.COMMON), holding UTF-8 JSON (read with MiniJSON). Logical bundle paths and
	/// formats:
	///   Additional/Masters/common            object: { "QUEST_RAID_CHANCES_LEFT_DEFAULT": int,
	///                                          "QUEST_RAID_CHANCES_LEFT_MAX": int,
	///                                          "QUEST_CHANCES_LEFT_MAX": int, "TUTORIAL_QUEST_ID": int,
	///                                          "TUTORIAL_ADD_SKILL_POINT": number,
	///                                          "TUTORIAL_ADD_BURST_POINT": number,
	///                                          "LIMIT_MAX_SEC": number, "STAMINA_LIMIT": int,
	///                                          "GEM_LIMIT": int, "MANA_LIMIT": int }
	///   Additional/Masters/character         object: { "levels": [ { "level", "exp_accumulated" } ],
	///                                          "evolutions": [ { "star", "need_soul_stones", "use_mana" } ],
	///                                          "grade_up": [ { "grade", "mana" } ],
	///                                          "convert_soul_stones": [ { "star", "souls" } ] }
	///                                          (levels[n] = total exp needed to leave level n, so
	///                                          levels[0] is level 0; evolutions[n] = from star n;
	///                                          grade_up[n] = from grade n; convert_soul_stones[n] =
	///                                          initial star n + 1)
	///   Additional/Masters/equipment         object: { "levels": [ { "level", "exp_accumulated", "mana" } ] }
	///                                          (same indexing as the character levels)
	///   Additional/Masters/character_offset  array: [ { "character_id", "character_detail_image_offset",
	///                                          "character_scene_image_offset", "gacha_scene_image_offset",
	///                                          "character_detail_model_scale", "characters_model_scale",
	///                                          "quest_map_model_scale", "gacha_model_scale",
	///                                          "effection_model_scale" } ]
	///   Additional/Masters/shop              object: { "medals": [ { "medal_id", "shop_id", "name",
	///                                          "scene_ids": [ SceneManager.SceneId names ] } ] }
	///   Additional/Masters/battle            object: { "limit_start": [ { "battle_id", "limit_start" } ],
	///                                          "grade_wave_heal_rate": [ { "grade", "hp", "skill_gauge" } ] }
	///   Additional/Masters/player            object: { "levels": [ { "level", "exp" } ] }
	///                                          (levels[n] = level n + 1; "exp" = exp from that level
	///                                          to the next, 0 at the cap; the cap is levels.Count)
	///   Additional/Masters/combine           array: [ { "item_id", "materials": [ { "item_id", "amount" } ] } ]
	/// A table whose bundle is missing stays empty.
	/// </summary>
	public class Master
	{
		public const string PATH_COMMON = "Additional/Masters/common";
		public const string PATH_CHARACTER = "Additional/Masters/character";
		public const string PATH_EQUIPMENT = "Additional/Masters/equipment";
		public const string PATH_CHARACTER_OFFSET = "Additional/Masters/character_offset";
		public const string PATH_SHOP = "Additional/Masters/shop";
		public const string PATH_BATTLE = "Additional/Masters/battle";
		public const string PATH_PLAYER = "Additional/Masters/player";
		public const string PATH_COMBINE = "Additional/Masters/combine";

		public Master()
		{
			this.CreateTables();
		}

		public CommonMaster CommonMaster { get; private set; }
		public CharacterMaster CharacterMaster { get; private set; }
		public EquipmentMaster EquipmentMaster { get; private set; }
		public CharacterOffsetMaster CharacterOffsetMaster { get; private set; }
		public ShopMaster ShopMaster { get; private set; }
		public BattleMaster BattleMaster { get; private set; }
		public PlayerMaster PlayerMaster { get; private set; }
		public CombineMaster CombineMaster { get; private set; }

		/// <summary>
		/// Loads every table; the coroutine ends when all bundles have been answered (a missing one
		/// leaves its table empty).
		/// </summary>
		public IEnumerator LoadData(MonoBehaviour _owner)
		{
			this.CreateTables();

			Dictionary<string, Action<object>> parsers = new Dictionary<string, Action<object>>()
			{
				{ PATH_COMMON, this.CommonMaster.Load },
				{ PATH_CHARACTER, this.CharacterMaster.Load },
				{ PATH_EQUIPMENT, this.EquipmentMaster.Load },
				{ PATH_CHARACTER_OFFSET, this.CharacterOffsetMaster.Load },
				{ PATH_SHOP, this.ShopMaster.Load },
				{ PATH_BATTLE, this.BattleMaster.Load },
				{ PATH_PLAYER, this.PlayerMaster.Load },
				{ PATH_COMBINE, this.CombineMaster.Load },
			};

			Dictionary<string, AssetType> paths = new Dictionary<string, AssetType>();
			foreach (string path in parsers.Keys)
			{
				paths.Add(path, AssetType.COMMON);
			}

			bool loaded = false;
			ResourceManager.Instance.GetAssetBundle(paths, true, (string[] _loaded) =>
			{
				foreach (KeyValuePair<string, Action<object>> parser in parsers)
				{
					TextAsset text = ResourceManager.Instance.Fetch<TextAsset>(parser.Key);
					if (text == null || string.IsNullOrEmpty(text.text))
					{
						Debug.LogWarning("Master: no data for " + parser.Key);
						continue;
					}
					parser.Value(MiniJSON.Json.Deserialize(text.text));
				}
				loaded = true;
			});

			while (!loaded)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Drops the loaded tables; the next LoadData fills fresh ones.
		/// </summary>
		public void UnloadData()
		{
			this.CreateTables();
		}

		private void CreateTables()
		{
			this.CommonMaster = new CommonMaster();
			this.CharacterMaster = new CharacterMaster();
			this.EquipmentMaster = new EquipmentMaster();
			this.CharacterOffsetMaster = new CharacterOffsetMaster();
			this.ShopMaster = new ShopMaster();
			this.BattleMaster = new BattleMaster();
			this.PlayerMaster = new PlayerMaster();
			this.CombineMaster = new CombineMaster();
		}

		/// <summary>Rows of a JSON array, or of the array under _key of a JSON object.</summary>
		public static List<Dictionary<string, object>> GetRows(object _json, string _key)
		{
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			object list = _json;
			Dictionary<string, object> dict = _json as Dictionary<string, object>;
			if (_key != null)
			{
				list = (dict != null && dict.ContainsKey(_key)) ? dict[_key] : null;
			}
			IList items = list as IList;
			if (items == null)
			{
				return rows;
			}
			foreach (object item in items)
			{
				Dictionary<string, object> row = item as Dictionary<string, object>;
				if (row != null)
				{
					rows.Add(row);
				}
			}
			return rows;
		}

		public static int GetInt(Dictionary<string, object> _row, string _key)
		{
			return _row.ContainsKey(_key) ? _row[_key].ToInt() : 0;
		}

		public static float GetFloat(Dictionary<string, object> _row, string _key, float _default = 0f)
		{
			return _row.ContainsKey(_key) ? _row[_key].ToFloat() : _default;
		}

		public static string GetString(Dictionary<string, object> _row, string _key)
		{
			return (_row.ContainsKey(_key) && _row[_key] != null) ? _row[_key].ToString() : string.Empty;
		}
	}
}
