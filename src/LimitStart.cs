namespace Saga
{
	/// <summary>
	/// Battle master row: the ultimate gauge points a battle of battleId starts with.
	/// </summary>
	public class LimitStart
	{
		public LimitStart(int _battleId, int _limitStart)
		{
			this.battleId = _battleId;
			this.limitStart = _limitStart;
		}

		public int battleId;
		public int limitStart;
	}
}
