namespace Saga
{
	/// <summary>
	/// バトルに関わる計算
	/// </summary>
	public class CalculateBattle
	{
		/// <summary>
		/// 必殺技のチャージにかかる時間取得
		/// </summary>
		/// <returns>The ultimateburst chage time.</returns>
		public static float UltimateburstChageTime()
		{
			return GameManager.Instance.master.CommonMaster.Data.LIMIT_MAX_SEC;
		}

		/// <summary>
		/// 必殺技の解放ポイント取得
		/// </summary>
		/// <returns>The ultimateburst start point.</returns>
		/// <param name="_battleId">Battle identifier.</param>
		public static int UltimateburstStartPoint(int _battleId)
		{
			// Returns 0 when the battle has no start-point entry.
			LimitStart limStart = GameManager.Instance.master.BattleMaster.Data.limitStart.Find(x => x.battleId == _battleId);
			if (limStart != null) {
				return limStart.limitStart;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// 必殺技ポイントの増加値取得
		/// </summary>
		/// <returns>The ultimateburst skill charge.</returns>
		public static float UltimateburstSkillCharge()
		{
			// Fixed gain per charge step, independent of any stats.
			return 5.0f;
		}
	}
}
