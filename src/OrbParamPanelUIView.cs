/*
 * Shows orb parameters in a fixed list of slots plus a required character level; callers hide all
 * slots first and then turn on each one they fill by index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Saga;

namespace Saga
{
	public class OrbParamPanelUIView : MonoBehaviour
	{
		[SerializeField] protected List<OrbParamPartsUIView> paramPartsList;
		[SerializeField] protected I18nText needCharaLevelTitle;
		[SerializeField] protected I18nText needCharaLevelValue;
		
		void Start() {
			// The notice text's placeholder is filled with an empty string.
			this.needCharaLevelTitle.text = string.Format(I18n.Instance.t("equip_notice"), string.Empty);
		}
		
		// 必要キャラレベル
		public void SetNeedCharaLevel(string _level) {
			this.needCharaLevelValue.text = _level;
		}
		
		// 設定.
		public bool SetParam(int _index, string _title, string _value) {
			// An index at or past the slot count changes nothing and returns false.
			if (paramPartsList.Count > _index) {
				paramPartsList[_index].SetText(_title, _value);
				paramPartsList[_index].gameObject.SetActive(true);
				return true;
			} else {
				return false;
			}
		}
		
		// 全部消しとくで、
		public void HideAllParams() {
			for (int i = 0; i < paramPartsList.Count; i++)
			{
				paramPartsList[i].gameObject.SetActive(false);
			}
		}
	} // クラスの終わり.
} // 名前空間の終わり.
