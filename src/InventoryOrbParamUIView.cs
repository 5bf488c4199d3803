/*
 * Shows one orb parameter row: Initialize sets its localized name from a key, and UpdateNum writes
 * a ready-made count string.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class InventoryOrbParamUIView : MonoBehaviour 
	{
		[SerializeField] Text textName;
		[SerializeField] Text textNumber;
		
		public void Initialize(string _key)
		{
			textName.text = I18n.Instance.t(_key,string.Empty);
		}
		
		public void UpdateNum(string _num)
		{
			textNumber.text = _num;
		}
				
	}
}
