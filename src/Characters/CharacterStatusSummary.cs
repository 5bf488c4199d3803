/*
 * Fills a status panel for one character with its type icon, name, stars, grade pips, level, total
 * power and experience bar. Select and refresh notifications both load the character from the
 * holder and pass it to Initialize, which stores its id and rewrites every field. Characters whose
 * Has is false show "-" for level, "???" for power and an empty bar. SimulateEnhance previews a
 * level and fill without touching character data, and ShowCharacterDetail opens a popup for the
 * last character passed to Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Saga;

namespace Saga.Characters {
	public class CharacterStatusSummary : MonoBehaviour, UnityEngine.EventSystems.IEventSystemHandler, CharactersUIViewModel.ISelectListener, CharactersUIViewModel.IRefreshListener
	{
		private int currentCharacterId;
		[SerializeField] private Image formationIcon;
		[SerializeField] private Text characterName;
		/// <summary>
		/// Both star arrays are indexed 0 to 4 by SetStars, so each needs five assigned images.
		/// </summary>
		[SerializeField] private Image[] starsImagesOn = new Image[5];
		[SerializeField] private Image[] starsImagesOff = new Image[5];
		[SerializeField] private Image gradeImageBase;
		/// <summary>
		/// Holds the grade pips cloned from gradeImageBase so the next SetGrade call can destroy
		/// them.
		/// </summary>
		private List<GameObject> gradeImages = new List<GameObject>();
		
		[SerializeField] private Text levelText;
		[SerializeField] private Text totalPowerText;
		
		[SerializeField] private Image currentGauge;

		public CharacterStatusSummary()
		{
        }
		
		public void OnSelect(int _characterId)
		{
			// Id 0 is skipped; CharactersUIViewModel.Dispose broadcasts a select of 0, which
			// therefore leaves this panel unchanged. OnRefresh has no such check.
			if (_characterId == 0) { return; }

			var chara = GameManager.Instance.charactersHolder.Get(_characterId, false);
			Initialize(chara);
		}

		public void OnRefresh(int _characterId, CharactersUIViewModel.RefreshOption _option)
		{
			var chara = GameManager.Instance.charactersHolder.Get(_characterId, false);
			Initialize(chara);
		}

		private void Initialize(Character _character)
		{
			currentCharacterId = _character.characterId;
			SetFormationIcon(_character);
			SetCharacterName(_character);
			SetStars(_character);
			SetGrade(_character);
			SetLevelText(_character);
			SetTotalPower(_character);
			SetExpBarFill(_character);
		}

		private void SetFormationIcon(Character _character)
		{
			string typePath = Character.GetTypePath(_character);

			// The sprite is only fetched once the type sprite sheet's asset bundle has loaded, and
			// the icon is tinted white at that point.
			Singleton<ResourceManager>.Instance.GetAssetBundle(typePath, AssetType.SPRITESHEET, false, (UnityEngine.Object _ab) => {
				this.formationIcon.sprite = Singleton<ResourceManager>.Instance.FetchCharacterType((int)_character.type);
				this.formationIcon.color = Color.white;
			});
		}

		private void SetCharacterName(Character _character)
		{
			characterName.text = _character.characterName;
		}
		
		private void SetStars(Character _character)
		{
			// Star i is on when star is greater than i, e.g. star 3 turns on slots 0 to 2 and
			// shows the off images for slots 3 and 4.
			for(int i = 0; i < 5; i++)
			{
				if(_character.star > i)
				{
					starsImagesOn[i].gameObject.SetActive(true);
					starsImagesOff[i].gameObject.SetActive(false);
				}
				else
				{
					starsImagesOn[i].gameObject.SetActive(false);
					starsImagesOff[i].gameObject.SetActive(true);
				}
			}
		}

		private void SetGrade(Character _character)
		{
			// The template stays hidden; only its clones are shown, and the clones from the
			// previous call are destroyed first.
			gradeImageBase.gameObject.SetActive(false);

			for(int i = 0; i < this.gradeImages.Count; i++)
			{
				GameObject.Destroy(this.gradeImages[i]);
			}

			this.gradeImages.Clear();

			CharacterConst.GradeBorderColor color = Character.GetFrameColor(_character.grade);
			int colorForNum = Character.GetGradeColorIndex(_character.grade);
			int gradeCount = Character.GetGradeColorIndexCount(_character.grade);

			// One pip is cloned per gradeCount, and pips up to and including colorForNum take the
			// grade color while the rest use NONE. With gradeCount 4 and colorForNum 1, pips 0 and
			// 1 are colored and pips 2 and 3 are blank.
			for(int i = 0; i < gradeCount; i++)
			{
				Image grade = GameObject.Instantiate<Image>(gradeImageBase);
				grade.transform.SetParent(gradeImageBase.transform.parent, false);
				grade.gameObject.SetActive(true);
				this.gradeImages.Add(grade.gameObject);

				if (i <= colorForNum)
				{
					SetGradeIcon(color, grade);
				}
				else
				{
					SetGradeIcon(CharacterConst.GradeBorderColor.NONE, grade);
				}
			}
		}

		private void SetGradeIcon(CharacterConst.GradeBorderColor _borderColor, Image _image)
		{
			// The sprite name is the prefix plus a color suffix, e.g. BLUE gives
			// "icon_grade_blue", which is then searched for by name in the chara_detail sheet.
			string spriteName = "icon_grade_";
			
			switch (_borderColor) {
				case global::Saga.CharacterConst.GradeBorderColor.NONE:
					spriteName += "none";
					break;
				case global::Saga.CharacterConst.GradeBorderColor.GRAY:
					spriteName += "gray";
					break;
				case global::Saga.CharacterConst.GradeBorderColor.GREEN:
					spriteName += "green";
					break;
				case global::Saga.CharacterConst.GradeBorderColor.BLUE:
					spriteName += "blue";
					break;
				case global::Saga.CharacterConst.GradeBorderColor.PURPLE:
					spriteName += "purple";
					break;
				case global::Saga.CharacterConst.GradeBorderColor.ORANGE:
					spriteName += "orange";
					break;
				case global::Saga.CharacterConst.GradeBorderColor.RED:
					spriteName += "red";
					break;
			}

			// A pip can already be destroyed by a later SetGrade call, which is why the image is
			// checked here and again inside the callback.
			if(_image == null)
			{
				// 画像が破棄されている時は抜ける
				return;
			}

			// The pip stays hidden until a sprite with the matching name is found; if none
			// matches, it stays disabled.
			_image.enabled = false;

			string imageAtlasPath = "Additional/Images/Scenes/Characters/chara_detail";
			Singleton<ResourceManager>.Instance.GetAssetBundle(imageAtlasPath, AssetType.SPRITESHEET, false, (UnityEngine.Object _res) => {
				var texs = Singleton<ResourceManager>.Instance.FetchWithSubAssets<Sprite>(imageAtlasPath, "chara_detail");
				var sprite = System.Array.Find(texs, item => item.name == spriteName) as Sprite;
				
				// The asset load is asynchronous, so the pip may have been destroyed by a newer
				// refresh before this callback runs.
				if(_image == null)
				{
					// 画像が破棄されている時は抜ける
					return;
				}
				
				if (sprite != null) {
					_image.sprite = sprite;
					_image.enabled = true;
				}
			});

		}

		private void SetLevelText(Character _character)
		{
			if (_character.Has)
			{
				SetLevelText(_character.level);
			}
			else
			{
				SetLevelText(0);
			}
		}

		private void SetLevelText(int _level)
		{
			if (_level == 0)
			{
				// Level 0 stands for an unowned character and fills the {0} slot of the
				// "lv_with_param" text with "-".
				levelText.text = I18n.Instance.t("lv_with_param", string.Empty).Replace("{0}", "-");
			}
			else
			{
				levelText.text = I18n.Instance.t("lv_with_param", string.Empty).Replace("{0}", _level.ToString());
			}
		}

		private void SetTotalPower(Character _character)
		{
			if (_character.Has)
			{
				// "#,0" adds group separators from the current culture, e.g. 1234567 becomes
				// "1,234,567" in an English culture.
				totalPowerText.text = string.Format ("{0}", _character.totalPower.ToString ("#,0"));
			}
			else
			{
				totalPowerText.text = "???";
			}
		}

		private void SetExpBarFill(Character _character)
		{
			if (_character.Has)
			{
				var max = _character.GetToNextLevelExp();
				// The ratio is capped at 1, and a zero requirement gives 0 instead of dividing.
				// For 150 current exp out of 200 needed, the fill is 0.75.
				var nowFill = Mathf.Min(1, max > 0 ? (float)_character.GetCurrentExp() / (float)_character.GetToNextLevelExp() : 0);
				SetExpBarFill(nowFill);
			}
			else
			{
				SetExpBarFill(0);
			}
		}

		private void SetExpBarFill(float _normalizeFill)
		{
			var currentRect = currentGauge.transform as RectTransform;
			var parentRect = currentRect.parent.transform as RectTransform;
			// The bar width is the parent's width times the fill, e.g. a 400-wide parent at 0.75
			// gives a 300-wide gauge; the height is kept.
			currentRect.sizeDelta = new Vector2(parentRect.sizeDelta.x * _normalizeFill, currentRect.sizeDelta.y);
		}
		
		/// <summary>
		/// When the gauge is inactive, the fill is left as it was and the gauge's grandparent
		/// object is hidden.
		/// </summary>
		public void SimulateEnhance(int _level, float _normalizeExp, bool _gaugeActive)
		{
			SetLevelText(_level);

			if (_gaugeActive)
			{
				SetExpBarFill(_normalizeExp);
			}

			currentGauge.transform.parent.parent.gameObject.SetActive(_gaugeActive);
		}
		
		public void ShowCharacterDetail()
		{
			// Uses the id stored by the last Initialize call, not the scene's current selection.
			var chara = GameManager.Instance.charactersHolder.Get(currentCharacterId, false);
			CharacterDetailPopup.Show (chara, GameObject.Find("UIRoot").transform);
			SoundPlayer.Instance.PlayButtonOK();
		}
	}
}
