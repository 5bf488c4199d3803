/*
 * Wraps the native game services plugin for GameCenter and Google Play Games. Login and logout
 * report their results through static events. Leaderboard scores are read through one stored
 * Leaderboard, and achievements are shown and reported by global ID. ExtractGlobalIDs copies the
 * global IDs from the plugin settings, and ContainsGlobalID answers only from that copy, so it
 * must run first. A preference flag is set when the achievements screen closes without a signed-in
 * user and cleared after a later successful login.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Saga;
using VoxelBusters.NativePlugins;

namespace Toad
{
	public class FeatureGameServices
	{
		#region finals
		public delegate void GameServicesAuthenticate(bool _success, string _error);
		/// <summary>
		/// Static, so subscribers receive results from every instance. It is raised from the
		/// plugin's callback, not during Authenticate itself.
		/// </summary>
		public static event GameServicesAuthenticate DidFinishGameServicesAuthenticateEvent;

		public delegate void GameServicesSignOut(bool _success, string _error);
		public static event GameServicesSignOut DidFinishGameServicesSignOutEvent;
		#endregion

		#region variables

		/// <summary>ランキング表示用変数</summary>
		private Leaderboard leaderboard;
		/// <summary>ランキング件数初期値 iOSだと最大100件まで取れます</summary>
		private int maxScoreResults = 20;
		/// <summary>ランキンググローバルID格納用変数 初期値は何もない配列</summary>
		private string[] leaderboardGlobalIDList = new string[]{};

		/// <summary>アチーブメントグローバルID格納用変数 初期値は何もない配列</summary>
		private string[] achievementGlobalIDList = new string[]{};
		#endregion

		#region public methods

		public FeatureGameServices() { }

		/// <summary>
		/// GameCenter/GooglePlayGameServicesにログインします
		/// ここでアカウントが使えなかったりINTERNALエラーが発生するケースが多いです
		/// iOSの場合は機内モードで無通信、Androidの場合はプロジェクトとSHA-1の不一致で出ることがあります
		/// </summary>
		public bool Authenticate() {
			// Returns false only when game services are unavailable. The login finishes later, so
			// true means either the request was made or the user was already signed in.
			if (IsAvailable() == false) { return false; }
			// An already signed-in user gets no callback, so the event is not raised in that case.
			if (NPBinding.GameServices.LocalUser.IsAuthenticated == false) {
				NPBinding.GameServices.LocalUser.Authenticate((success, error) => {
					// 結果を格納
					if (DidFinishGameServicesAuthenticateEvent != null) {
						DidFinishGameServicesAuthenticateEvent(success, error);
					}
					// Clears the flag that ShowAchievementsUI writes when its screen closed
					// without a signed-in user.
					if (success) {
						// 成功したときに最初にキャンセルを挟んでいたらフラグをおろす
						string firstLoginFlg = EncryptedPlayerPrefs.GetString("first_login_cancel_gameservices", string.Empty);
						if (!string.IsNullOrEmpty(firstLoginFlg)) {
							EncryptedPlayerPrefs.DeleteKey("first_login_cancel_gameservices");
						}
					}
					return;
				});
			}
			return true;
		}

		/// <summary>
		/// GameCenter/GooglePlayGameServicesにログインが使えるかどうか<br />
		/// 端末やOSのバージョンが一致しないと使えません
        /// </summary>
        public bool IsAvailable() {
            // Both the project settings flag and the device check must hold.
            return (NPSettings.Application.SupportedFeatures.UsesGameServices
                    && NPBinding.GameServices.IsAvailable());
        }

        /// <summary>
        /// GameCenter/GooglePlayGameServicesにログアウト
        /// </summary>
		public void SignOut() {
			NPBinding.GameServices.LocalUser.SignOut((success, error) => {
				// 結果を格納
				if (DidFinishGameServicesSignOutEvent != null) {
					DidFinishGameServicesSignOutEvent(success, error);
				}
				return;
			});
		}

		/// <summary>
		/// プレイヤーのフレンド情報を取得<br />
		/// iOS 未検証、人が少ないので
		/// </summary>
        public void LoadFriend() {
            NPBinding.GameServices.LocalUser.LoadFriends((_friends, _error) =>
            {
                return;
            });
        }

		/// <summary>
		/// 指定したプレイヤーのユーザー情報を取得<br />
		/// OSの実装では自分も含まれる
		/// </summary>
        public void LoadUsers() {
            // Only the local user's own identifier is requested.
            var identifierList = new string[] { NPBinding.GameServices.LocalUser.Identifier };
            NPBinding.GameServices.LoadUsers(identifierList, (_users, _error) =>
            {
                return;
            });
        }

        /// <summary>
        /// グローバルID<br />
        /// 該当するIDを取得する
        /// </summary>
        public void ExtractGlobalIDs()
        {
            int leaderboardCount = NPSettings.GameServicesSettings.LeaderboardIDCollection.Length;
            int achievementCount = NPSettings.GameServicesSettings.AchievementIDCollection.Length;
            
            // Both arrays are rebuilt on each call, so IDs removed from the settings are dropped
            // and new ones are picked up.
            leaderboardGlobalIDList = new string[leaderboardCount];
            achievementGlobalIDList = new string[achievementCount];

            for (int iter = 0; iter < leaderboardCount; iter++)
            {
                leaderboardGlobalIDList[iter] = NPSettings.GameServicesSettings.LeaderboardIDCollection[iter].GetGlobalID();
            }

            for (int iter = 0; iter < achievementCount; iter++)
            {
                achievementGlobalIDList[iter] = NPSettings.GameServicesSettings.AchievementIDCollection[iter].GetGlobalID();
            }
        }

        /// <summary>Get leaderboard global id list.</summary>
        public string[] LeaderboardGlobalIDs
        {
            get
            {
                // Returns a copy so callers cannot change the stored list.
                var result = new string[leaderboardGlobalIDList.Length];
                leaderboardGlobalIDList.CopyTo(result, 0);
                return result;
            }
        }
		
        #region ランキング機能
        /// <summary>
		/// ランキング機能 リーダーボードをOSの画面で確認
        /// </summary>
        public void ShowLeaderboardUIWithGlobalID(string _leaderboardGID, eLeaderboardTimeScope _timeScope)
        {
			NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(_leaderboardGID, _timeScope, (_error) =>
                {
                    return;
                });
        }

		/// <summary>
		/// ランキング機能 スコアの登録
		/// </summary>
        public void ReportScoreWithGlobalID(string _leaderboardGID, int _score)
        {
			NPBinding.GameServices.ReportScoreWithGlobalID(_leaderboardGID, _score, (_success, _error) =>
                {
					return;
                });
        }

		/// <summary>
		/// ランキング機能 表示するランキング取得の準備
		/// 詳細取得
		/// </summary>
        public Leaderboard CreateLeaderboardWithGlobalID(string _leaderboardGID)
        {
		    leaderboard = NPBinding.GameServices.CreateLeaderboardWithGlobalID(_leaderboardGID);
            // The stored leaderboard is replaced on each call, so later Load calls page through
            // the most recently created one.
            leaderboard.MaxResults = this.maxScoreResults;
		    return leaderboard;
        }

		/// <summary>
		/// ランキング機能 自分の順位
		/// </summary>
		public void LoadPlayerCenteredScores()
        {
            if (leaderboard == null)
            {
                return;
            }

            // Each of the three Load methods hands its results to OnLoadScoresFinished.
            leaderboard.LoadPlayerCenteredScores(this.OnLoadScoresFinished);
        }

		/// <summary>
		/// ランキング機能 トップから
		/// </summary>
        public void LoadTopScores()
        {
            if (leaderboard == null)
            {
                return;
            }

            leaderboard.LoadTopScores(this.OnLoadScoresFinished);
        }

		/// <summary>
		/// ランキング機能 次のランキング順位
		/// </summary>
        public void LoadMoreScores(eLeaderboardPageDirection _direction)
        {
            if (leaderboard == null)
            {
                return;
            }

            leaderboard.LoadMoreScores(_direction, this.OnLoadScoresFinished);
        }

		/// <summary>
		/// ランキング機能 取得完了後の処理
		/// </summary>
        private void OnLoadScoresFinished(Score[] _scores, Score _localUserScore, string _error)
        {
        }
        #endregion

        #region アチーブメント機能

        /// <summary>Get achievement global id list.</summary>
        public string[] AchievementGlobalIDs
        {
            get
            {
                var result = new string[achievementGlobalIDList.Length];
                achievementGlobalIDList.CopyTo(result, 0);
                return result;
            }
        }

        /// <summary>
        /// アチーブメント機能 表示するアチーブメントグローバルIDが存在するか
        /// アプリ内管理で正しいかどうかは含まれていない
        /// </summary>
        public bool ContainsGlobalID(string _globalId)
        {
            // Array.IndexOf compares strings exactly and case-sensitively, and an empty list from
            // before ExtractGlobalIDs gives false.
            return Array.IndexOf(achievementGlobalIDList, _globalId) >= 0;
        }

        /// <summary>
        /// アチーブメント機能 OSの画面でアチーブメント表示
        /// </summary>
        public void ShowAchievementsUI()
        {
            NPBinding.GameServices.ShowAchievementsUI((_error) =>
                {
                    // キャンセルを押されたときのエラー反応
                    if (NPBinding.GameServices.LocalUser.IsAuthenticated == false) {
                        string firstLoginFlg = EncryptedPlayerPrefs.GetString("first_login_cancel_gameservices", string.Empty);
                        if (string.IsNullOrEmpty(firstLoginFlg)) {
                            EncryptedPlayerPrefs.SetString("first_login_cancel_gameservices", "first_login_cancel_gameservices");
                            EncryptedPlayerPrefs.Save();
                        }
                    }
                    return;
                });
        }

        /// <summary>
        /// アチーブメント機能 アチーブメント達成を報告
        /// </summary>
        public void ReportProgressWithGlobalID(string _achievementGID, int _point)
        {
            // _point is passed unchanged; NativePluginManager sends 100.
            NPBinding.GameServices.ReportProgressWithGlobalID(_achievementGID, _point, (_success, _error) =>
                {
                    return;
                }
            );
        }

        /// <summary>
        /// アチーブメント機能 アチーブメントの準備
        /// </summary>
        public Achievement CreateAchievementWithGlobalID(string _achievementGID)
        {
            // The plugin's achievement object is returned without being stored here.
            return NPBinding.GameServices.CreateAchievementWithGlobalID(_achievementGID);
        }

        /// <summary>
        /// アチーブメント機能 アチーブメント解説取得
        /// </summary>
        public void LoadAchievementDescriptions()
        {
            NPBinding.GameServices.LoadAchievementDescriptions((_descriptions, _error) =>
                {
                    return;
                });
        }
        
        /// <summary>
        /// アチーブメント機能 アチーブメント取得
        /// アチーブメント達成を確かめるもの 
        /// </summary>
        public void LoadAchievements()
        {
            NPBinding.GameServices.LoadAchievements((_achievements, _error) =>
                {
                    return;
                });
        }
		#endregion

		#endregion
	}
}
