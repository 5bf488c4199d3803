/*
 * Raid result popup, 800 by 500 by default. After Show, the caller calls SetContents, which builds
 * the RaidResultPopup prefab and passes the result list, this popup, the quest map main, the close
 * button and the mask to the view.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Saga
{
	public class RaidResultPopup : Popup
	{
		private RaidResultPopupUIView view;

		#region ポップアップを表示する
		static public RaidResultPopup Show(float _width = 800, float _height = 500)
		{
			var popup = Popup.Create( _width, _height, (_gameObject) => {
				return _gameObject.AddComponent<RaidResultPopup>();
			}) as RaidResultPopup;
			
			return popup;
		}
		#endregion
		
		#region 表示内容をセットする
		public void SetContents(List<RaidResult> _data,QuestMapMain _main)
		{
			//前の画面
			GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/RaidResultPopup"));
			obj.transform.SetParent(contents.transform, false);

			GameObject closeButton	= transform.FindChild("Popup/CloseButton").gameObject;
			UnityEngine.UI.Button mask = transform.FindChild("Mask").GetComponent<UnityEngine.UI.Button>();

			view = obj.GetComponent<RaidResultPopupUIView>();
			view.Show(_data,this,_main,closeButton,mask);	//生成した画面にデータをセットして画面を構築する
		}
		
		#endregion
		
		
		// メニューのリセット
		protected override void Hide()
		{
			// Mask, close button and back key all land here and go to the view without destroying
			// the popup; BaseHide runs the real base close.
			view.Hide();
		}
		
		//HIDEだと挙動を変えられてしまう。Mainの画面からを呼びたいので。
		public void BaseHide()
		{
			base.Hide();
		}

	}
}
