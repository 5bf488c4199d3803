using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// A player's avatar: the face (a character face, icon id = character id * 100 + display
	/// level, as AvatarListGenerator.AvatarFaceData.uniqueId) inside a frame. A tap runs the click
	/// action; holding it for LONG_PRESS_SECONDS runs the long-press action instead.
	/// </summary>
	public class AvatarIcon : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
	{
		private const float LONG_PRESS_SECONDS = 0.5f;

		[SerializeField] private Image faceImage = null;
		[SerializeField] private Image frameImage = null;
		[SerializeField] private Sprite[] frameSprites = null;
		[SerializeField] private GameObject npcMark = null;
		[SerializeField] private Button button = null;

		public int iconId { get; private set; }
		public int iconFrameId { get; private set; }
		public int playerId { get; private set; }

		private UnityAction<AvatarIcon> clickAction = null;
		private UnityAction<AvatarIcon> longPressedAction = null;
		private bool isPressing = false;
		private bool isLongPressed = false;
		private float pressTime = 0f;

		private void Awake()
		{
			if (this.button != null)
			{
				this.button.onClick.AddListener(this.OnClick);
			}
		}

		public void Initialize(int _iconId, int _iconFrameId, int _playerId)
		{
			this.playerId = _playerId;
			this.SetFaceImage(_iconId);
			this.SetFrameImage(_iconFrameId);
			this.SetNPC(false);
		}

		public void SetClickAction(UnityAction<AvatarIcon> _action)
		{
			this.clickAction = _action;
		}

		public void SetLongPressedAction(UnityAction<AvatarIcon> _action)
		{
			this.longPressedAction = _action;
		}

		/// <summary>Shows the face of the character the icon id names.</summary>
		public void SetFaceImage(int _iconId)
		{
			this.iconId = _iconId;
			int characterId = _iconId / 100;
			int displayLevel = Mathf.Max(1, _iconId % 100);
			if (this.faceImage == null || characterId <= 0)
			{
				return;
			}

			string path = Character.GetIconPath(characterId, displayLevel);
			if (ResourceManager.Instance.GetLoadingState(path) == Frog.AssetBundles.AssetBundleManager.LoadingState.LOADED)
			{
				this.faceImage.sprite = ResourceManager.Instance.FetchCharacterIcon(characterId, displayLevel);
				return;
			}
			int requested = _iconId;
			ResourceManager.Instance.GetAssetBundle(path, AssetType.SPRITESHEET, false, (_asset) =>
			{
				// A later SetFaceImage wins over a load that finishes late.
				if (this == null || this.faceImage == null || this.iconId != requested)
				{
					return;
				}
				this.faceImage.sprite = ResourceManager.Instance.FetchCharacterIcon(characterId, displayLevel);
			});
		}

		/// <summary>Shows frame number _iconFrameId (the first frame when it is out of range).</summary>
		public void SetFrameImage(int _iconFrameId)
		{
			this.iconFrameId = _iconFrameId;
			if (this.frameImage == null || this.frameSprites == null || this.frameSprites.Length == 0)
			{
				return;
			}
			int index = (0 <= _iconFrameId && _iconFrameId < this.frameSprites.Length) ? _iconFrameId : 0;
			this.frameImage.sprite = this.frameSprites[index];
		}

		public void SetNPC(bool _isNpc)
		{
			if (this.npcMark != null)
			{
				this.npcMark.SetActive(_isNpc);
			}
		}

		public void OnClick()
		{
			// The release that ends a long press is not a tap.
			if (this.isLongPressed)
			{
				this.isLongPressed = false;
				return;
			}
			if (this.clickAction != null)
			{
				this.clickAction(this);
			}
		}

		public void OnPointerDown(PointerEventData _eventData)
		{
			this.isPressing = true;
			this.isLongPressed = false;
			this.pressTime = Time.realtimeSinceStartup;
		}

		public void OnPointerUp(PointerEventData _eventData)
		{
			this.isPressing = false;
		}

		public void OnPointerExit(PointerEventData _eventData)
		{
			this.isPressing = false;
		}

		private void Update()
		{
			if (!this.isPressing || this.longPressedAction == null)
			{
				return;
			}
			if (LONG_PRESS_SECONDS <= Time.realtimeSinceStartup - this.pressTime)
			{
				this.isPressing = false;
				this.isLongPressed = true;
				this.longPressedAction(this);
			}
		}
	}
}
