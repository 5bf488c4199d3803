using System.Collections;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Root of the chat overlay ("UIChatRoot"): it outlives scene changes and holds the one chat
	/// window, which each scene asks for during its set-up. The start scene destroys the root.
	/// </summary>
	public class ChatRoot : MonoBehaviour
	{
		/// <summary>Name of the root object; scenes look it up by this name.</summary>
		public const string ROOT_NAME = "UIChatRoot";

		/// <summary>Prefab of the chat window.</summary>
		private const string CHAT_WINDOW_PREFAB = "UI/Chat/ChatWindow";

		private static ChatRoot instance;

		/// <summary>
		/// The root in use; it is made on the first ask.
		/// </summary>
		public static ChatRoot Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject root = GameObject.Find(ROOT_NAME);
					if (root == null)
					{
						root = new GameObject(ROOT_NAME);
					}
					instance = root.GetComponent<ChatRoot>();
					if (instance == null)
					{
						instance = root.AddComponent<ChatRoot>();
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// The chat window; null until PrepareChatWindow has run.
		/// </summary>
		public ChatWindow ChatWindow { get; private set; }

		private void Awake()
		{
			if (instance != null && instance != this)
			{
				Destroy(this);
				return;
			}
			instance = this;
			this.gameObject.name = ROOT_NAME;
			DontDestroyOnLoad(this.gameObject);
		}

		private void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		/// <summary>
		/// Makes the chat window the first time and lets it start (it begins to connect to the
		/// chat server on its own); later calls find it ready.
		/// </summary>
		public IEnumerator PrepareChatWindow()
		{
			if (this.ChatWindow == null)
			{
				GameObject prefab = Resources.Load<GameObject>(CHAT_WINDOW_PREFAB);
				GameObject window = prefab != null ? Instantiate(prefab) : new GameObject("ChatWindow");
				window.transform.SetParent(this.transform, false);

				ChatWindow chatWindow = window.GetComponent<ChatWindow>();
				if (chatWindow == null)
				{
					chatWindow = window.AddComponent<ChatWindow>();
				}
				this.ChatWindow = chatWindow;

				// The window's Start runs before the next frame's updates.
				yield return null;
			}
		}
	}
}
