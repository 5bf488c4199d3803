/*
 * Keeps the player's character data in a dictionary keyed by character id, filled from the game
 * server's character list reply. Initialize must run first: it creates the empty dictionary and
 * sends the CHARACTER_LIST request. ReceiveCharacterList then parses the reply, passes each row to
 * AddCharacterInstance and marks the holder initialized. Lookups hide characters whose Has flag is
 * false unless told otherwise, so unowned characters can sit in the dictionary unseen. A second
 * dictionary keeps parameter snapshots per character id, added and read back by id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

namespace Saga {
	/// <summary>
	/// キャラクターデータ保持クラス.
	/// </summary>
	public class CharactersHolder : GameManager.IStateChange, IDataHolder<Character, int> {
		/// <summary>
		/// Marked obsolete with the error flag set, so any code reading this property fails to
		/// compile; callers use the GameManager instance's charactersHolder field instead.
		/// </summary>
		[Obsolete("Please Use GameManager.Inatance.XXXXX",true)]
		public static CharactersHolder Instance {
			get { return GameManager.Instance.charactersHolder; }
		}

		/// <summary>キャラクターデータ辞書</summary>
		private Dictionary<int, Character> characters;
		private bool isInitialize = false;
		/// <summary>プレイヤーID</summary>
		private int playerId;
		/// <summary>返信電文のハンドル.</summary>
		private SessionBase.EventHandler packetDispatchHandler;
		/// <summary>IDをキーとした レベルアップ前のキャラクター最新値情報</summary>
		private Dictionary<int, CharacterParameterBeforeLevelUp> charactersBeforeResult = new Dictionary<int, CharacterParameterBeforeLevelUp>();

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public CharactersHolder() {
			// The handler is registered at construction rather than in Initialize, and Kill
			// unregisters it.
			packetDispatchHandler = Network.Instance.GetPacketHandler<CharactersHolder>(this);
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);
		}

		/// <summary>
		/// 初期化済みか.
		/// </summary>
		/// <returns>初期化済みならtrue</returns>
		public bool IsInitialized() {
			return characters != null && isInitialize;
		}


		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(){
			I18n.Instance.Load("characters");

			// Replaces any earlier dictionary, so calling Initialize again drops every cached
			// character before the new list arrives.
			characters = new Dictionary<int, Character>();

			Network.Instance.GameServer.Send2 (PacketMessage.Create (PacketMessage.TYPE.CHARACTER_LIST));
			// The holder reports not initialized until ReceiveCharacterList has processed the
			// reply.
			isInitialize = false;
		}


		/// <summary>
		/// 削除処理.
		/// </summary>
		public void Kill() {
			if (characters != null) {
				characters.Clear ();
			}

			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
			isInitialize = false;
		}


		/// <summary>
		/// 指定した種族idのCharacterを取得する.
		/// </summary>
		/// <param name="id">種族id.</param>
		public Character Get(int id) {
			return Get (id, true);
		}
		/// <summary>
		/// 指定した種族idのCharacterを取得する.
		/// hasOnlyがtrueの場合は、仲間にしていない時はnullが返されます
		/// </summary>
		/// <param name="id">種族id.</param>
		/// <param name="hasOnly">true : 仲間にしていない場合はnull false : 仲間にしていない場合でも結果を返す </param>
		public Character Get(int id, bool hasOnly) {
			Character result = null;
			// Example: if id 12 is held with Has false, Get(12, true) returns null while Get(12,
			// false) returns the character; an unknown id, or a dictionary not yet created, gives
			// null either way.
			if (characters != null && characters.ContainsKey (id)) {
				result = characters[id];
			}

			if (result != null && hasOnly) {
				result = result.Has ? result : null;
			}

			return result;
		}

		/// <summary>
		/// キャラクター辞書を取得する.
		/// </summary>
		/// <returns> キャラクター辞書</returns>
		public Dictionary<int, Character> Gets() {
			return Gets (true);
		}
		/// <summary>
		/// キャラクター辞書を取得する.
		/// </summary>
		/// <param name="hasOnly">true : 仲間にしているキャラクターのみ</param>
		/// <returns>キャラクター辞書</returns>
		public Dictionary<int, Character> Gets(bool hasOnly) {
			Dictionary<int, Character> dic = new Dictionary<int, Character> ();
			// With hasOnly true a new dictionary of owned characters is built; with false the held
			// dictionary itself is returned, so changes to it change the holder.
			if (hasOnly) {
				foreach (KeyValuePair<int, Character> item in characters) {
					if(!item.Value.Has)
						continue;
					dic.Add(item.Key, item.Value);
				}
			}
			else {
				dic = characters;
			}
			return dic;
		}

		/// <summary>
		/// キャラクター一覧受信.
		/// </summary>
		/// <param name="_msg">通信後の結果情報.</param>
		public void ReceiveCharacterList(IMessage _msg) {
			// The keys of the characters object are not used, since each row carries its own
			// character_id.
			Dictionary<string, object> root = (Dictionary<string, object>)Json.Deserialize (_msg.MessageData["characters"].ToString ());

			foreach (KeyValuePair< string, object> row in root) {
				AddCharacterInstance((Dictionary<string, object>)row.Value);
			}
			isInitialize = true;
		}


		/// <summary>
		/// キャラクター作成.
		/// </summary>
		/// <param name="_data">キャラクターデータ.</param>
		public void AddCharacterInstance(Dictionary<string, object> _data) {
			//GameServerから受信したデータからキャラクターインスタンスを作成する.
			if(_data.ContainsKey(@"player_id")){
				// Only rows with a player_id get their has flag set here; rows without it keep the
				// has value they came with.
				int playerId = Extensions.ToInt(_data[@"player_id"]);
				if(playerId == 0) {
					//playerIdが0なら、他人キャラ(特に敵)なのでプレイヤーIDを変えて、hasをfalseにする為.
					//（主に共鳴や回復で判定を切り替える為）
					_data[@"player_id"] = GameManager.GetPlayer ().playerId;
					_data["has"] = false;
				}
				else {
					_data["has"] = true;
				}
			}
			int characterId = Extensions.ToInt(_data["character_id"]);
			// An existing character is updated in place, keeping references held elsewhere; a new
			// one starts with an empty CharacterEquipment. Needs Initialize to have created the
			// dictionary.
			if(characters.ContainsKey(characterId)){
				characters[characterId].UpdateByServerParameters(_data);
			} else {
				Character chara = Character.Create (_data, new CharacterEquipment());
				characters.Add (chara.characterId, chara);
			}
		}

		/// <summary>
		/// 最終進化したキャラクターのリストを取得する.
		/// </summary>
		/// <returns>キャラクターリスト</returns>
		public List<Character> GetFinalEvolutionCharacters() {
			// Only owned characters are checked, and final evolution means star equals 5.
			return Gets ().Values.Where(character =>
				character.star == 5
			).ToList();
		}

		/// <summary>
		/// バトル直前のキャラクターパラメータ情報を
		/// 全て削除
		/// </summary>
		public void ClearCharactersParamBeforeResult()
		{
			charactersBeforeResult = new Dictionary<int, CharacterParameterBeforeLevelUp>();
		}

		/// <summary>
		/// 中身はAddCharactersParamBeforeResult(int characterId)と同じです
		/// </summary>
		public void AddCharactersParamBeforeResult(Character _character)
		{
			// Removing first lets a newer snapshot replace an older one instead of Add throwing on
			// the duplicate key.
			if (charactersBeforeResult.ContainsKey(_character.characterId))
				charactersBeforeResult.Remove(_character.characterId);
			charactersBeforeResult.Add(_character.characterId, new CharacterParameterBeforeLevelUp(_character));
		}

		/// <summary>
		/// 指定キャラクターの現在の最新情報を
		/// 保持しておく
		/// </summary>
		public void AddCharactersParamBeforeResult(int _characterId)
		{
			// Get(id) here returns only owned characters.
			AddCharactersParamBeforeResult(Get(_characterId));
		}

		/// <summary>
		/// 指定キャラのバトル直前の最新情報の取得
		/// </summary>
		public CharacterParameterBeforeLevelUp GetCharacterBeforeResult(int _characterId)
		{
			// Throws KeyNotFoundException when no snapshot was added for this id since the last
			// ClearCharactersParamBeforeResult.
			return charactersBeforeResult[_characterId];
		}

		/// <summary>
		/// 保持しているキャラクター達から、装備していない
		/// ユニークオーブIDリストを取得
		/// </summary>
		public List<int> SelectNotEquipUniqueOrbId()
		{
			Dictionary<int,Character> ownCharas = Gets();
			List<int> resultIds = new List<int>();
			foreach (KeyValuePair<int, Character> pair in ownCharas)
			{
				//自分が装備しているオーブを除いた中から
				//重複している物を除いた物
				List<int> notEquipIds = SelectNotEquipUniqueOrbId(pair.Value)
					.Where(orbId => resultIds.IndexOf(orbId) == -1).ToList();

				if (notEquipIds.Count == 0)
					continue;
				resultIds.AddRange(notEquipIds);
			}
			// The filter only skips ids collected from earlier characters, so Distinct also
			// removes repeats inside one character's list. Example: [3,3,7] then [7,9] give
			// [3,3,7,9], then [3,7,9].
			return resultIds.Distinct().ToList();
		}

		/// <summary>
		/// 指定キャラクターが装備していない
		/// ユニークオーブIDリストを取得
		/// </summary>
		public List<int> SelectNotEquipUniqueOrbId(Character _chara)
		{
			List<int> result = new List<int>();
			// Reads slots 0 to 5, giving six entries in slot order with repeats kept.
			for (int i = 0; i < 6; i++)
			{
				result.Add(_chara.GetOrbId(i));
			}
			return result;
		}
	}
}
