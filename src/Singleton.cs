namespace Saga
{
	/// <summary>
	/// A plain (non-MonoBehaviour) singleton: the instance is made with <c>new T()</c> on first access.
	/// </summary>
	public class Singleton<T> where T : new()
	{
		private static readonly object lockObject = new object();

		protected static T instance;

		public static T Instance
		{
			get
			{
				lock (lockObject)
				{
					if (instance == null)
					{
						instance = new T();
					}
					return instance;
				}
			}
		}
	}
}
