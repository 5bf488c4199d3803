namespace Saga
{
	/// <summary>
	/// A view that its scene asks to refresh itself.
	/// </summary>
	public interface IUIViewReceiver
	{
		void EventUpdate();
	}
}
