/*
 * Purchase confirmation popup, 700 by 500 by default; after Show the caller calls SetContents with
 * the selected gem shop item and a purchase action. The PurchaseConfirm prefab goes under
 * contents; its cancel and OK buttons close the popup, while the purchase button receives both the
 * caller's action and Hide.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Saga
{
	public class PurchaseConfirmPopup : Popup
	{
		/// <summary>
		/// 購入確認モーダルをポップアップを表示する
		/// </summary>
		/// <param name="_width">ポップアップのw</param>
		/// <param name="_height">ポップアップのh</param>
		static public PurchaseConfirmPopup Show(float _width = 700, float _height = 500)
		{
			var popup = Popup.Create( _width, _height, (_gameObject) =>
			{
				return _gameObject.AddComponent<PurchaseConfirmPopup>();
			} ) as PurchaseConfirmPopup;
			
			return popup;
		}



		private PurchaseConfirmUIView purchaseConfirmUIView;

		/// <summary>
		/// 表示内容をセットする
		/// </summary>
		/// <param name="_gemShopItemData"> ジェムショップの画面で選択されたアイテム情報</param>
		/// <param name="_purchaseAction"> 購入が押された時のアクション</param>
		new public void SetContents(GemShopItem _gemShopItemData, UnityAction<string> _purchaseAction)
		{
			//前の画面
			var obj = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Purchase/PurchaseConfirm"));
			obj.transform.SetParent(contents.transform, false);

			purchaseConfirmUIView = obj.GetComponent<PurchaseConfirmUIView>();
			purchaseConfirmUIView.Initialize(_gemShopItemData);

			//キャンセルボタンをセット
			purchaseConfirmUIView.SetCancelButtonAction(Hide);

			//購入ボタンをセット
			purchaseConfirmUIView.SetPurchaseButtonAction(_purchaseAction, Hide);

			//OKボタンをセット
			purchaseConfirmUIView.SetOKButtonAction(Hide);
		}

		// メニューのリセット
		protected override void Hide()
		{
			// Adds nothing to the base, so closing only unregisters the back key and destroys the
			// popup.
			base.Hide();
		}
	}
}
