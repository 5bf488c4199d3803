/*
 * Builds the small equipment tile. Initialize takes an Equipment and a DefineParts bit mask, turns
 * on or fills only the requested parts, and gathers every sprite sheet that is not yet loaded into
 * one request; that request's callback runs the queued setter actions. Pointer handlers turn a
 * press into a tap or, after 0.6 seconds, a long press, and route it to clickAction, notifyClicked
 * or longPressAction. isPressed, state and coroutine are shared between the handlers and the press
 * coroutine. The mask, disable, selection and sell-price methods change overlays after Initialize,
 * and ShowMaskTop and HideMaskTop also gate clickAction through enableClick.
 */
namespace Saga
{
	using System.Collections;
	using System.Collections.Generic;
	using Tutorials;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class EquipmentIcon : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler
	{
		/// <summary>
		/// Bit flags naming the tile parts to show. Initialize tests each one with IsParts, so a
		/// combined value such as BASIC_ICON turns on several parts at once.
		/// </summary>
		public enum DefineParts
		{
			NONE				= 0,
			FRAME				= 1 << 0,
			ICON				= 1 << 1,
			STARS				= 1 << 2,
			LEVEL				= 1 << 3,
			PRICE				= 1 << 4,
			FAVORITE			= 1 << 5,
			CHARACTER			= 1 << 6,
			SKILL				= 1 << 7,
			COUNT				= 1 << 8,
			NEW					= 1 << 9,

			SIMPLE_ICON			= FRAME | ICON | STARS,
			SIMPLE_LEVEL_ICON	= SIMPLE_ICON | LEVEL,
			BASIC_ICON			= FRAME | ICON | STARS | LEVEL | FAVORITE | CHARACTER |	NEW,
			SELL_ICON			= FRAME | ICON | STARS | LEVEL | PRICE | FAVORITE | CHARACTER | NEW,
			/// <summary>
			/// (1 &lt;&lt; 16) - 1 sets the low 16 bits, so ALL matches every single flag above.
			/// </summary>
			ALL					= (1 << 16) - 1
		}

		public delegate void NotifyClicked(Equipment _equipment);

		/// <summary>
		/// LONG_PRESS is set once the press coroutine fires, and it makes the following pointer-up
		/// skip the tap.
		/// </summary>
		protected enum STATE
		{
			NONE,
			LONG_PRESS
		}

		/// <summary>
		/// Anchored y of the level text when the sell price row is shown (HIGH) or hidden (LOW);
		/// see EnableSellPrice.
		/// </summary>
		private const int POSIOTION_TEXT_LEVEL_HIGH = 53;
		private const int POSIOTION_TEXT_LEVEL_LOW = 30;

		/// <summary>
		/// True only between a press and its release or exit, and only while at least one click or
		/// long-press handler is registered.
		/// </summary>
		protected bool isPressed = false;
		/// <summary>
		/// The press coroutine currently running, kept so that a new press or a release can stop
		/// it.
		/// </summary>
		protected IEnumerator coroutine;


		[SerializeField] protected Image imageBase;
		[SerializeField] protected Image imageIcon;
		[SerializeField] protected GameObject iconFavorite;
		[SerializeField] protected GameObject iconNew;
		[SerializeField] protected GameObject equip = null;
		[SerializeField] protected StyledText textLevel;
		[SerializeField] protected Text textSelectNum = null;
		[SerializeField] protected Text textSellPrice = null;
		[SerializeField] protected GameObject goMaskTop;
		[SerializeField] protected Text textMaskTopLabel;
		[SerializeField] protected GameObject stateDisable = null;
		[SerializeField] protected Image imageStar;
		[SerializeField] protected Transform trnToken;

		protected STATE state = STATE.NONE;

		/// <summary>
		/// Cleared by ShowMaskTop unless told otherwise; while it is false, CallClicked skips
		/// clickAction.
		/// </summary>
		protected bool enableClick = true;
		private bool isChangeScale = true;
		private static Vector3 DEFAULT_SCALE = Vector3.one;
		/// <summary>
		/// Multiplied with DEFAULT_SCALE on press, which gives (0.95, 0.95, 1) as the pressed
		/// localScale.
		/// </summary>
		private static Vector3 PRESSED_SCALE = new Vector3( 0.95f, 0.95f, 1.00f );

		public Equipment data { get; private set; }
		public bool isEquiped { get { return data.equippedCharacterId != 0; } }
		public int equipmentType { get { return data.equipmentType; } }
		public NotifyClicked notifyClicked{ protected get; set; }
		public UnityAction<EquipmentIcon, Equipment> clickAction { get; protected set; }
		public UnityAction<EquipmentIcon, Equipment> longPressAction { get; protected set; }
		/// <summary>
		/// True from the start of Initialize until its load callback runs, or cleared at once when
		/// nothing needs loading.
		/// </summary>
		public bool isLoading { get; protected set; }

		ItemIcon medalIcon = null;

		//--------------------------------------------------------
		/**
		 * 字義通り。
		 */
		private bool IsParts(DefineParts _part1, DefineParts _part2)
		{
			// True when the two masks share any bit. For example, IsParts(LEVEL, SIMPLE_ICON) is
			// false, while IsParts(LEVEL, SIMPLE_LEVEL_ICON) is true.
			return (_part1 & _part2) != 0;
		}
		/**
		 * 初期化処理。
		 */
		public void Initialize(Equipment _data, DefineParts _defParts = DefineParts.BASIC_ICON, bool _isPopup = true)
		{
			// Resets the mask overlay and enableClick, so a reused tile starts unmasked and
			// clickable.
			HideMaskTop();
			data = _data;
			enableClick = true;
			isLoading = true;

			//複数処理することを見越して「アクションの追加」で
			System.Action action = null;

			// Hides the three images with alpha 0 until their sprites are assigned. SetIcon, the
			// action from SetStar and SetFrame set alpha back to 1, so an image whose part is not
			// requested stays invisible.
			imageIcon.color = new Color(1, 1, 1, 0);
			imageStar.color = new Color(1, 1, 1, 0);
			imageBase.color = new Color(1, 1, 1, 0);
			// Paths to load, keyed so the same path is never added twice. If this stays empty,
			// LoadResoucesAfterAction finishes at once.
			Dictionary<string, AssetType> loadResourceList = new Dictionary<string, AssetType>();

			if (IsParts(DefineParts.ICON, _defParts))
			{
				var assetPath = ResourceManager.GetItemAssetPath(data.equipmentId);
				// A sheet that is already loaded is applied now. Otherwise its path is queued and
				// the setter is appended to the multicast action, which runs once all queued paths
				// have arrived.
				if (Singleton<ResourceManager>.Instance.GetLoadingState(assetPath) == Frog.AssetBundles.AssetBundleManager.LoadingState.LOADED)
				{
					this.SetIcon(data.equipmentId);
				}
				else
				{
					if (!loadResourceList.ContainsKey(assetPath))
					{
						loadResourceList.Add(assetPath, AssetType.SPRITESHEET);
					}
					action += SetIconAction(data.equipmentId);
				}
			}

			// Exact match only. A mask of ICON alone hides every other child and skips the
			// remaining parts, while ICON combined with other flags goes on to the steps below.
			if (_defParts == DefineParts.ICON)
			{
				foreach (Transform trn in transform)
				{
					if (trn.gameObject == imageIcon.gameObject)
					{
						continue;
					}

					trn.gameObject.SetActive(false);
				}

				LoadResoucesAfterAction(loadResourceList, action);

				return;
			}


			// Unlike the icon and the frame, the star path is always queued and its setter always
			// deferred, even when the sheet is already loaded.
			if (IsParts(DefineParts.STARS, _defParts))
			{
				var assetPath = data.GetStarPath();
				if (!loadResourceList.ContainsKey(assetPath))
				{
					loadResourceList.Add(assetPath, AssetType.SPRITESHEET);
				}
				action += SetStar(data.star);
			}
			if (IsParts(DefineParts.FRAME, _defParts))
			{
				var assetPath = ResourceManager.GetEquipmentFrameAssetPath();
				if (Singleton<ResourceManager>.Instance.GetLoadingState(assetPath) == Frog.AssetBundles.AssetBundleManager.LoadingState.LOADED)
				{
					this.SetFrame(data.equipmentType, data.star);
				}
				else
				{
					if (!loadResourceList.ContainsKey(assetPath))
					{
						loadResourceList.Add(assetPath, AssetType.SPRITESHEET);
					}
					action += SetFrameAction(data.equipmentType, data.star);
				}
			}
			if (IsParts(DefineParts.CHARACTER, _defParts))
			{
				if (data.equippedCharacterId != 0)
				{
					equip.SetActive(true);
					// Old character icons are destroyed before a new one is added, so a reused
					// tile does not stack them; Unity completes these Destroy calls at the end of
					// the frame.
					foreach (Transform trn in equip.transform)
					{
						Destroy(trn.gameObject);
					}

					CharacterRawIcon ci =
						CharacterHelper.CreateIcon(
							GameManager.Instance.charactersHolder.Get(data.equippedCharacterId),
							CharacterRawIcon.DefineParts.BATTLE_ICON
					);
					ci.ChangeScale(1.4f);
					ci.transform.SetParent(equip.transform, false);
					ci.transform.localPosition = new Vector2(0, 0);
				}
				else
				{
					equip.SetActive(false);
				}
			}
			else
			{
				equip.SetActive(false);
			}

			//売却金額表記
			textSellPrice.text = data.convertTokenAmount.ToString();

			// The token icon is created once per tile, scaled to 0.3 under trnToken, and reused
			// when the tile is initialized again.
			if (medalIcon == null)
			{
				medalIcon = ItemHelper.CreateIcon(5, 5002, 0, ItemIcon.DefineParts.NONE);
				medalIcon.ChangeScale(0.3f);
				medalIcon.transform.SetParent(trnToken, false);
			}

			if (IsParts(DefineParts.LEVEL, _defParts))
			{
				// The "{0}" in the localized "lv_with_param" text is replaced with the current
				// level. The text turns red at maxLevel and navy below it.
				textLevel.text = I18n.Instance.t("lv_with_param", string.Empty).Replace("{0}", data.level.ToString());
				textLevel.SetColor(data.level == data.maxLevel ? StyledText.COLORS.RED : StyledText.COLORS.NAVY);
			}
			else
			{
				textLevel.text = string.Empty;
			}

			// NEW and FAVORITE are switched off explicitly when not requested, so a reused tile
			// does not keep them from its previous equipment.
			if (IsParts(DefineParts.NEW, _defParts))
			{
				iconNew.SetActive(data.isNew);
			}
			else
			{
				iconNew.SetActive(false);
			}

			if (IsParts(DefineParts.FAVORITE, _defParts))
			{
				this.SetFavoriteStatus(data.favorite);
			}
			else
			{
				iconFavorite.SetActive(false);
			}

			// Runs the queued setters after loading; with no queued paths, isLoading is simply
			// cleared.
			this.LoadResoucesAfterAction(loadResourceList, action);            
		}

		private void LoadResoucesAfterAction(Dictionary<string, AssetType> _loadResourceList, System.Action _loadedAction)
		{
			if (_loadResourceList.Count == 0)
			{
				this.isLoading = false;
				return;
			}

			// The id is captured now so that, if the tile is initialized again with other
			// equipment before the load finishes, the stale setters are skipped.
			var myId = data.id;
			Singleton<ResourceManager>.Instance.GetAssetBundle(_loadResourceList, false, (string[] _pathes) =>
			{
				// Unity's overloaded null check makes this false for a destroyed tile, so the
				// setters never touch destroyed images; isLoading is cleared in either case.
				if (this != null && this.gameObject != null && this.data.id== myId)
				{
					//リソースが揃ったアクション
					_loadedAction();
				}
				this.isLoading = false;
			});
		}
		/**
		 * アイコン画像のロード完了時にセットするアクション。
		 */
		private System.Action SetIconAction(int _id)
		{
			return () =>
			{
				SetIcon(_id);
			};
		}

		//--------------------------------------------------------

		/**
		 * スケール換算。
		 */
		public void ChangeScale(Vector3 _scale)
		{
			// Sets an absolute localScale. A press with scale changes enabled overwrites it with
			// the pressed scale and resets it to Vector3.one on release.
			transform.localScale = _scale;
		}
		/**
		 * スケール換算。
		 */
		public void ChangeScale(float _scale)
		{
			ChangeScale(new Vector3(_scale, _scale, _scale));
		}
		/**
		 * 入力サイズとデフォルトのサイズの比でスケール換算。
		 */
		public void ChangeSize(Vector2 _toSize)
		{
			RectTransform beforeRct = transform.GetComponent<RectTransform>();

			// Scale is the target size over the current sizeDelta. For a sizeDelta of 100 x 100
			// and a _toSize of 150 x 50, the scale becomes (1.5, 0.5, 1). A zero sizeDelta
			// component gives an infinite or NaN scale.
			ChangeScale(new Vector3(_toSize.x / beforeRct.sizeDelta.x, _toSize.y / beforeRct.sizeDelta.y, 1));
		}
		//--------------------------------------------------------
		/**
		 * アイコンセット。
		 */
		private void SetIcon(int _id)
		{
			if (imageIcon != null)
			{
				// Fetches from the loaded sheet, so this is reached only after the path is loaded,
				// either directly or through the load callback.
				imageIcon.sprite = Singleton<ResourceManager>.Instance.FetchItemIcon(_id);
				imageIcon.color = new Color(1, 1, 1, 1);
			}
		}
		/**
		 * 星セット。
		 */
		private System.Action SetStar(int _star)
		{
			// Returned as an action because Initialize always queues the star sheet and applies
			// the star only after loading.
			return () =>
			{
				imageStar.sprite = Singleton<ResourceManager>.Instance.FetchCharacterStar(_star);
				imageStar.color = new Color(1, 1, 1, 1);
			};
		}
		/**
		 * フレームセット。
		 */
		private void SetFrame(int _type, int _star)
		{
			if (imageBase != null)
			{
				imageBase.sprite = Singleton<ResourceManager>.Instance.FetchEquipmentFrame(_type, _star);
				imageBase.color = new Color(1, 1, 1, 1);
			}
		}
		/**
		 * フレーム画像のロード完了時にセットするアクション。
		 */
		private System.Action SetFrameAction(int _type, int _star)
		{
			return () =>
			{
				SetFrame(_type, _star);
			};
		}
		//--------------------------------------------------------

		/**
		 * イベントトリガー：onPointerDown
		 */
		public void OnPointerDown(PointerEventData eventData)
		{
			ChangePressedState(true);
		}

		/**
		 * イベントトリガー：onPointerUp
		 */
		public void OnPointerUp(PointerEventData eventData)
		{
			// A tap needs a tracked press, no long press during it, and no drag.
			if (isPressed && state != STATE.LONG_PRESS && !eventData.dragging)
			{
				CallClicked();
			}

			//タップモーション発動のため、状態の変更より前にチュートリアルの判定を行う
			if (Saga.Tutorials.Tutorial.isAvailable && !isPressed
				 && eventData.hovered.IndexOf(gameObject) != -1)
			{
				// During a tutorial, a release over this object counts as a tap even when no press
				// was tracked, for example after an exit or when no handler was registered at
				// press time.
				CallClicked();
			}

			// The reset comes last because both checks above read isPressed and state, which
			// ChangePressedState(false) clears.
			ChangePressedState(false);
		}

		/**
		 * イベントトリガー：onPointerExit
		 */
		public void OnPointerExit(PointerEventData eventData)
		{
			// Leaving the tile cancels the press and stops the long-press timer, so the later
			// pointer-up gives no tap outside the tutorial case.
			ChangePressedState(false);
		}

		/**
		 * アイコン押下及び開放時の処理、変更。 
		 */
		private void ChangePressedState(bool _isPressed)
		{
			// Repeated down or up events for the same state do nothing, so the coroutine is not
			// restarted.
			if (_isPressed == isPressed)
			{
				return;
			}

			// ボタン押下
			if (notifyClicked != null || longPressAction != null || clickAction != null)
			{
				// イベント登録有り
				if (_isPressed)
				{
					// Pressed
					if (isChangeScale && !Tutorial.isAvailable)
					{
						// The shrink is skipped during a tutorial, but the release branch still
						// resets the scale to DEFAULT_SCALE.
						var s = DEFAULT_SCALE;
						s.Scale(PRESSED_SCALE);
						gameObject.transform.localScale = s;
					}
					// Starts the 0.6-second long-press timer, replacing any earlier one.
					SafetyStartCoroutine(this.PressCoroutine());
				}
				else
				{
					// !Pressed
					if (isChangeScale)
					{
						gameObject.transform.localScale = DEFAULT_SCALE;
					}
					StopCoroutine();
					state = STATE.NONE;
				}

				// Set only inside the handler check, so with no handlers registered isPressed
				// stays false and presses are ignored.
				isPressed = _isPressed;
			}
		}

		//--------------------------------------------------------

		/**
		 * コルーチンセーフスタートとコルーチン確認機能付き。
		 */
		protected void SafetyStartCoroutine(IEnumerator _coroutine)
		{
			// Stopping first keeps at most one tracked press coroutine running.
			StopCoroutine();
			this.coroutine = _coroutine;
			this.StartCoroutine(this.coroutine);
		}

		/**
		 * コルーチンがセットされていれば停止する。
		 */
		protected void StopCoroutine()
		{
			if (coroutine != null)
			{
				this.StopCoroutine(coroutine);
			}
		}

		/**
		 * コルーチン
		 */
		private IEnumerator PressCoroutine()
		{

			// In a tutorial the coroutine ends at once, so no long press can fire and taps are
			// left to OnPointerUp.
			if (Tutorial.isAvailable)
			{
				yield break;
			}

			yield return new WaitForSeconds(0.6f);

			// Reached only if the press lasted 0.6 seconds without a release or exit, since both
			// of those stop this coroutine.
			CallLongPressed();

		}

		//押下時限定イベント用

		/**
		 * ノーティファイ。
		 */
		public void CallClicked()
		{
			// clickAction is used when it is set and enableClick is true. When the mask has
			// disabled clicks, or no clickAction is set, notifyClicked is called instead if
			// present.
			if ((clickAction != null) && (enableClick))
			{
				clickAction(this, this.data);
			}
			else if (this.notifyClicked != null)
			{
				this.notifyClicked(this.data);
			}
		}

		/**
		 * 長押しノーティファイ。
		 */
		private void CallLongPressed()
		{
			// The state is set even with no longPressAction, so a hold of 0.6 seconds never ends
			// in a tap.
			state = STATE.LONG_PRESS;
			if (longPressAction != null)
			{
				longPressAction(this, this.data);
			}
		}

		/**
		 * アシスト選択モードで使用する。
		 */
		public void ShowSelectIcon(int _num)
		{
			this.textSelectNum.text = _num.ToString();
			// Toggles the parent of textSelectNum, which carries the selection badge as a whole.
			this.textSelectNum.transform.parent.gameObject.SetActive(true);
		}
		/**
		 * アシスト選択モードで使用する。
		 */
		public void HideSelectIcon()
		{
			this.textSelectNum.transform.parent.gameObject.SetActive(false);
		}
		/**
		 * アシスト選択モードで使用する。
		 */
		public void EnableSellPrice(bool _bool)
		{
			// Acts only when visibility actually changes. It moves the level text up to y 53 when
			// the price shows and down to 30 when it hides, keeping its x.
			if (_bool != this.textSellPrice.transform.parent.gameObject.activeSelf)
			{
				this.textSellPrice.transform.parent.gameObject.SetActive(_bool);
				this.textLevel.transform.GetComponent<RectTransform>().anchoredPosition = _bool ? new Vector2(this.textLevel.transform.localPosition.x, POSIOTION_TEXT_LEVEL_HIGH) : new Vector2(this.textLevel.transform.localPosition.x, POSIOTION_TEXT_LEVEL_LOW);
			}
		}

		/**
		 * 強化の素材に使用できるか。
		 */
		public void SetStateEnhanceTarget(bool _bool)
		{
			if (_bool)
			{
				// The label comes from the "blacksmith" localization group; showing it also blocks
				// clickAction until HideMaskTop.
				ShowMaskTop(I18n.Instance.t("enhance_target", "blacksmith"));
			}
			else
			{
				HideMaskTop();
			}
		}
		/**
		 * 進化の素材に使用できるか。
		 */
		public void SetStateEvolutionTarget(bool _bool)
		{
			if (_bool)
			{
				ShowMaskTop(I18n.Instance.t("evolution_target", "blacksmith"));
			}
			else
			{
				HideMaskTop();
			}
		}
		/**
		 * 強化の素材専用。
		 */
		public void SetStateEnhanceOnly(bool _bool)
		{
			if (_bool)
			{
				ShowMaskTop(I18n.Instance.t("enhance_only", "blacksmith"));
			}
			else
			{
				HideMaskTop();
			}
		}
		/**
		 * 進化の素材専用。
		 */
		public void SetStateEvolutionOnly(bool _bool)
		{
			if (_bool)
			{
				ShowMaskTop(I18n.Instance.t("evolution_only", "blacksmith"));
			}
			else
			{
				HideMaskTop();
			}
		}
		/**
		 * スキルの素材専用。
		 */
		public void SetStateSkillOnly(bool _bool)
		{
			if (_bool)
			{
				ShowMaskTop(I18n.Instance.t("skill_only", "blacksmith"));
			}
			else
			{
				HideMaskTop();
			}
		}

		/**
		 * 所持数不足状態。
		 */
		public void SetStateMaterialNotEnough(bool _bool)
		{
			if (_bool)
			{
				// Besides the mask, this hides the favorite mark and the level text. The false
				// branch only removes the mask, so those two stay hidden until they are set again.
				this.SetFavoriteStatus(false);
				textLevel.gameObject.SetActive(false);
				ShowMaskTop(I18n.Instance.t("material_not_enough", string.Empty));
			}
			else
			{
				HideMaskTop();
			}
		}
		/**
		 * 非活性状態。
		 */
		public void SetStateDisable(bool _bool)
		{
			// The disable overlay shows only when the mask does not, so call this after the mask
			// methods for it to reflect both.
			this.stateDisable.SetActive(_bool && !this.goMaskTop.activeSelf);
		}

		public void SetClickAction(UnityAction<EquipmentIcon, Equipment> _action)
		{
			clickAction = _action;
		}

		public void SetLongPressAction(UnityAction<EquipmentIcon, Equipment> _action)
		{
			longPressAction = _action;
		}

		/**
		 * 選択不可の表示。
		 */
		public void ShowMaskTop(string _string = "", bool _enableClick = false)
		{
			// By default this blocks clickAction; pass true to keep the tile tappable under the
			// label.
			textMaskTopLabel.text = _string;
			goMaskTop.SetActive(true);
			enableClick = _enableClick;
		}
		/**
		 * 選択不可の表示、非表示。
		 */
		public void HideMaskTop()
		{
			goMaskTop.SetActive(false);

			// Restores taps for clickAction in every case, including after ShowMaskTop(…, true).
			enableClick = true;
		}

		/**
		 * お気に入りマークの表示切替。
		 */
		public void SetFavoriteStatus(bool _bool)
		{
			iconFavorite.SetActive(_bool);
		}

		/**
		 * スケールを変更しない。
		 */
		public void EnableChangeScale(bool _bool){ isChangeScale = _bool; }
		


		void OnDrawGizmos()
		{
			//■for debug
			if (data == null) { return; }
			if (data.skill == null) { return; }
		}
	}
}
