// Stand-in for uTools' uTweenAlpha: tweens the alpha of the object's CanvasGroup, or else of its UI
// graphic (Image, Text, ...).
using UnityEngine;
using UnityEngine.UI;

namespace uTools
{
	public class uTweenAlpha : uTweener
	{
		public float from = 1f;

		public float to = 1f;

		protected override void OnUpdate(float _factor)
		{
			float alpha = this.from + (this.to - this.from) * _factor;
			// GetComponents: a blank placeholder object would add a missing component on GetComponent.
			CanvasGroup[] groups = this.GetComponents<CanvasGroup>();
			if (groups.Length > 0)
			{
				groups[0].alpha = alpha;
				return;
			}
			Graphic[] graphics = this.GetComponents<Graphic>();
			if (graphics.Length > 0)
			{
				Color color = graphics[0].color;
				color.a = alpha;
				graphics[0].color = color;
			}
		}
	}
}
