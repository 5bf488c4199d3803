/*
 * Turns drag input into camera events for listeners registered on notify. A one-pointer drag
 * reports how far the pointer moved since the last call. A two-finger pinch reports zoom in or
 * zoom out. The drag handlers must run in the order OnCustomInitDrag, OnCustomDrag,
 * OnCustomEndDrag, and only between Awake, which creates notify, and Dispose, which sets it to
 * null.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Saga
{
	public class CameraUIView : MonoBehaviour, IDisposable
	{
		public NotifyHandler notify { get; private set; }

		public interface ICameraTouchListener : NotifyHandler.INotifyListener
		{
			void NotifyTouchStartEvent(Vector2 _dragDelta);
			void NotifyTouchEndEvent();
			void NotifyZoomInEvent();
			void NotifyZoomOutEvent();
			void NotifyTouchPointerDown();
		}

		/// <summary>
		/// Screen-space movement since the previous OnCustomDrag call, read through GetDragDelta.
		/// </summary>
		private Vector2 dragDelta = Vector2.zero;
		private Vector2 prevPosition = Vector2.zero;
		/// <summary>
		/// Finger distance that the last zoom step was measured from; 0 means no pinch has begun
		/// since OnCustomInitDrag.
		/// </summary>
		private float backDistance;


		public void Awake()
		{
			notify = new NotifyHandler();
		}

		public void Dispose()
		{
			notify = null;
		}

		public Vector2 GetDragDelta()
		{
			return dragDelta;
		}

		public void OnCustomInitDrag()
		{
			prevPosition = Input.mousePosition;
			backDistance = 0.0f;
		}

		public void OnCustomDrag()
		{
			if (Input.touchCount >= 2)
			{
				Touch touch0 = Input.GetTouch(0);
				Touch touch1 = Input.GetTouch(1);
				if (touch1.phase == TouchPhase.Began)
				{
					// When a second finger lands, its distance from the first sets the baseline
					// that later moves are compared against.
					backDistance = Vector2.Distance(touch0.position, touch1.position);
				}
				if (touch0.phase == TouchPhase.Moved && touch1.phase == TouchPhase.Moved)
				{
					var touchDistance = Vector2.Distance(touch0.position, touch1.position);
					var MoveSpeed = (backDistance - touchDistance) / 10.0f;
					if (MoveSpeed != 0f)
					{
						// A zoom step fires only once the spread has changed by 40 or more, and
						// the baseline then resets. For example, moving from 200 to 250 apart
						// gives one zoom in and a new baseline of 250.
						if (Mathf.Abs(backDistance - touchDistance) >= 40.0f)
						{
							if (backDistance < touchDistance)
							{
								notify.Notify<ICameraTouchListener>((_listener) =>
								{
									_listener.NotifyZoomInEvent();
								});
								backDistance = Vector2.Distance(touch0.position, touch1.position);
							}
							else
							{
								notify.Notify<ICameraTouchListener>((_listener) =>
								{
									_listener.NotifyZoomOutEvent();
								});
								backDistance = Vector2.Distance(touch0.position, touch1.position);
							}
						}
					}
				}
			}
			else
			{
				// Once a pinch has set backDistance, one-pointer movement is ignored for the rest
				// of the drag, until OnCustomInitDrag resets it to 0.
				if (backDistance == 0.0f)
				{
					dragDelta = new Vector2(Input.mousePosition.x - prevPosition.x,
											Input.mousePosition.y - prevPosition.y);
					prevPosition = Input.mousePosition;

					notify.Notify<ICameraTouchListener>((_listener) =>
					{
						_listener.NotifyTouchStartEvent(dragDelta);
					});
				}
			}
		}

		public void OnCustomEndDrag()
		{
			notify.Notify<ICameraTouchListener>((_listener) =>
			{
				_listener.NotifyTouchEndEvent();
			});
		}

		public void OnCustomPointerDown()
		{
			notify.Notify<ICameraTouchListener>((_listener) =>
			{
				_listener.NotifyTouchPointerDown();
			});
		}
	}
}
