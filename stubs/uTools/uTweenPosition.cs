// Stand-in for uTools' uTweenPosition: tweens the object's local position.
using UnityEngine;

namespace uTools
{
	public class uTweenPosition : uTweener
	{
		public Vector3 from;

		public Vector3 to;

		protected override void OnUpdate(float _factor)
		{
			this.transform.localPosition = Vector3.LerpUnclamped(this.from, this.to, _factor);
		}
	}
}
