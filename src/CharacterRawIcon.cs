/// <summary>
/// Character raw icon. キャラのアイコンだけ表示する. 当たり判定ない. イベントハンドラもなし.
/// </summary>
namespace Saga
{
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class CharacterRawIcon : MonoBehaviour
    {
		/// <summary>
		/// Bit flags naming child parts; the presets combine them, for example BASIC_ICON =
		/// 1|2|4|8|16 = 31, and ALL = 0xFFFF sets bits 0 to 15.
		/// </summary>
		public enum DefineParts
		{
			NONE		= 0,
			FRAME		= 1 << 0,
			ICON		= 1 << 1,
			FORMATION	= 1 << 2,
			LEVEL		= 1 << 3,
			STARS		= 1 << 4,
			ICON_MILLER = 1 << 5,
			BOSS_MARK	= 1 << 6,
			CHECK_MARK	= 1 << 7,
			LIFE_GAUGE	= 1 << 8,
			SKILL_GAUGE	= 1 << 9,
            DEFEAT		= 1 << 10,
            DANGER		= 1 << 11, 		// '!' mark
			NOTIFY_BADGE = 1 << 12,
            RENTAL		= 1 << 13,
			LIMIT_ICON	= 1 << 15,

			NORMAL			= (FRAME | ICON),
			STAR			= STARS,
			JOB				= FORMATION,
			RARITY			= FRAME,
			ULTIMATE_BURST	= LIMIT_ICON,

            SIMPLE_ICON			= (FRAME | ICON),
			SIMPLE_STAR_ICON	= (FRAME | ICON | STARS),
			BATTLE_ICON			= (FRAME | ICON | FORMATION | STARS),
			BASIC_ICON			= (FRAME | ICON | FORMATION | LEVEL | STARS),
			PARTY_ICON 			= (FRAME | ICON | FORMATION | LEVEL | STARS | CHECK_MARK),
			CRUSADE_ICON 		= (FRAME | ICON | FORMATION | LEVEL | STARS | LIFE_GAUGE | SKILL_GAUGE),
			EQUIPMENT_ICON		= (FRAME | ICON | FORMATION),
			PARTY_FORMATION_ICON = (FRAME | ICON | FORMATION | LEVEL | STARS | LIMIT_ICON),
			ALL = 0xFFFF,
		}

		/// <summary>
		/// GRAY is an alias of DISABLE and maps to the same tint.
		/// </summary>
		public enum IconColors
		{
			NORMAL, // 白
			DANGER, // 赤
			DISABLE, // 灰色
			GRAY = DISABLE
		}

        private Image characterSprite;
        private Image gradeFrameSprite;
        private Image starSprite;

        /// <summary>
        /// default(Color), which is (0,0,0,0), means that no color has been chosen yet; SetImages
        /// then picks NORMAL.
        /// </summary>
        private Color iconColor;

        /// <summary>
        /// A nonzero value blanks the level text for one SetImages call, after which it resets to
        /// 0.
        /// </summary>
        public int dummyLevel = 0;
        public GameObject debugCharacterId;

        private Material disableMaterial;

        //////////////////////////////////////////////////////////////////////

        /// <summary>
        /// 表示しているキャラ.
        /// </summary>
        public Character character { get; protected set; }

        public bool isLoading { get; protected set; }
        public DefineParts defParts { get; protected set; }

        /// <summary>
        /// The scale the icon returns to after a press; ChangeScale keeps it in step with the
        /// transform.
        /// </summary>
        protected Vector3 defaultScale = Vector3.one;

        /// <summary>
        /// True when the two masks share any bit.
        /// </summary>
        private bool IsParts(DefineParts _part1, DefineParts _part2)
		{
			return (_part1 & _part2) != 0;
		}

		//////////////////////////////////////////////////////////////////////

		public void Initialize(Character _chara, DefineParts _parts)
		{
            this.character = _chara;
            this.defParts = _parts;

            // Set the disable image material.
            if (this.disableMaterial == null)
            {
                // Each icon holds its own instance of the grayscale material, created once on
                // first Initialize, before SetImages greys a defeated icon with it.
                this.disableMaterial = GameObject.Instantiate<Material>(Resources.Load<Material>("QuestBattle/GrayScale"));
            }

			this.SetImages(_parts);
			this.SetActives(true, _parts);
		}

        /// <summary>
        /// 生成側で必要に応じて呼び出す.
        /// </summary>
        public void ChangeScale(Vector3 _scale)
        {
            // Setting defaultScale together with localScale keeps a later press release from
            // snapping back to an old scale.
            this.defaultScale = this.transform.localScale = _scale;
        }

        /// <summary>
        /// 生成側で必要に応じて呼び出す.
        /// </summary>
        public void ChangeScale(float _scale)
        {
            this.ChangeScale(new Vector3(_scale, _scale, _scale));
        }

        /// <summary>
        /// Collects every sprite path needed, without duplicates, into one bundle request, and
        /// chains each part's sprite assignment into loadedAction to run once the load finishes.
        /// Level, gauges, defeat and limit icon are written at once. isLoading stays true until the
        /// load callback runs.
        /// </summary>
        public void SetImages(DefineParts _defParts)
        {
            this.isLoading = true;

            Action loadedAction = null;
            Dictionary<string, AssetType> assetList = new Dictionary<string, AssetType>();

            if (IsParts(DefineParts.FRAME, _defParts))
            {
                var path = Character.GetFramePath(this.character);
                if (!assetList.ContainsKey(path))
                {
                    assetList.Add(path, AssetType.SPRITESHEET);
                }
                // SetFrame looks up the child now and returns the action that assigns the sprite
                // after loading.
                loadedAction += SetFrame();
            }

			if (IsParts(DefineParts.ICON, _defParts))
			{
				var path = Character.GetIconPath(character);
				if (!assetList.ContainsKey(path))
				{
					assetList.Add(path, AssetType.SPRITESHEET);
				}
                loadedAction += SetIcon(path, IsParts(DefineParts.ICON_MILLER, _defParts));
			}

            if (IsParts(DefineParts.FRAME, _defParts) || IsParts(DefineParts.ICON, _defParts))
            {
                // Set a default color if iconColor is not set.
                if (this.iconColor == default(Color))
                {
                    this.SetIconColor(IconColors.NORMAL, false);
                }

                // Draw the icon color if a icon is drawn.
                loadedAction += () => { this.DrawIconColor(); };
            }

            if (IsParts(DefineParts.FORMATION, _defParts))
			{
				var path = Character.GetTypePath(character);
				if (!assetList.ContainsKey(path))
				{
					assetList.Add(path, AssetType.SPRITESHEET);
				}
                loadedAction += SetFormation();
			}

			if (IsParts(DefineParts.LEVEL, _defParts))
			{
				Text txtLevel = base.transform.FindChild("txtLv").GetComponent<Text>();
                if (this.dummyLevel == 0)
                {
				    txtLevel.text = I18n.Instance.t("lv_with_param", string.Empty).Replace("{0}", character.level.ToString());
                }
                else
                {
                    txtLevel.text = string.Empty;
                    this.dummyLevel = 0;
                }
			}

			if (IsParts(DefineParts.STARS, _defParts))
			{
				var path = Character.GetStarPath(character);
				if (!assetList.ContainsKey(path))
				{
					assetList.Add(path, AssetType.SPRITESHEET);
				}
                loadedAction += SetStar();
            }

            if (IsParts(DefineParts.LIFE_GAUGE, _defParts))
			{
				var gauge = base.transform.FindChild("LifeGuage/ValueGreen").gameObject.GetComponent<Image>();
                // Remaining HP ratio: with hp 200 and damage 50, the fill is 150/200 = 0.75.
                gauge.fillAmount = (float)(character.hp - character.damage) / (float)character.hp;
			}

			if (IsParts(DefineParts.SKILL_GAUGE, _defParts))
			{
				var gauge = base.transform.FindChild("SkillGuage/Sprite").gameObject.GetComponent<Image>();
                // Skill points are read on a 0 to 100 scale, so 40 fills 0.4.
                gauge.fillAmount = character.currentSkillPoint / (float)100;
			}

			// A defeated icon shows empty gauges and draws Icon with the grayscale material made
			// in Initialize.
			if (IsParts(DefineParts.DEFEAT, _defParts))
			{
                var skillGauge = base.transform.FindChild("SkillGuage/Sprite").gameObject.GetComponent<Image>();
				var lifeGauge = base.transform.FindChild("LifeGuage/ValueGreen").gameObject.GetComponent<Image>();
				lifeGauge.fillAmount = 0;
                skillGauge.fillAmount = 0;

                // Set the image grayscale.
                var iconImage = base.transform.Find("Icon").GetComponent<Image>();
                iconImage.material = this.disableMaterial;
                
			}
            
            if(IsParts(DefineParts.LIMIT_ICON, _defParts))
            {
                Image limitIcon = base.transform.FindChild("LimitIcon").gameObject.GetComponent<Image>();
                
                Skill.GetSkillIconSprite(limitIcon, character.ultimeteSkillId);
                
            }

            // Load asserts.
            if (0 < assetList.Count)
            {
                Singleton<ResourceManager>.Instance.GetAssetBundle(assetList, false, (_pathes) =>
                {
                    // Add load attribute color events.
                    if (this != null)
                    {
                        loadedAction.Invoke();
                    }

                    this.isLoading = false;
                });
            }
            else
            {
                this.isLoading = false;
            }
        }

		private Action SetFrame()
		{
			gradeFrameSprite = base.transform.FindChild("Frame").GetComponent<Image>();
            return () =>
            {
                gradeFrameSprite.sprite = Singleton<ResourceManager>.Instance.FetchCharacterFrame(character.grade);
            };
        }

		private Action SetIcon(string _iconPath, bool _isMiller)
		{
			characterSprite = base.transform.FindChild("Icon").GetComponent<Image>();
            return () =>
            {
                characterSprite.sprite = Singleton<ResourceManager>.Instance.FetchCharacterIcon(character.characterId, character.DisplayLevel);

                if (_isMiller)
                {
                    // ミラーのために反転.
                    characterSprite.transform.localScale = new Vector2(-characterSprite.transform.localScale.x, characterSprite.transform.localScale.y);
                }
            };
        }

		private Action SetStar()
		{
			starSprite = base.transform.FindChild("Stars").GetComponent<Image>();
            return () =>
            {
                starSprite.sprite = Singleton<ResourceManager>.Instance.FetchCharacterStar(character.star);
                // Raises alpha by 1 so that a star image hidden at zero alpha becomes visible.
                starSprite.color = starSprite.color + new Color(0, 0, 0, 1);
            };
        }

		private Action SetFormation()
		{
			Image formationType = base.transform.FindChild("Type").GetComponent<Image>();
            return () =>
            {
                formationType.sprite = Singleton<ResourceManager>.Instance.FetchCharacterType((int)character.type);
                // Forces the formation image to opaque white after its sprite is set.
                formationType.color = new Color(1, 1, 1, 1);
            };
		}

        /// <summary>
        /// SetInageの前に呼ぶと、SetImage完了後のコールバック通知でカラーが変更される.
        /// </summary>
        public void SetIconColor(Color _color, bool _isDraw = true)
		{
            this.iconColor = _color;

            // Draw the color if already drawn.
            if (_isDraw)
            {
                this.DrawIconColor();
            }
        }

        /// <summary>
        /// Maps the enum to a tint: white, pink (1,0.5,0.5) or half grey; unknown values fall back
        /// to white.
        /// </summary>
        public void SetIconColor(IconColors _color, bool _isDraw = true)
        {
            // Set color.
            switch (_color)
            {
                case IconColors.NORMAL:
                    this.SetIconColor(new Color(1, 1, 1, 1), _isDraw);
                    break;
                case IconColors.DANGER:
                    this.SetIconColor(new Color(1, 0.5f, 0.5f, 1), _isDraw);
                    break;
                case IconColors.DISABLE:
                    this.SetIconColor(new Color(0.5f, 0.5f, 0.5f, 1), _isDraw);
                    break;
                default:
                    this.SetIconColor(IconColors.NORMAL, _isDraw);
                    break;
            }
        }

        /// <summary>
        /// 色替え.
        /// </summary>
        private void DrawIconColor()
        {
            this.characterSprite.color = this.iconColor;
            this.gradeFrameSprite.color = this.iconColor;
        }

		public void SetLevel(int _level)
		{
			Text txtLevel = base.transform.FindChild("txtLv").GetComponent<Text>();

			txtLevel.text = I18n.Instance.t("lv_with_param", string.Empty).Replace("{0}", _level.ToString());
		}

		public void AddLevel()
		{
			Text txtLevel = base.transform.FindChild("txtLv").GetComponent<Text>();

			// Builds the new level from the number currently shown, not from character.level.
			txtLevel.text = I18n.Instance.t("lv_with_param", string.Empty).Replace("{0}", (txtLevel.text.ToInt()+1).ToString());
		}

		/// <summary>
		/// Shows or hides the named child for each flag. ICON_MILLER and DEFEAT have no child here,
		/// and DANGER maps to the child named Damage.
		/// </summary>
		public void SetActives(bool _isActive, DefineParts _defParts)
		{
			if (IsParts(DefineParts.FRAME, _defParts))
			{
				base.transform.Find("Frame").gameObject.SetActive(_isActive);
			}

			if (IsParts(DefineParts.ICON, _defParts))
			{
				base.transform.Find("Icon").gameObject.SetActive(_isActive);
			}

			if (IsParts(DefineParts.FORMATION, _defParts))
			{
				base.transform.Find("Type").gameObject.SetActive(_isActive);
			}

			if (IsParts(DefineParts.LEVEL, _defParts))
			{
				base.transform.Find("txtLv").gameObject.SetActive(_isActive);
			}

			if (IsParts(DefineParts.STARS, _defParts))
			{
				base.transform.Find("Stars").gameObject.SetActive(_isActive);
			}

			if (IsParts(DefineParts.BOSS_MARK, _defParts))
			{
				base.transform.Find("BossMark").gameObject.SetActive(_isActive);
			}

			if (IsParts(DefineParts.CHECK_MARK, _defParts))
			{
				base.transform.Find("CheckMark").gameObject.SetActive(_isActive);
			}

			if (IsParts(DefineParts.LIFE_GAUGE, _defParts))
			{
				base.transform.Find("LifeGuage").gameObject.SetActive(_isActive);
			}

			if (IsParts(DefineParts.SKILL_GAUGE, _defParts))
			{
				base.transform.Find("SkillGuage").gameObject.SetActive(_isActive);
			}

        if (IsParts(DefineParts.DANGER, _defParts))
        {
          base.transform.Find("Damage").gameObject.SetActive(_isActive);
        }

				if (IsParts(DefineParts.NOTIFY_BADGE, _defParts))
				{
					base.transform.Find("NotifyBadge").gameObject.SetActive(_isActive);
				}

				if (IsParts(DefineParts.RENTAL, _defParts))
				{
					base.transform.Find("Rental").gameObject.SetActive(_isActive);
				}
			
			if (IsParts(DefineParts.LIMIT_ICON, _defParts))
			{
				base.transform.Find("LimitIcon").gameObject.SetActive(_isActive);
			}
        }
    }
}
