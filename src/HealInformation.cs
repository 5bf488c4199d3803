namespace Saga
{
	/// <summary>
	/// One heal: the healing actor and the amount.
	/// </summary>
	public class HealInformation
	{
		public string actorId { get; private set; }
		public int value;

		public void SetActorId(string _actorId)
		{
			this.actorId = _actorId;
		}
	}
}
