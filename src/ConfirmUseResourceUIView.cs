/*
 * Fills the resource confirmation view and relays its OK and Cancel entry points to the callbacks
 * set in Initialize, either of which may be null.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


namespace Saga
{
	public class ConfirmUseResourceUIView : MonoBehaviour
	{
		[SerializeField]
		protected Text textConfirm;
		[SerializeField]
		protected Text textAmount;
		[SerializeField]
		protected Image imageAmount;		//資源種類の変更時に使用する

		[SerializeField]
		private Sprite manaImage;
		[SerializeField]
		private Sprite gemImage;
		[SerializeField]
		private Sprite staminaImage;

		Action action;
		Action cancelAction;

		/// <summary>
		/// 確認ポップアップの初期化メソッド
		/// </summary>
		/// <param name="_contentType">資源の種類</param>
		/// <param name="_num">資源の量</param>
		/// <param name="_text">確認メッセージ</param>
		/// <param name="_action">使用するボタン動作</param>
		public void Initialize(int _contentType, int _num, string _text, Action _action, Action _cancelAction)
		{
			textConfirm.text = _text;
			// Groups thousands, so 12345 shows as 12,345 with the current culture's separator.
			textAmount.text = _num.ToString("#,0");
			action = _action;
			cancelAction = _cancelAction;
			// Content type 1 shows manaImage, 2 gemImage and 6 staminaImage; any other value hides
			// the icon object instead of choosing a sprite.
			switch( _contentType ) {

			case 1:
				imageAmount.sprite = manaImage;
				break;
			case 2:
				imageAmount.sprite = gemImage;
				break;
            case 6:
                imageAmount.sprite = staminaImage;
                break;
            default:
				imageAmount.gameObject.SetActive(false);
				break;
			}
		}

		/// <summary>
		/// OKボタンを押した時の処理
		/// </summary>
		public void OnOk()
		{
			if ( action != null ) {
				action();
			}
		}

		/// <summary>
		/// キャンセルボタンを押した時の処理
		/// </summary>
		public void OnCancel()
		{
			if ( cancelAction != null ) {
				cancelAction();
			}
		}
	}
}
