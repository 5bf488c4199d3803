namespace Saga
{
	/// <summary>
	/// Kind of battle a process hands to the battle scene as "battleMode".
	/// </summary>
	public enum EnumBattleMode
	{
		/// <summary>アリーナ</summary>
		ARENA = BattleConst.BATTLE_ID_ARENA,
	}
}
