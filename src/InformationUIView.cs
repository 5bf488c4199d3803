/*
 * Drives a native web view for information pages. Start centres its frame on screen and subscribes
 * to the load and message events, and LoadRequest registers URL schemes and opens a page. Each
 * load start shows a loading indicator and restarts a 30-second timeout that DidFinishLoadEvent
 * cancels. Received messages go to mail, scene or a rebuilt scheme URL, and most routes end in
 * Hide, which runs the action given to SetHideAction; Close and OnDestroy both unsubscribe the
 * events.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using VoxelBusters.NativePlugins;


namespace Saga
{
	public class InformationUIView : MonoBehaviour, IDisposable
	{
		[SerializeField]
		private WebView webView;
		private float widthRatio = 0.6875f;
		private float heightRatio = 0.8611111f;
		private float webViewLoadingTime = 30.0f;
		private UnityAction hideAction;
		private IEnumerator checkOutRoutineWork;
		private bool isHideLoadingWithClose = true;

		void Start ()
		{
			float x = Screen.width;
			float y = Screen.height;
			// Height follows width, not screen height: on a 1280 by 720 screen the width is 880,
			// the height 620, and the frame origin is (200, 50).
			float width = x * widthRatio;
			float height = width * 0.70454544f;
			Rect frame = new Rect ((x - width) / 2, (y - height) / 2, width, height);
			if (webView != null) {
				//  WebViewの表示位置を設定
				webView.Frame = frame;
				// These events are static on WebView, so they are removed again in Close and
				// Dispose to stop this instance receiving them after it is gone.
				AddWebViewEvent ();
			}

			//  読み込み終了時自動表示を停止
			webView.AutoShowOnLoadFinish = false;

			isHideLoadingWithClose = true;
		}

		/// <summary>
		/// 画面を閉じる
		/// </summary>
		public bool Close ()
		{
			RemoveWebViewEvent ();
			webView.Hide ();
			// Destroying the object triggers OnDestroy, which unsubscribes a second time; in C#,
			// removing a handler that is not attached does nothing.
			GameObject.Destroy (this.gameObject);
			if (isHideLoadingWithClose) {
				LoadingManager.Instance.HideLoading ();
			}
			return true;
		}

		/// <summary>
		/// 表示するWebの情報をを指定する
		/// <param name="_url">表示するもののURLの値</param>
		/// </summary>
		public void LoadRequest (string _url)
		{
			webView.AddNewURLSchemeName ("examplescheme");
			webView.AddNewURLSchemeName ("mailto");
			webView.AddNewURLSchemeName ("tel");
			webView.LoadRequest (_url);
		}

		/// <summary>
		/// webViewイベントを追加
		/// </summary>
		void AddWebViewEvent ()
		{
			//  Webロードが開始時
			WebView.DidStartLoadEvent += DidStartLoadEvent;
			//  Webロードが終了時
			WebView.DidFinishLoadEvent += DidFinishLoadEvent;
			//  Webからメッセージが受信時
			WebView.DidReceiveMessageEvent += DidReceiveMessageEvent;
		}

		/// <summary>
		/// webViewイベントを除外
		/// </summary>
		void RemoveWebViewEvent ()
		{
			//  Webロードが開始時
			WebView.DidStartLoadEvent -= DidStartLoadEvent;
			//  Webロードが終了時
			WebView.DidFinishLoadEvent -= DidFinishLoadEvent;
			//  Webからメッセージが受信時
			WebView.DidReceiveMessageEvent -= DidReceiveMessageEvent;
		}

		/// <summary>
		/// Event: Load中のイベント処理
		/// </summary>
		/// <param name="wb">Wb.</param>
		private void DidStartLoadEvent(WebView wb)
		{
			LoadingManager.Instance.ShowLoading (1.0f);
			if (checkOutRoutineWork != null) {
				StopCoroutine (checkOutRoutineWork);
			}
			// Each load start replaces any running timer, so every navigation gets its own full 30
			// seconds.
			checkOutRoutineWork = CheckTimeout ();
			StartCoroutine (checkOutRoutineWork);
		}

		private IEnumerator CheckTimeout ()
		{
			yield return new WaitForSeconds (webViewLoadingTime);
			if (webView != null) {
				webView.StopLoading ();
				webView.Destroy ();
			}
			// The loading indicator stays up until the timeout message box is dismissed.
			Hide ();
			MessageBox.Show (I18n.Instance.t ("error_timeout", "error"),
				string.Empty,
				(object _sender, MessageBoxConst.MsgBoxResult _result) => {
					LoadingManager.Instance.HideLoading ();
				}, TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
			yield return null;
		}


		/// <summary>
		/// Event: Loadが完了したイベント処理
		/// </summary>
		/// <param name="wb">Wb.</param>
		private void DidFinishLoadEvent(WebView wb)
		{
			webView.Show ();
			StopCoroutine (checkOutRoutineWork);
			LoadingManager.Instance.HideLoading ();
		}

		/// <summary>
		/// 受信時のイベント処理
		/// </summary>
		/// <param name="wb">Wb.</param>
		/// <param name="ms">Ms.</param>
		void DidReceiveMessageEvent(WebView wb, WebViewMessage ms)
		{
			string processUrl = string.Empty;
			if (ms != null) {
				if (ms.SchemeName == "mailto" || ms.SchemeName == "tel") {
					return;
				} else if (ms.Host == "mailto") {
					SchemeReceiver.Instance.OpenMailParams (ms.Arguments);
					return;
				} else if (ms.Host == "scene") {
					if (SchemeReceiver.Instance.OpenSceneParams (ms.Arguments)) {
						Hide ();
					}
					return;
				} else {
					// Rebuilds a query URL from the message: host x with arguments a=1 and b=2
					// becomes "x/?a=1&b=2", and the ampersand is left off only after the last key.
					processUrl = ms.Host + "/?";
					KeyValuePair <string, string> lastKeyValue = default(KeyValuePair <string, string>);
					if (ms.Arguments != null && 0 < ms.Arguments.Count) {
						lastKeyValue = ms.Arguments.Last ();
						foreach (string keys in ms.Arguments.Keys) {
							processUrl += keys + "=" + ms.Arguments [keys];
							if (keys != lastKeyValue.Key) {
								processUrl += "&";
							}
						}
					}
				}
			}
			bool isScheme = false;
			if (processUrl != string.Empty) {
				isScheme = Singleton <AteamidManager>.Instance.RunProcessByScheme (processUrl);
				// Once a URL has been handed to RunProcessByScheme, Close no longer hides the
				// loading indicator.
				isHideLoadingWithClose = false;
			}

			// A null message or a false result from RunProcessByScheme shows
			// TransferAteamidEndDialog with state 0, which takes its failed branch.
			if (!isScheme) {
				TransferAteamidEndDialog.Show (0, (object sender, MessageBoxConst.MsgBoxResult result) => {
					return;
				});
			}
			Hide ();
			return;
		}

		public void Hide()
		{
			if (hideAction != null) {
				hideAction.Invoke ();		
			}
		}

		/// <summary>
		///  Closeボタン動作指定.
		/// </summary>
		public void SetHideAction(UnityAction _action)
		{
			hideAction = _action;
		}


		public void Dispose()
		{
			RemoveWebViewEvent ();

			if (webView != null) {
				webView.StopLoading ();
				webView.Destroy ();
				webView.Hide ();
			}
		}

		void OnDestroy()
		{
			Dispose ();
		}
	}
}
