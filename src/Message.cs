/*
 * Defines the message objects exchanged with servers. Each holds a dictionary of fields
 * (MessageData) that is MessagePack-encoded to send and decoded on receipt, plus status, timeout
 * and sequence metadata. PacketMessage.Create builds outgoing messages and stamps packet_type and
 * a process-wide increasing sequence number into the dictionary itself. Factory and Deserialize
 * rebuild incoming messages from packed bytes. StateCode and IsStateOK come from a state_code
 * field, and only the value 1 counts as OK.
 */
using System;
using System.Collections.Generic;
using Saga.JsonUtils;

using SLua;

namespace Saga {
	/// <summary>
	/// Messageインターフェイスの実装クラスの元となるクラス.
	/// サーバーとの送受信用の基本として使用します.
	/// </summary>
	[CustomLuaClass]
	public abstract class Message : IMessage
	{
        /// <summary>
        /// Cache for JsonMessage; an empty value means it has not been computed yet.
        /// </summary>
        private string _JsonMessage = string.Empty;

        /// <summary>
        /// パケット送信用データ(バイト列).
        /// </summary>
        public virtual byte[] Packet {
            // Packs the current MessageData on every read, so later dictionary changes are
            // included.
            get {
                var packer = new MsgPack.BoxingPacker ();
                return packer.Pack(this.MessageData);
            }
        }

        /// <summary>
        /// パケット受信用データのファクトリ.
        /// MessageInterface型で適切な抽象クラスの実装を返す.
        /// </summary>
        /// <param name="_data">パケット受信時にバイト単位に変換されたパケット情報.</param>
        public static IMessage Factory(byte[] _data)
        {
            // The unpacked top-level object must be a string-keyed dictionary; the cast throws
            // otherwise.
            var packer = new MsgPack.BoxingPacker ();
            Dictionary<string, object> iparam = (Dictionary<string, object>)packer.Unpack (_data);

			return PacketMessage.Deserialize (iparam);
		}

		// constructors
		public Message()
		{
			this.PacketType = 0;
		}
		public Message(string _jsonmsg) : this()
		{
			this.JsonMessage = _jsonmsg;
			// MessageData is null when the JSON is not an object, because the result is taken with
			// as.
			this.MessageData = MiniJSON.Json.Deserialize(_jsonmsg) as Dictionary<string,object>;
		}
		public Message(Dictionary<string,object> _data) : this()
		{
			this.MessageData = _data;
		}


		// properties

		/// <summary>
		/// パケットデータ(Server受取:シリアライズ, Client受信:シリアライズ以前)
		/// </summary>
		/// <value>The packet data.</value>
		public byte[] PacketData { get; protected set; }

		/// <summary>
		/// パケットタイプ
		/// </summary>
		/// <value>The type of the packet.</value>
		public int PacketType { get; set; }

		/// <summary>
		/// メッセージデータ(Server受取:Json, Client受信:デシリアライズ)
		/// </summary>
		/// <value>The message data.</value>
		public Dictionary<string, object> MessageData { get; set; }

        /// <summary>
        /// Jsonメッセージ
        /// </summary>
        public string JsonMessage { get {
                // Serializes MessageData on first read and keeps the result, so edits to
                // MessageData after that are not reflected. An empty serialization is recomputed
                // on every read.
                if ( _JsonMessage == string.Empty) {
                    _JsonMessage = CustomJson.SerializeObject( this.MessageData );
                }
                return _JsonMessage;
            }
            set {
                _JsonMessage = value;
            }}

		/// <summary>
		/// 状態コード
		/// </summary>
		/// <value>ステータスコード</value>
		public int StateCode { get; set; }

		/// <summary>
		/// ステータスコードが受信可能のものか？
		/// </summary>
		public bool IsStateOK { get; set; }

        /// <summary>
		/// タイムアウト秒数
		/// </summary>
		/// <value>パケット送信からタイムアウトするまでの秒数</value>
        public int TimeOutSecond { get; set; }

		/// <summary>
		/// タイムアウト開始時間
		/// </summary>
		/// <value>パケット送信時の時間</value>
		public DateTime TimeOutStartTime { get; set; }

		/// <summary>
		/// パケット識別用ID
		/// </summary>
		/// <value>パケットごとに一意のIDが付与される</value>
		public long SequenceID { get; protected set; }

		/// <summary>
		/// パケット送信状態
		/// </summary>
		/// <value>パケットの送信状態</value>
        public int SendState { get; set; }

		/// <summary>
		/// Jsonエンコード値
		/// </summary>
		/// <value>The json encoded.</value>
		public virtual string JsonEncoded { 
			get
			{
                // Unlike JsonMessage, this is serialized fresh on every read.
                if (this.MessageData != null) {
                    return CustomJson.SerializeObject( this.MessageData );
                }

				return string.Empty;
			}
		}
	}

