/*
 * Holds the player's equipment instances keyed by sequence id, loaded from the game server's
 * EQUIPMENT_LIST reply. The constructor registers the packet handler and loads the equipment text.
 * Initialize clears the data through Kill and sends the request, and ReceiveEquipmentList fills
 * the dictionary and marks it initialized. Each row gets a new flag worked out from an id list
 * kept in EncryptedPlayerPrefs before it reaches AddEquipmentInstance.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

namespace Saga
{
	/// <summary>
	/// 装備データ保持クラス.
	/// </summary>
	public class EquipmentHolder : GameManager.IStateChange, IDataHolder<Equipment, long>
	{
		/// <summary>
		/// Obsolete without the error flag, so uses only raise a compiler warning.
		/// </summary>
		[System.Obsolete("Please Use GameManager.Inatance.XXXXX")]
		public static EquipmentHolder Instance {
			get { return GameManager.Instance.equipmentHolder; }
		}

		private const int NOT_EXIST_EQUIP_IDS = -1;


		/// <summary>装備データ辞書</summary>
		Dictionary<long, Equipment> data = new Dictionary<long, Equipment>();
		/// <summary>返信電文のハンドル.</summary>
		SessionBase.EventHandler packetDispatchHandler;

		bool isInitialized = false;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public EquipmentHolder() {
			packetDispatchHandler = Network.Instance.GetPacketHandler<EquipmentHolder>(this);
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);
			I18n.Instance.Load("equipment");
		}

		public bool IsInitialized()
		{
			return isInitialized;
		}

		/// <summary>
		/// 初期化をする.
		/// </summary>
		public void Initialize() {
			Kill();

			sendEquipmentList ();
		}

		/// <summary>
		/// 削除処理.
		/// </summary>
		public void Kill() {
			isInitialized = false;
			data.Clear ();
		}

		/// <summary>
		/// 指定した装備IDから装備情報を取得する
		/// </summary>
		/// <param name="_id">装備ID</param>
		/// <returns>装備情報</returns>
		public Equipment Get(long _id) {
			return data.ContainsKey ( _id ) ? data [ _id ] : null;
		}

		/// <summary>
		/// 装備情報辞書を取得する
		/// </summary>
		/// <returns>装備情報辞書</returns>
		public Dictionary<long,Equipment> Gets() {
			// Returns the held dictionary itself, not a copy.
			return data;
		}

		public int GetCount() {
			return data.Count;
		}

		public int GetCountFromEquipmentId(int _equipmentId) {
			int result = 0;
			// Counts instances whose equipmentId matches, so two owned copies of one equipment
			// type give 2.
			foreach(KeyValuePair<long, Equipment> pair in data) {
				if(pair.Value.equipmentId == _equipmentId) {
					result++;
				}
			}

			return result;
		}

		/// <summary>
		/// 指定のIDの装備情報を削除する
		/// </summary>
		/// <param name="_id">装備ID</param>
		public void Remove(long _id) {
			// Removing an id that is not held does nothing.
			data.Remove ( _id );
		}

		/// <summary>
		/// 指定のIDの装備情報を削除する
		/// </summary>
		/// <param name="_ids">装備IDリスト</param>
		public void Remove(List<long> _ids) {
			foreach ( long id in _ids ) {
				Remove( id );
			}
		}

		/// <summary>
		/// 所持装備要求を送信する
		/// </summary>
		private void sendEquipmentList()
		{
			Network.Instance.GameServer.Send2 ( PacketMessage.Create ( PacketMessage.TYPE.EQUIPMENT_LIST ) );
		}

		/// <summary>
		/// 所持装備要求受信時
		/// </summary>
		/// <param name="_msg">電文</param>
		public void ReceiveEquipmentList( IMessage _msg ) {
			if ( _msg.IsStateOK && _msg.MessageData.ContainsKey ( "equipments" ) ) {
				List<long> newIds = null;

				// If the stored key is missing or does not parse to a list, newIds stays null.
				if (EncryptedPlayerPrefs.HasKey("equipment_ids")){
					List<object> rows = (List<object>)Json.Deserialize (EncryptedPlayerPrefs.GetString("equipment_ids", string.Empty));
					if(rows != null){
						newIds = new List<long> ();
						foreach (object row in rows) {
							newIds.Add (row.ToInt());
						}
					}
				}

				Dictionary<string, object> dicData = ( Dictionary<string, object> )Json.Deserialize ( _msg.MessageData [ "equipments" ].ToString () );
				foreach ( object row in dicData.Values ) {
					Dictionary<string, object> rowData = (Dictionary<string, object>)row;
					// Example with stored ids [10,11]: sequence_id 10 gets new 0, sequence_id 12
					// gets new 1; with no stored list every row gets 0. Add throws if the row
					// already has a new key.
					if (newIds != null)
						rowData.Add("new", newIds.Contains(rowData["sequence_id"].ToInt()) ? 0 : 1);
					else
						rowData.Add("new", 0);
					AddEquipmentInstance ( rowData );
				}
			}
			// Set even when the state is not OK or equipments is missing, so it means a reply
			// arrived, not that data loaded.
			isInitialized = true;
		}

		/// <summary>
		/// 装備情報インスタンスを追加
		/// </summary>
		/// <param name="_data">装備情報データ</param>
		public void AddEquipmentInstance( Dictionary<string, object> _data ) {
			//GameServerから受信したデータからインスタンスを作成する

			long sequenceId = _data [ "sequence_id" ].ToInt();

			// 同じインスタンスをセットした時に既存のインスタンスのデータを置き換える
			if ( data.ContainsKey ( sequenceId ) ) {
				// Existing instances are updated in place, keeping references held elsewhere.
				data [ sequenceId ].UpdateByServerParameters ( _data );
			} else {
				Equipment instance = Equipment.Create ( _data );
				data.Add ( sequenceId, instance );
			}
		}
	}
}
