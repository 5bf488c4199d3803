/*
 * Extends the UI graphic raycast so that when no graphic is hit, a single hit on CameraUIView is
 * reported instead. This sends pointer events on empty screen areas to that object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Saga
{
	public class CustomRaycaster : GraphicRaycaster
	{
		[SerializeField]
		public GameObject CameraUIView;

		public override void Raycast(PointerEventData _eventData, List<RaycastResult> _resultAppendList)
		{
			base.Raycast(_eventData, _resultAppendList);

			var hit = new RaycastResult();

			if( 0 < _resultAppendList.Count)
			{
				return;
			}

			hit.distance = 0;
			hit.gameObject = CameraUIView;
			hit.index = 0;
			hit.module = this;
			_resultAppendList.Add(hit);

		}
	}
}
