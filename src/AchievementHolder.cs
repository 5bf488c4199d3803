/*
 * Keeps the player's achievement lists for the daily, total and limited categories, and the
 * results of reward claims, filled from server packets. GetAchievementFromServer resets all lists
 * and counters and sends request 2601. The 2601 handler parses each achievement into its category
 * list through AddAchievementDataInstance, which keeps the list sorted and counts achieved
 * entries. GetRewardFromServer clears the reward results and sends 2603 with an achievement id.
 * The 2603 handler stores the reward fields. The `waiting` flag and `state` are set when a request
 * goes out and refreshed when a reply arrives, and the packet handler lives from the constructor
 * until Kill.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Saga;

namespace Saga
{
	public class AchievementHolder : GameManager.IStateChange,
									 IDataHolder<AchievementData, long>
									 
	{
		
		

		#region Interface for IStateChange
		public int state = 1;
		#endregion

		/// <summary>
		/// Obtained for this instance in the constructor and unregistered in Kill, so packets stop
		/// reaching a killed holder.
		/// </summary>
		private SessionBase.EventHandler packetDispatchHandler;

		public bool waiting;
		private int countAchievedDailyMission = 0;
		private int countAchievedTotalMission = 0;
		private int countAchievedLimitedMission = 0;

		public DateTime remainTimeDaily { get; protected set; }
		private List<AchievementData> dataDailyAchievement = new List<AchievementData>();
		private List<AchievementData> dataTotalAchievement = new List<AchievementData>();
		private List<AchievementData> dataLimitedAchievement = new List<AchievementData>();
		/// <summary>
		/// Each entry holds the content_type, content_id and content_amount keys present in one
		/// 2603 reply; Reset leaves this list alone, and it is cleared only by GetRewardFromServer.
		/// </summary>
		private List<Dictionary<string, int>> dataGetRewards = new List<Dictionary<string, int>>();

		private bool isInitializedAchievement = false;
		private bool isInitializedGetReward = false;

		public AchievementHolder()
		{
			packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);
		}

		[System.Obsolete("Please Use GameManager.Inatance.XXXXX")]
		public static AchievementHolder Instance
		{
			get
			{
				return GameManager.Instance.achievementHolder;
			}
		}

		public int GetCountAchievedMission () {
			// For example, 2 daily + 1 total + 0 limited achieved gives 3.
			return countAchievedDailyMission + countAchievedTotalMission + countAchievedLimitedMission;
		}
		
		public bool IsInitializedAchievement () {
			return isInitializedAchievement;
		}

		public bool IsInitializedGetReward () {
			return isInitializedGetReward;
		}

		public void Initialize () {
			Reset ();
		}

		public bool IsInitialized() {
			// True only once both a 2601 and a 2603 reply have been handled since the last reset
			// or reward request.
			return isInitializedAchievement && isInitializedGetReward;
		}

		/// <summary>
		/// Does not touch dataGetRewards or remainTimeDaily, so those keep their last values.
		/// </summary>
		public void Reset () {
			waiting = false;
			state = 1;

			countAchievedDailyMission = 0;
			countAchievedTotalMission = 0;
			countAchievedLimitedMission = 0;

			isInitializedAchievement = false;
			isInitializedGetReward = false;

			dataDailyAchievement.Clear ();
			dataTotalAchievement.Clear ();
			dataLimitedAchievement.Clear ();
		}

		public void Kill()
		{
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
			Reset ();
		}

		/// <summary>
		/// Returns null before the 2601 reply is handled and for any other category; otherwise it
		/// returns the live internal list, so changes made by callers affect the holder.
		/// </summary>
		public List<AchievementData>	GetAchievementDataList (AchievementConst.AchievementCategory _category) {
			if (isInitializedAchievement == false) {
				return null;
			}

			switch (_category) {
			case AchievementConst.AchievementCategory.DAILY:
				return dataDailyAchievement;
			case AchievementConst.AchievementCategory.TOTAL:
				return dataTotalAchievement;
			case AchievementConst.AchievementCategory.LIMITED:
				return dataLimitedAchievement;
			}

			return null;
		}

		public List<Dictionary<string, int>>	GetRecievedAwardDataList () {
			if (isInitializedGetReward == false) {
				return null;
			}

			return dataGetRewards;
		}

		// send
		public void GetAchievementFromServer () {
			// Clearing first makes the 2601 reply rebuild the lists and counters from empty
			// instead of adding to the previous contents.
			Reset ();

			Network.Instance.GameServer.Send2( PacketMessage.Create(2601, null, 30));
		}

		public void GetRewardFromServer (int _id) {
			// Stays true until RecievedGetReward handles the reply.
			waiting = true;
			state = 1;

			isInitializedGetReward = false;
			dataGetRewards.Clear ();

			
			Dictionary<string, object> _data = new Dictionary<string, object> ();
			_data ["achievement_id"] = _id;
			Network.Instance.GameServer.Send2( PacketMessage.Create(2603, _data, 30));
		}

		// recive
		[PacketDispatch(2601)]
		public PacketResult ReceivedAchievement(IMessage _msg)
		{
			// Set before the loop because GetAchievementDataList returns null while this flag is
			// false, and the loop uses it to find the target list.
			isInitializedAchievement = true;

			if (_msg.MessageData.ContainsKey ("achievements")) {
				foreach (var _achievement in (List<object>)_msg.MessageData ["achievements"]) {
					Dictionary<string, object> _dic = new Dictionary<string, object> ();
					foreach (var _data in (Dictionary<string, object>)_achievement) {
						_dic [_data.Key] = _data.Value;
					}

					// The achievement_type value chooses which category list the entry is added
					// to.
					AchievementConst.AchievementCategory _cate = (AchievementConst.AchievementCategory)_dic ["achievement_type"].ToInt();
					AddAchievementDataInstance (GetAchievementDataList (_cate), _dic);
				}
			}

			if (_msg.MessageData.ContainsKey ("daily_rest_time")) {
				// daily_rest_time is read as seconds left, so 3600 gives a time one hour after
				// now.
				remainTimeDaily = TimeUtil.UtcNow.AddSeconds(_msg.MessageData ["daily_rest_time"].ToInt());
			}

			// The announced mission count is the total of achieved entries across all three
			// categories.
			GameManager.GetGameAnnounce().MissionCount = GetCountAchievedMission ();

			state = _msg.StateCode;
			waiting = false;
			return PacketResult.SUCCESS;
		}

		[PacketDispatch(2603)]
		public PacketResult RecievedGetReward(IMessage _msg)
		{
			// Marked initialized even if the reply has none of the reward keys, in which case
			// nothing is added.
			isInitializedGetReward = true;

			Dictionary<string ,int> _dic = new Dictionary<string, int>();
			if (_msg.MessageData.ContainsKey ("reward_content_type")) {
				_dic.Add("content_type", _msg.MessageData ["reward_content_type"].ToInt());
			}

			if (_msg.MessageData.ContainsKey ("reward_content_id")) {
				_dic.Add( "content_id", _msg.MessageData ["reward_content_id"].ToInt());
			}

			if (_msg.MessageData.ContainsKey ("reward_content_amount")) {
				_dic.Add("content_amount",  _msg.MessageData ["reward_content_amount"].ToInt());
			}

			if (_dic.Count > 0) {
				dataGetRewards.Add (_dic);
			}

			state = _msg.StateCode;
			waiting = false;
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Keeps each list as achieved entries first, ordered by ascending sortParam, followed by
		/// unachieved entries. Daily and total unachieved entries are ordered by sortParam. Limited
		/// ones are ordered by earliest expiredAt, then by sortParam. Any entry that finds no
		/// earlier position is appended at the end. For example, with achieved sortParams [1, 4]
		/// followed by unachieved ones, a new achieved entry with sortParam 3 is inserted at index
		/// 1.
		/// </summary>
		public void AddAchievementDataInstance (List<AchievementData> _holder, Dictionary<string, object> _data) {
			AchievementData _instance = AchievementData.Create (_data);

			// メッセージを受け取る順番にもよるが、ここですでに積まれているデータを位置を決めておく
			if (_instance.isAchieved) {
				switch (_instance.achievementCategory) {
				case AchievementConst.AchievementCategory.DAILY:
					countAchievedDailyMission++;
					break;

				case AchievementConst.AchievementCategory.TOTAL:
					countAchievedTotalMission++;
					break;

				case AchievementConst.AchievementCategory.LIMITED:
					countAchievedLimitedMission++;
					break;
				}


				// The new entry goes before the first unachieved entry, or before the first
				// achieved entry whose sortParam is equal or greater, so an equal sortParam places
				// the newer entry first.
				if (_holder.Count > 0) {
					for (int i = 0; i < _holder.Count; i++) {
						// リストは最後尾に達成済み以外のものが積まれている
						if (_holder [i].isAchieved == false) {
							_holder.Insert (i, _instance);	// i要素目の位置に挿入

							return;
						}
						// 比較対象も達成済みの場合
						else {
							if (_instance.sortParam <= _holder [i].sortParam) {
								_holder.Insert (i, _instance);	// i要素目の位置に挿入

								return;
							}
						}
					}
				}
				else {
					// An empty list takes the entry at the front.
					_holder.Insert (0, _instance);	// i要素目の位置に挿入
					return; 
				}
			}
			// 達成済み以外
			else {
				switch (_instance.achievementCategory) {
				case AchievementConst.AchievementCategory.DAILY:
				case AchievementConst.AchievementCategory.TOTAL:
					for (int i = 0; i < _holder.Count; i++) {
						// 未達成以外は無視する
						if (_holder [i].isAchieved) {
							continue;
						}

						if (_instance.sortParam <= _holder [i].sortParam) {
							_holder.Insert (i, _instance);	// i要素目の位置に挿入

							return;
						}
					}
					break;

				case AchievementConst.AchievementCategory.LIMITED:
					// 期限付き(期間限定)ミッションは期日が近いものほど上位
					for (int i = 0; i < _holder.Count; i++) {
						// 未達成以外は無視する
						if (_holder [i].isAchieved) {
							continue;
						}

						// 期限が近い場合
						if (_instance.expiredAt < _holder [i].expiredAt) {
							_holder.Insert (i, _instance);	// i要素目の位置に挿入

							return;
						}
						// 期限が同じだったら位置を決める
						else if (_instance.expiredAt == _holder [i].expiredAt) {
							// For equal expiredAt, the lower or equal sortParam goes first.
							if (_instance.sortParam <= _holder [i].sortParam) {
								_holder.Insert (i, _instance);	// i要素目の位置に挿入

								return;
							}
						}
					}
					break;

				default:
					// An unachieved entry of any other category is dropped without being added.
					return;
				}
			}


			// ここまで来たら最後尾に入れる
			_holder.Add (_instance);
		}

		public int GetCountAchievedMissionWithCategory (AchievementConst.AchievementCategory category) {
			// Returns 0 until the 2601 reply has been handled, even if counters were set before.
			if (false == isInitializedAchievement) {
				return 0;
			}

			switch (category) {
			case AchievementConst.AchievementCategory.DAILY:
				return countAchievedDailyMission;

			case AchievementConst.AchievementCategory.TOTAL:
				return countAchievedTotalMission;

			case AchievementConst.AchievementCategory.LIMITED:
				return countAchievedLimitedMission;
			}

			return 0;
		}

		#region IDataHolder<AchievementData, long>

		public AchievementData Get(long _id)
		{
			// Lookup by id is not offered, so callers use GetAchievementDataList instead.
			throw new NotSupportedException();
		}

		public Dictionary<long, AchievementData> Gets()
		{
			throw new NotSupportedException();
		}

		#endregion

		[PacketDispatch(2604)]
		public PacketResult ReceivedAchievementJustClear(IMessage _msg)
		{
			// Only the number of newly cleared ids is used. It replaces the announced mission
			// count when non-empty, and the lists and counters are left unchanged.
			if (_msg.MessageData.ContainsKey ("clear_achievement_ids")) {
				List<int> _list = new List<int>();
				foreach (var _id in (List<object>)_msg.MessageData ["clear_achievement_ids"]) {
					_list.Add ((int)_id.ToInt());
				}

				if (_list.Count > 0) {
					GameManager.GetGameAnnounce().MissionCount = _list.Count;
				}
			}

			return PacketResult.SUCCESS;
		}
	}
}
