/*
 * Applies one color to every child Image, found when the object wakes or GetImages is called, and
 * runs in the editor too. After the first apply, LateUpdate repaints only when the color changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Saga
{
	[ExecuteInEditMode]
	public class ChildrenColorSetter : MonoBehaviour
	{
		public Color color = Color.white;
		private Color prevColor = Color.white;

		private bool isInitialized = false;

		private List<Image> images;


		private void Awake()
		{
			GetImages ();
		}

		public void GetImages()
		{
			isInitialized = false;
			images = new List<Image> (GetComponentsInChildren<Image> ());
		}

		private void LateUpdate()
		{
			if( isInitialized )
			{
				// The first pass after GetImages always paints, even with an empty list, so
				// prevColor starts out matching what is shown.
				if( color == prevColor ||
					images.Count == 0 )
				{
					return;
				}
			}

			foreach (var image in images)
			{
				if (image == null)
				{
					continue;
				}

				image.color = color;
			}

			prevColor = color;

			if( !isInitialized )
			{
				isInitialized = true;
			}
		}
	}
}
