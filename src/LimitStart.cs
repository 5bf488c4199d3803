namespace Saga
{
	/// <summary>
	/// Ultimate burst points a battle starts with (battle master).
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
