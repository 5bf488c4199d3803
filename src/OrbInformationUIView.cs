/*
 * Fills the orb information popup. Initialize puts a scaled item icon and the name with the owned
 * amount in the header, then starts a coroutine. The coroutine waits for the orb's detail, lists
 * its parameters and required level, and then marks the popup initialized.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	public class OrbInformationUIView : MonoBehaviour
	{
		// アイコンの倍率
		const float ICON_SCALE = 1.3f;

		[SerializeField]
		private ItemInformationHeaderUIView header;

		[SerializeField]
		private OrbParamPanelUIView orbParamItem;

		private Item item;
		private OrbInformationPopup popup;

		public void Initialize(Item _item, OrbInformationPopup _popup)
		{
			this.item = _item;
			this.popup = _popup;

			// アイコン
			var icon = ItemHelper.CreateIcon(_item, ItemIcon.DefineParts.FRAME);
			if(icon != null) {
				icon.transform.SetParent(this.header.icon.transform, false);
				icon.ChangeScale(ICON_SCALE);
			}

			// 名前と現在の個数
			Item targetItem = GameManager.Instance.itemHolder.Get(_item.id);
			// The owned amount comes from the item holder's entry for the same id, so that entry
			// must exist.
			this.header.SetTextTitleAmount(_item.itemName, targetItem.amount.ToString());

			// ステータス
			StartCoroutine(this.SetOrbDetailCoroutine());
		}

		private IEnumerator SetOrbDetailCoroutine()
		{
			if(this.item.orbDetail == null) {
				// オーブ詳細情報
				List<int> sendList = new List<int>{item.id};
				// After the ids are sent, details are requested only if still missing; the loop
				// then waits one frame at a time, with no limit, until orbDetail is set.
				GameManager.Instance.itemHolder.SendItemIds(sendList);
				if(this.item.orbDetail == null)
				{
					GameManager.Instance.itemHolder.SendOrbDetails(sendList);
				}
				while(this.item.orbDetail == null) {
					yield return null;
				}
			}

			this.orbParamItem.HideAllParams();
			
			int cnt = 0;
			foreach(var kv in item.orbDetail.GetsParameterKeyValue()) {
				// Each parameter fills the next slot in enumeration order, its key localized from
				// the main file and its value shown as a percentage, so 5 becomes "+5%";
				// parameters beyond the slot count are dropped.
				this.orbParamItem.SetParam(cnt, I18n.Instance.t(kv.Key, "main"), string.Format("+{0}%",kv.Value));
				cnt++;
			}

			// 必要キャラレベル
			this.orbParamItem.SetNeedCharaLevel(this.item.orbDetail.necessityLevel.ToString());

			// Set last, after every field has been filled.
			this.popup.isInitialized = true;

			yield break;
		}
	}
}
