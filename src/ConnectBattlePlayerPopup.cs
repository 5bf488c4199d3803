/*
 * Shows the details of one finished connect battle room: the boss icon, quest name, difficulty
 * gauge, outcome markers, the viewing player's icon, name and damage, and a scrolling ranking of
 * other players. Show builds the popup and calls SetContents. SetContents instantiates the prefab,
 * caches child references and starts a coroutine that registers this object as a packet handler
 * and then sends the request. The reply lands in ReceiveConnectBattleHistories, which fills the
 * cached references; a failed or malformed reply shows a message box whose OK closes the popup.
 * Hide unregisters the handler, stops the coroutine and fires the result callback before the base
 * close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	//クエストボスプレイヤー一覧
	public class ConnectBattlePlayerPopup : Popup
	{
		/// <summary>
		/// Holds the InfiniteScroll used for the ranking; it and the fields below are found by path
		/// in SetContents, which runs before any reply is handled.
		/// </summary>
		protected GameObject scrollContent = null;
		private Transform iconEmitter = null;
		private Text textQuestName = null;
		private Transform difficultyGauge = null;
		private GameObject knockdownIcon = null;
		private GameObject victoryIcon = null;
		private GameObject defeatIcon = null;
		private Transform avatarIconEmitter = null;
		private Text textPlayerName = null;
		private Text textDamage = null;
		/// <summary>
		/// Kept so that Hide can unregister the same handler instance the coroutine registered.
		/// </summary>
		private SessionBase.EventHandler packetDispatchHandler = null;
		
		/// <summary>
		/// Kept so that Hide can stop the request if the popup closes during the short wait before
		/// the send.
		/// </summary>
		private Coroutine sendCoroutine = null;

		protected Action resultCallback = null;
		
		/// <summary>
		/// StartCoroutine runs the coroutine only up to its first wait before SetContents returns,
		/// so resultCallback is assigned here before the request is sent.
		/// </summary>
		public static ConnectBattlePlayerPopup Show(int _serverId, int _roomId, string _createdAt, int _packetId, Transform _parent, Action _resultCallback)
		{
			var component = Popup.Create(830.0f, 640.0f, (GameObject _gameObject) => {
				return _gameObject.AddComponent<ConnectBattlePlayerPopup>();
			});

			var popup = component as ConnectBattlePlayerPopup;
			
			popup.SetContents(_serverId, _roomId, _createdAt, _packetId);
			
			popup.resultCallback = _resultCallback;

			// Passing false keeps the popup's local layout instead of preserving its world
			// position under the new parent.
			popup.transform.SetParent(_parent, false);
			
			return popup;
		}

		protected void SetContents(int _serverId, int _roomId, string _createdAt, int _packetId)
		{
			GameObject prefab = Resources.Load<GameObject>("UI/Popup/ConnectBattlePlayers");
			UnityEngine.Object view = GameObject.Instantiate(prefab);
			GameObject obj = view as GameObject;
			obj.transform.SetParent(this.contents.transform, false);
			
			this.scrollContent = obj.transform.Find("ScrollView/ScrollContent").gameObject;
			
			this.iconEmitter = obj.transform.Find("BattleInformation/IconEmitter");
			this.difficultyGauge = obj.transform.Find("BattleInformation/Difficulty/Gauge");
			this.textQuestName = obj.transform.Find("BattleInformation/QuestName").GetComponent<Text>();
			this.knockdownIcon = obj.transform.Find("BattleInformation/KnockdownIcon").gameObject;
			this.victoryIcon = obj.transform.Find("BattleInformation/Victory").gameObject;
			this.defeatIcon = obj.transform.Find("BattleInformation/Defeat").gameObject;
			
			this.avatarIconEmitter = obj.transform.Find("PlayerInformation/AvatarIconEmitter");
			
			this.textPlayerName = obj.transform.Find("PlayerInformation/PlayerName/TextPlayerName").GetComponent<Text>();
			this.textDamage = obj.transform.Find("PlayerInformation/TextDamage").GetComponent<Text>();
			
			
			// The request parameters pass through unchanged; the coroutine handle is stored for
			// Hide.
			this.sendCoroutine = StartCoroutine(this.GetConnectBattleHistoryDetail(_serverId, _roomId, _createdAt, _packetId));
		}
		
		private IEnumerator GetConnectBattleHistoryDetail(int _serverId, int _roomId, string _createdAt, int _packetId)
		{
			// Registering before sending means a handler already exists when the reply arrives.
			this.packetDispatchHandler = Network.Instance.GetPacketHandler<ConnectBattlePlayerPopup>(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);
			
			// The send is delayed by a tenth of a second after registration; a Hide in that window
			// stops the coroutine, so no request goes out.
			yield return new WaitForSeconds(0.1f);
			
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["server_id"] = _serverId;
			data["room_id"] = _roomId;
			data["room_created_at"] = _createdAt;
			
			IMessage sendPacket = PacketMessage.Create(_packetId, data, 30);
			
			Network.Instance.GameServer.Send2(sendPacket);
		}
		
		/// <summary>
		/// Both reply ids route here, so the popup serves either packet id a caller passes to Show.
		/// </summary>
		[PacketDispatch(5503)]
		[PacketDispatch(5506)]
		public PacketResult ReceiveConnectBattleHistories(IMessage _msg)
		{
			// Three checks guard the reply: bad state, no "detail" key, and a detail that is not a
			// dictionary. Each shows an error whose OK closes the popup. Each returns SUCCESS, so
			// the packet counts as handled.
			if(!_msg.IsStateOK)
			{
				MessageBox.Show(I18n.Instance.t("error_connection", "error"), string.Empty, (object _sender, MessageBoxConst.MsgBoxResult _result) => {
					this.Hide();
				}, UnityEngine.TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				
				return PacketResult.SUCCESS;
			}

			if(!_msg.MessageData.ContainsKey("detail"))
			{
				MessageBox.Show(I18n.Instance.t("error_connection", "error"), (object _sender, MessageBoxConst.MsgBoxResult _result) => {
					this.Hide();
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				return PacketResult.SUCCESS;
			}
			
			System.Object detail = _msg.MessageData["detail"];
			
			Dictionary<string, object> data = detail as Dictionary<string, object>;
			if(data == null)
			{
				MessageBox.Show(I18n.Instance.t("error_connection", "error"), (object _sender, MessageBoxConst.MsgBoxResult _result) => {
					this.Hide();
				}, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				return PacketResult.SUCCESS;
			}
			
			// Cleared first so the quest name stays empty when "resources_id" is absent.
			this.textQuestName.text = string.Empty;
			
			if(data.ContainsKey("resources_id"))
			{
				// The key is built from the resource id; for example, 12 looks up "event_top_12"
				// in the "event" table.
				this.textQuestName.text = I18n.Instance.t(string.Format("event_top_{0}", data["resources_id"].ToInt()), "event");
			}

			// The boss is rebuilt from four reply fields only to draw its icon.
			Character character = Character.Create(new Dictionary<string, object>(){
					{"character_id", data["boss_character_id"].ToInt()},
					{"star", data["boss_star"].ToInt()},
					{"level", data["boss_level"].ToInt()},
					{"grade", data["boss_grade"].ToInt()}
				});
			
			CharacterRawIcon characterRawIcon = CharacterHelper.CreateIcon(character, CharacterRawIcon.DefineParts.SIMPLE_ICON);
			if(characterRawIcon != null)
			{
				characterRawIcon.SetIconColor(CharacterRawIcon.IconColors.NORMAL);
				characterRawIcon.ChangeScale(1.0f);
				characterRawIcon.gameObject.transform.SetParent(this.iconEmitter, false);
			}
			
			// Gauge children are named "1" to "5", and those up to the difficulty are shown.
			// Difficulty 3 shows 1, 2 and 3 and hides 4 and 5; a missing child is skipped.
			for(int i = 1; i <= 5; i++)
			{
				Transform transform = this.difficultyGauge.Find(i.ToString());
				if(transform != null)
				{
					if(i <= data["difficulty"].ToInt())
					{
						transform.gameObject.SetActive(true);
					}
					else
					{
						transform.gameObject.SetActive(false);
					}
				}
			}

			// All three markers are hidden first so that only the case matched below turns one on.
			this.knockdownIcon.SetActive(false);
			this.victoryIcon.SetActive(false);
			this.defeatIcon.SetActive(false);
			
			// With party state 2, room state 3 shows victory and knockdown and greys the boss
			// icon. Room state 4 shows the defeat marker with "defeat", and 5 shows it with
			// "time_over". Any other room state shows no marker.
			if(data["state_party"].ToInt() == 2)
			{
				switch(data["state_room"].ToInt())
				{
				case 3:
					this.victoryIcon.SetActive(true);
					this.knockdownIcon.SetActive(true);
					if(characterRawIcon != null)
					{
						characterRawIcon.SetIconColor(CharacterRawIcon.IconColors.DISABLE);
					}
					break;
					
				case 4:
					{
						Text text = this.defeatIcon.transform.Find("TextDefeat").GetComponent<Text>();
						text.text = I18n.Instance.t("defeat", "main");
					}
					
					this.defeatIcon.SetActive(true);
					break;

				case 5:
					{
						Text text = this.defeatIcon.transform.Find("TextDefeat").GetComponent<Text>();
						text.text = I18n.Instance.t("time_over", "main");
					}
					
					this.defeatIcon.SetActive(true);
					break;

				}
			}
			else if(data["state_party"].ToInt() == 3)
			{
				Text text = this.defeatIcon.transform.Find("TextDefeat").GetComponent<Text>();
				text.text = I18n.Instance.t("defeat", "main");
				
				this.defeatIcon.SetActive(true);
			}
			
			
			// プレイヤー
			Dictionary<string, object> playerData = data["player"] as Dictionary<string, object>;
			// The player block is optional; without it, the name and damage texts keep whatever
			// the prefab holds.
			if(playerData != null)
			{
				AvatarIcon avatarIcon = AvatarHelper.CreateIcon(playerData["icon_id"].ToInt(), playerData["icon_frame_id"].ToInt());
				if(avatarIcon != null)
				{
					// The avatar is shrunk to 65 percent to fit its emitter.
					avatarIcon.transform.localScale = new Vector2(0.65f, 0.65f);
					avatarIcon.transform.SetParent(this.avatarIconEmitter, false);
				}
				
				this.textPlayerName.text = playerData["name"].ToString();
				this.textDamage.text = playerData["damage"].ToString();
			}
			
			// ランキング
			List<OtherPlayer> playerList = new List<OtherPlayer>();
			
			// Ranking entries that are not dictionaries are skipped, so the list can be shorter
			// than the raw ranking.
			List<object> playerInformationList = data["ranking"] as List<object>;
			
			for(int i = 0; i < playerInformationList.Count; i++)
			{
				Dictionary<string, object> playerInformation = playerInformationList[i] as Dictionary<string, object>;
				if(playerInformation != null)
				{
					playerList.Add(new OtherPlayer(playerInformation));
				}
			}
			
			// ResetData runs only after a previous Initialize, such as on a second reply.
			// Initialize then runs twice: first to create the item objects so they can take the
			// data, then again to redraw them with it.
			InfiniteScroll infiniteScroll = this.scrollContent.GetComponent<InfiniteScroll>();
			if(infiniteScroll.isInitialized)
			{
				infiniteScroll.ResetData();
			}
			
			// リストを作成
			infiniteScroll.Initialize(playerList.Count);
			
			// プレイヤーデータを設定
			foreach(RectTransform root in infiniteScroll.GetItemList())
			{
				ItemConnectBattlePlayer itemConnectBattlePlayer = root.GetComponent<ItemConnectBattlePlayer>();
				if(itemConnectBattlePlayer != null)
				{
					// Each item receives the whole player list rather than a single entry.
					itemConnectBattlePlayer.SetConnectBattlePlayers(playerList);
				}
			}
			
			// リストを再表示
			infiniteScroll.Initialize(playerList.Count);
			
			return PacketResult.SUCCESS;
		}
		
		#region Object And Popup Destructor
		/// <summary>
		/// Cleanup comes before base.Hide so no reply reaches a closing popup. The callback fires
		/// on every close, including the error paths.
		/// </summary>
		protected override void Hide()
		{
			if(this.packetDispatchHandler != null)
			{
				Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
				this.packetDispatchHandler = null;
			}
			
			if(this.sendCoroutine != null)
			{
				StopCoroutine(this.sendCoroutine);
				this.sendCoroutine = null;
			}
			
			if(this.resultCallback != null)
			{
				this.resultCallback();
			}
			
			base.Hide();
		}
		#endregion
	}
}
