namespace Saga
{
	/// <summary>
	/// Battle ids that change how the quest battle scene runs.
	/// </summary>
	public static class QuestEnvironmentSetting
	{
		/// <summary>ボス戦</summary>
		public const int BATTLE_ID_BOSS_BATTLE = BattleConst.BATTLE_ID_BOSS;
		/// <summary>十字軍</summary>
		public const int BATTLE_ID_CRUSADE = BattleConst.BATTLE_ID_CRUSADE;
		/// <summary>アリーナ</summary>
		public const int BATTLE_ID_ARENA = BattleConst.BATTLE_ID_ARENA;
	}
}
