using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;


namespace Saga
{
	/// <summary>
    /// Scheme処理クラス.
    /// </summary>
	public class SchemeReceiver : SingletonMonoBehaviour<SchemeReceiver>
	{
		#region Const
		public const string HOST_CHANGE_SCENE	= "scene";
		/// <summary>
		/// Matched as a prefix in OpenURL; the trailing slash keeps a host such as "scenes" from
		/// matching.
		/// </summary>
		public const string SCHEME_CHANGE_SCENE = "galrozo://" + HOST_CHANGE_SCENE + "/";
		public const string HOST_MAIL_TO = "mailto";
		public const string SCHEME_MAIL_TO = "galrozo://" + HOST_MAIL_TO + "/";
		public const string HOST_TEL = "tel";
		#endregion Const

		#region Singleton
		private static SchemeReceiver instance = null;
		/// <summary>
		/// Hides the base Instance; the first call creates a GameObject that survives scene loads,
		/// so later calls return that same component.
		/// </summary>
		public static new SchemeReceiver Instance
		{
			get
			{
				if ( instance == null )
				{
					GameObject obj = new GameObject();
					obj.name = "SchemeReceiver";
                    instance = obj.AddComponent<SchemeReceiver>();
                    DontDestroyOnLoad(obj);
				}
				return instance;
			}
		}
		#endregion SchemeReceiver

		#region Public
		/// <summary>
		/// 初期化処理
		/// </summary>
		public void Initialize()
		{
		}

		/// <summary>
		/// 起動時にURLを確認する.
		/// </summary>
		public void InitialCheckScheme()
		{
			string urlScheme = PopUrlScheme();
			if (urlScheme != null)
			{
				OpenURL(urlScheme);
			}
		}

		protected virtual void TriggerOpenURL(string _url)
		{
			// Discards any URL stored in PlayerPrefs so a later InitialCheckScheme does not open
			// it a second time.
			PopUrlScheme();
			OpenURL(_url);
		}

		public string RemoveScheme(string _url)
		{
			return _url.Replace("galrozo://", string.Empty);
		}

		#endregion Public

		#region private & protected
		private string PopUrlScheme()
		{
			string urlScheme = PlayerPrefs.GetString("galrozo");
			if (urlScheme != null)
			{
			    PlayerPrefs.DeleteKey("galrozo");
			}

			return urlScheme;
		}

		private void OpenURL(string _url)
		{
			// IndexOf of zero means the URL begins with the prefix; URLs with neither prefix are
			// ignored.
			if (_url.IndexOf(SCHEME_CHANGE_SCENE) == 0)
			{
				// scene
				SceneManager.Instance.LoadSceneByScheme(RemoveScheme(_url));
			}
			else if (_url.IndexOf(SCHEME_MAIL_TO) == 0)
			{
				// mail
				OpenMail(RemoveScheme(_url));
			}

		}

		private void OpenMail(string _url)
		{	
		}

		/// <summary>
		/// Schemeデータをもとに画面遷移.
		/// </summary>
		/// <param name="_params"></param>
		/// <returns></returns>
		public bool OpenSceneParams(Dictionary<string, string> _params)
		{
			return SceneManager.Instance.LoadSceneByParams(_params);
		}

		// UnityのPlatformはiOSとAndroidのみを想定して実装する
		public void OpenMailParams(Dictionary<string, string> _params)
		{
			string value = GenerateMailToScheme(_params);
			Application.OpenURL(value);
		}

		string GenerateMailToScheme(Dictionary<string, string> _params)
		{
			string to = string.Empty;
			string subject = string.Empty;
			string body = string.Empty;
			
			string scheme = "mailto:";
			
			// Without a "to" parameter the result stays the bare "mailto:" string.
			if (_params.TryGetValue("to", out to))
			{
				_params.TryGetValue("subject",out subject);
				_params.TryGetValue("body", out body);

				to = Uri.UnescapeDataString(to);
				// A missing subject or body leaves null from TryGetValue, so it becomes an empty
				// string before unescaping.
				subject = Uri.UnescapeDataString(subject ?? string.Empty);
				body = Uri.UnescapeDataString(body ?? string.Empty);

				Dictionary<string, string> deviceInfo = DeviceInfo.GetDeviceInfo();
				Account account = Account.LoadFromVolatileStorage();

				// A player id of zero is treated as absent and yields empty text in the body.
				string playerId = (0 != account.playerId) ? account.playerId.ToString() : string.Empty;
				string playerName = (null != GameManager.GetPlayer()) ? GameManager.GetPlayer().name :  string.Empty;
				string gameTimeZone = account.timeZone;

				// Placeholders are replaced only in a non-empty body; an empty body skips all the
				// lookups below.
				if(!string.IsNullOrEmpty(body))
				{
					body = body.Replace("{PLATFORM_NAME}", "android")
						.Replace("{PLAYER_ID}", playerId)
						.Replace("{PLAYER_NAME}", playerName)
						.Replace("{DEVICE_NAME}", deviceInfo.GetKeyValue("deviceModel", string.Empty))
						.Replace("{OS_VERSION}", deviceInfo.GetKeyValue("operatingSystem", string.Empty))
						.Replace("{APP_VERSION}", string.Format("{0}:{1}", "1.0.0", 102))
						.Replace("{DEVICE_TIME}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"))
						.Replace("{GAME_TIME}", TimeUtil.UtcNow.ToString("yyyy/MM/dd HH:mm:ss"))
						.Replace("{DEVICE_TIME_ZONE}", deviceInfo.GetKeyValue("timeZone", string.Empty))
						.Replace("{GAME_TIME_ZONE}", gameTimeZone);
				}
				
				if(!string.IsNullOrEmpty(to))
				{
					to = to.Replace("{PLATFORM_NAME}", "android");
				}
			
				// Subject and body are escaped again after substitution, while the recipient is
				// inserted as unescaped text.
				scheme = string.Format("mailto:{0}?subject={1}&body={2}", to, Uri.EscapeDataString(subject ?? string.Empty), Uri.EscapeDataString(body ?? string.Empty));
			}

			return scheme;
		}
		#endregion private
	}
}
