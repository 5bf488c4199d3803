/*
 * Keeps quest map data from the game server: the main chapter maps in data, and per-character maps
 * in a dictionary keyed by character id. Requests go out through
 * Network.Instance.GameServer.Send2, and replies come back to the methods marked PacketDispatch,
 * which are reached through the handler registered in the constructor and removed in Kill. Each
 * request sets waiting to true and its reply handler sets it back to false. Several requests store
 * a callback in a field that the matching reply invokes, so only the latest callback of each kind
 * is kept.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Toad;

namespace Saga
{
	public class QuestMapHolder : IDataHolder<QuestMap, int>, GameManager.IStateChange
	{
		QuestMaps data;

		/// <summary>
		/// Holds the last response state code; LoadChapterDataFromServer resets it to INITED until
		/// the GET_MAP reply overwrites it.
		/// </summary>
		public int state = (int)ResponseState.INITED;
		public bool waiting;

		public int finalChapterId { get; private set; }

		/// <summary>
		/// When this is non-null, GetCharacterQuestIds answers from it without sending a request.
		/// </summary>
		private List<int> characterQuestIds;
		/// <summary>
		/// Initialize and Kill set this to null, so readers check for null, and the
		/// GET_CHARACTER_QUEST_MAPS callback recreates it when needed.
		/// </summary>
		private Dictionary<int, QuestMaps> characterQuestMaps = new Dictionary<int, QuestMaps>();

		SessionBase.EventHandler packetDispatchHandler;

		public QuestMapHolder()
		{
            // The handler is built for this object and then registered, which is how the
            // PacketDispatch methods below receive their replies.
            packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);
		}

        [System.Obsolete("Please Use GameManager.Inatance.XXXXX")]
		public static QuestMapHolder Instance
		{
			get { return GameManager.Instance.questMapHolder; }
		}


		// Initialize
		public bool IsInitialized ()
		{
			// Stays false after Initialize until the first OK GET_MAP reply creates data.
			return (data != null);
		}

		public void Initialize ()
		{
			if (!I18n.Instance.IsLoaded("quest")) {
				I18n.Instance.Load("quest");
			}
			data = null;
			characterQuestIds = null;
			characterQuestMaps = null;

			// State is cleared before the request is sent, so the reply always merges into a fresh
			// QuestMaps.
			LoadChapterDataFromServer ();
		}

		public void LoadChapterDataFromServer(int? _chapterId = null)
		{
			waiting = true;
			state = (int)ResponseState.INITED;
			var reqData = new Dictionary<string, object>();
			// With no chapter id, the request carries no chapter_id key at all.
			if (_chapterId != null) {
				reqData.Add ("chapter_id", _chapterId);
			}
			Network.Instance.GameServer.Send2 (PacketMessage.Create (PacketType.GET_MAP, reqData, 30));
		}
		// Kill
		public void Kill()
		{
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
			data = null;
			characterQuestMaps = null;
		}

		public QuestMap Get (int _chapterId)
		{
			// Returns null both before data is loaded and for a chapter that data does not hold.
			if (data != null && data.IsQuestMapData(_chapterId))
			{
				return data.Get(_chapterId);
			}
			return null;
		}

		public Dictionary<int, QuestMap> Gets ()
		{	
			// Dereferences data without a check, so it must be called only after IsInitialized is
			// true.
			return data.Gets ();
		}
		public QuestMaps GetQuestMaps()
		{
			return data;
		}
		public QuestMaps GetCharacterQuestMaps (int _characterId)
		{
			if (characterQuestMaps != null && characterQuestMaps.ContainsKey (_characterId)) {
				return characterQuestMaps [_characterId];
			}
			return null;
		} 

		[PacketDispatch (PacketType.GET_MAP)]
		public PacketResult ReceivedQuestMaps (IMessage _msg)
		{
			waiting = false;
			state = _msg.StateCode;
			// A timeout shows an error and returns SUCCESS, leaving data unchanged and still null
			// if nothing was loaded.
			if (state == (int)ResponseState.TIMEOUT) {
				MessageBox.Show (I18n.Instance.t("error_timeout", "error"));
				return PacketResult.SUCCESS;
			}
			if (state != (int)ResponseState.OK) {
				return PacketResult.POPUP_FAILURE_JUMP_START;
			}
			if (data == null) { // A first received data must be the main data (chapter, quest)
				data = new QuestMaps();
			}
			Dictionary<string,object> mapData = (Dictionary<string,object>) _msg.MessageData ["map"];
			// Later GET_MAP replies merge into the same QuestMaps, and an empty or null map leaves
			// it untouched.
			if (mapData != null && mapData.Count > 0) {
				data.SetData (mapData);
			}
			return PacketResult.SUCCESS;
		}

		public bool IsCharacterQuestMaps (int _characterId)
		{
			if (characterQuestMaps == null) {
				return false;
			}
			return characterQuestMaps.ContainsKey (_characterId);
		}
		public void GetQuestDetailFromServer(int _chapterId, int _questId, System.Action<Dictionary<string,object>> _action, int _additionalId = 0)
		{
			// Needs data to be loaded, since it writes through data before sending.
			data.questInformationFromServer = null;
			questDetailFromServerCallback = _action;

			waiting = true;

			Network.Instance.GameServer.Send2 (PacketMessage.Create(PacketType.GET_QUEST_INFO, new Dictionary<string, object> {
					{"quest_id", _questId },
					{"additional_id", _additionalId },
					{"chapter_id", _chapterId }
				}, 30));

		}

		System.Action<Dictionary<string,object>> questDetailFromServerCallback;

		[PacketDispatch(PacketType.GET_QUEST_INFO)]
		public PacketResult ReceivedQuestInformation(IMessage _msg)
		{
			waiting = false;

			// On a failed state the stored callback is never invoked.
			if (!_msg.IsStateOK) {
				return PacketResult.POPUP_FAILURE_SCENE_RELOAD;
			}

			Dictionary<string,object> quest = (Dictionary<string,object>)_msg.MessageData ["quest"];

			questDetailFromServerCallback(quest);
				
			return PacketResult.SUCCESS;
		}

		public void GetCharacterQuestIds (System.Action < List<int> > _callback)
		{
			characterQuestInfoCallback = _callback;
			// A cached list calls the callback at once, synchronously, with no request and no
			// loading indicator.
			if (characterQuestIds != null) {
				characterQuestInfoCallback (characterQuestIds);
				return;
			}
			// The loading indicator shown here is hidden by ReceivedGetCharacterQuestIds.
			LoadingManager.Instance.ShowLoading(1f);
            waiting = true;
			Network.Instance.GameServer.Send2 (PacketMessage.Create (PacketType.GET_CHARACTER_QUEST_INFO_LIST, null, 30));
		}
		System.Action<List<int>> characterQuestInfoCallback;

		[PacketDispatch(PacketType.GET_CHARACTER_QUEST_INFO_LIST)]
		public PacketResult ReceivedGetCharacterQuestIds (IMessage _msg)
		{
			LoadingManager.Instance.HideLoading();
			waiting = false;
			if (!_msg.MessageData.ContainsKey ("character_quest_list")) {
				return PacketResult.POPUP_FAILURE;
			}
			List<int> characterIds = new List<int>();
			var list = (List<object>)_msg.MessageData ["character_quest_list"];
			// For example, a list of [{character_id:3},{character_id:7}] yields [3, 7] for the
			// callback.
			for (int i = 0; i < list.Count; ++i) {
				var element = (Dictionary<string,object>)list[i];
				characterIds.Add (element["character_id"].ToInt());
			}
			characterQuestInfoCallback (characterIds);

			return PacketResult.SUCCESS;
		}

		// chapterId = null is get next chapter data
		public void GetCharacterQuestMapInfo (int _characterId, int? _chapterId = null, System.Action _action = null)
		{
            waiting = true;
			var args = new Dictionary<string,object>() {{"character_id", _characterId }};

			if (_chapterId != null) {
				args.Add ("chapter_id", _chapterId.Value);
			}

			// The callback captures _characterId and _action, reuses that character's QuestMaps if
			// one exists or creates and adds a new one, then merges the map and runs _action.
			characterQuestMapInfoCallback = ((Dictionary<string, object> map) => {
				QuestMaps maps;
                if (IsCharacterQuestMaps(_characterId)) {
					maps = GetCharacterQuestMaps (_characterId);
				} else {
					if (characterQuestMaps == null) {
						characterQuestMaps = new Dictionary<int, QuestMaps>();
					}
					maps = new QuestMaps(_characterId);
					characterQuestMaps.Add (_characterId, maps);
				}
				maps.SetData (map);
				if(_action != null) {
					_action ();
				}
			});

			Network.Instance.GameServer.Send2(PacketMessage.Create(PacketType.GET_CHARACTER_QUEST_MAPS, args, 30));
		}

		System.Action<Dictionary<string,object>> characterQuestMapInfoCallback;
		[PacketDispatch (PacketType.GET_CHARACTER_QUEST_MAPS)]
		public PacketResult ReceivedCharacterQuestMapInfo (IMessage _msg)
		{
			waiting = false;

			// These two states return SUCCESS without invoking the callback, so _action is not
			// run.
			if (_msg.StateCode == (int)ResponseState.QUEST_TIME_OUT || _msg.StateCode == (int)ResponseState.QUEST_END_CHARACTER) {
				return PacketResult.SUCCESS;
			}

			if (!_msg.MessageData.ContainsKey ("map")) {
				return PacketResult.POPUP_FAILURE;
			}
			Dictionary<string,object> mapData = (Dictionary<string,object>) _msg.MessageData ["map"];
			// An empty map skips the callback too, so _action runs only when map data arrives.
			if (mapData != null && mapData.Count > 0) {
				characterQuestMapInfoCallback (mapData);
			}

			return PacketResult.SUCCESS;
		}

		public void LoadMapImages()
		{
			var quests = Gets();
			// For a chapter key of 2 this requests Additional/Images/bg_quest_area_2 and
			// bg_quest_road_2.
			foreach (var i in quests)
			{
				ResourceManager.Instance.GetAssetBundle ("Additional/Images/bg_quest_area_" + i.Key, AssetType.SPRITE);
				ResourceManager.Instance.GetAssetBundle ("Additional/Images/bg_quest_road_" + i.Key, AssetType.SPRITE);
			}
		}

		public void UnloadMapImages()
		{
			// The null guard here lets unloading be called before data loads, while LoadMapImages
			// calls Gets unguarded.
			if (data != null) 
			{
				var quests = Gets();
				foreach (var i in quests)
				{
					ResourceManager.Instance.Unload ("Additional/Images/bg_quest_area_" + i.Key);
					ResourceManager.Instance.Unload ("Additional/Images/bg_quest_road_" + i.Key);
				}
			}
		}
    }

}
