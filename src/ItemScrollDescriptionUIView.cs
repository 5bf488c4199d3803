/*
 * Holds a localized text field whose content SetText replaces, clearing it when called without an
 * argument.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ItemScrollDescriptionUIView : MonoBehaviour
	{
		[SerializeField] protected I18nText descriptionText;
		
		// 設定
		public void SetText(string description = "") {
			descriptionText.text = description;
		}
		
	} // クラスの終わり.
} // 名前空間の終わり.
