/*
 * Base for modal popups. Create instantiates a root prefab, lets the caller's delegate add the
 * concrete Popup subclass, then sizes it. Awake, which Unity runs during AddComponent on an active
 * object, finds the Popup, Contents, Mask and CloseButton children, sends mask and close-button
 * clicks to Hide with a cancel sound, and registers Hide for the back key. Hide removes that
 * back-key entry and destroys the whole popup object; subclasses override it to add their own
 * steps.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class Popup : MonoBehaviour
	{
		// ポップアップの生成関数の型
		public delegate Popup AddComponentDelegate(GameObject _gameObject);

		// プレハブの名前
		public static string POPUP_PREFAB_NAME = "UI/PopupRoot";

		// ルートオブジェクト
		public GameObject root;

		// コンテンツ（メニュー、テキストなど）を格納するパネル
		public GameObject contents;

		// 背面タップボタン
		private GameObject		button;
		private UnityEngine.UI.Button	mask;

		// ポップアップを出現させる
		public static Popup Create(float _width, float _height, AddComponentDelegate _addComponent)
		{
			var obj	= (GameObject)Instantiate(Resources.Load<GameObject>(POPUP_PREFAB_NAME));

			Popup popup = _addComponent(obj);
			// This works only because Awake has already filled contents and button while the
			// delegate added the component.
			popup.ChangeSize(_width, _height);

			return popup;
		}
		public static Popup Create(float _width, float _height, AddComponentDelegate _addComponent, string _basePrefabName)
		{
			var obj	= (GameObject)Instantiate(Resources.Load<GameObject>(_basePrefabName));

			Popup popup = _addComponent(obj);
			popup.ChangeSize(_width, _height);

			return popup;
		}
		
		// ポップアップのサイズを変える
		protected void ChangeSize(float _width, float _height)
		{
			contents.GetComponent<RectTransform>().sizeDelta = new Vector2(_width, _height);
			// Puts the close button 18 units outside the top-left corner; for 600 by 450 it lands
			// at (-318, 243, 0).
			button.transform.localPosition = new Vector3(-_width / 2 - 18, _height / 2 + 18, 0);
		}

		// ポップアップを閉じる
		virtual protected void Hide()
		{
			SceneManager.Instance.RemoveBackKeyActionEvent();
			Destroy(gameObject);
		}

		// 初期化
		virtual protected void Awake()
		{
			// 各オブジェクト取得
			root = transform.Find("Popup").gameObject;
			contents = transform.Find("Popup/Contents").gameObject;
			mask = transform.Find("Mask").gameObject.GetComponent<UnityEngine.UI.Button>();
			mask.onClick.AddListener(() =>
					{
					Hide();
					SoundPlayer.Instance.PlayButtonCancel();
					});
			button = transform.Find("Popup/CloseButton").gameObject;

			var btn = button.GetComponent<UnityEngine.UI.Button>();
			btn.onClick.AddListener(() => {
				Hide();
				SoundPlayer.Instance.PlayButtonCancel();
			});
			SceneManager.Instance.AddBackKeyActionEvent(Hide);
		}
	}
}
