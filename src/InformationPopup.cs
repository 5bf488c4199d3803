/*
 * Opens server pages (information, terms, support, help, account transfer and the ateamid home) in
 * an embedded web view. Show builds the window from a separate web root prefab and instantiates
 * the view; one of the LoadRequest methods then chooses the page. Help pages can be looked up by
 * name through a tab-separated id table, loaded once from an asset bundle. While enabled, the
 * popup closes itself on any logged exception or any network error notification.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

namespace Saga
{
	public class InformationPopup : Popup
	{
		// csvの列を分けるセパレータ
		private const char SEPARATOR = '\t';
		
		protected InformationUIView view;

		private Dictionary<string, int> helpUrlIds = null;

		public static InformationPopup Show(float _width = 980, float _height = 660)
		{
			InformationPopup popup = new InformationPopup();

			// Without a connection, a retry error is shown and the returned instance gets no
			// window or view. The LoadRequest calls on it then do nothing because view stays null.
			if(Application.internetReachability	== NetworkReachability.NotReachable)
			{
				MessageBox.Show(I18n.Instance.t("error_connection_retry", "error"), null, null);
				return popup;
			}

			popup = Popup.Create(_width, _height, _gameObject => _gameObject.AddComponent<InformationPopup>(), "UI/PopupWebRoot") as InformationPopup;

			popup.SetContents();

			return popup;
		}


		public void SetContents()
		{
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("UI/Popup/InformationPopup"));
			view = obj.GetComponent<InformationUIView>();
			view.SetHideAction(Hide);
			obj.transform.SetParent(contents.transform, false);
		}


		public void LoadRequestInfo()
		{
			// Each page URL carries the device time zone and locale as query parameters.
			string url = string.Format("{0}/information/top?timezone={1}&locale={2}", "http://www.game.example/web/app", DeviceInfo.GetTimeZone(), DeviceInfo.GetLocale());

			if(view != null)
			{
				view.LoadRequest(url);
			}
		}

		
		public void LoadRequestTerms()
		{
			string url = string.Format("{0}/terms/top?timezone={1}&locale={2}", "http://www.game.example/web/app", DeviceInfo.GetTimeZone(), DeviceInfo.GetLocale());

			if(view != null)
			{
				view.LoadRequest(url);
			}
		}
		
		
		public void LoadRequestSupport()
		{
			string url = string.Format("{0}/support/top?timezone={1}&locale={2}", "http://www.game.example/web/app", DeviceInfo.GetTimeZone(), DeviceInfo.GetLocale());

			if(view != null)
			{
				view.LoadRequest(url);
			}
		}

		
		public void LoadRequestHelp(string _key = null)
		{
			if(view == null)	return;
			string url = string.Format("{0}/help/top?timezone={1}&locale={2}", "http://www.game.example/web/app", DeviceInfo.GetTimeZone(), DeviceInfo.GetLocale());

			// キーが指定されていないときはトップページへ遷移
			if(_key != null)
			{
				// The id table loads only on the first keyed request. This call returns, and the
				// load callback reruns it; the rerun finds the table filled and goes on to the key
				// lookup.
				if(helpUrlIds == null)
				{
					Singleton<ResourceManager>.Instance.GetAssetBundle("Additional/Masters/url", AssetType.COMMON, true, _ab =>
					                                                   {
						helpUrlIds = new Dictionary<string, int>();
						
						TextAsset txt = _ab as TextAsset;
						
						StringReader stringReader = new StringReader(txt.text);
						
						while (stringReader.Peek() > -1) {
							
							string line = stringReader.ReadLine();
							// Each line is a key, a tab, then a numeric id. For example, a line
							// "name<tab>12" maps "name" to 12. A repeated key makes Dictionary.Add
							// throw.
							string[] values = line.Split(SEPARATOR);
							
							helpUrlIds.Add(values[0].ToString(), values[1].ToInt());
						}
						LoadRequestHelp(_key);
						stringReader.Dispose();
					});
					return;
				}
				else if(helpUrlIds.ContainsKey(_key) == true)
				{
					// A key that is not in the table falls through to the help top page URL built
					// above.
					url = string.Format("{0}/help/detail?timezone={1}&locale={2}&id={3}", "http://www.game.example/web/app", DeviceInfo.GetTimeZone(), DeviceInfo.GetLocale(), helpUrlIds[_key]);
				}
			}

			view.LoadRequest(url);
		}

		public void LoadRequestTransfer()
		{
			// Builds an authorization-code request with the manager's URL and client id; the
			// redirect_uri value is percent-encoded.
			var url = string.Format("{0}?client_id={1}&response_type=code&state=a&scope=&redirect_uri={2}%3a%2f%2fateamid%2f", Singleton<AteamidManager>.Instance.ateamidUrl, Singleton<AteamidManager>.Instance.clientId, "examplescheme");

			if(view != null)
			{
				view.LoadRequest(url);
			}
		}

		public void LoadRequestHomeAteamid()
		{
			var url = string.Format("{0}?client_id={1}", Singleton<AteamidManager>.Instance.ateamidHomeUrl, Singleton<AteamidManager>.Instance.clientId);

			if(view != null)
			{
				view.LoadRequest(url);
			}
		}

		protected override void Hide()
		{
			// The view's Close decides whether the popup may close; when it returns false, the
			// popup stays open.
			if(view != null && view.Close() == false)
			{
				return;
			}

			base.Hide();
		}

		/// <summary>WebView用のコールバック</summary>
		public void ErrorCallBack()
		{
			Hide();
		}

		/// <summary>ログ取得用コールバック</summary>
		private void HandleLog(string logString, string stackTrace, LogType type) {
			// Only exceptions close the popup; all other log types are ignored.
			if(type != LogType.Exception){
				return;
			}
			ErrorCallBack();
		}
		
		/// <summary>
		/// Subscriptions are added here and removed in OnDisable, so the static log event and the
		/// network singleton stop calling a disabled popup.
		/// </summary>
		protected virtual void OnEnable()
		{
			Application.logMessageReceived += HandleLog;
			Network.Instance.errorNotification += ErrorCallBack;
		}
		
		protected virtual void OnDisable()
		{
			Application.logMessageReceived -= HandleLog;
			Network.Instance.errorNotification -= ErrorCallBack;
		}

	}
}
