using UnityEngine;
using UnityEngine.Events;

namespace Saga
{
	/// <summary>
	/// ギルドマスター交代ポップアップ
	/// </summary>
	public class ChangeGuildMasterPopup : Popup
	{
		/// <summary>ギルドマスター交代ポップアップ</summary>
		private ChangeGuildMasterUIView view;

		/// <summary>
		/// 表示
		/// </summary>
		/// <returns>作成したポップアップ</returns>
		/// <param name="_width">サイズ</param>
		/// <param name="_height">高さ</param>
		public static ChangeGuildMasterPopup Show(float _width = 600, float _height = 350)
		{
			//  表示
			ChangeGuildMasterPopup popup = Create (_width, _height,
				_gameObject => { return _gameObject.AddComponent<ChangeGuildMasterPopup> (); }) as ChangeGuildMasterPopup;

			// SetContents must run here, before any SetOnOKAction call, or view is null.
			popup.SetContents ();

			return popup;
		}

		/// <summary>
		/// コンテンツを設定する
		/// </summary>
		public void SetContents()
		{
			//  表示
			GameObject content = GameObject.Instantiate (Resources.Load <GameObject>("UI/Popup/ChangeGuildMaster"));
			content.transform.SetParent (contents.transform, false);
			view = content.GetComponent <ChangeGuildMasterUIView> ();
			// Initialize runs before the hide action is set. The view's close then runs this
			// popup's Hide.
			view.Initialize ();
			//  終了アクションの設定
			view.SetHideAction (Hide);
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		protected override void Hide()
		{
			//  非表示
			base.Hide ();
		}

		/// <summary>
		/// ボタン押下時のイベントを追加
		/// </summary>
		/// <param name="_action">イベント</param>
		public void SetOnOKAction (UnityAction _action)
		{
			// Throws NullReferenceException if called before SetContents has created the view.
			view.SetOnOKAction (_action);
		}
	}
}
