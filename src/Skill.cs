using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// One skill of a character or of equipment at a given level. SkillUpdate loads the skill's
	/// sequence data from its asset bundle; isReady turns true once the load has ended, and param
	/// stays null when the skill has no data.
	/// </summary>
	public class Skill
	{
		/// <summary>
		/// Bundle path of a skill's sequence data ({0}: skill id).
		/// </summary>
		public const string SKILL_DATA_PATH = "Additional/Skills/skill_{0}";

		/// <summary>
		/// Folder of the skill icon atlases.
		/// </summary>
		private const string SKILL_ICON_DIRECTORY = "Additional/Images/Skill/";

		/// <summary>
		/// Text table of ultimate and action skills.
		/// </summary>
		private const string SKILL_TEXT = "skills";

		/// <summary>
		/// Text table of auto and passive skills.
		/// </summary>
		private const string SKILL_AUTO_TEXT = "skills_auto";

		/// <summary>
		/// Skill ids from 30000 up to 50000 are auto (3xxxx) and passive (4xxxx) skills.
		/// </summary>
		private const int AUTO_SKILL_ID_MIN = 30000;
		private const int AUTO_SKILL_ID_MAX = 50000;

		public int skillId { get; private set; }
		public int skillLevel { get; private set; }
		public SkillConst.Type skillType { get; private set; }

		/// <summary>
		/// Name of the skill, read from its text table when shown (the table may load after the skill is set).
		/// </summary>
		public string skillName
		{
			get { return (this.skillId == 0) ? string.Empty : GetSkillName(this.skillId); }
		}

		/// <summary>
		/// Chance in percent that an auto skill fires: the base rate plus the growth rate for each
		/// level above 1.
		/// </summary>
		public int skillRate { get; private set; }

		public SkillConst.AnimType animType { get; private set; }

		/// <summary>
		/// Sequence data of the skill; null until loaded, or when the skill has none.
		/// </summary>
		public SkillSeqData param { get; private set; }

		/// <summary>
		/// True once the last SkillUpdate has finished loading, whether or not data was found.
		/// </summary>
		public bool isReady { get; private set; }

		/// <summary>
		/// Counts the loads, so the answer of an older load does not overwrite a newer skill.
		/// </summary>
		private int loadCount;

		public Skill()
		{
			this.isReady = true;
		}

		/// <summary>
		/// Sets the skill and level, and loads its sequence data when the skill changed. Id 0 is no
		/// skill: it is ready at once with no data.
		/// </summary>
		public void SkillUpdate(int _skillId, int _skillLevel, SkillConst.Type _skillType)
		{
			bool isSameSkill = (this.skillId == _skillId && this.skillType == _skillType && this.isReady);

			this.skillId = _skillId;
			this.skillLevel = _skillLevel;
			this.skillType = _skillType;

			if (isSameSkill)
			{
				this.UpdateRate();
				return;
			}

			this.param = null;
			this.skillRate = 0;
			this.animType = SkillConst.AnimType.ACTION;
			this.loadCount++;

			if (_skillId == 0)
			{
				this.isReady = true;
				return;
			}

			this.isReady = false;
			this.LoadParam(this.loadCount);
		}

		/// <summary>
		/// Effect prefab paths that the skill's sequences play, each once.
		/// </summary>
		public List<string> GetEffectPath()
		{
			List<string> paths = new List<string>();
			if (this.param == null)
			{
				return paths;
			}

			for (int i = 0; i < this.param.sequences.Count; i++)
			{
				string path = this.param.sequences[i].GetEffectPath();
				if (!string.IsNullOrEmpty(path) && !paths.Contains(path))
				{
					paths.Add(path);
				}
			}
			return paths;
		}

		private void LoadParam(int _loadCount)
		{
			string path = string.Format(SKILL_DATA_PATH, this.skillId);
			ResourceManager resourceManager = Singleton<ResourceManager>.Instance;

			// A skill without a bundle has no sequences; it is ready with param left null.
			if (!resourceManager.IsExist(path))
			{
				this.isReady = true;
				return;
			}

			resourceManager.GetAssetBundle(new Dictionary<string, AssetType>() { { path, AssetType.COMMON } }, false, (string[] _paths) =>
			{
				if (_loadCount != this.loadCount)
				{
					return;
				}

				SkillSeqData data = resourceManager.Fetch<SkillSeqData>(path);
				if (data != null)
				{
					// Copy fills sequences, which the battle reads, from the step lists of the
					// asset.
					SkillSeqData copy = ScriptableObject.CreateInstance<SkillSeqData>();
					copy.Copy(data);
					this.param = copy;
					this.animType = copy.animType;
					this.UpdateRate();
				}
				this.isReady = true;
			});
		}

		private void UpdateRate()
		{
			if (this.param == null)
			{
				this.skillRate = 0;
				return;
			}
			this.skillRate = this.param.skillRate + this.param.skillGrowRate * Math.Max(this.skillLevel - 1, 0);
		}

		private static string GetTextName(int _skillId)
		{
			return (AUTO_SKILL_ID_MIN <= _skillId && _skillId < AUTO_SKILL_ID_MAX) ? SKILL_AUTO_TEXT : SKILL_TEXT;
		}

		public static string GetSkillName(int _skillId)
		{
			return I18n.Instance.t("skill_name_" + _skillId, GetTextName(_skillId));
		}

		public static string GetSkillDetail(int _skillId)
		{
			return I18n.Instance.t("skill_detail_" + _skillId, GetTextName(_skillId));
		}

		/// <summary>
		/// Detail of an auto skill; a "{0}" in the text is filled with the skill level.
		/// </summary>
		public static string GetAutoSkillDetail(int _skillId, int _skillLevel)
		{
			string detail = I18n.Instance.t("skill_detail_" + _skillId, SKILL_AUTO_TEXT);
			if (detail.Contains("{0}"))
			{
				detail = detail.Replace("{0}", _skillLevel.ToString());
			}
			return detail;
		}

		/// <summary>
		/// Atlas of the icon: ids are grouped by their ten-thousands digit and in blocks of 49, so
		/// 20050 is in "icon_skill_2_001".
		/// </summary>
		private static string GetSkillIconAssetFileName(int _skillId)
		{
			int elementType = _skillId / 10000;
			int category = (_skillId - (elementType * 10000) - 1) / 49;
			return string.Format("icon_skill_{0}_{1:D3}", elementType, category);
		}

		/// <summary>
		/// Name of the icon inside its atlas, for example "icon_skill_20050".
		/// </summary>
		private static string GetSkillIconResName(int _skillId)
		{
			string path = string.Format(SkillConst.SKILL_ICON_PATH, _skillId);
			return path.Substring(path.LastIndexOf('/') + 1);
		}

		/// <summary>
		/// Loads the skill's icon into _image. _callback runs once the load has ended, also when
		/// the icon does not exist, in which case the image keeps its sprite.
		/// </summary>
		public static void GetSkillIconSprite(Image _image, int _skillId, Action _callback = null)
		{
			ResourceManager resourceManager = Singleton<ResourceManager>.Instance;
			string fileName = GetSkillIconAssetFileName(_skillId);
			string path = SKILL_ICON_DIRECTORY + fileName;
			string resName = GetSkillIconResName(_skillId);

			if (!resourceManager.IsExist(path))
			{
				if (_callback != null)
				{
					_callback();
				}
				return;
			}

			resourceManager.GetAssetBundle(new Dictionary<string, AssetType>() { { path, AssetType.SPRITESHEET } }, false, (string[] _paths) =>
			{
				UnityEngine.Object[] sprites = resourceManager.FetchWithSubAssets<Sprite>(path, fileName);
				Sprite sprite = null;
				if (sprites != null)
				{
					sprite = Array.Find(sprites, _sprite => _sprite != null && _sprite.name == resName) as Sprite;
				}
				if (_image != null && sprite != null)
				{
					_image.sprite = sprite;
				}
				if (_callback != null)
				{
					_callback();
				}
			});
		}
	}
}
