/*
 * Forwards begin-drag, drag, end-drag and scroll events from this object to the assigned
 * parentScroll, so gestures over this element move that ScrollRect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Saga
{
	public class FixScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler,IScrollHandler
	{
		/// <summary>
		/// Must be assigned, because every handler calls it directly.
		/// </summary>
		[SerializeField] private ScrollRect parentScroll;

		public void OnBeginDrag(PointerEventData eventData)
		{
			parentScroll.OnBeginDrag(eventData);
		}

		public void OnDrag(PointerEventData eventData)
		{
			parentScroll.OnDrag(eventData);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			parentScroll.OnEndDrag(eventData);
		}

		public void OnScroll(PointerEventData data)
		{
			parentScroll.OnScroll(data);
		}
	}
}
