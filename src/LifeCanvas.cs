/*
 * Drives a character's overhead canvas, which has an HP bar that fades in and out, rows of ailment
 * and buff or debuff icons, and speech balloons. Init loads the balloon text table and sets the
 * effect type of each icon row. SetType has to run before any balloon is shown, because it creates
 * the two balloon objects that ShowText uses. LateUpdate rescales the canvas every frame from the
 * active camera's view. Icon methods load a sprite sheet on first use and match sprites by a name
 * built from ids. Status-effect sprites are tracked in buffdebuffSprites, which lets a delayed
 * pop-up skip adding an icon that was removed in the meantime.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Saga
{
    public class LifeCanvas : MonoBehaviour, System.IDisposable
    {
        // UI
        [SerializeField]
        private Image baseImage;
        [SerializeField]
        private Image playerValue;
        [SerializeField]
        private Image enemyValue;
        [SerializeField]
        private Image addEventImage;
        [SerializeField]
        private Text addEventText;
        [SerializeField]
        private BuffFlipAnimation buff;
        [SerializeField]
        private BuffFlipAnimation debuff;
        [SerializeField]
        private BuffFlipAnimation passive;
        [SerializeField]
        private FlipAnimation ailmentUp;
        [SerializeField]
        private FlipAnimation ailmentDown;

        public enum Type
        {
            PLAYER,
            ENEMY,
        }
        /// <summary>
        /// Set by SetType. It decides which fill image SetHp drives and which balloon prefabs are
        /// loaded.
        /// </summary>
        private Type type;

        /// <summary>
        /// This is static, so it is shared by every LifeCanvas. While one keyed balloon is up,
        /// ShowSerifText(int, bool) refuses on all characters. The skill overload ignores it but
        /// still sets and clears it. Hiding any canvas clears it too.
        /// </summary>
        public static bool isBalloonDisp = false;
        /// <summary>
        /// Balloon instances created by SetType. ShowText uses self11 for balloon type 0 and self12
        /// for type 1. Each prefab needs a "UISelf" child that holds a "Text" child.
        /// </summary>
        private GameObject self11;
        private GameObject self12;
        private TransformBillboardable billbordable;
        /// <summary>
        /// Camera-to-canvas distance measured by the last UpdateScale.
        /// </summary>
        private float distance;
        /// <summary>
        /// Status-effect sprites added by AddStatusEffect and removed by RemoveStatusEffect.
        /// List.Add accepts repeats and Remove takes out one occurrence at a time.
        /// </summary>
        private List<Sprite> buffdebuffSprites = new List<Sprite>();
        /// <summary>
        /// Stays null until the first icon call loads the sprite sheet. If the load returns null,
        /// every later call tries the load again.
        /// </summary>
        private UnityEngine.Object[] ailmentSprites;
        /// <summary>
        /// True while the HP bar fade sequence is running. It makes a second LifeCanvasIn return
        /// straight away.
        /// </summary>
        private bool isLifeDisp;
        /// <summary>
        /// Balloon entries keyed by their timing value. It is null when the character has no
        /// balloon file.
        /// </summary>
        private Dictionary<int, SerifParam> serifMaster;

        /// <summary>
        /// The type selects which balloon to use, and ShowText treats any value of 2 or more as 0.
        /// </summary>
        private class SerifParam
        {
            public int type;
            public string text;

            public SerifParam(int _type, string _text)
            {
                type = _type;
                text = _text;
            }

        }

        /// <summary>
        /// Stops tweens on this object and destroys both balloons. Because serifMaster becomes
        /// null, ShowSerifText(int, bool) returns false from then on.
        /// </summary>
        public void Dispose()
        {
            serifMaster = null;

            iTween.Stop(gameObject);

            if (self11 != null)
            {
                Destroy(self11);
                self11 = null;
            }
            if (self12 != null)
            {
                Destroy(self12);
                self12 = null;
            }
        }

        // ------------------------------------------------------------------------------------------ //
        /*! @brief Init */
        public void Init(int _characterId)
        {
            // This may be null; UpdateScale checks for that before using it.
            billbordable = GetComponent<TransformBillboardable>();
			CreateSerifMaster(_characterId);
			
			// The buff and debuff rows show temporary effects and the passive row shows passive
			// ones. The add and remove methods choose a row to match these types.
			buff.effectParamsType = BattleConst.EffectParamsType.TEMPORARY;
        	debuff.effectParamsType = BattleConst.EffectParamsType.TEMPORARY;
			passive.effectParamsType = BattleConst.EffectParamsType.PASSIVE;
        }

        // ------------------------------------------------------------------------------------------ //
        /*! @brief LateUpdate */
        private void LateUpdate()
        {
            UpdateScale();
        }

        // ------------------------------------------------------------------------------------------ //
        /*! @brief SetHp */
        public void SetHp(float _hp)
        {
            // _hp is used as an Image fill fraction, so 0.25 fills a quarter of the bar.
            if (this.type == LifeCanvas.Type.PLAYER)
            {
                this.playerValue.fillAmount = _hp;
            }
            else
            {
                this.enemyValue.fillAmount = _hp;
            }
        }

        // ------------------------------------------------------------------------------------------ //
        /*! @brief SetParent */
        public void SetParent(Transform _parent)
        {
            this.transform.SetParent(_parent, false);
        }

        // ------------------------------------------------------------------------------------------ //
        /*! @brief SetType */
        public void SetType(LifeCanvas.Type _type)
        {
            // Destroys any earlier balloons so that calling SetType again leaves only the new
            // pair.
            if (this.self11 != null)
            {
                Destroy(this.self11);
            }
            if (this.self12 != null)
            {
                Destroy(this.self12);
            }

            this.type = _type;
            if (_type == LifeCanvas.Type.PLAYER)
            {
                this.playerValue.gameObject.SetActive(true);
                this.enemyValue.gameObject.SetActive(false);
                // Players get the UISelf11/12 prefabs and enemies get UISelf21/22.
                this.self11 = GameObject.Instantiate(Resources.Load<GameObject>("QuestBattle/UISelf11")) as GameObject;
                this.self12 = GameObject.Instantiate(Resources.Load<GameObject>("QuestBattle/UISelf12")) as GameObject;
            }
            else
            {
                this.playerValue.gameObject.SetActive(false);
                this.enemyValue.gameObject.SetActive(true);
                this.self11 = GameObject.Instantiate(Resources.Load<GameObject>("QuestBattle/UISelf21")) as GameObject;
                this.self12 = GameObject.Instantiate(Resources.Load<GameObject>("QuestBattle/UISelf22")) as GameObject;
            }

            // The balloons are not parented yet, and SetParent is then called with
            // worldPositionStays false, so this value becomes their local offset under the canvas.
            this.self11.transform.position = new Vector3(-16f, -69f);
            this.self12.transform.position = new Vector3(-16f, -69f);

            this.self11.transform.SetParent(this.transform, false);
            this.self12.transform.SetParent(this.transform, false);
        }

		// ------------------------------------------------------------------------------------------ //
        /*! @brief SetActive */
        public void SetActive(bool _active)
        {
            if (!_active)
            {
                iTween.Stop(gameObject);
                // The stopped fade never reaches its last callback, so the bar is hidden and
                // isLifeDisp cleared here, and the next LifeCanvasIn after a show starts again.
                LifeCanvasOut();
            }

            gameObject.SetActive(_active);
        }

        // Hiding the canvas (or its character) stops a running ShowText before it clears the
        // shared balloon guard, so it is cleared here.
        private void OnDisable()
        {
            isBalloonDisp = false;
        }

        // ------------------------------------------------------------------------------------------ //
        /*! @brief IsActive */
        public bool IsActive()
        {
            return (gameObject.activeSelf);
        }

        // ------------------------------------------------------------------------------------------ //
        /*! @brief UpdateScale */
        private void UpdateScale()
        {
            // A camera whose name contains "Cam_EF_Battle" takes priority. Otherwise Camera.main
            // is used, and if neither exists the method returns.
            Camera[] cameras = Camera.allCameras;
            Camera mainCamera = Camera.main;
            for (int i = 0; i < cameras.Length; i++)
            {
                if (cameras[i].name.Contains("Cam_EF_Battle"))
                {
                    mainCamera = cameras[i];
                    break;
                }
            }

            if (mainCamera == null)
                return;

            if (billbordable != null)
            {
                // Keeps the billboard facing whichever camera was chosen.
                billbordable.targetCamera = mainCamera;
            }

            // Scale follows distance, which keeps the canvas about the same size on screen as the
            // camera moves.
            distance = (mainCamera.transform.position - this.transform.position).magnitude;
            if (mainCamera != null)
            {
                // This is the frustum height at the canvas's distance, 2·d·tan(fov/2). With fov
                // 60, d 10 and aspect 16/9, height is about 11.55 and width about 20.53. Both x
                // and y then scale to about 0.0185, since y also uses height times aspect, and z
                // scales to 0.0009.
                float height = 2.0f * distance * Mathf.Tan(mainCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
                float width = height * mainCamera.aspect;
                this.transform.localScale = new Vector3(width, height * mainCamera.aspect, 1f) * 0.0009f;
            }
        }

		// ------------------------------------------------------------------------------------------ //
        /*! @brief LifeCanvasIn */
        public void LifeCanvasIn()
        {
            if (isLifeDisp)
                return;
				
			isLifeDisp = true;

            this.playerValue.gameObject.SetActive(type == LifeCanvas.Type.PLAYER);
            this.enemyValue.gameObject.SetActive(type == LifeCanvas.Type.ENEMY);

            this.baseImage.enabled = true;
            // Applies one alpha to all three images and keeps each image's own RGB.
            Action<object> update = delegate(object value)
            {
                float alpha = (float)value;
                Color hit = playerValue.color;
                playerValue.color = new Color(hit.r, hit.g, hit.b, alpha);

                hit = enemyValue.color;
                enemyValue.color = new Color(hit.r, hit.g, hit.b, alpha);

                hit = baseImage.color;
                baseImage.color = new Color(hit.r, hit.g, hit.b, alpha);
            };
            // Fades in over 0.5 s, waits 1 s, fades out over 0.5 s, then hides the bar and clears
            // isLifeDisp, about 2 s in all. If iTween.Stop interrupts it, the last step never
            // runs.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0, "to", 1, "time", 0.5f, "easeType", iTween.EaseType.linear, "onupdate", update,
                "oncomplete", (Action)delegate()
            {
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 1, "to", 0, "delay", 1f, "time", 0.5f, "easeType", iTween.EaseType.linear, "onupdate", update,
                    "oncomplete", (Action)delegate()
                {
                    isLifeDisp = false;
                    playerValue.gameObject.SetActive(false);
                    enemyValue.gameObject.SetActive(false);
                    baseImage.enabled = false;
                }));
            }));
        }

        // ------------------------------------------------------------------------------------------ //
        /*! @brief LifeCanvasOut */
        public void LifeCanvasOut()
        {
            // Hides the bar at once but does not stop running tweens; SetActive(false) stops them
            // before calling this.
            isLifeDisp = false;

            this.playerValue.gameObject.SetActive(false);
            this.enemyValue.gameObject.SetActive(false);
            this.baseImage.enabled = false;
        }

        // ------------------------------------------------------------------------------------------ //
        /*! @brief AddAilment */
        public void AddAilment(SkillConst.StatusAliment _id, BattleConst.EffectParamsType _type)
        {
            // The BREAK ailment never shows an icon.
            if (_id == SkillConst.StatusAliment.BREAK)
                return;
            if (ailmentSprites == null)
            {
                ailmentSprites = Singleton<ResourceManager>.Instance.FetchWithSubAssets<Sprite>("Additional/Images/bufdebuf", "bufdebuf");
            }
            if (ailmentSprites == null)
                return;
            Sprite work = null;

            // Takes the first sprite in sheet order whose name contains this string.
            string iconName = "icon_status_" + _id.ToInt();
            if ((work = (Sprite)System.Array.Find(ailmentSprites, item => (item.name.Contains(iconName)))) != null)
            {
                // Passive effects go to the passive row. A sprite named exactly iconName plus "_u"
                // goes to the up row, and any other sprite goes to the down row. For example, id 5
                // with sprite "icon_status_5_u" goes to ailmentUp.
                FlipAnimation flip = ailmentDown;
                if(_type == BattleConst.EffectParamsType.PASSIVE)
                {
					flip = passive;
                }
                else if ((iconName + "_u") == work.name)
                {
                    flip = ailmentUp;
                }

                // Skips sprites the row already shows, so repeated adds show one icon.
                if (flip.ContainsSprite(work))
                    return;

                flip.gameObject.SetActive(true);
                flip.AddSprite(work);
            }
        }

        // ------------------------------------------------------------------------------------------ //
        /*! @brief RemoveAilment */
        public void RemoveAilment(SkillConst.StatusAliment _id, BattleConst.EffectParamsType _type)
        {
            if (ailmentSprites == null)
            {
                ailmentSprites = Singleton<ResourceManager>.Instance.FetchWithSubAssets<Sprite>("Additional/Images/bufdebuf", "bufdebuf");
            }
            if (ailmentSprites == null)
                return;
            Sprite work = null;

            string iconName = "icon_status_" + _id.ToInt();
            if ((work = (Sprite)System.Array.Find(ailmentSprites, item => (item.name.Contains(iconName)))) != null)
            {
                FlipAnimation flip = ailmentDown;
                if(_type == BattleConst.EffectParamsType.PASSIVE)
                {
					flip = passive;
                }
                else if ((iconName + "_u") == work.name)
                {
                    flip = ailmentUp;
                }

                // Uses the same row choice as AddAilment so the icon comes off the row it was put
                // on, and hides that row once it is empty.
                flip.RemoveSprite(work);
                if (flip.SpriteCount <= 0)
                {
                    flip.gameObject.SetActive(false);
                }
            }
        }

        // ------------------------------------------------------------------------------------------ //
        /*! @brief AddStatusEffect */
        public void AddStatusEffect(CharacterConst.Parameter _id, int _value, BattleConst.EffectParamsType _type, bool _isBoss)
        {
            if (ailmentSprites == null)
            {
                ailmentSprites = Singleton<ResourceManager>.Instance.FetchWithSubAssets<Sprite>("Additional/Images/bufdebuf", "bufdebuf");
            }
            if (ailmentSprites == null)
                return;
            Sprite work = null;
            string iconName = "icon_status_";
            // Parameter ids 8 to 13 use the INVALID icon family.
            if (_id.ToInt() >= 8 && _id.ToInt() <= 13)
            {
                iconName += SkillConst.StatusAliment.INVALID.ToInt();
                switch (_id)
                {
                    case CharacterConst.Parameter.REVISION_FIRE: iconName += SkillConst.StatusAliment.INVALID_FIRE; break;
                    case CharacterConst.Parameter.REVISION_WATER: iconName += SkillConst.StatusAliment.INVALID_WATER; break;
                    case CharacterConst.Parameter.REVISION_EARTH: iconName += SkillConst.StatusAliment.INVALID_EARTH; break;
                    case CharacterConst.Parameter.REVISION_LIGHT: iconName += SkillConst.StatusAliment.INVALID_LIGHT; break;
                    case CharacterConst.Parameter.REVISION_DARK: iconName += SkillConst.StatusAliment.INVALID_DARK; break;
                }
            }
            else if (_type == BattleConst.EffectParamsType.PASSIVE)
            {
                // Passive effects use the BUFF base number plus the parameter id.
                iconName += (SkillConst.StatusAliment.BUFF.ToInt() + _id.ToInt());
            }
            else
            {
                // For temporary effects, a positive value uses the ATK_UP base plus the id, and
                // any other value uses the ATK_DOWN base plus the id.
                iconName += (_value > 0 ? (SkillConst.StatusAliment.ATK_UP.ToInt() + _id.ToInt()) : (SkillConst.StatusAliment.ATK_DOWN.ToInt() + _id.ToInt()));
            }
            if ((work = (Sprite)System.Array.Find(ailmentSprites, item => (item.name.Contains(iconName)))) != null)
            {
                // The sprite is recorded before the pop-up starts. That way the pop-up's
                // completion can tell whether RemoveStatusEffect took it out while the animation
                // was playing.
                buffdebuffSprites.Add(work);

                // For a non-boss, a pop-up plays first and the icon joins its row when the pop-up
                // ends. For a boss, the icon is added at once.
                if (!_isBoss)
                {
                    StartCoroutine(this.BuffDebuffEvent(work, _value, _type));
                    return;
                }
                
                if (!buffdebuffSprites.Contains(work))
                    return;
				
				// Passive effects go to the passive row, values of 0 or more go to the buff row,
				// and negative values go to the debuff row.
				BuffFlipAnimation flip = debuff;
				if(_type == BattleConst.EffectParamsType.PASSIVE)
				{
					flip = passive;
				}
				else if(_value >= 0)
				{
					flip = buff;
				}

                if (flip.ContainsSprite(work))
                    return;

                flip.gameObject.SetActive(true);
                flip.AddSprite(work, _value);
            }
        }

        // ------------------------------------------------------------------------------------------ //
        /*! @brief BuffDebuffEvent */
        private IEnumerator BuffDebuffEvent(Sprite sprite, int _value, BattleConst.EffectParamsType _type)
        {
            // Waits while an earlier pop-up is still showing, so pop-ups play one after another.
            while (this.addEventImage.gameObject.activeSelf)
            {
                yield return null;
            }
            this.addEventImage.sprite = sprite;
            // Drops the minus sign, so -20 is shown as "20%".
            this.addEventText.text = _value.ToString().Replace("-", string.Empty) + "%";
            CanvasGroup canvasGroup = this.addEventImage.GetComponent<CanvasGroup>();
            this.addEventImage.gameObject.SetActive(true);
            // Stores the start position so it can be restored after the image floats upward.
            Vector3 backup = this.addEventImage.transform.localPosition;
			// Tweens from 1 to 0 over 0.4 s. Each update adds value×15 to y, so the upward drift
			// slows as the image fades, and alpha follows the same value.
			iTween.ValueTo(this.addEventImage.gameObject, iTween.Hash(
				"from", 1, "to", 0, "time", 0.4f, "easeType", iTween.EaseType.easeInOutSine,
                "onupdate", (Action<object>)((value) =>
                {
                    Vector3 hit = this.addEventImage.transform.localPosition;
                    hit.y += ((float)value * 15f);
                    this.addEventImage.transform.localPosition = hit;
                    canvasGroup.alpha = (float)value;
                }),
                "oncomplete", (Action)delegate()
                {
                    this.addEventImage.sprite = null;
                    this.addEventImage.gameObject.SetActive(false);
                    this.addEventImage.transform.localPosition = backup;
                    this.addEventText.text = string.Empty;
                    // If the effect was removed during the pop-up, no icon is added.
                    if (!buffdebuffSprites.Contains(sprite))
                        return;

                    BuffFlipAnimation flip = debuff;
					if(_type == BattleConst.EffectParamsType.PASSIVE)
					{
						flip = passive;
					}
					else if(_value >= 0)
					{
						flip = buff;
					}
                    flip.gameObject.SetActive(true);
                    flip.AddSprite(sprite, _value);
                }));
        }

        // ------------------------------------------------------------------------------------------ //
        /*! @brief RemoveStatusEffect */
        public void RemoveStatusEffect(CharacterConst.Parameter _id, int _value, BattleConst.EffectParamsType _type)
        {
            if (ailmentSprites == null)
            {
                ailmentSprites = Singleton<ResourceManager>.Instance.FetchWithSubAssets<Sprite>("Additional/Images/bufdebuf", "bufdebuf");
            }
            if (ailmentSprites == null)
                return;
            Sprite work = null;
            string iconName = "icon_status_";
            // Builds the same sprite name as AddStatusEffect, so the value passed must have the
            // same sign as when the effect was added for the right sprite and row to be found.
            if (_id.ToInt() >= 8 && _id.ToInt() <= 13)
            {
                iconName += SkillConst.StatusAliment.INVALID.ToInt();
                switch (_id)
                {
                    case CharacterConst.Parameter.REVISION_FIRE: iconName += SkillConst.StatusAliment.INVALID_FIRE; break;
                    case CharacterConst.Parameter.REVISION_WATER: iconName += SkillConst.StatusAliment.INVALID_WATER; break;
                    case CharacterConst.Parameter.REVISION_EARTH: iconName += SkillConst.StatusAliment.INVALID_EARTH; break;
                    case CharacterConst.Parameter.REVISION_LIGHT: iconName += SkillConst.StatusAliment.INVALID_LIGHT; break;
                    case CharacterConst.Parameter.REVISION_DARK: iconName += SkillConst.StatusAliment.INVALID_DARK; break;
                }
            }
            else if(_type == BattleConst.EffectParamsType.PASSIVE)
            {
                iconName += (SkillConst.StatusAliment.BUFF.ToInt() + _id.ToInt());
            }
            else
            {
                iconName += (_value > 0 ? (SkillConst.StatusAliment.ATK_UP.ToInt() + _id.ToInt()) : (SkillConst.StatusAliment.ATK_DOWN.ToInt() + _id.ToInt()));
            }
            if ((work = (Sprite)System.Array.Find(ailmentSprites, item => (item.name.Contains(iconName)))) != null)
            {
                BuffFlipAnimation flip = debuff;
				if(_type == BattleConst.EffectParamsType.PASSIVE)
				{
					flip = passive;
				}
				else if(_value >= 0)
				{
					flip = buff;
				}

                flip.RemoveSprite(work, _value);
                if (flip.SpriteCount <= 0)
                {
                    flip.gameObject.SetActive(false);
                }

                // Removes one occurrence, matching one earlier AddStatusEffect.
                this.buffdebuffSprites.Remove(work);
            }
        }
		
        public void CreateSerifMaster(int _characterId)
        {
            // For example, character 101 reads "Localized/<locale>/Story/battleSerif_101".
            string _fileName = "battleSerif_" + _characterId;
			string resPath = "Localized/" + I18n.Instance.localeString + "/Story/" + _fileName;
            if (!Singleton<ResourceManager>.Instance.IsExist(resPath))
                return;
            TextAsset cast_ = Singleton<ResourceManager>.Instance.Fetch<TextAsset>(resPath);
            if (cast_ == null)
                return;

            SimpleJSON.JSONNode parse_ = SimpleJSON.JSON.Parse(cast_.text);
            var trees_ = parse_.AsObject;
            if (trees_ == null)
                return;

            // Entries are keyed by timing, and Dictionary.Add throws if two entries share a
            // timing.
            serifMaster = new Dictionary<int, SerifParam>();
            foreach (string key_ in trees_.GetKeys())
            {
                var cast1_ = trees_[key_];

                int type = cast1_["type"].AsInt;
                int timing = cast1_["timing"].AsInt;
                string text = (string)cast1_["text"];

                serifMaster.Add(timing, new SerifParam(type, text));
            }
            // The parsed entries stay in serifMaster after the text asset is unloaded.
            Singleton<ResourceManager>.Instance.Unload(resPath, false);
        }

        public bool ShowSerifText(int _key, bool _isOnePlay = false)
        {
            // Refuses when no table is loaded, when any canvas is showing a keyed balloon, or when
            // this canvas is inactive.
            if (serifMaster == null || isBalloonDisp || !IsActive())
            {
                return false;
            }

            SerifParam param = null;

            if (serifMaster.ContainsKey(_key))
            {
                param = serifMaster[_key];
                StartCoroutine(ShowText(param.type, param.text));
                
                if(_isOnePlay)
                {
                    // Removes the entry so this timing plays only once.
                    serifMaster.Remove(_key);
                }
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Skill balloons skip both the table and the shared guard check, and they are shown with a
        /// yellow tint.
        /// </summary>
        public bool ShowSerifText(int _type, string _text)
        {
            if (!IsActive())
            {
                return false;
            }

            StartCoroutine(ShowText(_type, _text, true));
            return true;
        }

        private IEnumerator ShowText(int _type, string _text, bool _isSkill = false)
        {
            isBalloonDisp = true;

            // A type of 2 or more falls back to balloon 0.
            if (_type >= 2) { _type = 0; }

            Transform selfData = self11.transform.Find("UISelf").transform;
            CanvasGroup canvasGroup = self11.GetComponent<CanvasGroup>();
            Text selfText = selfData.Find("Text").GetComponent<Text>();
            if (_type == 1) {
                selfData = self12.transform.Find("UISelf").transform;
                canvasGroup = self12.GetComponent<CanvasGroup>();
                selfText = selfData.Find("Text").GetComponent<Text>();
            }

            this.self11.SetActive(_type == 0);
            this.self12.SetActive(_type == 1);
            selfText.text = _text;

            Image[] images = null;
            if (_type == 0)
            {
                images = self11.GetComponentsInChildren<Image>();
            }
            if (_type == 1)
            {
                images = self12.GetComponentsInChildren<Image>();
            }

            for (int i = 0; i < images.Length; i++)
            {
                if(_isSkill)
                {
                    // A tint of (1, 1, 0.5) marks the balloon as a skill balloon.
                    images[i].color = new Color(1, 1, 0.5f, 1);
                }
                else
                {
                    images[i].color = new Color(1, 1, 1, 1);
                }
            }

            Action<object> update = delegate (object value) {
                canvasGroup.alpha = (float)value;
            };

            // Fades in over 0.3 s, keeps the balloon up until 1.5 s after it started, fades out
            // over 0.3 s, then hides it, about 1.8 s in all.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0, "to", 1, "time", 0.3f, "easeType", iTween.EaseType.linear, "onupdate", update
                ));

            yield return new WaitForSeconds(1.5f);

            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1, "to", 0, "time", 0.3f, "easeType", iTween.EaseType.linear, "onupdate", update
                ));

            yield return new WaitForSeconds(0.3f);

            // The guard is cleared only when the coroutine finishes; if the canvas is disabled,
            // OnDisable clears it instead.
            isBalloonDisp = false;

            self11.SetActive(false);
            self12.SetActive(false);
        }

        /// <summary>
        /// Does nothing when there is no table or the key is not in it.
        /// </summary>
        public void RemoveSerifText(int _key)
        {
            if (serifMaster != null && serifMaster.ContainsKey(_key))
            {
                serifMaster.Remove(_key);
            }
        }

        /// <summary>
        /// Sets world positions, which replaces the local offset that SetType gave the balloons.
        /// </summary>
        public void UpdateSerifPosition(Vector3 _newPosition)
        {
            if (self11 != null)
            {
                self11.transform.position = _newPosition;
            }
            if (self12 != null)
            {
                self12.transform.position = _newPosition;
            }
        }
    }
}
