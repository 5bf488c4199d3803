/*
 * Instantiates the analytics prefab from Resources before the first scene loads, so no scene
 * object has to reference it.
 */
using UnityEngine;


namespace Saga {
public class MetapsAnalyticsStarter : MonoBehaviour {
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void Initialize() {
		var prefab = Resources.Load<GameObject>("MetapsAnalytics/MetapsAnalytics");
		GameObject.Instantiate (prefab);
    }
}
} // namespace Saga
