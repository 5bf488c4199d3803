/*
 * Watches for joinable connect battles and takes the player into one. Awake registers this object
 * as a packet handler and makes the badge a button. Outside the connect battle scene, Update polls
 * the game server for notifications, and a positive count shows the badge. A badge click requests
 * matching, and a matched room goes to RequestConnectBattleJoin, which asks listeners to confirm.
 * On confirmation, SendConnectBattleEntryReservation connects to the room's server and sends a
 * reservation, whose reply loads the party scene or rejoins the battle. A suspended room found
 * through RequestExistSuspendedBattle is kept until RequestSuspendedBattleJoin uses it once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Saga {
	/// <summary>
	/// ネットワークデータリクエスター
	/// </summary>
    public class ConnectBattleRequester : MonoBehaviour, IDisposable {
		#region Public Interface
		public interface IConnectBattleListener : NotifyHandler.INotifyListener {
			/// <summary>
			/// 連戦参戦のレスポンスを受け取る
			/// </summary>
			/// <param name="_resultCallback">結果</param>
			void NotifyRequestConnectBattleJoin(Action<int> _resultCallback);
		}
		#endregion //Public Interface
		
		#region Editor
        [SerializeField]
        private GameObject connectBadge = null;
		#endregion //Editor

		#region Public (Field)
		/// <summary>
		/// パーティ画面から連戦状態に遷移しているかのフラグ
		/// </summary>
		public bool IsSuspendedBattle { get; private set; }
		/// <summary>
		/// Becomes true when the joining-room reply arrives, whether or not it held a room, so
		/// callers can tell the check has finished.
		/// </summary>
		public bool IsSuspendedCheck { get; private set; }
		#endregion //Public (Field)

		#region Private (Field)
		/// <summary>
		/// Seconds until the next notification poll; 5 makes the first poll come soon after start,
		/// and later polls are 60 seconds apart.
		/// </summary>
		private float timeLeft = 5; 
		private SessionBase.EventHandler packetDispatchHandler = null;
		private NotifyHandler notifyHandler = null;
		/// <summary>
		/// 中断連戦情報
		/// </summary>
		private Dictionary<string, object> suspendedData = null;
		#endregion //Private (Field)

		#region Unity
        private void Awake() {
			this.packetDispatchHandler = Network.Instance.GetPacketHandler<ConnectBattleRequester>(this);
			Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);
            // connectBadge has to be set in the inspector, as it is used here without a null
            // check. A click hides the badge, restarts the poll timer and asks for matching.
            this.connectBadge.AddComponent<Button>();
            this.connectBadge.GetComponent<Button>().onClick.AddListener(delegate {
				SoundPlayer.Instance.PlayButtonOK();
				this.connectBadge.SetActive(false);
                this.timeLeft = 60;
                this.SendConnectBattleMatching();
			});
			this.IsSuspendedCheck = false;
			this.IsSuspendedBattle = false;
		}

        private void Update() {
            // Inside the connect battle scene the badge is kept hidden and the poll timer is
            // paused.
            if (SceneManager.Instance.CurrentScene == SceneManager.SceneId.CONNECT_BATTLE) {
                if (this.connectBadge != null && this.connectBadge.activeSelf) {
                    this.connectBadge.SetActive(false);
                }
            } else {
                timeLeft -= Time.deltaTime;
                if (timeLeft <= 0.0f) {
                    Network.Instance.GameServer.Send2(PacketMessage.Create(PacketMessageType.CONNECT_BATTLE_NOTIFICATION));
                    timeLeft = 60;
                }
            }
        }
        #endregion

		#region Public
		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose() {
			// Unregisters only while a GameObject named Network exists, and clears the handler so
			// a second call does nothing.
			if (GameObject.Find("Network") != null && this.packetDispatchHandler != null) {
				Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
				this.packetDispatchHandler = null;
			}
		}
		/// <summary>
		/// リスナーの登録
		/// </summary>
		public void AddListener(object _listener) {
			if (this.notifyHandler == null) {
				this.notifyHandler = new NotifyHandler();
			}
			// The listener is cast, so an object that is not an INotifyListener throws
			// InvalidCastException.
			this.notifyHandler.AddListener((NotifyHandler.INotifyListener)_listener);
		}
		/// <summary>
		/// リスナーの削除
		/// </summary>
		public void RemoveListener(object _listener) {
			if (this.notifyHandler != null) {
				this.notifyHandler.RemoveListener((NotifyHandler.INotifyListener)_listener);
			}
		}
		/// <summary>
		/// 連戦中断情報があるかリクエスト。
		/// </summary>
		public void RequestExistSuspendedBattle() {
			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketMessageType.CONNECT_BATTLE_JOININGROOM));
		}
		/// <summary>
		/// 連戦対戦に参加
		/// </summary>
		/// <remarks>
		/// リスナーにてViewへ通知を行い、ViewにてOKが押された場合に接続し、連戦参戦予約を行う
		/// </remarks>
		public void RequestConnectBattleJoin(Dictionary<string, object> _request) {
			// If no listener was ever added, the request is dropped without asking anyone.
			if (this.notifyHandler == null) {
				return;
			}
			// Any reservation still waiting for a connection is stopped first. Starting and
			// stopping it by name is what lets StopCoroutine(string) find it. Only a listener
			// result of 1 starts a new reservation.
			this.StopCoroutine("SendConnectBattleEntryReservation");
			this.notifyHandler.Notify<IConnectBattleListener>((_listener) => _listener.NotifyRequestConnectBattleJoin((_result) => {
				if (_result == 1) {
					this.StartCoroutine("SendConnectBattleEntryReservation", _request);
				}
			}));
		}
		/// <summary>
		/// 連戦中断から再開でのリクエスト
		/// </summary>
		public void RequestSuspendedBattleJoin() {
			if (this.notifyHandler == null) {
				return;
			}
			this.StopCoroutine("SendConnectBattleEntryReservation");
			this.IsSuspendedBattle = false;
			// The stored room is used at most once: it is copied into a local dictionary for the
			// callback and then cleared. An empty or absent room only clears the flag.
			if (this.suspendedData == null || 0 >= this.suspendedData.Count) {
				this.suspendedData = null;
				return;
			}
			var temp = new Dictionary<string, object>(this.suspendedData);
			this.suspendedData.Clear();
			this.suspendedData = null;
			this.notifyHandler.Notify<IConnectBattleListener>((_listener) => _listener.NotifyRequestConnectBattleJoin((_result) => {
				if (_result == 1) {
					this.StartCoroutine("SendConnectBattleEntryReservation", temp);
				}
			}));
		}
		#endregion //Public

		#region Private
		private IEnumerator SendConnectBattleEntryReservation(Dictionary<string, object> _request) {
			// The loading indicator stays up until the reservation reply's handler hides it, or
			// until the address check fails.
			LoadingManager.Instance.ShowLoading();
			if (this.connectBadge != null) {
				this.connectBadge.SetActive(false);
			}
			// The request must hold server_addr, server_port and room_id; a missing key throws
			// KeyNotFoundException inside the coroutine.
			Network.Instance.ConnectBattleServer.serverAddr = _request["server_addr"].ToString();
			Network.Instance.ConnectBattleServer.serverPort = _request["server_port"].ToInt();
			if (!Network.Instance.ConnectBattleServer.ValidUrl()) {
				LoadingManager.Instance.HideLoading();
				MessageBox.Show(I18n.Instance.t("invalid_connectbattle"), (object _sender, MessageBoxConst.MsgBoxResult _result) => {
					SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME);
				});
				yield break;
			}
			if (!Network.Instance.ConnectBattleServer.IsConnected()) {
				Network.Instance.ConnectBattleServer.Connect();
			}
			// Waits one frame at a time until the battle server reports connected, then sends.
			while (!Network.Instance.ConnectBattleServer.IsConnected()) {
				yield return null;
			}
            PacketMessage packet = PacketMessage.Create(PacketMessageType.CONNECT_BATTLE_ENTRY_RESERVATION, new Dictionary<string, object>() {
				{"room_id", _request["room_id"].ToInt()},
			});
			Network.Instance.ConnectBattleServer.Send2(packet);
		}
		private void SendConnectBattleMatching() {
            LoadingManager.Instance.ShowLoading();
            Network.Instance.GameServer.Send2(PacketMessage.Create(PacketMessageType.CONNECT_BATTLE_MATCHING));
        }
		#endregion //Private


		#region PacketDispatch
		/// <summary>
		/// 連戦対決参戦予約
		/// </summary>
		[PacketDispatch(PacketMessageType.CONNECT_BATTLE_ENTRY_RESERVATION)]
		public PacketResult ReceiveConnectBattleEntryReservation(IMessage _msg) {
			LoadingManager.Instance.HideLoading();
			// Error codes map to timeout, finished-battle or capacity messages, with a generic
			// connection message otherwise. The battle server is disconnected, and once the box
			// closes the connect battle scene goes home and the quest battle scene goes back.
			// Every branch returns SUCCESS.
			if (!_msg.IsStateOK) {
				string message = I18n.Instance.t("error_connection", "error");
				if (_msg.StateCode == PacketResponse.TIMEOUT_ERROR.Code) {
					message = I18n.Instance.t("error_timeout", "error");
				} else if ( _msg.StateCode == PacketResponse.INVALID_ROOM.Code || _msg.StateCode == PacketResponse.BATTLE_FINISHED.Code) {
					message = I18n.Instance.t("error_battle_finished", "error");
				} else if ( _msg.StateCode == PacketResponse.EXCEED_ENTRY_LIMIT.Code) {
					message = I18n.Instance.t("error_reached_capacity", "error");
				}

				if (Network.Instance.ConnectBattleServer.IsConnected()) {
					Network.Instance.ConnectBattleServer.Disconnect();
				}
				MessageBox.Show(message, (object _sender, MessageBoxConst.MsgBoxResult _result) => {
					if ( SceneManager.Instance.CurrentScene == SceneManager.SceneId.CONNECT_BATTLE ) {
						SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME);
					} else if (SceneManager.Instance.CurrentScene == SceneManager.SceneId.QUEST_BATTLE ) {
						SceneManager.Instance.BackScene();
					}
				});
				return PacketResult.SUCCESS;
			}
			// A time_reserve key means the player reserved ahead of the start and chooses a party
			// first. Otherwise the battle is already running and is rejoined with characters
			// rebuilt from cached_actors. Both type and battle_id take connectbattle_id.
			if (_msg.MessageData.ContainsKey("time_reserve")) {
				SceneManager.Instance.LoadScene(
					SceneManager.SceneId.PARTY,
					new Dictionary<string, object>() {
						{"type", _msg.MessageData["connectbattle_id"].ToInt()},
						{"battle_id", _msg.MessageData["connectbattle_id"].ToInt()},
						{"difficulty", _msg.MessageData["difficulty"].ToInt()},
						{"room_id", _msg.MessageData["room_id"].ToInt()},
						{"reserve_time", _msg.MessageData["time_reserve"].ToInt()},
						{"is_join", true}
				}
				);
			} else {
				// キャラクター情報をコードから直接作成する
				var cacheActorsLists = _msg.MessageData["cached_actors"] as List<object>;
				var cacheCharacters = new List<Character>();
				for (int i = 0;i < cacheActorsLists.Count;i ++) {
					var cacheCharacter = Character.Create((Dictionary<string, object>)cacheActorsLists[i]);
					cacheCharacters.Add(cacheCharacter);
				}
				SceneManager.Instance.LoadScene(
					SceneManager.SceneId.CONNECT_BATTLE,
					new Dictionary<string, object>() {
						{"type", _msg.MessageData["connectbattle_id"].ToInt()},
						{"battle_id", _msg.MessageData["connectbattle_id"].ToInt()},
						{"difficulty", _msg.MessageData["difficulty"].ToInt()},
						{"room_id", _msg.MessageData["room_id"].ToInt()},
						{"rejoin", true},
						{"characters", cacheCharacters}
				}
				);
			}
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// 連戦バトルにマッチング
		/// </summary>
		[PacketDispatch(PacketMessageType.CONNECT_BATTLE_MATCHING)]
		public PacketResult ReceiveConnectBattleMatching(IMessage _msg) {
			LoadingManager.Instance.HideLoading();
			if (!_msg.IsStateOK) {
				// マッチングに失敗
				MessageBox.Show(I18n.Instance.t("matching_failure"));
				return PacketResult.SUCCESS;
			}
			// A missing or empty room counts as a failed match. Otherwise the room itself becomes
			// the join request, so it carries the server address, port and room id.
			var room = _msg.MessageData["room"] as Dictionary<string, object>;
			if (room == null || 0 >= room.Count) {
				// マッチングに失敗
				MessageBox.Show(I18n.Instance.t("matching_failure"));
				return PacketResult.SUCCESS;
			}
			this.RequestConnectBattleJoin(room);
			return PacketResult.SUCCESS;
		}
		/// <summary>
		/// 連戦バトルの参加キャンセル
		/// </summary>
		[PacketDispatch(PacketMessageType.CONNECT_BATTLE_RESERVE_CANCEL)]
		public PacketResult ReceiveConnectBattleReserveCancel(IMessage _msg) {
			if (Network.Instance.ConnectBattleServer.IsConnected()) {
				Network.Instance.ConnectBattleServer.Disconnect();
			}
			return PacketResult.SUCCESS;
		}
        [PacketDispatch(PacketMessageType.CONNECT_BATTLE_NOTIFICATION)]
        public PacketResult ReceiveConnectBattleNotification(IMessage _msg) {
			// A failed reply leaves the badge unchanged.
			if (!_msg.IsStateOK) {
                string message = string.Format(I18n.Instance.t("error_netowork_state", "error"), string.Format(" {0}-{1}", _msg.PacketType, _msg.StateCode));
				return PacketResult.SUCCESS;
            }
            if (this.connectBadge == null) {
                return PacketResult.SUCCESS;
            }
            // The badge is hidden first and stays hidden while already connected to the battle
            // server. Otherwise it shows only for a count above zero, and stays hidden when there
            // is no count key.
            this.connectBadge.SetActive(false);
            if (Network.Instance.ConnectBattleServer.IsConnected()) {
				return PacketResult.SUCCESS;
			}
            if (_msg.MessageData.ContainsKey("count")) {
               int count = _msg.MessageData["count"].ToInt();
               if (count > 0) {
                    this.connectBadge.SetActive(true);
               } else {
                    this.connectBadge.SetActive(false);
               }
            }
            return PacketResult.SUCCESS;
        }

		/// <summary>
		/// 参照可能な連戦バトルの取得
		/// </summary>
		[PacketDispatch(PacketMessageType.CONNECT_BATTLE_JOININGROOM)]
		public PacketResult ReceiveJoiningRoom(IMessage _msg) {
			if (_msg.IsStateOK) {
				if (_msg.MessageData.ContainsKey("room")) {
					// The room is copied into a new dictionary, and IsSuspendedBattle is set only
					// for an OK reply that has a room key.
					this.suspendedData = new Dictionary<string, object>(_msg.MessageData["room"] as Dictionary<string, object>);
					this.IsSuspendedBattle = true;
				}
			}
			this.IsSuspendedCheck = true;
			return PacketResult.SUCCESS;
		}
		#endregion //PacketDispatch
	}
}
