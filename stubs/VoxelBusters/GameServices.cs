// Stand-in for VoxelBusters Cross Platform Native Plugins' game services (NPBinding.GameServices:
// Game Center / Google Play Games). No sign-in service exists: the services are unavailable, the
// local user is not signed in, and every request answers with an error on the next frame.
namespace VoxelBusters.NativePlugins
{
	public delegate void GameServicesCompletion(bool _success, string _error);

	public delegate void GameServicesViewClosed(string _error);

	public delegate void LoadUsersCompletion(User[] _users, string _error);

	public delegate void LoadScoresCompletion(Score[] _scores, Score _localUserScore, string _error);

	public delegate void LoadAchievementDescriptionsCompletion(AchievementDescription[] _descriptions, string _error);

	public delegate void LoadAchievementsCompletion(Achievement[] _achievements, string _error);

	/// <summary>Leaderboard time scopes (the game names none).</summary>
	public enum eLeaderboardTimeScope
	{
	}

	/// <summary>Leaderboard page directions (the game names none).</summary>
	public enum eLeaderboardPageDirection
	{
	}

	public class GameServices
	{
		internal const string UNAVAILABLE = "Game services are not available on the stand-in device: not signed in.";

		private readonly LocalUser localUser = new LocalUser();

		public LocalUser LocalUser
		{
			get { return this.localUser; }
		}

		/// <summary>
		/// Always false in this stub, whatever the device, and no request ever succeeds; the
		/// plugin's own IsAvailable reports whether the platform's game service can be used there.
		/// </summary>
		public bool IsAvailable()
		{
			return false;
		}

		public void LoadUsers(string[] _userIDs, LoadUsersCompletion _onCompletion)
		{
			NPBinding.Post(() =>
			{
				if (_onCompletion != null)
				{
					_onCompletion(null, UNAVAILABLE);
				}
			});
		}

		public void ShowLeaderboardUIWithGlobalID(string _leaderboardGID, eLeaderboardTimeScope _timeScope, GameServicesViewClosed _onCompletion)
		{
			Closed(_onCompletion);
		}

		public void ReportScoreWithGlobalID(string _leaderboardGID, long _score, GameServicesCompletion _onCompletion)
		{
			Failed(_onCompletion);
		}

		/// <summary>
		/// The global id is ignored here and the leaderboard is bound to no id, where the plugin
		/// creates the leaderboard for the id given.
		/// </summary>
		public Leaderboard CreateLeaderboardWithGlobalID(string _leaderboardGID)
		{
			return new Leaderboard();
		}

		public void ShowAchievementsUI(GameServicesViewClosed _onCompletion)
		{
			Closed(_onCompletion);
		}

		public void ReportProgressWithGlobalID(string _achievementGID, double _percentageCompleted, GameServicesCompletion _onCompletion)
		{
			Failed(_onCompletion);
		}

		public Achievement CreateAchievementWithGlobalID(string _achievementGID)
		{
			return new Achievement();
		}

		public void LoadAchievementDescriptions(LoadAchievementDescriptionsCompletion _onCompletion)
		{
			NPBinding.Post(() =>
			{
				if (_onCompletion != null)
				{
					_onCompletion(null, UNAVAILABLE);
				}
			});
		}

		public void LoadAchievements(LoadAchievementsCompletion _onCompletion)
		{
			NPBinding.Post(() =>
			{
				if (_onCompletion != null)
				{
					_onCompletion(null, UNAVAILABLE);
				}
			});
		}

		internal static void Failed(GameServicesCompletion _onCompletion)
		{
			NPBinding.Post(() =>
			{
				if (_onCompletion != null)
				{
					_onCompletion(false, UNAVAILABLE);
				}
			});
		}

		private static void Closed(GameServicesViewClosed _onCompletion)
		{
			NPBinding.Post(() =>
			{
				if (_onCompletion != null)
				{
					_onCompletion(UNAVAILABLE);
				}
			});
		}
	}

	/// <summary>The device's player: never signed in.</summary>
	public class LocalUser : User
	{
		public bool IsAuthenticated
		{
			get { return false; }
		}

		public void Authenticate(GameServicesCompletion _onCompletion)
		{
			GameServices.Failed(_onCompletion);
		}

		public void SignOut(GameServicesCompletion _onCompletion)
		{
			GameServices.Failed(_onCompletion);
		}

		public void LoadFriends(LoadUsersCompletion _onCompletion)
		{
			NPBinding.Post(() =>
			{
				if (_onCompletion != null)
				{
					_onCompletion(null, GameServices.UNAVAILABLE);
				}
			});
		}
	}

	public class User
	{
		/// <summary>The player's id in the service: none, as nobody is signed in.</summary>
		public string Identifier
		{
			get { return null; }
		}
	}

	public class Leaderboard
	{
		public int MaxResults { get; set; }

		public void LoadTopScores(LoadScoresCompletion _onCompletion)
		{
			this.NoScores(_onCompletion);
		}

		public void LoadPlayerCenteredScores(LoadScoresCompletion _onCompletion)
		{
			this.NoScores(_onCompletion);
		}

		public void LoadMoreScores(eLeaderboardPageDirection _direction, LoadScoresCompletion _onCompletion)
		{
			this.NoScores(_onCompletion);
		}

		private void NoScores(LoadScoresCompletion _onCompletion)
		{
			NPBinding.Post(() =>
			{
				if (_onCompletion != null)
				{
					_onCompletion(null, null, GameServices.UNAVAILABLE);
				}
			});
		}
	}

	public class Score
	{
	}

	public class Achievement
	{
	}

	public class AchievementDescription
	{
	}
}
