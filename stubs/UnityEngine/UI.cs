// Stand-in for Unity's uGUI (UnityEngine.UI): the components hold their values and raise their
// events (Button.onClick, Toggle, Slider, InputField, Dropdown, ScrollRect); nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public enum CanvasUpdate
	{
		Prelayout,
		Layout,
		PostLayout,
		PreRender,
		LatePreRender,
		MaxUpdateValue
	}

	public interface ICanvasElement
	{
		void Rebuild(CanvasUpdate _executing);
	}

	public interface ILayoutElement
	{
		void CalculateLayoutInputHorizontal();
		void CalculateLayoutInputVertical();
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
		int layoutPriority { get; }
	}

	public abstract class Graphic : UIBehaviour, ICanvasElement
	{
		[SerializeField]
		protected Color m_Color = Color.white;
		[SerializeField]
		protected Material m_Material;
		[SerializeField]
		private bool m_RaycastTarget = true;

		public virtual Color color
		{
			get { return this.m_Color; }
			set { this.m_Color = value; }
		}

		public virtual Material material
		{
			get { return this.m_Material ?? this.defaultMaterial; }
			set { this.m_Material = value; }
		}

		public virtual Material materialForRendering
		{
			get { return this.material; }
		}

		public virtual Material defaultMaterial
		{
			get { return null; }
		}

		public virtual Texture mainTexture
		{
			get { return null; }
		}

		public virtual bool raycastTarget
		{
			get { return this.m_RaycastTarget; }
			set { this.m_RaycastTarget = value; }
		}

		public RectTransform rectTransform
		{
			get { return (RectTransform)this.transform; }
		}

		public Canvas canvas
		{
			get { return this.GetComponentInParent<Canvas>(); }
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				CanvasRenderer r = this.gameObject.GetComponents<CanvasRenderer>().FirstOrDefault();
				return r ?? this.gameObject.AddComponent<CanvasRenderer>();
			}
		}

		/// <summary>
		/// These dirty marks and Rebuild are empty in this stub; Unity queues the graphic for a
		/// canvas rebuild.
		/// </summary>
		public virtual void SetAllDirty()
		{
		}

		public virtual void SetLayoutDirty()
		{
		}

		public virtual void SetVerticesDirty()
		{
		}

		public virtual void SetMaterialDirty()
		{
		}

		public virtual void SetNativeSize()
		{
		}

		public virtual void Rebuild(CanvasUpdate _update)
		{
		}

		protected virtual void OnPopulateMesh(VertexHelper _vh)
		{
		}

		protected virtual void OnPopulateMesh(Mesh _m)
		{
		}

		public virtual void CrossFadeColor(Color _targetColor, float _duration, bool _ignoreTimeScale, bool _useAlpha)
		{
			// This stub sets color at once and ignores duration; Unity tweens the CanvasRenderer
			// color over time and leaves color unchanged.
			this.color = _targetColor;
		}

		public virtual void CrossFadeAlpha(float _alpha, float _duration, bool _ignoreTimeScale)
		{
			// The alpha is applied at once here; Unity fades it over the duration.
			this.canvasRenderer.SetAlpha(_alpha);
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable { get; set; } = true;
	}

	public enum FontStyle
	{
		Normal,
		Bold,
		Italic,
		BoldAndItalic
	}

	public enum HorizontalWrapMode
	{
		Wrap,
		Overflow
	}

	public enum VerticalWrapMode
	{
		Truncate,
		Overflow
	}

	public class Text : MaskableGraphic, ILayoutElement
	{
		[SerializeField]
		protected string m_Text = string.Empty;
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
		public int resizeTextMinSize = 10;
		public int resizeTextMaxSize = 40;
		public float lineSpacing = 1f;
		public bool alignByGeometry;
		public HorizontalWrapMode horizontalOverflow;
		public VerticalWrapMode verticalOverflow;

		public virtual string text
		{
			get { return this.m_Text; }
			set { this.m_Text = value ?? string.Empty; }
		}

		/// <summary>A rough width: half the font size per character (nothing is laid out).</summary>
		public virtual float preferredWidth
		{
			get { return this.m_Text.Length * this.fontSize * 0.5f; }
		}

		public virtual float preferredHeight
		{
			// Height is line count × fontSize × lineSpacing, with no wrapping; Unity measures
			// through its text generator.
			get { return (this.m_Text.Count(c => c == '\n') + 1) * this.fontSize * this.lineSpacing; }
		}

		public virtual float minWidth { get { return 0f; } }
		public virtual float minHeight { get { return 0f; } }
		public virtual float flexibleWidth { get { return -1f; } }
		public virtual float flexibleHeight { get { return -1f; } }
		public virtual int layoutPriority { get { return 0; } }

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}
	}

	public class Image : MaskableGraphic, ILayoutElement
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		public enum FillMethod
		{
			Horizontal,
			Vertical,
			Radial90,
			Radial180,
			Radial360
		}

		[SerializeField]
		private Sprite m_Sprite;
		public Sprite overrideSprite;
		public Type type;
		public FillMethod fillMethod;
		public bool preserveAspect;
		public bool fillClockwise = true;
		public int fillOrigin;
		[SerializeField]
		private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return this.m_Sprite; }
			set { this.m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return this.m_FillAmount; }
			set { this.m_FillAmount = Mathf.Clamp01(value); }
		}

		public override Texture mainTexture
		{
			// This stub ignores overrideSprite; Unity's Image draws overrideSprite when it is set.
			get { return this.m_Sprite == null ? null : this.m_Sprite.texture; }
		}

		public virtual float minWidth { get { return 0f; } }
		public virtual float minHeight { get { return 0f; } }
		public virtual float preferredWidth { get { return this.m_Sprite == null ? 0f : this.m_Sprite.rect.width; } }
		public virtual float preferredHeight { get { return this.m_Sprite == null ? 0f : this.m_Sprite.rect.height; } }
		public virtual float flexibleWidth { get { return -1f; } }
		public virtual float flexibleHeight { get { return -1f; } }
		public virtual int layoutPriority { get { return 0; } }

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField]
		private Texture m_Texture;
		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return this.m_Texture; }
			set { this.m_Texture = value; }
		}

		public override Texture mainTexture
		{
			get { return this.m_Texture; }
		}
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
			Animation
		}

		[SerializeField]
		private bool m_Interactable = true;
		public Graphic targetGraphic;
		public Transition transition = Transition.ColorTint;

		public bool interactable
		{
			get { return this.m_Interactable; }
			set { this.m_Interactable = value; }
		}

		public Image image
		{
			get { return this.targetGraphic as Image; }
			set { this.targetGraphic = value; }
		}

		public virtual bool IsInteractable()
		{
			// Only the flag is read here; Unity also returns false when a parent CanvasGroup
			// blocks interaction.
			return this.m_Interactable;
		}

		public virtual void Select()
		{
			EventSystem.current.SetSelectedGameObject(this.gameObject);
		}

		public virtual void OnPointerDown(PointerEventData _eventData) { }
		public virtual void OnPointerUp(PointerEventData _eventData) { }
		public virtual void OnPointerEnter(PointerEventData _eventData) { }
		public virtual void OnPointerExit(PointerEventData _eventData) { }
		public virtual void OnSelect(BaseEventData _eventData) { }
		public virtual void OnDeselect(BaseEventData _eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return this.m_OnClick; }
			set { this.m_OnClick = value; }
		}

		/// <summary>A tap: invokes onClick when the button is active and interactable.</summary>
		public virtual void OnPointerClick(PointerEventData _eventData)
		{
			// This stub ignores which pointer button clicked; Unity's Button reacts only to the
			// left button.
			if (this.IsActive() && this.IsInteractable())
			{
				this.m_OnClick.Invoke();
			}
		}

		public virtual void OnSubmit(BaseEventData _eventData)
		{
			this.OnPointerClick(null);
		}
	}

	public class Toggle : Selectable, IPointerClickHandler, ICanvasElement
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField]
		private bool m_IsOn;
		[SerializeField]
		private ToggleGroup m_Group;
		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return this.m_IsOn; }
			set { this.Set(value, true); }
		}

		public ToggleGroup group
		{
			get { return this.m_Group; }
			set
			{
				if (this.m_Group != null)
				{
					this.m_Group.UnregisterToggle(this);
				}
				this.m_Group = value;
				if (value != null && this.IsActive())
				{
					value.RegisterToggle(this);
				}
				if (value != null && this.m_IsOn && this.IsActive())
				{
					value.NotifyToggleOn(this);
				}
			}
		}

		private void Set(bool _value, bool _sendCallback)
		{
			if (this.m_IsOn == _value)
			{
				return;
			}
			this.m_IsOn = _value;
			if (this.m_Group != null && this.IsActive())
			{
				if (this.m_IsOn || (!this.m_Group.AnyTogglesOn() && !this.m_Group.allowSwitchOff))
				{
					this.m_IsOn = true;
					this.m_Group.NotifyToggleOn(this);
				}
			}
			if (_sendCallback)
			{
				this.onValueChanged.Invoke(this.m_IsOn);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (this.m_Group != null)
			{
				this.m_Group.RegisterToggle(this);
			}
		}

		protected override void OnDisable()
		{
			if (this.m_Group != null)
			{
				this.m_Group.UnregisterToggle(this);
			}
			base.OnDisable();
		}

		public virtual void Rebuild(CanvasUpdate _executing)
		{
		}

		public virtual void OnPointerClick(PointerEventData _eventData)
		{
			// Any button toggles here; Unity's Toggle reacts only to the left button.
			if (this.IsActive() && this.IsInteractable())
			{
				this.isOn = !this.isOn;
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField]
		private bool m_AllowSwitchOff;
		private readonly List<Toggle> toggles = new List<Toggle>();

		public bool allowSwitchOff
		{
			get { return this.m_AllowSwitchOff; }
			set { this.m_AllowSwitchOff = value; }
		}

		public void RegisterToggle(Toggle _toggle)
		{
			if (!this.toggles.Contains(_toggle))
			{
				this.toggles.Add(_toggle);
			}
		}

		public void UnregisterToggle(Toggle _toggle)
		{
			this.toggles.Remove(_toggle);
		}

		public void NotifyToggleOn(Toggle _toggle)
		{
			// This stub does not check that the toggle is in the group; Unity throws when it is
			// not.
			foreach (Toggle t in this.toggles.ToArray())
			{
				if (t != _toggle)
				{
					t.isOn = false;
				}
			}
		}

		public bool AnyTogglesOn()
		{
			return this.toggles.Any(t => t.isOn);
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			return this.toggles.Where(t => t.isOn);
		}

		public void SetAllTogglesOff()
		{
			bool old = this.m_AllowSwitchOff;
			this.m_AllowSwitchOff = true;
			foreach (Toggle t in this.toggles.ToArray())
			{
				t.isOn = false;
			}
			this.m_AllowSwitchOff = old;
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		/// <summary>
		/// Plain fields here, so changing minValue or maxValue does not re-clamp the stored value;
		/// Unity re-clamps it.
		/// </summary>
		public float minValue;
		public float maxValue = 1f;
		public bool wholeNumbers;
		[SerializeField]
		protected float m_Value;
		public SliderEvent onValueChanged = new SliderEvent();
		public RectTransform fillRect;
		public RectTransform handleRect;

		public virtual float value
		{
			get { return this.wholeNumbers ? Mathf.Round(this.m_Value) : this.m_Value; }
			set
			{
				float v = Mathf.Clamp(value, this.minValue, this.maxValue);
				if (this.wholeNumbers)
				{
					v = Mathf.Round(v);
				}
				if (this.m_Value == v)
				{
					return;
				}
				this.m_Value = v;
				this.onValueChanged.Invoke(v);
			}
		}

		public float normalizedValue
		{
			get { return Mathf.Approximately(this.minValue, this.maxValue) ? 0f : Mathf.InverseLerp(this.minValue, this.maxValue, this.value); }
			set { this.value = Mathf.Lerp(this.minValue, this.maxValue, value); }
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private float m_Value;
		public float size = 0.2f;
		public ScrollEvent onValueChanged = new ScrollEvent();

		public float value
		{
			get { return this.m_Value; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (this.m_Value != v)
				{
					this.m_Value = v;
					this.onValueChanged.Invoke(v);
				}
			}
		}
	}

	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler, IUpdateSelectedHandler
	{
		public enum ContentType
		{
			Standard,
			Autocorrected,
			IntegerNumber,
			DecimalNumber,
			Alphanumeric,
			Name,
			EmailAddress,
			Password,
			Pin,
			Custom
		}

		public enum LineType
		{
			SingleLine,
			MultiLineSubmit,
			MultiLineNewline
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		protected TouchScreenKeyboard m_Keyboard;
		[SerializeField]
		protected string m_Text = string.Empty;
		public int characterLimit;
		public ContentType contentType;
		public LineType lineType;
		public Text textComponent;
		public Graphic placeholder;
		public bool shouldHideMobileInput;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		private bool focused;

		public virtual string text
		{
			get { return this.m_Text; }
			set
			{
				// This stub only truncates to characterLimit; Unity also strips newlines from
				// single-line fields and filters characters by content type.
				string v = value ?? string.Empty;
				if (this.characterLimit > 0 && v.Length > this.characterLimit)
				{
					v = v.Substring(0, this.characterLimit);
				}
				if (this.m_Text == v)
				{
					return;
				}
				this.m_Text = v;
				if (this.textComponent != null)
				{
					this.textComponent.text = v;
				}
				this.onValueChanged.Invoke(v);
			}
		}

		public bool wasCanceled { get; protected set; }

		public bool isFocused
		{
			get { return this.focused; }
		}

		public void ActivateInputField()
		{
			// Focus is set at once here; Unity reports isFocused only after its next update and
			// opens the touch keyboard.
			this.focused = true;
		}

		public void DeactivateInputField()
		{
			if (this.focused)
			{
				this.focused = false;
				this.onEndEdit.Invoke(this.m_Text);
			}
		}

		protected virtual void LateUpdate()
		{
		}

		public override void OnSelect(BaseEventData _eventData)
		{
			this.ActivateInputField();
		}

		public override void OnDeselect(BaseEventData _eventData)
		{
			this.DeactivateInputField();
		}

		public virtual void OnPointerClick(PointerEventData _eventData)
		{
			this.ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData _eventData)
		{
			this.DeactivateInputField();
		}

		public virtual void OnUpdateSelected(BaseEventData _eventData)
		{
		}
	}

	public class Dropdown : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class OptionData
		{
			public string text;
			public Sprite image;

			public OptionData()
			{
			}

			public OptionData(string _text)
			{
				this.text = _text;
			}

			public OptionData(Sprite _image)
			{
				this.image = _image;
			}

			public OptionData(string _text, Sprite _image)
			{
				this.text = _text;
				this.image = _image;
			}
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		public Text captionText;
		public Image captionImage;
		[SerializeField]
		private List<OptionData> m_Options = new List<OptionData>();
		[SerializeField]
		private int m_Value;
		public DropdownEvent onValueChanged = new DropdownEvent();

		/// <summary>A dropdown made in the editor comes with its caption label; a blank one gets it here.</summary>
		protected override void Awake()
		{
			base.Awake();
			if (this.captionText == null)
			{
				// Unity's Dropdown adds no child here; a missing caption simply stays empty.
				GameObject label = new GameObject("Label");
				label.transform.SetParent(this.transform, false);
				this.captionText = label.AddComponent<Text>();
				this.RefreshShownValue();
			}
		}

		public List<OptionData> options
		{
			get { return this.m_Options; }
			set
			{
				this.m_Options = value;
				this.RefreshShownValue();
			}
		}

		public int value
		{
			get { return this.m_Value; }
			set
			{
				int v = this.m_Options.Count == 0 ? 0 : Mathf.Clamp(value, 0, this.m_Options.Count - 1);
				if (this.m_Value == v)
				{
					return;
				}
				this.m_Value = v;
				this.RefreshShownValue();
				this.onValueChanged.Invoke(v);
			}
		}

		public void RefreshShownValue()
		{
			// Only the caption text is updated; Unity also sets captionImage from the option's
			// image.
			if (this.captionText != null)
			{
				this.captionText.text = this.m_Value < this.m_Options.Count ? this.m_Options[this.m_Value].text : string.Empty;
			}
		}

		public void AddOptions(List<OptionData> _options)
		{
			this.m_Options.AddRange(_options);
			this.RefreshShownValue();
		}

		public void AddOptions(List<string> _options)
		{
			this.m_Options.AddRange(_options.Select(o => new OptionData(o)));
			this.RefreshShownValue();
		}

		public void ClearOptions()
		{
			this.m_Options.Clear();
			this.m_Value = 0;
			this.RefreshShownValue();
		}

		/// <summary>
		/// Empty in this stub; in Unity a click opens the option list.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData _eventData)
		{
		}
	}

	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler, IInitializePotentialDragHandler
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public float elasticity = 0.1f;
		public bool inertia = true;
		public float decelerationRate = 0.135f;
		public float scrollSensitivity = 1f;
		public Scrollbar horizontalScrollbar;
		public Scrollbar verticalScrollbar;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public Vector2 velocity;
		[SerializeField]
		private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

		public Vector2 normalizedPosition
		{
			// Stored here, not derived from content and viewport bounds as in Unity, so it never
			// moves unless set.
			get { return this.m_NormalizedPosition; }
			set
			{
				if (this.m_NormalizedPosition != value)
				{
					this.m_NormalizedPosition = value;
					this.onValueChanged.Invoke(value);
				}
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return this.m_NormalizedPosition.x; }
			set { this.normalizedPosition = new Vector2(value, this.m_NormalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return this.m_NormalizedPosition.y; }
			set { this.normalizedPosition = new Vector2(this.m_NormalizedPosition.x, value); }
		}

		public void StopMovement()
		{
			this.velocity = Vector2.zero;
		}

		public virtual void OnInitializePotentialDrag(PointerEventData _eventData) { }
		public virtual void OnBeginDrag(PointerEventData _eventData) { }
		public virtual void OnDrag(PointerEventData _eventData) { }
		public virtual void OnEndDrag(PointerEventData _eventData) { }
		public virtual void OnScroll(PointerEventData _eventData) { }
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic = true;
	}

	public class RectMask2D : UIBehaviour
	{
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper _vh);
	}

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance = new Vector2(1f, -1f);
		public bool useGraphicAlpha = true;

		/// <summary>
		/// Empty in this stub, so Shadow and Outline add no vertices.
		/// </summary>
		public override void ModifyMesh(VertexHelper _vh)
		{
		}
	}

	public class Outline : Shadow
	{
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize,
			ConstantPhysicalSize
		}

		public enum ScreenMatchMode
		{
			MatchWidthOrHeight,
			Expand,
			Shrink
		}

		public ScaleMode uiScaleMode;
		public Vector2 referenceResolution = new Vector2(800f, 600f);
		public ScreenMatchMode screenMatchMode;
		public float matchWidthOrHeight;
		public float scaleFactor = 1f;
	}

	public class GraphicRaycaster : BaseRaycaster
	{
		public bool ignoreReversedGraphics = true;

		/// <summary>
		/// Empty in this stub, so no graphic is ever hit.
		/// </summary>
		public override void Raycast(PointerEventData _eventData, List<RaycastResult> _resultAppendList)
		{
		}
	}

	public abstract class LayoutGroup : UIBehaviour, ILayoutElement
	{
		public RectOffset padding = new RectOffset();
		public TextAnchor childAlignment;

		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public virtual float minWidth { get { return 0f; } }
		public virtual float preferredWidth { get { return 0f; } }
		public virtual float flexibleWidth { get { return -1f; } }
		public virtual float minHeight { get { return 0f; } }
		public virtual float preferredHeight { get { return 0f; } }
		public virtual float flexibleHeight { get { return -1f; } }
		public virtual int layoutPriority { get { return 0; } }

		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
		public bool childForceExpandWidth = true;
		public bool childForceExpandHeight = true;
		public bool childControlWidth = true;
		public bool childControlHeight = true;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint
		{
			Flexible,
			FixedColumnCount,
			FixedRowCount
		}

		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing;
		public Constraint constraint;
		public int constraintCount = 2;
	}

	public class LayoutElement : UIBehaviour, ILayoutElement
	{
		public bool ignoreLayout;
		public float m_MinWidth = -1f;
		public float m_MinHeight = -1f;
		public float m_PreferredWidth = -1f;
		public float m_PreferredHeight = -1f;
		public float m_FlexibleWidth = -1f;
		public float m_FlexibleHeight = -1f;

		public virtual float minWidth { get { return this.m_MinWidth; } set { this.m_MinWidth = value; } }
		public virtual float minHeight { get { return this.m_MinHeight; } set { this.m_MinHeight = value; } }
		public virtual float preferredWidth { get { return this.m_PreferredWidth; } set { this.m_PreferredWidth = value; } }
		public virtual float preferredHeight { get { return this.m_PreferredHeight; } set { this.m_PreferredHeight = value; } }
		public virtual float flexibleWidth { get { return this.m_FlexibleWidth; } set { this.m_FlexibleWidth = value; } }
		public virtual float flexibleHeight { get { return this.m_FlexibleHeight; } set { this.m_FlexibleHeight = value; } }
		public virtual int layoutPriority { get { return 1; } }

		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		public FitMode horizontalFit;
		public FitMode verticalFit;
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// Both are empty in this stub; Unity recalculates or queues the layout.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform _layoutRoot)
		{
		}

		public static void MarkLayoutForRebuild(RectTransform _rect)
		{
		}
	}

	public class VertexHelper : IDisposable
	{
		private readonly List<UIVertex> vertices = new List<UIVertex>();
		private readonly List<int> indices = new List<int>();

		public VertexHelper()
		{
		}

		/// <summary>
		/// The mesh argument is ignored; Unity starts from that mesh's data.
		/// </summary>
		public VertexHelper(Mesh _m)
		{
		}

		public int currentVertCount
		{
			get { return this.vertices.Count; }
		}

		public int currentIndexCount
		{
			get { return this.indices.Count; }
		}

		public void Clear()
		{
			this.vertices.Clear();
			this.indices.Clear();
		}

		public void AddVert(UIVertex _v)
		{
			this.vertices.Add(_v);
		}

		public void AddVert(Vector3 _position, Color32 _color, Vector2 _uv0)
		{
			this.vertices.Add(new UIVertex { position = _position, color = _color, uv0 = _uv0 });
		}

		public void AddTriangle(int _idx0, int _idx1, int _idx2)
		{
			this.indices.Add(_idx0);
			this.indices.Add(_idx1);
			this.indices.Add(_idx2);
		}

		public void AddUIVertexStream(List<UIVertex> _verts, List<int> _indices)
		{
			int offset = this.vertices.Count;
			this.vertices.AddRange(_verts);
			this.indices.AddRange(_indices.Select(i => i + offset));
		}

		public void FillMesh(Mesh _mesh)
		{
			// Only positions and triangles are written; Unity also fills colors, UVs, normals and
			// tangents.
			_mesh.vertices = this.vertices.Select(v => v.position).ToArray();
			_mesh.triangles = this.indices.ToArray();
		}

		public void Dispose()
		{
		}
	}
}
