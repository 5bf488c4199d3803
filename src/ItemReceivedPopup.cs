/*
 * Shows the rewards a player has just received, with OK, quest map and blacksmith buttons. Rewards
 * arrive as stash entries, int or object dictionaries, or login bonus items, and each is converted
 * to a ReceivedItem. All overloads meet in the List<ReceivedItem> Show, which sizes the window,
 * fills the view and parents the popup. Every close shows the pending convert list first, then
 * runs the optional close action, then hides.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace Saga
{
	/// <summary>
	/// Read-only description of one received reward: content id, amount, type code, star and
	/// equipment type.
	/// </summary>
	[Serializable]
	public class ReceivedItem
	{
		/// <summary>
		/// Type codes compared against ContentType.
		/// </summary>
		public const int CONTENT_TYPE_SOUL_CRYSTAL = 1, CONTENT_TYPE_SOUL = 2, CONTENT_TYPE_ITEM = 3, CONTENT_TYPE_CHARA = 4, CONTENT_TYPE_TOKEN = 5, CONTENT_TYPE_STAMINA = 6, CONTENT_TYPE_USER_EXP = 7, CONTENT_TYPE_EQUIPMENT = 8;
		/// <summary>
		/// EquipmentType defaults to 1 here when not given.
		/// </summary>
		public ReceivedItem(int _contentId, int _contentAmount, int _contentType, int _contentStar = 0, int _equipmentType = 1)
		{
			ContentId		= _contentId;
			ContentAmount	= _contentAmount;
			ContentType		= _contentType;
			ContentStar		= _contentStar;
			EquipmentType	= _equipmentType;
		}
		
		public ReceivedItem(Dictionary<string, int> _data)
		{
			// A missing key leaves its property at the int default 0. This includes EquipmentType,
			// unlike the first constructor's default of 1.
			if (_data.ContainsKey("content_id"))		{ ContentId = _data["content_id"]; }
			if (_data.ContainsKey("content_amount"))	{ ContentAmount = _data["content_amount"]; }
			if (_data.ContainsKey("content_type"))		{ ContentType = _data["content_type"]; }
			if (_data.ContainsKey("content_star"))		{ ContentStar = _data["content_star"]; }
			if (_data.ContainsKey("equipment_type"))	{ EquipmentType = _data["equipment_type"]; }
		}
		
		public ReceivedItem(Dictionary<string, object> _data)
		{
			// Same as the int dictionary constructor, except each value first goes through ToInt.
			if (_data.ContainsKey("content_id"))		{ ContentId = _data["content_id"].ToInt(); }
			if (_data.ContainsKey("content_amount"))	{ ContentAmount = _data["content_amount"].ToInt(); }
			if (_data.ContainsKey("content_type"))		{ ContentType = _data["content_type"].ToInt(); }
			if (_data.ContainsKey("content_star"))		{ ContentStar = _data["content_star"].ToInt(); }
			if (_data.ContainsKey("equipment_type"))	{ EquipmentType = _data["equipment_type"].ToInt(); }
		}
		
		public ReceivedItem(StashData _data)
		{
			ContentId		= _data.contentId;
			ContentAmount	= _data.contentAmount;
			ContentType		= _data.contentType;
			ContentStar		= _data.star;
			EquipmentType	= _data.equipmentType;
		}

		public ReceivedItem(LoginBonus.ObtainItem _data)
		{
			ContentId		= _data.ContentId;
			ContentAmount	= _data.ContentAmount;
			// Star and EquipmentType stay 0 for login bonus rewards.
			ContentType		= _data.ContentType;
		}

		public int ContentId		{ get; private set; }
		public int ContentAmount	{ get; private set; }
		public int	ContentType		{ get; private set; }
		public int ContentStar		{ get; private set; }
		public int EquipmentType	{ get; private set; }
	}

	public class ItemReceivedPopup : Popup
	{
		private ItemReceivedPopupUIView	itemReceivedPopupUIView;
		private Action					onCloseAction;

		public static ItemReceivedPopup Show(List<StashData> _items, Transform _parent, int _state = 1, List<int> _converted = null)
		{
			// A null list returns null without creating a popup. Stash entries are the only source
			// that passes true for the stash flag.
			if(_items == null) {
				return null;
			}

			List<ReceivedItem> items = new List<ReceivedItem>();

			for (int i = 0; i < _items.Count; i++)
			{
				items.Add(new ReceivedItem(_items[i]));
			}

			return Show(items, _parent, _state, true, _converted);
		}

		public static ItemReceivedPopup Show(List<Dictionary<string, int>> _items, Transform _parent, int _state = 1, List<int> _converted = null)
		{
			if(_items == null) {
				return null;
			}

			List<ReceivedItem> items = new List<ReceivedItem>();
			
			for (int i = 0; i < _items.Count; i++)
			{
				items.Add(new ReceivedItem(_items[i]));
			}

			return Show(items, _parent, _state, false, _converted);
		}
		
		public static ItemReceivedPopup Show(List<Dictionary<string, object>> _items, Transform _parent, int _state = 1, List<int> _converted = null)
		{
			if(_items == null) {
				return null;
			}

			List<ReceivedItem> items = new List<ReceivedItem>();
			
			for (int i = 0; i < _items.Count; i++)
			{
				items.Add(new ReceivedItem(_items[i]));
			}
				
			return Show(items, _parent, _state, false, _converted);
		}

		/// <summary>
		/// The list must not be null here; the other overloads check for null before calling this.
		/// </summary>
		public static ItemReceivedPopup Show(List<ReceivedItem> _items, Transform _parent, int _state = 1, bool _isStash = false, List<int> _converted = null)
		{
			float width  = 720.0f;
			float height = 540.0f;
			
			// The window is 720 by 540 by default and 640 by 480 for zero or one item. Stash lists
			// keep width 720, so a single stash item gives 720 by 480.
			if (_items.Count <= 1)
			{
				width  = 640.0f;
				height = 480.0f;
			}

			if (_isStash)
			{
				width = 720.0f;
			}

			ItemReceivedPopup popup = Popup.Create(width, height, _gameObject => _gameObject.AddComponent<ItemReceivedPopup>()) as ItemReceivedPopup;
				
			popup.SetContents(_items, _state, _isStash, _converted);
			// The popup is moved under the caller's transform only after its contents are filled.
			popup.transform.SetParent(_parent, false);
				
			return popup;
		}
		
		private void SetContents(List<ReceivedItem> _items, int _state, bool _isStash, List<int> _converted)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/ItemReceived"));
			
			obj.transform.SetParent(contents.transform, false);
			
			itemReceivedPopupUIView = obj.GetComponent<ItemReceivedPopupUIView>();

			itemReceivedPopupUIView.Initialize(_items, _state, _isStash, _converted);
			

			// OK.
			Button ok = obj.transform.Find("Buttons/ButtonOk").GetComponent<Button>();
			ok.onClick.AddListener(() =>
			{
				SoundPlayer.Instance.PlayButtonOK();
				Hide();
			});
				
			// クエストマップへ
			Button quest = obj.transform.Find("Buttons/ButtonQuest").GetComponent<Button>();
			quest.onClick.AddListener(() =>
			{
				SoundPlayer.Instance.PlayButtonOK();
				// The scene load starts before the popup hides, so Hide's convert list and close
				// action run after the load request.
				SceneManager.Instance.LoadScene(SceneManager.SceneId.QUEST_MAP);
				Hide();
			});
			
			// 鍛冶屋へ
			Button equip = obj.transform.Find("Buttons/ButtonBlacksmith").GetComponent<Button>();
			equip.onClick.AddListener(() =>
			{
				SoundPlayer.Instance.PlayButtonOK();
				SceneManager.Instance.LoadScene(SceneManager.SceneId.BLACKSMITH);
				Hide();
			});
		}

		public void SetCloseAction(Action _action)
		{
			onCloseAction = _action;
		}

		protected override void Hide()
		{
			// Runs on every close, including closes from the scene-changing buttons.
			GameManager.GetConvertResourceInfo().ShowConvertList();
			// 非表示の時に何かを行いたければここで
			if (onCloseAction != null)
			{
				onCloseAction();
			}

			base.Hide();
		}
	}
}
