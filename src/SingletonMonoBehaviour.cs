using UnityEngine;

namespace Saga
{
	/// <summary>
	/// A MonoBehaviour singleton: the instance is the one in the scene, or a new GameObject
	/// carrying the component when none exists.
	/// </summary>
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		protected static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = (T)FindObjectOfType(typeof(T));
					if (instance == null)
					{
						instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				return instance;
			}
		}
	}
}
