namespace Saga
{
	/// <summary>
	/// Names the result screen steps that the battle waits for.
	/// </summary>
	public static class ResultUIView
	{
		public static class Step
		{
			/// <summary>
			/// The result screen goes back to NONE once its last step, the reward boxes, is done.
			/// </summary>
			public const BattleResultUIView.STEP END = BattleResultUIView.STEP.NONE;
		}
	}
}
