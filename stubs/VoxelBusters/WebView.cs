// Stand-in for VoxelBusters Cross Platform Native Plugins' WebView: a native web view over the game.
// Nothing is fetched or drawn: LoadRequest records the URL (RequestedUrls) and raises the start-load
// event on the next frame and the finish-load event on the frame after; a URL whose scheme was added
// with AddNewURLSchemeName is not loaded but raised as a message, as a tapped link would be. A page
// of the member sign-in site (SignInSite) then redirects where that site sends the signed-in member.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public delegate void WebViewEventHandler(WebView _webView);

	public delegate void WebViewMessageHandler(WebView _webView, WebViewMessage _message);

	public class WebView : MonoBehaviour
	{
		/// <summary>Every URL LoadRequest was called with, by any web view, in order.</summary>
		public static readonly List<string> RequestedUrls = new List<string>();

		/// <summary>
		/// The member sign-in site's stand-in, set by the host or a test: for a URL the view loads, the
		/// URL its page redirects to (its redirect_uri with a code for the signed-in member), or null.
		/// </summary>
		public static Func<string, string> SignInSite;

		private readonly List<string> schemeNames = new List<string>();
		private int load;

		public static event WebViewEventHandler DidStartLoadEvent;

		public static event WebViewEventHandler DidFinishLoadEvent;

		public static event WebViewMessageHandler DidReceiveMessageEvent;

		/// <summary>Where the view sits on the screen, in pixels.</summary>
		public Rect Frame { get; set; }

		public bool AutoShowOnLoadFinish { get; set; } = true;

		/// <summary>Whether the view is shown (Show, Hide, or a finished load with AutoShowOnLoadFinish).</summary>
		public bool IsShowing { get; private set; }

		public void AddNewURLSchemeName(string _newURLSchemeName)
		{
			if (!this.schemeNames.Contains(_newURLSchemeName))
			{
				this.schemeNames.Add(_newURLSchemeName);
			}
		}

		public void LoadRequest(string _url)
		{
			RequestedUrls.Add(_url);
			WebViewMessage message = WebViewMessage.Parse(_url);
			if (message != null && this.schemeNames.Contains(message.SchemeName))
			{
				NPBinding.Post(() =>
				{
					WebViewMessageHandler handler = DidReceiveMessageEvent;
					if (this != null && handler != null)
					{
						handler(this, message);
					}
				});
				return;
			}
			int current = ++this.load;
			NPBinding.Post(() =>
			{
				if (this == null || current != this.load)
				{
					return;
				}
				WebViewEventHandler started = DidStartLoadEvent;
				if (started != null)
				{
					started(this);
				}
				NPBinding.Post(() =>
				{
					if (this == null || current != this.load)
					{
						return;
					}
					int loaded = ++this.load;
					if (this.AutoShowOnLoadFinish)
					{
						this.IsShowing = true;
					}
					WebViewEventHandler finished = DidFinishLoadEvent;
					if (finished != null)
					{
						finished(this);
					}
					string redirect = SignInSite != null ? SignInSite(_url) : null;
					if (redirect != null)
					{
						NPBinding.Post(() =>
						{
							if (this != null && loaded == this.load)
							{
								this.LoadRequest(redirect);
							}
						});
					}
				});
			});
		}

		/// <summary>Stops a load in progress: its remaining events are not raised.</summary>
		public void StopLoading()
		{
			this.load++;
		}

		public void Show()
		{
			this.IsShowing = true;
		}

		public void Hide()
		{
			this.IsShowing = false;
		}

		/// <summary>Releases the native view (the component stays).</summary>
		public void Destroy()
		{
			this.load++;
			this.IsShowing = false;
		}
	}

	/// <summary>A link with a registered scheme: scheme://host?key=value&amp;...</summary>
	public class WebViewMessage
	{
		public string SchemeName { get; private set; }

		public string Host { get; private set; }

		public Dictionary<string, string> Arguments { get; private set; }

		internal static WebViewMessage Parse(string _url)
		{
			if (string.IsNullOrEmpty(_url))
			{
				return null;
			}
			int colon = _url.IndexOf(':');
			if (colon <= 0)
			{
				return null;
			}
			WebViewMessage message = new WebViewMessage();
			message.SchemeName = _url.Substring(0, colon);
			message.Arguments = new Dictionary<string, string>();
			string rest = _url.Substring(colon + 1);
			if (rest.StartsWith("//", StringComparison.Ordinal))
			{
				rest = rest.Substring(2);
			}
			int query = rest.IndexOf('?');
			string path = query < 0 ? rest : rest.Substring(0, query);
			int slash = path.IndexOf('/');
			message.Host = Uri.UnescapeDataString(slash < 0 ? path : path.Substring(0, slash));
			if (query >= 0)
			{
				foreach (string pair in rest.Substring(query + 1).Split('&'))
				{
					if (pair.Length == 0)
					{
						continue;
					}
					int equals = pair.IndexOf('=');
					string key = Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals));
					string value = equals < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(equals + 1));
					message.Arguments[key] = value;
				}
			}
			return message;
		}
	}
}
