/*
 * Shows a large equipment picture by giving the image its own copy of baseMaterial. Once the main
 * and mask textures are loaded, it writes them into that copy's _MainTex and _MaskTex slots,
 * keeping the object inactive while loading. Pointer handlers turn a press into a tap or, after
 * 0.6 seconds, a long press, using isPressed, state and the tracked coroutine, and route it to
 * clickAction or longPressAction.
 */
namespace Saga
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class EquipmentLargeIcon : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler
	{
		/// <summary>
		/// NONE is the only member, so IsParts returns false for any value of this type.
		/// </summary>
		public enum DefineParts
		{
			NONE				= 0 << 0,
		}


		protected enum STATE
		{
			NONE,
			LONG_PRESS
		}

		private const int POSIOTION_TEXT_LEVEL_HIGH = -4;
		private const int POSIOTION_TEXT_LEVEL_LOW = -34;

		protected bool isPressed = false;
		protected IEnumerator coroutine;


		[SerializeField] protected Image imageIcon;
		[SerializeField] protected Material baseMaterial;

		protected STATE state = STATE.NONE;

		protected bool enableClick = true;

		public Equipment data { get; private set; }
		public bool isEquiped { get { return data.equippedCharacterId != 0; } }
		public int equipmentType { get { return data.equipmentType; } }
		public UnityAction<EquipmentLargeIcon, Equipment> clickAction { get; protected set; }
		public UnityAction<EquipmentLargeIcon, Equipment> longPressAction { get; protected set; }
		public bool isLoading { get; protected set; }
		/// <summary>
		/// Initialize replaces the serialized value with this object's own Animator.
		/// </summary>
		[field: SerializeField] public Animator animator{ get; protected set; }
		//--------------------------------------------------------
		/**
		 * 字義通り。
		 */
		private bool IsParts(DefineParts _part1, DefineParts _part2)
		{
			return (_part1 & _part2) != 0;
		}
		/**
		 * 初期化処理。
		 */
		public void Initialize(Equipment _data, DefineParts _defParts = DefineParts.NONE, bool _isPopup = false)
		{
			data = _data;
			enableClick = true;
			isLoading = true;
			animator = GetComponent<Animator>();

			// With no baseMaterial, nothing is loaded and isLoading stays true.
			if (baseMaterial == null)
			{
				return;
			}

			var strPathMain = ResourceManager.GetLargeItemAssetBasePath(data.equipmentId);
			var strPathMask = ResourceManager.GetLargeItemAssetMaskPath(data.equipmentId);


			Dictionary<string, AssetType> loadResourceList = new Dictionary<string, AssetType>();
			loadResourceList.Add(strPathMain, AssetType.COMMON);
			loadResourceList.Add(strPathMask, AssetType.COMMON);

			//リソースセット
			imageIcon.material = Instantiate(baseMaterial);

			// Hidden until both textures are set on the material copy made above. Because the copy
			// belongs to this image alone, its textures do not reach other images that share
			// baseMaterial.
			gameObject.SetActive(false);

			Singleton<ResourceManager>.Instance.GetAssetBundle(loadResourceList, false, (string[] _pathes) =>
			{
				// A destroyed icon fails Unity's overloaded null check, so the callback returns
				// without touching it, and isLoading then stays true.
				if (this == null || this.gameObject == null)
				{
					return;
				}

				// Both paths are fetched as Texture assets from the finished request and bound by
				// shader property id.
				imageIcon.material.SetTexture(Shader.PropertyToID("_MainTex"), Singleton<ResourceManager>.Instance.Fetch<Texture>(strPathMain));
				imageIcon.material.SetTexture(Shader.PropertyToID("_MaskTex"), Singleton<ResourceManager>.Instance.Fetch<Texture>(strPathMask));

				gameObject.SetActive(true);

				this.isLoading = false;
			});

		}

		

		//--------------------------------------------------------

		/**
		 * スケール換算。
		 */
		public void ChangeScale(Vector3 _scale)
		{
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
				imageIcon.sprite = Singleton<ResourceManager>.Instance.FetchItemIcon(_id);
			}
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

			ChangePressedState(false);
		}

		/**
		 * イベントトリガー：onPointerExit
		 */
		public void OnPointerExit(PointerEventData eventData)
		{
			ChangePressedState(false);
		}

		/**
		 * アイコン押下及び開放時の処理、変更。 
		 */
		private void ChangePressedState(bool _isPressed)
		{
			if (_isPressed == isPressed)
			{
				return;
			}

			// ボタン押下
			if (_isPressed)
			{
				// Pressed
				SafetyStartCoroutine(this.PressCoroutine());
			}
			else
			{
				// !Pressed
				StopCoroutine();
				state = STATE.NONE;
			}

			// Unlike EquipmentIcon, presses are tracked even with no registered handler, and the
			// scale is never changed.
			isPressed = _isPressed;
		}

		//--------------------------------------------------------

		/**
		 * コルーチンセーフスタートとコルーチン確認機能付き。
		 */
		protected void SafetyStartCoroutine(IEnumerator _coroutine)
		{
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
			// 判定時間
			yield return new WaitForSeconds(0.6f);


			// Sets LONG_PRESS even with no longPressAction, so a hold of 0.6 seconds always
			// cancels the tap.
			CallLongPressed();

		}

		//押下時限定イベント用

		/**
		 * ノーティファイ。
		 */
		private void CallClicked()
		{
			// Only clickAction is notified, gated by enableClick, which Initialize sets to true.
			if ((clickAction != null) && (enableClick))
			{
				clickAction(this, this.data);
			}
		}

		/**
		 * 長押しノーティファイ。
		 */
		private void CallLongPressed()
		{
			state = STATE.LONG_PRESS;
			if (longPressAction != null)
			{
				longPressAction(this, this.data);
			}
		}


		public void SetClickAction(UnityAction<EquipmentLargeIcon, Equipment> _action)
		{
			clickAction = _action;
		}

		public void SetLongPressAction(UnityAction<EquipmentLargeIcon, Equipment> _action)
		{
			longPressAction = _action;
		}


	}
}
