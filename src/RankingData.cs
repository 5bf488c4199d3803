/*
 * Turns a server ranking reply into a list of T entries plus the player's own rank and parameter.
 * Only OtherPlayerRanking and GuildRanking are handled, and SetData picks its branch by comparing
 * typeof(T). The message constructor calls Initialize and then SetData. A TEN_MILI_CALC state
 * marks the ranking as still aggregating: the data is reset, IsAggregating and IsInitialized are
 * set, and nothing is parsed.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using Toad;

namespace Saga
{
	/// <summary>
	/// 送られてくるデータ（ランキング）を管理するクラス
	/// </summary>
	public class RankingData<T> where T : RankData, new()
	{
		public RankingData()
		{
			Initialize();
		}
		public RankingData(IMessage _msg)
		{
			Initialize();
			SetData(_msg.MessageData, _msg.StateCode);
    	}
		/// <summary>
		/// ランキングデータリスト
		/// 末尾に自分より下位のランクのデータが格納されていれば、自分の順位を表示する
		/// </summary>
		public List<T> Data { get; private set;}
		/// <summary>
		/// 自分の順位
		/// </summary>
		public int MyRank { get; private set;}
		/// <summary>
		/// 自分のパラメータ（ランキングのキーに対応するもの。例えば、最強パーティ順位ならば、最強パーティの戦力値になる）
		/// </summary>
		public int MyParam { get; private set;}
		/// <summary>
		/// アリーナの場合のグループ番号
		/// </summary>
		public int arenaGroupNo { get; private set;}
		/// <summary>
		/// サーバーから受け取った自分のギルドのデータ
		/// </summary>
		public GuildData MyGuildData { get; private set;}
		public bool IsInitialized { get; private set;}
		/// <summary>
		/// ランキング集計中
		/// </summary>
		public bool IsAggregating { get; private set;}
		public DateTime nextUpdateTime { get; private set;}
		//---------------------------------------------------------------
		public void Initialize()
		{
			Data = new List<T>();
			MyRank = 0;
			MyParam = 0;
			IsInitialized = false;
			IsAggregating = false;
			// arenaGroupNo and MyGuildData are not reset here and keep any earlier values.
			nextUpdateTime = DateTime.MinValue;
		}
		/// <summary>
		/// Entries are appended to Data without clearing it, so a second call without Initialize
		/// adds to the existing list.
		/// </summary>
		public void SetData(Dictionary<string, object> _data, int _state)
		{
			if (_state == (int)ResponseState.TEN_MILI_CALC) {
				Initialize();
				IsAggregating = true;
				IsInitialized = true;
				return;
			}
			
			if( _data.ContainsKey("my_ranking") ) {
				// For player rankings my_ranking is a plain number; for guild rankings it is an
				// object parsed into GuildData.
				if (typeof(T) == typeof(OtherPlayerRanking)) {
					MyRank = _data["my_ranking"].ToInt();
				}
				else if (typeof(T) == typeof(GuildRanking)) {
					MyGuildData = new GuildData(SimpleJSON.JSONNode.Parse(_data["my_ranking"].ToString()));
					// A guildId of 0 means the player has no guild, so MyRank becomes -1; MyParam
					// takes the guild exp either way.
					if (MyGuildData == null || MyGuildData.guildId == 0) {
						MyRank = -1;
					}
					else {
						MyRank = MyGuildData.ranking;
					}
					MyParam = MyGuildData.exp;
				}
			}
			if( _data.ContainsKey("my_total_power") ) {
				if (typeof(T) == typeof(OtherPlayerRanking)) {
					MyParam = _data["my_total_power"].ToInt();
				}
				else if (typeof(T) == typeof(GuildRanking)) {
				}
			}
			if( _data.ContainsKey("arena_group_no") ) {
				arenaGroupNo = _data["arena_group_no"].ToInt();
			}
			if( _data.ContainsKey("ranking") ) {
				// The value is turned back into text and reparsed with SimpleJSON; each element's
				// "ranking" field supplies its rank.
				JSONNode ranking = SimpleJSON.JSONNode.Parse(_data["ranking"].ToString());
				if (typeof(T) == typeof(OtherPlayerRanking)) {
					for (int i = 0; i < ranking.Count; i++) {
						var otherPlayerRanking = new T();
						otherPlayerRanking.SetData(new OtherPlayer(ranking[i]), ranking[i]["ranking"].AsInt);
						Data.Add(otherPlayerRanking);
					}
				}
				else if (typeof(T) == typeof(GuildRanking)) {
					for (int i = 0; i < ranking.Count; i++) {
						var guildRanking = new T();
						guildRanking.SetData(new GuildData(ranking[i]), ranking[i]["ranking"].AsInt);
						Data.Add(guildRanking);
					}
				}
			}
			if( _data.ContainsKey("next_updatetime") ) {
				// If the key is absent, nextUpdateTime stays DateTime.MinValue from Initialize.
				nextUpdateTime = TimeUtil.GetDateTime(_data["next_updatetime"].ToLong());
			}
			
			IsInitialized = true;
		}
	}
	
	
	/// ランキングデータ
	public abstract class RankData
	{
		public int rank;
	
		public RankData()
		{
			// A rank of -1 marks an entry whose rank has not been set.
			rank = -1;
		}
		public RankData(int _rank)
		{
			rank = _rank;
		}
		//------------------------------
		// 各派生クラスで処理を実装すること
		//------------------------------
		public abstract void SetData(OtherPlayer _otherPlayer, int _rank);
		/// <summary>
		/// Each subclass fills in only the overload for its own data type and leaves the other
		/// empty, so a mismatched call changes nothing.
		/// </summary>
		public abstract void SetData(GuildData _guild, int _rank);
	}
	
	public class OtherPlayerRanking : RankData
	{
		public OtherPlayer otherPlayer;
	
		public OtherPlayerRanking()
		{
			otherPlayer = null;
		}
		public OtherPlayerRanking(OtherPlayer _otherPlayer, int _rank) : base(_rank)
		{
			otherPlayer = _otherPlayer;
		}
		
		public override void SetData(OtherPlayer _otherPlayer, int _rank)
		{
			rank = _rank;
			otherPlayer = _otherPlayer;
		}
	
		public override void SetData(GuildData _guild, int _rank) {
			
		}
	}
	
	public class GuildRanking : RankData
	{
		public GuildData guild;
	
		public GuildRanking()
		{
			guild = null;
		}
		public GuildRanking(GuildData _guild, int _rank) : base(_rank)
		{
			guild = _guild;
		}
		
		public override void SetData(OtherPlayer _otherPlayer, int _rank) {
			
		}
		
		public override void SetData(GuildData _guild, int _rank)
		{
			rank = _rank;
			guild = _guild;
		}
	}
}