	/// <summary>
	/// パケット送受信用メッセージ.
	/// </summary>
	[CustomLuaClass]
	public partial class PacketMessage : Message
	{
		public const int DEFAULT_TIMEOUT = 30;
		public const string SEQUENCE_ID_KEY = "sequence";

		[Obsolete("<color=#ff0000ff>Use PacketMessage.Create!!</color>")]
		private PacketMessage(int _type)
		{
            this.PacketType = _type;
        }

		[Obsolete("<color=#ff0000ff>Use PacketMessage.Create!!</color>")]
		private PacketMessage(int _type, string _json) : base(_json)
		{
			this.PacketType = _type;
		}

		[Obsolete("<color=#ff0000ff>Use PacketMessage.Create!!</color>")]
		private PacketMessage(int _type, Dictionary<string, object> _data) : base(_data)
		{
			this.PacketType = _type;
			this.TimeOutSecond = 0;
			this.TimeOutStartTime = TimeUtil.UtcNow;

			// IsStateOK is set only when state_code is present. A value that fails int.TryParse
			// leaves StateCode unchanged, and any code other than 1 is not OK; for example, 2
			// gives false.
			if (_data.ContainsKey("state_code")) {
				int stateCode = 0;
				if (int.TryParse(_data["state_code"].ToString(), out stateCode)) {
					this.StateCode = stateCode;
				}
				this.IsStateOK = (this.StateCode == 1);
			}
		}

		private PacketMessage(int _type, Dictionary<string, object> _data, long _sequence) : base(_data)
		{
			this.PacketType = _type;
			this.SendState = 0;
			this.TimeOutSecond = 0;
			this.TimeOutStartTime = TimeUtil.UtcNow;
			this.SequenceID = _sequence;

			if (_data.ContainsKey("state_code")) {
				int stateCode = 0;
				if (int.TryParse(_data["state_code"].ToString(), out stateCode)) {
					this.StateCode = stateCode;
				}
				this.IsStateOK = (this.StateCode == 1);
			}
		}

		/// <summary>
		/// The lock keeps sequence IDs unique when messages are created from several threads; the
		/// first ID handed out is 1.
		/// </summary>
		private static object sequenceIDLockObject = new object();
		private static long currentSequenceID = 0;
		static private long IncrimentSequenceID()
		{
			long currentID = 0;
			lock (sequenceIDLockObject) {
				currentID = ++currentSequenceID;
			}
			return currentID;
		}

		/// <summary>
		/// Fills the caller's dictionary in place: packet_type is added unless present, and the
		/// sequence field is always added with Add. A dictionary that already has a sequence entry,
		/// such as one reused from an earlier Create, therefore throws ArgumentException.
		/// TimeOutSecond is set after construction to _timeout, 30 seconds by default.
		/// </summary>
		static public PacketMessage Create(int _type, Dictionary<string, object> _data = null, int _timeout = PacketMessage.DEFAULT_TIMEOUT)
		{
			if (_data == null) {
				_data = new Dictionary<string, object>();
			}
			if (!_data.ContainsKey("packet_type")) {
				_data.Add("packet_type", _type);
			}
			long sequence = IncrimentSequenceID();
			_data.Add(PacketMessage.SEQUENCE_ID_KEY, sequence);

			return new PacketMessage(_type, _data, sequence) {
				TimeOutSecond = _timeout,
			};
		}
		[Obsolete("<color=#ff0000ff>Use PacketMessage.Create!!</color>")]
		static private PacketMessage CreatePacket(int _type)
		{
			var paramDict = new Dictionary <string, object>() {
				{ "packet_type", _type },
				{ PacketMessage.SEQUENCE_ID_KEY, IncrimentSequenceID()},
			};
			return new PacketMessage(_type, paramDict);
		}

        /// <summary>
        /// Copies the incoming fields into a new dictionary, parses packet_type through its string
        /// form and reads sequence with Convert.ToInt64; either field missing gives 0. The result
        /// has TimeOutSecond 0, unlike messages from Create.
        /// </summary>
        static public PacketMessage Deserialize(  Dictionary<string, object> _data ) {
            int packetType = 0;
            var messageData = new Dictionary<string, object>();
			long sequenceId = 0;

            foreach (var item in _data)
            {
                messageData[item.Key] = item.Value;
            }
            if (messageData.ContainsKey("packet_type")) {
                var packetObj = messageData["packet_type"];
                var packetObjStr = System.Convert.ToString (packetObj);
				packetType = int.Parse(packetObjStr);
            }
			if (messageData.ContainsKey(PacketMessage.SEQUENCE_ID_KEY)) {
				var sequenceObj = messageData[PacketMessage.SEQUENCE_ID_KEY];
				sequenceId = System.Convert.ToInt64 (sequenceObj);
			}

            return new PacketMessage(packetType, messageData, sequenceId);
        }
	}
}
