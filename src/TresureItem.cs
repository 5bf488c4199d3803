using System;
using System.Collections;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// The treasure icon that flies from a defeated enemy to the treasure counter; it calls back
	/// on arrival and removes itself.
	/// </summary>
	public class TresureItem : MonoBehaviour
	{
		/// <summary>Flight time in seconds.</summary>
		[SerializeField]
		private float moveTime = 0.6f;

		public void SetParent(Transform _parent)
		{
			this.transform.SetParent(_parent, false);
		}

		public void SetPosition(Vector3 _position)
		{
			this.transform.position = _position;
		}

		/// <summary>
		/// Flies to _target, then calls _onArrived and destroys this icon.
		/// </summary>
		public void MoveStart(Vector3 _target, Action _onArrived)
		{
			this.StartCoroutine(this.Move(_target, _onArrived));
		}

		private IEnumerator Move(Vector3 _target, Action _onArrived)
		{
			Vector3 start = this.transform.position;
			float elapsed = 0f;
			while (elapsed < this.moveTime)
			{
				float rate = elapsed / this.moveTime;
				// Eases in so the icon speeds up towards the counter.
				this.transform.position = Vector3.Lerp(start, _target, rate * rate);
				yield return null;
				elapsed += Time.deltaTime;
			}
			this.transform.position = _target;
			if (_onArrived != null)
			{
				_onArrived();
			}
			Destroy(this.gameObject);
		}
	}
}
