// Stand-in for VoxelBusters Cross Platform Native Plugins' NPSettings: the plug-in's project
// settings (which features the build uses, the game-services ids). No leaderboard or achievement
// ids are configured.
namespace VoxelBusters.NativePlugins
{
	public static class NPSettings
	{
		private static readonly ApplicationSettings application = new ApplicationSettings();
		private static readonly GameServicesSettings gameServicesSettings = new GameServicesSettings();

		public static ApplicationSettings Application
		{
			get { return application; }
		}

		public static GameServicesSettings GameServicesSettings
		{
			get { return gameServicesSettings; }
		}
	}

	public class ApplicationSettings
	{
		private readonly Features supportedFeatures = new Features();

		public Features SupportedFeatures
		{
			get { return this.supportedFeatures; }
		}

		public class Features
		{
			/// <summary>The build uses game services (the service itself is unavailable on the stand-in device).</summary>
			public bool UsesGameServices = true;
		}
	}

	public class GameServicesSettings
	{
		public IDContainer[] LeaderboardIDCollection = new IDContainer[0];

		public IDContainer[] AchievementIDCollection = new IDContainer[0];
	}

	/// <summary>A leaderboard's or achievement's id, the same on every platform.</summary>
	public class IDContainer
	{
		private readonly string globalID;

		public IDContainer(string _globalID)
		{
			this.globalID = _globalID;
		}

		public string GetGlobalID()
		{
			return this.globalID;
		}
	}
}
