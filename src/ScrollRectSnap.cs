using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// A horizontal ScrollRect that rests on whole pages. hIndex is the page shown; setting it with
	/// forcePositionUpdate moves there. A drag that ends past half a page (or a flick) turns to the
	/// neighbouring page.
	/// </summary>
	public class ScrollRectSnap : ScrollRect
	{
		private const float FLICK_VELOCITY = 300f;

		public int horizontalPages = 0;
		public int hIndex = 0;
		public bool forcePositionUpdate = false;

		public bool dragging { get; private set; }
		/// <summary>True while the list is still gliding to its page after a drag.</summary>
		public bool inerting { get; private set; }

		private float dragStartPosition = 0f;

		public override void OnBeginDrag(PointerEventData _eventData)
		{
			base.OnBeginDrag(_eventData);
			this.dragging = true;
			this.inerting = false;
			this.dragStartPosition = this.horizontalNormalizedPosition;
		}

		public override void OnEndDrag(PointerEventData _eventData)
		{
			base.OnEndDrag(_eventData);
			this.dragging = false;
			if (this.horizontalPages <= 1)
			{
				return;
			}
			float pageWidth = 1f / (this.horizontalPages - 1);
			float moved = this.horizontalNormalizedPosition - this.dragStartPosition;
			int index = Mathf.RoundToInt(this.horizontalNormalizedPosition / pageWidth);
			if (Mathf.Abs(this.velocity.x) > FLICK_VELOCITY && index == this.hIndex && moved != 0f)
			{
				index += (moved > 0f) ? 1 : -1;
			}
			this.hIndex = Mathf.Clamp(index, 0, this.horizontalPages - 1);
			this.inerting = true;
		}

		private void LateUpdate()
		{
			if (this.dragging)
			{
				return;
			}
			if (this.forcePositionUpdate || this.inerting)
			{
				this.forcePositionUpdate = false;
				this.inerting = false;
				this.velocity = Vector2.zero;
				this.horizontalNormalizedPosition = (this.horizontalPages <= 1) ? 0f : (float)Mathf.Clamp(this.hIndex, 0, this.horizontalPages - 1) / (this.horizontalPages - 1);
			}
		}
	}
}
