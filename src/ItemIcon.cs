/*
 * Draws an item icon with an optional amount text and frame, and turns pointer input into click
 * and long-press actions. Both Initialize overloads first hide the icon through Reset, then start
 * a coroutine that collects asset bundle paths together with setter actions. The setters run once
 * GetAssetBundle calls back, which also clears isLoading. The coroutine is kept in
 * initializeProcess so OnEnable can start it again. A press shrinks the icon and starts a 0.6
 * second timer; a release before that fires the click delegates, and reaching it calls
 * notifyLongPressed or, with popups on, opens an item or orb information popup.
 */
using Saga;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Saga
{
    public class ItemIcon : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler
    {
        /// <summary>
        /// 表示パーツ
        /// </summary>
        public enum DefineParts
        {
            NONE = 0,

            AMOUNT = 1,     // 所持数

            FRAME = 2,      // 枠

            BASIC_ICON = DefineParts.NONE,
            WITH_AMOUNT = DefineParts.AMOUNT,
            ORB_ICON = DefineParts.FRAME,
            /// <summary>
            /// Combines both bits, 1 | 2 = 3, so IsParts finds both AMOUNT and FRAME in it, while
            /// BASIC_ICON is 0 and matches no part.
            /// </summary>
            AMOUNT_FRAME = DefineParts.AMOUNT |
                DefineParts.FRAME           // 所持数&枠
        }

        /// <summary>
        /// 選択状態
        /// </summary>
        protected enum STATE
        {
            NONE,           // 未選択

            LONG_PRESS      // 長押し
        }

        /// <summary>
        /// Content types, as Initialize takes them.
        /// </summary>
        public class CATEGORY
        {
            public const int TOKEN = CommonConst.CONTENT_TYPE_TOKEN;
        }

        public class Contents
        {
            public int type;
            public int id;
            public int amount;
            public string name;
            public string description;
        }

        public delegate void NotifyClicked(Item _item);
        public delegate void NotifyClickedIcon(ItemIcon _itemIcon);
        public delegate void NotifyLongPressed(Item _item);

        /// <summary>
        /// Only the Item overload of Initialize sets this; the content overload sets contents
        /// instead and leaves item as it was.
        /// </summary>
        public Item item { get; private set; }  // アイテム情報
        public Contents contents { get; private set; } // コンテンツ情報
        public bool isLoading { get; protected set; }  // ロード中か

        /// <summary>
        /// Other code can assign these callbacks, but only this class and subclasses can read them.
        /// Assign them before Initialize, because Initialize computes baseImage.raycastTarget from
        /// them.
        /// </summary>
        public NotifyClicked notifyClicked { protected get; set; }                  // アイテムクリック
        public NotifyClickedIcon notifyClickedIcon { protected get; set; }          // アイコンクリック
        public NotifyLongPressed notifyLongPressed { protected get; set; }          // アイテムの詳細を表示

        [SerializeField]
        private Text amountText = null;             // 所持数
        [SerializeField]
        private Image baseImage = null;             // アイコン
        [SerializeField]
        private Image frameImage = null;            // 枠
        [SerializeField]
        private Image frameImageBase = null;          // 枠BASE
        private Color iconColor;      // 色

        [SerializeField]
        public GameObject goCheck;

        /// <summary>
        /// Becomes true only for a press that IsClickAction accepted.
        /// </summary>
        private bool isPressed = false;             // 押下しているか
        /// <summary>
        /// coroutine is the running long-press timer, kept so that a release or a new press can
        /// stop it; initializeProcess is the current loading enumerator.
        /// </summary>
        private IEnumerator coroutine = null;
        private IEnumerator initializeProcess = null;

        /// <summary>
        /// ポップアップを有効にするかどうかのフラグ
        /// </summary>
        private bool isPopup = false;

        /// <summary>
        /// ポップアップ情報
        /// </summary>
        private GameObject itemPopup = null;

        /// <summary>
        /// LONG_PRESS is set once the long-press action has fired, so the release that follows does
        /// not also count as a click.
        /// </summary>
        protected STATE state = STATE.NONE;    // 状態

        /// <summary>
        /// アイコンパーツ表示
        /// </summary>
        DefineParts defineParts;

        /// <summary>
        /// The release restores this scale, and ChangeScale updates it together with the transform.
        /// </summary>
        protected Vector3 defaultScale = Vector3.one;   // デフォルトスケール

        /// <summary> プレスされているときのスケール </summary>
        static Vector3 PRESSED_SCALE = new Vector3(0.95f, 0.95f, 1f);

        /// <summary>
        /// One material is shared by every ItemIcon and is created on the first ChangeGrayScale
        /// call.
        /// </summary>
        static Material disableMaterial = null;
        static GameObject defaultItemPopupPrefab = null;
        private bool isChangeScale = true;
        
        /// <summary>
        /// Coroutines stop when the object is disabled, so the stored loading enumerator is started
        /// again here. It resumes where it stopped, and one that already finished simply ends.
        /// </summary>
        void OnEnable()
        {
            if(initializeProcess != null)
            {
                StartCoroutine(initializeProcess);
            }
        }

        /// <summary>
        /// 指定のパーツを含んでいるか
        /// </summary>
        /// <param name="_part1">含んでいるかどうか調べられる側</param>
        /// <param name="_part2">含んでいるかどうか調べる側</param>
        private bool IsParts(DefineParts _part1,DefineParts _part2)
        {
            // Returns true when the two share any bit: AMOUNT_FRAME (3) with FRAME (2) gives 2, so
            // true; WITH_AMOUNT (1) with FRAME (2) gives 0, so false.
            return (_part1 & _part2) != DefineParts.NONE;
        }

        public void ChangeScale(float _scale)
        {
            ChangeScale(new Vector3(_scale, _scale, _scale));
        }

        public void ChangeScale(Vector3 _scale)
        {
            // Setting both makes the release step return the icon to this new scale instead of the
            // old one.
            defaultScale = transform.localScale = _scale;
        }

        /// <summary>
        /// タップ時の処理が設定されているか
        /// </summary>
        public bool IsClickAction()
        {
            // Any one of the popup flag or the three callbacks is enough; with none of them,
            // presses change nothing.
            return isPopup || notifyClicked != null || notifyClickedIcon != null || notifyLongPressed != null;
        }

        public void NoFrameClickEnabled()
        {
            // Activates frameImageBase with frameImage's RGB and alpha 0, so it is on but
            // transparent.
            frameImageBase.gameObject.SetActive(true);
            frameImageBase.color = new Color(frameImage.color.r, frameImage.color.g, frameImage.color.b, 0);
        }

        /// <summary>
        /// Puts the icon into its hidden loading state: the frames are off and the base and frame
        /// alpha are 0 until the loaded sprites restore them.
        /// </summary>
        void Reset()
        {
            isLoading = true;
            frameImage.gameObject.SetActive(false);
            frameImageBase.gameObject.SetActive(false);
            baseImage.color = new Color(baseImage.color.r, baseImage.color.g, baseImage.color.b, 0);
            frameImage.color = new Color(frameImage.color.r, frameImage.color.g, frameImage.color.b, 0);
        }

        /// <summary>
        /// アイテムの描画設定をする前に呼ばれる
        /// Item型で初期化する
        /// </summary>
        public void Initialize(Item _item,DefineParts _defParts,bool _isPopup)
        {
            Reset();

            item = _item;         
            isPopup = _isPopup;

            defineParts = _defParts;
                 
            /// 押せるかどうかの判定設定
            baseImage.raycastTarget = IsClickAction();

            // Items in the CONSUME category are drawn through the content coroutine with content
            // type 3 and their amount, which skips the grade and orb frame handling of the Item
            // path.
            if (ResourceManager.JudgeItemCategory(_item.id) == ResourceManager.ITEM_RES_CATEGORY.CONSUME)
            {
                initializeProcess = InitializeCroutine(3, _item.id, _item.amount);
            }
            else
            {
                initializeProcess = InitializeCroutine(_item);
            }
            StartCoroutine(initializeProcess);
        }

        /// <summary>
        /// アイテムの描画設定をする前に呼ばれる
        /// ContentsData型で初期化する
        /// </summary>
        public void Initialize(int _contentType, int _contentId, int _amount, DefineParts _defParts, bool _isPopup)
        {
            Reset();

            isPopup = _isPopup;

            defineParts = _defParts;
           
            // contents is rebuilt on every call of this overload.
            contents = new Contents
            {
                type = _contentType,
                id = _contentId,
                amount = _amount
            };

            // Content type 5 reads its name and description under token_ keys, and every other
            // type uses name_ and detail_. For example, id 12 looks up name_12 and detail_12, with
            // "item" as the second argument.
            if (_contentType == 5)
            {
                contents.name = I18n.Instance.t("token_" + _contentId, "item");
                contents.description = I18n.Instance.t("token_detail_" + _contentId, "item");
            }
            else
            {
                contents.name = I18n.Instance.t("name_" + _contentId, "item");
                contents.description = I18n.Instance.t("detail_" + _contentId, "item");
            }

            /// 押せるかどうかの判定設定
            baseImage.raycastTarget = IsClickAction();

            initializeProcess = InitializeCroutine(_contentType, _contentId, _amount);
            StartCoroutine(initializeProcess);
        }

        /// <summary>
        /// Reuses the parts and the popup flag from the last Initialize.
        /// </summary>
        public void UpdateData(Item _item)
        {
            Initialize(_item, defineParts, isPopup);
        }

        IEnumerator InitializeCroutine(Item _item)
        {
            Action loadedAction = null;
            // Maps each bundle path to its asset type. loadedAction gathers the setters that run
            // once those bundles are loaded, in the order they were added, so the base image comes
            // before the frame.
            Dictionary<string, AssetType> loadResourceList = new Dictionary<string, AssetType>();

            // ベース画像の取得
            string itemAssetPath = ResourceManager.GetItemAssetPath(_item.id);
            if (itemAssetPath != null)
            {
                if (!loadResourceList.ContainsKey(itemAssetPath))
                {
                    loadResourceList.Add(itemAssetPath, AssetType.SPRITESHEET);
                }
                loadedAction += SetBaseImage(_item.id);
            }

            // 所持数
            if (IsParts(DefineParts.AMOUNT, defineParts) && item.amount > 1)
            {
                // This runs only when AMOUNT is requested and the amount is above 1, so a single
                // item shows no number.
                SetAmountText(item.amount);
                amountText.gameObject.SetActive(true);
            }
            else
            {
                amountText.gameObject.SetActive(false);
            }

            // A frame is drawn for any orb category other than OTHER, and whenever FRAME is
            // requested.
            if (_item.orbCategory != ItemConst.OrbCategory.OTHER || IsParts(DefineParts.FRAME, defineParts))
            {
                int grade = _item.grade;
                // A grade of 0 is filled by asking itemHolder for this id and waiting one frame at
                // a time until its grade is no longer 0; the coroutine goes no further until then.
                if (grade == 0)
                {
                    // アイテム情報からもってこれてないなら端折って取ってくる
                    GameManager.Instance.itemHolder.SendItemIds(new List<int>(){item.id});
                    var holderItem = GameManager.Instance.itemHolder.Get(item.id);
                    while (holderItem.grade == 0) { yield return null; }
                    grade = holderItem.grade;
                }

                // フレーム
                string framePath = ResourceManager.GetOrbFrameAssetPath(_item.orbCategory);
                // With no frame path, frameImage stays inactive from Reset.
                if (framePath != null)
                {
                    if (!loadResourceList.ContainsKey(framePath))
                    {
                        loadResourceList.Add(framePath, AssetType.SPRITESHEET);
                    }
                    loadedAction += SetFrame(grade, _item.orbCategory);

                    // The frame is active from here on but keeps alpha 0 until SetFrame runs after
                    // loading.
                    frameImage.gameObject.SetActive(true);
                }
            }
            else
            {
                frameImage.gameObject.SetActive(false);
            }

            // 読み込んでいるのか
            if (0 < loadResourceList.Count)
            {
                ResourceManager.Instance.GetAssetBundle(loadResourceList, false, (string[] _pathes) =>
                {
                    // Unity reports a destroyed object as null, so the setters are skipped for an
                    // icon destroyed during loading, while isLoading is still cleared.
                    if (this != null)
                    {
                        loadedAction();
                    }
                    isLoading = false;
                });
            }
        }


        /// <summary>
        /// ベース画像設定処理
        /// </summary>
        Action SetBaseImage(int _itemId)
        {
            // Returns a closure over the id that runs only after the bundle has loaded. If Reset
            // left the base alpha at 0, one is added to it, so (1, 1, 1, 0) becomes (1, 1, 1, 1).
            // This goes through SetIconColor with no parts, so only baseImage changes.
            return delegate ()
            {
                var sprite = ResourceManager.Instance.FetchItemIcon(_itemId);
                if (sprite != null)
                {
                    baseImage.sprite = sprite;

					// 表示されていない場合は色を設定し直す
					if (baseImage.color.a == 0) 
					{
						this.SetIconColor (baseImage.color + new Color (0, 0, 0, 1));
					}
                }
            };
        }

        // その他アイテムの場合はこっち
        IEnumerator InitializeCroutine(int _contentType, int _contentId, int _amount)
        {
            // This path serves content types and CONSUME items. One base image is always queued
            // and no frame sprite is loaded, and FRAME only turns frameImageBase on. It never
            // waits, and yield break only makes it usable as a coroutine.
            Action loadedAction = null;
            Dictionary<string, AssetType> loadResourceList = new Dictionary<string, AssetType>();

            // ベース画像の取得
            string baseImagePath = ResourceManager.GetOtherItemAssetPath(_contentType, _contentId);
            // GetOtherItemAssetPath must return a non-null path, since Dictionary.Add throws on a
            // null key.
            loadResourceList.Add(baseImagePath, AssetType.SPRITESHEET);
            loadedAction += SetBaseImage(_contentType, _contentId);

            // 所持数
            if (IsParts(DefineParts.AMOUNT, defineParts) && _amount > 1)
            {
                SetAmountText(_amount);
                amountText.gameObject.SetActive(true);
            }
            else
            {
                amountText.gameObject.SetActive(false);
            }

            if (IsParts(DefineParts.FRAME, defineParts))
            {
                frameImageBase.gameObject.SetActive(true);
            }
            else
            {
                frameImageBase.gameObject.SetActive(false);
            }

            if (0 < loadResourceList.Count)
            {
                ResourceManager.Instance.GetAssetBundle(loadResourceList, false, (string[] _pathes) =>
                {
                    if (this != null)
                    {
                        loadedAction();
                    }
                    isLoading = false;
                });
            }
            yield break;
        }

        /// <summary>
        /// ベース画像設定処理
        /// </summary>
        Action SetBaseImage(int _contentType, int _contentId)
        {
            // Works like the Item version but fetches the sprite by content type and id.
            return delegate ()
            {
                var sprite = ResourceManager.Instance.FetchOtherItemIcon(_contentType, _contentId);
                if (sprite != null)
                {
                    baseImage.sprite = sprite;

					// 表示されていない場合は色を設定し直す
                    if (baseImage.color.a == 0) {
						this.SetIconColor (baseImage.color + new Color (0, 0, 0, 1));
					}
                }
            };
        }

        /// <summary>
        /// フレーム設定処理
        /// </summary>
        Action SetFrame(int _grade, ItemConst.OrbCategory _orbCategory)
        {
            // Runs after loading and sets alpha to 1, because Reset made the frame transparent.
            return delegate ()
            {
                var sprite = ResourceManager.Instance.FetchOrbFrame(_grade, _orbCategory);
                if (sprite != null)
                {
                    frameImage.sprite = sprite;

                    // frameがdisableになっていたら表示する
                    frameImage.color = new Color(frameImage.color.r, frameImage.color.g, frameImage.color.b, 1);
                }
            };
        }
        
        /// <summary>
        /// アイコンの色を変更
        /// </summary>
        public void SetIconColor(Color _color, DefineParts _defParts = DefineParts.NONE)
        {
            // The color is kept in iconColor, and the frame gets it too only when _defParts
            // includes FRAME.
            iconColor = _color;
            this.DrawIconColor(_defParts);
        }

        /// <summary>
        /// 色設定
        /// </summary>
        private void DrawIconColor(DefineParts _defParts)
        {
            baseImage.color = iconColor;

            // パーツにあれば
            if (IsParts(DefineParts.FRAME, _defParts))
            {
                frameImage.color = iconColor;
            }
        }

        /// <summary>
        /// マテリアルの変更
        /// </summary>
        void ChangeMaterial(Material _material)
        {
            baseImage.material = _material;
            frameImage.material = _material;
        }

        /// <summary>
        /// アイコンをグレースケールに変更する
        /// </summary>
        public void ChangeGrayScale(bool _isGray)
        {
            if (disableMaterial == null)
            {
                // Loaded from Resources once and instantiated, then shared by every icon through
                // the static field.
                disableMaterial = Instantiate(Resources.Load<Material>("QuestBattle/GrayScale"));
            }

            if (_isGray)
            {
                ChangeMaterial(disableMaterial);
            }
            else
            {
                // A null material makes the images fall back to the default UI material.
                ChangeMaterial(null);
            }
        }

        /// <summary>
        /// 所持数を設定する
        /// </summary>
        public void SetAmountText(int _amount)
        {
            // Activates the text itself, so a direct call shows the number even where Initialize
            // hid it, for example for an amount of 1.
            if (!amountText.IsActive())
            {
                amountText.gameObject.SetActive(true);
            }
            amountText.text = _amount.ToString();
        }

        //プレス時処理
        public void OnPointerDown(PointerEventData eventData)
        {
            ChangePressedState(true);
        }

        //プレス解除時
        public void OnPointerUp(PointerEventData eventData)
        {
            // A release counts as a click only for a press this icon accepted, not after a long
            // press and not while dragging. The state is reset only after this check.
            if (isPressed && state != STATE.LONG_PRESS && !eventData.dragging)
            {
                CallClicked();
            }

            ChangePressedState(false);
        }

        //プレス位置外れたとき
        public void OnPointerExit(PointerEventData eventData)
        {
            ChangePressedState(false);
        }

        /// <summary>
        /// プレス状態変更
        /// </summary>
        private void ChangePressedState(bool _isPressed)
        {
            // Ignores repeated events, such as an exit after the release already cleared the
            // press.
            if (_isPressed == isPressed)
            {
                return;
            }

            // 反応するかどうかのチェック
            if (!IsClickAction())
            {
                // With no click action the press is not recorded, so the later release fires
                // nothing.
                return;
            }

            if (_isPressed)
            {
				// Shrinking is skipped while a tutorial is available, but the long-press timer
				// still starts.
				if (this.isChangeScale && !Tutorials.Tutorial.isAvailable) 
				{
					Vector3 scale = defaultScale;
					// Multiplies per axis, so a default of (2, 2, 1) becomes (1.9, 1.9, 1).
					scale.Scale(PRESSED_SCALE);
					gameObject.transform.localScale = scale;
				}
                SafetyStartCoroutine(PressCoroutine());
            }
            else
            {
				if (this.isChangeScale) 
				{
					gameObject.transform.localScale = defaultScale;
				}
                // Stops the long-press timer, so releasing or leaving before 0.6 seconds cancels
                // it.
                StopCoroutine();
                state = STATE.NONE;
            }

            isPressed = _isPressed;
        }

        /// <summary>
        /// Stops any tracked coroutine before starting the new one, so at most one press timer
        /// runs.
        /// </summary>
        protected void SafetyStartCoroutine(IEnumerator _coroutine)
        {
            StopCoroutine();
            coroutine = _coroutine;
            StartCoroutine(coroutine);
        }

        protected void StopCoroutine()
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }

        /// <summary>
        /// 長押し時処理
        /// </summary>
        IEnumerator PressCoroutine()
        {
            // This is how long a press must be held to count as a long press.
            yield return new WaitForSeconds(0.6f);

            // notifyLongPressed takes priority over the built-in popup; either way LONG_PRESS is
            // set, so the release is not a click.
            if (notifyLongPressed != null)
            {
                state = STATE.LONG_PRESS;
                notifyLongPressed(item);
            }
            else if (isPopup && item != null)
            {
                state = STATE.LONG_PRESS;
                // An active object named UIRoot must exist, since GameObject.Find returns null
                // otherwise.
                var UIRoot = GameObject.Find("UIRoot").transform;

                // Orb and core items get the orb popup, and every other item gets the general item
                // popup.
                if(item.category.Equals(ItemConst.Category.ORB_AND_CORE))
                {
                    StartCoroutine(ShowOrbPopupCoroutine(item));
                }
                else
                {
                    var popup = ItemInformationPopup.Show(570, 620);
                    popup.transform.SetParent(UIRoot.transform, false);

                    popup.SetContents(item, null);
                }                
            }
        }

        /// <summary>
        /// ポップアップを消す
        /// </summary>
        void HidePopup()
        {
            // Does nothing unless popups are on and itemPopup has been set.
            if (!isPopup) { return; }
            if (itemPopup != null)
            {
                itemPopup.SetActive(false);
            }
        }

        void CallClicked()
        {
            // Both callbacks may run for one click, the item callback first.
            if (notifyClicked != null)
            {
                notifyClicked(item);
            }
            if (notifyClickedIcon != null)
            {
                notifyClickedIcon(this);
            }
        }

        IEnumerator ShowOrbPopupCoroutine(Item _item)
        {
            // The loading indicator stays up until the popup reports isInitialized, which is
            // checked once per frame.
            LoadingManager.Instance.ShowLoading(1);

            var UIRoot = GameObject.Find("UIRoot").transform;

            OrbInformationPopup popup = OrbInformationPopup.Show(570, 620);
            popup.SetContents(_item);
            popup.transform.SetParent(UIRoot.transform, false);

            SoundPlayer.Instance.PlayButtonOK();

            while (!popup.isInitialized)
            {
                yield return null;
            }

            LoadingManager.Instance.HideLoading();
        }

        /// <summary>
        /// アイテムDropScale
        /// </summary>
        public void EnableChangeScale(bool _bool)
        {
            // When false, presses neither shrink the icon nor restore its scale.
            this.isChangeScale = _bool;
		}

    }
}
