/// <summary>
/// Character icon. イベントハンドラ付きキャラのアイコン.
/// </summary>
namespace Saga
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Adds press handling to the raw icon: a shrink while pressed, an optional popup, a click on
    /// release and a long-press action.
    /// </summary>
    public class CharacterIcon : CharacterRawIcon,
        IPointerDownHandler, IPointerExitHandler, IPointerUpHandler
    {
        public delegate void NotifyClicked(Character _chara);

        /// <summary>
        /// Multiplied component-wise into defaultScale while pressed, so a default of (2,2,1)
        /// becomes (1.9,1.9,1).
        /// </summary>
        private static readonly Vector3 pressedScale = new Vector3(0.95f, 0.95f, 1f);
        /// <summary>
        /// Static, so the popup prefab is loaded once and shared by all icons.
        /// </summary>
        private static GameObject defaultCharaPopupPrefab = null;

        /// <summary>
        /// クリックされたときのコールバック.
        /// </summary>
        public NotifyClicked notifyClicked { protected get; set; }


        /// <summary>
        /// showPopupにtrueを指定するとプレス時にアイテムポップアップを表示するので注意.
        /// </summary>
        public void Initialize(Character _chara, DefineParts _defParts, bool _isPopup)
        {
            // Runs the base setup first; isPopup only decides whether a press shows the popup.
            Initialize(_chara, _defParts);
            this.isPopup = _isPopup;
        }

        //////////////////////////////////////////////////////////////////////
        // IPointerDownHandler

        /// <summary>
        /// イベント登録必要. CharacterAbility で呼び出してはダメ.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
			// Resets per press so the long-press action can fire again on a later hold.
			this.longPressTimer = 0;
			this.longPressExecuted = false;

            // During a tutorial the long-press action is cleared for good, so a hold ends as a
            // normal click.
            if (Saga.Tutorials.Tutorial.isAvailable) { this.longPressedAction = null; }
            
            ChangePressedState(true);
        }

        //////////////////////////////////////////////////////////////////////
        // IPointerUpHandler

        /// <summary>
        /// イベント登録必要. CharacterAbility で呼び出してはダメ.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            // A release clicks only if the icon is still pressed (an exit clears that state), no
            // drag is under way, and the long press has not fired.
            if (this.isPressed
				&& !eventData.dragging
				&& this.longPressExecuted == false)
            {
				CallClicked();
			}

            ChangePressedState(false);
        }

        //////////////////////////////////////////////////////////////////////
        // IPointerExitHandler

        /// <summary>
        /// イベント登録必要. CharacterAbility で呼び出してはダメ.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            ChangePressedState(false);
        }

		private bool isPressed = false;
		private bool isPopup = false;
		private GameObject charaPopup = null;

		private float longPressTimer;
		private bool longPressExecuted;
		public Action<CharacterIcon> longPressedAction;

		/// <summary>
		/// Adds up hold time while pressed and fires the long-press action once, after 0.6 seconds.
		/// </summary>
		void Update()
		{
			if(this.isPressed == false
				|| this.longPressedAction == null
				|| this.longPressExecuted)
			{
				return;
			}
			this.longPressTimer += Time.deltaTime;
			if(0.6f <= this.longPressTimer)
			{
				this.longPressedAction.Invoke(this);
				this.longPressExecuted = true;
			}
		}

		/// <summary>
		/// Acts only on an actual change, so repeated exits or releases do not reset the scale or
		/// the popup twice.
		/// </summary>
		void ChangePressedState(bool _isPressed)
        {
            if (_isPressed != isPressed)
            {
                if (_isPressed)
                {
                    this.ShowPopup();
                    // Tutorials skip the shrink.
                    if (!Saga.Tutorials.Tutorial.isAvailable)
                    {
                        // Scale On
                        var transScale = defaultScale;
                        transScale.Scale(pressedScale);
                        this.gameObject.transform.localScale = transScale;
                    }
                }
                else
                {
                    // Scale Off
                    this.gameObject.transform.localScale = defaultScale;

                    this.HidePopup();
                }

                isPressed = _isPressed;
            }
        }

        void ShowPopup()
        {
            if (!isPopup)
            {
                return;
            }

            // Set the default itemPopup prefab.
            if (defaultCharaPopupPrefab == null)
            {
                defaultCharaPopupPrefab = Resources.Load<GameObject>("UI/Common/ItemPopup");
            }

            // Create the popup.
            if (charaPopup == null)
            {
                                
                // Parenting the new popup to the icon at scale one places it relative to the icon.
                // The second SetParent keeps its world position while moving it under UIRoot, and
                // then the icon's scale is restored.
                charaPopup = Instantiate(defaultCharaPopupPrefab);
				transform.localScale = Vector3.one;
				charaPopup.transform.SetParent(transform, false);
				charaPopup.transform.SetParent(GameObject.Find("UIRoot").transform);
				transform.localScale = defaultScale;
            }

            // Show the popup.
            charaPopup.SetActive(true);
            ItemPopup itemPopup = charaPopup.GetComponent<ItemPopup>();
            if (itemPopup != null)
            {
                itemPopup.itemName = character.characterName;

                itemPopup.amount = character.level.ToString();
            }
        }

        void HidePopup()
        {
            if (!isPopup)
            {
                return;
            }

            if (charaPopup != null)
            {
                charaPopup.SetActive(false);
            }
        }

		/// <summary>
		/// The popup lives under UIRoot rather than under the icon, so it has to be destroyed here
		/// explicitly.
		/// </summary>
		void OnDestroy()
		{
			if (charaPopup != null)
			{
				Destroy(charaPopup);
				charaPopup = null;
			}
		}

		void CallClicked()
        {
            if (notifyClicked != null) { notifyClicked(character); }
        }
    }
}
