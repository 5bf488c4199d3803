namespace Saga
{
	/// <summary>
	/// Values shared by the blacksmith screen and its requester.
	/// </summary>
	public class BlacksmithConst
	{
		/// <summary>
		/// Bonus of an enhancement, as the reply's "success_type" gives it. Any other value is a
		/// bigger bonus than HYPER.
		/// </summary>
		public enum BonusRate
		{
			NORMAL = 1,
			HYPER = 2,
		}
	}
}
