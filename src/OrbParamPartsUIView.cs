/*
 * Sets the title and value texts of one orb parameter row.
 */
using UnityEngine;
using UnityEngine.UI;
using Saga;

namespace Saga
{
	public class OrbParamPartsUIView : MonoBehaviour
	{
		[SerializeField] protected I18nText titleText;
		[SerializeField] protected I18nText paramText;
		
		public void SetText(string _title, string _value) {
			this.titleText.text = _title;
			this.paramText.text = _value;
		}
	} // クラスの終わり.
} // 名前空間の終わり.
