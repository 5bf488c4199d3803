// Stand-in for Unity's EventSystems: the handler interfaces, event data, ExecuteEvents (calls the
// components that implement the handler), EventTrigger, the event system that runs its input module
// each frame, and the standalone input module (the left button or a finger on what the pointer is
// over: UnityEngine.StandIn.Engine.PointerTarget).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Imitates Unity's event system for a single pointer. Each frame the current event system runs
	/// its first active input module. The standalone module reads the left button, and RaycastAll
	/// turns the engine's pointer target into one hit. ExecuteEvents then walks up the parents to
	/// the components that implement a handler interface. SetSelectedGameObject sends deselect to
	/// the old object before select to the new one.
	/// </summary>
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData _eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData _eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData _eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData _eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData _eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData _eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData _eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData _eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData _eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData _eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData _eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData _eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData _eventData); }
	public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData _eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData _eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData _eventData); }

	public class AbstractEventData
	{
		protected bool m_Used;

		public virtual bool used
		{
			get { return this.m_Used; }
		}

		public virtual void Use()
		{
			this.m_Used = true;
		}

		public virtual void Reset()
		{
			this.m_Used = false;
		}
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem _eventSystem)
		{
			this.currentInputModule = _eventSystem == null ? null : _eventSystem.currentInputModule;
		}

		public BaseInputModule currentInputModule { get; private set; }

		public GameObject selectedObject { get; set; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left,
			Right,
			Middle
		}

		public enum FramePressState
		{
			Pressed,
			Released,
			PressedAndReleased,
			NotChanged
		}

		public PointerEventData(EventSystem _eventSystem) : base(_eventSystem)
		{
			this.hovered = new List<GameObject>();
			this.eligibleForClick = false;
		}

		public GameObject pointerEnter { get; set; }
		public GameObject lastPress { get; set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public GameObject pointerPress { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public List<GameObject> hovered;
		public bool eligibleForClick { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public float clickTime { get; set; }
		public int clickCount { get; set; }
		public Vector2 scrollDelta { get; set; }
		public bool useDragThreshold { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }
		/// <summary>
		/// This is a settable GameObject here, whereas Unity's enterEventCamera is a read-only
		/// Camera.
		/// </summary>
		public GameObject enterEventCamera { get; set; }

		public bool IsPointerMoving()
		{
			return this.delta.sqrMagnitude > 0f;
		}
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public BaseRaycaster module;
		public float distance;
		public float index;
		public int depth;
		public int sortingLayer;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector3 worldNormal;
		public Vector2 screenPosition;

		public bool isValid
		{
			get { return this.module != null && this.gameObject != null; }
		}

		public void Clear()
		{
			this = default(RaycastResult);
		}
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual bool IsActive()
		{
			return this.isActiveAndEnabled;
		}

		protected virtual void OnRectTransformDimensionsChange()
		{
		}

		public bool IsDestroyed()
		{
			return this == null;
		}
	}

	public class EventSystem : UIBehaviour
	{
		/// <summary>The enabled event systems, in the order they were enabled.</summary>
		private static readonly List<EventSystem> systems = new List<EventSystem>();
		private GameObject selected;

		/// <summary>The first enabled event system (one that has an input module first); a new one when there is none.</summary>
		public static EventSystem current
		{
			// Unity's current is null when no event system is enabled. This getter instead creates
			// one on a new GameObject, and it prefers an enabled system that has an input module
			// over the first one enabled.
			get
			{
				systems.RemoveAll(s => s == null);
				if (systems.Count == 0)
				{
					new GameObject("EventSystem").AddComponent<EventSystem>();
				}
				return systems.FirstOrDefault(s => s.GetComponents<BaseInputModule>().Length > 0) ?? systems[0];
			}
			set
			{
				systems.Remove(value);
				systems.Insert(0, value);
			}
		}

		public int pixelDragThreshold = 5;
		public bool sendNavigationEvents = true;

		public BaseInputModule currentInputModule
		{
			get { return this.GetComponent<BaseInputModule>(); }
		}

		public GameObject currentSelectedGameObject
		{
			get { return this.selected; }
		}

		public GameObject firstSelectedGameObject { get; set; }

		public bool alreadySelecting { get; private set; }

		protected override void OnEnable()
		{
			systems.Add(this);
		}

		protected override void OnDisable()
		{
			systems.Remove(this);
		}

		public void SetSelectedGameObject(GameObject _selected)
		{
			this.SetSelectedGameObject(_selected, new BaseEventData(this));
		}

		public void SetSelectedGameObject(GameObject _selected, BaseEventData _pointer)
		{
			// Unity logs an error and returns when this is called while alreadySelecting is set.
			// This stub has no such guard, so a select or deselect handler that changes the
			// selection runs a nested change.
			if (this.selected == _selected)
			{
				return;
			}
			this.alreadySelecting = true;
			ExecuteEvents.Execute(this.selected, _pointer, ExecuteEvents.deselectHandler);
			this.selected = _selected;
			ExecuteEvents.Execute(this.selected, _pointer, ExecuteEvents.selectHandler);
			this.alreadySelecting = false;
		}

		public bool IsPointerOverGameObject()
		{
			// This is always false in this stub, whereas Unity answers true when the pointer is
			// over an object hit by a raycaster.
			return false;
		}

		public bool IsPointerOverGameObject(int _pointerId)
		{
			return false;
		}

		/// <summary>
		/// The object under the pointer: the stand-in aims the pointer at one object, not at screen
		/// points. As Unity's graphic raycast, the topmost raycast target that covers the point takes
		/// it: an active graphic drawn above that object (a higher canvas sorting order, else later in
		/// the hierarchy), not under a canvas group that lets raycasts through, and stretched over its
		/// parent (anchors 0 to 1). The stand-in lays nothing out, so such a one stands for a graphic
		/// over the whole screen: a popup's backdrop, the loading screen's mask.
		/// </summary>
		public void RaycastAll(PointerEventData _eventData, List<RaycastResult> _raycastResults)
		{
			_raycastResults.Clear();
			GameObject target = UnityEngine.StandIn.Engine.PointerTarget;
			if (target != null && target.activeInHierarchy)
			{
				string under = DrawOrder(target);
				GameObject cover = Object.FindObjectsOfType<UnityEngine.UI.Graphic>()
					.Where(g => g.raycastTarget && g.enabled && g.rectTransform.anchorMin == Vector2.zero && g.rectTransform.anchorMax == Vector2.one && BlocksRaycasts(g.transform))
					.Select(g => g.gameObject).Where(go => string.CompareOrdinal(DrawOrder(go), under) > 0)
					.OrderBy(DrawOrder, StringComparer.Ordinal).LastOrDefault();
				_raycastResults.Add(new RaycastResult { gameObject = cover ?? target, screenPosition = _eventData.position });
			}
		}

		/// <summary>Where an object is drawn: its canvas's sorting order (a nested canvas's own when it overrides sorting), then its place in the hierarchy.</summary>
		private static string DrawOrder(GameObject _object)
		{
			Canvas[] canvases = _object.GetComponentsInParent<Canvas>();
			Canvas canvas = canvases.FirstOrDefault(c => c.overrideSorting) ?? canvases.LastOrDefault();
			List<GameObject> roots = UnityEngine.StandIn.Engine.RootGameObjects().ToList();
			return ((canvas == null ? 0 : canvas.sortingOrder) + 100000).ToString("D6") + string.Concat(_object.GetComponentsInParent<Transform>().Reverse()
				.Select(t => "." + (t.parent == null ? roots.IndexOf(t.gameObject) : t.GetSiblingIndex()).ToString("D5")));
		}

		/// <summary>Whether the canvas groups over the object let it take raycasts (up to one that ignores its parents' groups).</summary>
		private static bool BlocksRaycasts(Transform _transform)
		{
			for (Transform t = _transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.gameObject.ComponentList.OfType<CanvasGroup>().FirstOrDefault(g => g.enabled);
				if (group != null && (!group.blocksRaycasts || group.ignoreParentGroups))
				{
					return group.blocksRaycasts;
				}
			}
			return true;
		}

		/// <summary>Each frame the first active input module of the current event system processes the input (a second event system stays idle).</summary>
		protected virtual void Update()
		{
			if (current != this)
			{
				return;
			}
			// Unity also calls UpdateModule, ActivateModule and DeactivateModule on its modules.
			// This stub only ever calls Process.
			BaseInputModule module = this.GetComponents<BaseInputModule>().FirstOrDefault(m => m.ShouldActivateModule() && m.IsModuleSupported());
			if (module != null)
			{
				module.Process();
			}
		}
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData _eventData, List<RaycastResult> _resultAppendList);

		public virtual Camera eventCamera
		{
			get { return null; }
		}
	}

	public class PhysicsRaycaster : BaseRaycaster
	{
		/// <summary>
		/// The body is empty. Unity's version casts a physics ray from its camera and appends the
		/// colliders hit, but this one adds no results.
		/// </summary>
		public override void Raycast(PointerEventData _eventData, List<RaycastResult> _resultAppendList)
		{
		}
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		protected EventSystem eventSystem
		{
			get { return this.GetComponent<EventSystem>(); }
		}

		public abstract void Process();

		public virtual bool IsPointerOverGameObject(int _pointerId)
		{
			return false;
		}

		public virtual bool ShouldActivateModule()
		{
			return this.enabled && this.gameObject.activeInHierarchy;
		}

		public virtual void ActivateModule()
		{
		}

		public virtual void DeactivateModule()
		{
		}

		public virtual void UpdateModule()
		{
		}

		public virtual bool IsModuleSupported()
		{
			return true;
		}
	}

	public abstract class PointerInputModule : BaseInputModule
	{
		public const int kMouseLeftId = -1;
		public const int kMouseRightId = -2;
		public const int kMouseMiddleId = -3;
		public const int kFakeTouchesId = -4;

		protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

		protected bool GetPointerData(int _id, out PointerEventData _data, bool _create)
		{
			if (!this.m_PointerData.TryGetValue(_id, out _data) && _create)
			{
				_data = new PointerEventData(this.eventSystem) { pointerId = _id };
				this.m_PointerData.Add(_id, _data);
				return true;
			}
			return false;
		}

		protected PointerEventData GetLastPointerEventData(int _id)
		{
			PointerEventData data;
			this.GetPointerData(_id, out data, false);
			return data;
		}

		protected void ClearSelection()
		{
			EventSystem.current.SetSelectedGameObject(null);
		}
	}

	public class StandaloneInputModule : PointerInputModule
	{
		/// <summary>
		/// The left button: on its press, pointer down up the parents of what the pointer is over
		/// (the click handler is the pressed one if none takes the down); on its release, pointer up
		/// to the pressed one and a click when it is still the click handler under the pointer.
		/// </summary>
		public override void Process()
		{
			// Unity's standalone module also sends enter, exit, drag, scroll, move, submit and
			// cancel events, and it handles touches and the other buttons. This stub does none of
			// these.
			PointerEventData data;
			this.GetPointerData(kMouseLeftId, out data, true);
			data.position = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				GameObject over = this.RaycastOver(data);
				data.eligibleForClick = true;
				data.pressPosition = data.position;
				data.pointerPressRaycast = data.pointerCurrentRaycast;
				data.rawPointerPress = over;
				data.pointerPress = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
			}
			if (Input.GetMouseButtonUp(0))
			{
				GameObject over = this.RaycastOver(data);
				ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
				if (data.pointerPress != null && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over) && data.eligibleForClick)
				{
					ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
				}
				data.eligibleForClick = false;
				data.pointerPress = null;
				data.rawPointerPress = null;
			}
		}

		private GameObject RaycastOver(PointerEventData _data)
		{
			List<RaycastResult> hits = new List<RaycastResult>();
			this.eventSystem.RaycastAll(_data, hits);
			_data.pointerCurrentRaycast = hits.FirstOrDefault();
			return _data.pointerCurrentRaycast.gameObject;
		}
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 _handler, BaseEventData _eventData);

		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, e) => h.OnPointerClick((PointerEventData)e); } }
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, e) => h.OnPointerDown((PointerEventData)e); } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, e) => h.OnPointerUp((PointerEventData)e); } }
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return (h, e) => h.OnPointerEnter((PointerEventData)e); } }
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return (h, e) => h.OnPointerExit((PointerEventData)e); } }
		public static EventFunction<IBeginDragHandler> beginDragHandler { get { return (h, e) => h.OnBeginDrag((PointerEventData)e); } }
		public static EventFunction<IDragHandler> dragHandler { get { return (h, e) => h.OnDrag((PointerEventData)e); } }
		public static EventFunction<IEndDragHandler> endDragHandler { get { return (h, e) => h.OnEndDrag((PointerEventData)e); } }
		public static EventFunction<IScrollHandler> scrollHandler { get { return (h, e) => h.OnScroll((PointerEventData)e); } }
		public static EventFunction<ISelectHandler> selectHandler { get { return (h, e) => h.OnSelect(e); } }
		public static EventFunction<IDeselectHandler> deselectHandler { get { return (h, e) => h.OnDeselect(e); } }
		public static EventFunction<ISubmitHandler> submitHandler { get { return (h, e) => h.OnSubmit(e); } }

		/// <summary>Calls the function on each active component of the object that implements T.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null)
			{
				return false;
			}
			List<T> handlers = target.ComponentList.OfType<T>().Where(h => !(h is Behaviour) || ((Behaviour)(object)h).isActiveAndEnabled).ToList();
			foreach (T handler in handlers)
			{
				try
				{
					functor(handler, eventData);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return handlers.Count > 0;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject _root, BaseEventData _eventData, EventFunction<T> _callbackFunction) where T : IEventSystemHandler
		{
			for (Transform t = _root == null ? null : _root.transform; t != null; t = t.parent)
			{
				if (Execute(t.gameObject, _eventData, _callbackFunction))
				{
					return t.gameObject;
				}
			}
			return null;
		}

		public static bool CanHandleEvent<T>(GameObject _go) where T : IEventSystemHandler
		{
			// Unity counts only active and enabled handler components, but this also counts a
			// disabled one. GetEventHandler can therefore stop at an object whose handler Execute
			// later skips.
			return _go != null && _go.ComponentList.OfType<T>().Any();
		}

		public static GameObject GetEventHandler<T>(GameObject _root) where T : IEventSystemHandler
		{
			for (Transform t = _root == null ? null : _root.transform; t != null; t = t.parent)
			{
				if (CanHandleEvent<T>(t.gameObject))
				{
					return t.gameObject;
				}
			}
			return null;
		}
	}

	public enum EventTriggerType
	{
		PointerEnter,
		PointerExit,
		PointerDown,
		PointerUp,
		PointerClick,
		Drag,
		Drop,
		Scroll,
		UpdateSelected,
		Select,
		Deselect,
		Move,
		InitializePotentialDrag,
		BeginDrag,
		EndDrag,
		Submit,
		Cancel
	}

	/// <summary>
	/// Unity's EventTrigger also implements the drop, select, deselect, update-selected, move,
	/// submit, cancel and initialize-potential-drag handlers. Here, entries with those event IDs
	/// never run.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
		IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField]
		private List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			get
			{
				if (this.m_Delegates == null)
				{
					this.m_Delegates = new List<Entry>();
				}
				return this.m_Delegates;
			}
			set { this.m_Delegates = value; }
		}

		private void Run(EventTriggerType _id, BaseEventData _eventData)
		{
			foreach (Entry entry in this.triggers.ToArray())
			{
				if (entry.eventID == _id && entry.callback != null)
				{
					entry.callback.Invoke(_eventData);
				}
			}
		}

		public virtual void OnPointerEnter(PointerEventData _eventData) { this.Run(EventTriggerType.PointerEnter, _eventData); }
		public virtual void OnPointerExit(PointerEventData _eventData) { this.Run(EventTriggerType.PointerExit, _eventData); }
		public virtual void OnPointerDown(PointerEventData _eventData) { this.Run(EventTriggerType.PointerDown, _eventData); }
		public virtual void OnPointerUp(PointerEventData _eventData) { this.Run(EventTriggerType.PointerUp, _eventData); }
		public virtual void OnPointerClick(PointerEventData _eventData) { this.Run(EventTriggerType.PointerClick, _eventData); }
		public virtual void OnBeginDrag(PointerEventData _eventData) { this.Run(EventTriggerType.BeginDrag, _eventData); }
		public virtual void OnDrag(PointerEventData _eventData) { this.Run(EventTriggerType.Drag, _eventData); }
		public virtual void OnEndDrag(PointerEventData _eventData) { this.Run(EventTriggerType.EndDrag, _eventData); }
		public virtual void OnScroll(PointerEventData _eventData) { this.Run(EventTriggerType.Scroll, _eventData); }
	}
}
