/*
 * Popup that loads an input prefab and places it in the popup contents. When the prefab's button
 * is pressed, it passes the entered text to the callback given to Show and closes.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ChatSelectToDirectMessage : Popup
	{
		private static Popup.AddComponentDelegate createComponent = (GameObject _go) => { return _go.AddComponent<ChatSelectToDirectMessage>(); };

		private System.Action<string> commitCallback;

		public static ChatSelectToDirectMessage Show(Transform _parent, System.Action<string> _commitCallback)
		{
			var popup = Popup.Create(500f, 200f, createComponent) as ChatSelectToDirectMessage;
			popup.commitCallback = _commitCallback;
			popup.transform.SetParent(_parent, false);
			return popup;
		}


		// Awake is called when the script instance is being loaded.
		protected override void Awake()
		{
			base.Awake();
			StartCoroutine(Initialize());
		}


		private IEnumerator Initialize()
		{
			// The load callback sets this to false, and the coroutine polls it each frame before
			// instantiating.
			bool isLoading = true;
			GameObject selectToDirectMessageOp = null;

			// Prefab読み込み
			ResourceManager.Instance.GetAssetBundle("Additional/UI/Chat/SelectToDirectMessage", AssetType.COMMON,
				true, (UnityEngine.Object asset) =>
				{
					selectToDirectMessageOp = asset as GameObject;
					isLoading = false;
				});

			while (isLoading)
			{
				yield return null;
			}

			// 生成
			GameObject selectToDirectMessage = Instantiate(selectToDirectMessageOp);
			selectToDirectMessage.transform.SetParent(this.contents.transform, false);
			// Only the first Button found under the prefab is wired to OnCommit.
			selectToDirectMessage.GetComponentInChildren<Button>().onClick.AddListener(OnCommit);
		}


		private void OnCommit()
		{
			// Reads the first InputField found under this popup, which includes the loaded prefab.
			commitCallback.Invoke(GetComponentInChildren<InputField>().text);
			Hide();
		}
	}
}
