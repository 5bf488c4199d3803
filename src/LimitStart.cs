namespace Saga
{
	/// <summary>
	/// Battle master row: the ultimate gauge points a battle of battleId starts with.
	/// </summary>
	[System.Serializable]
	public class LimitStart
	{
		public int battleId;
		public int limitStart;
	}
}
