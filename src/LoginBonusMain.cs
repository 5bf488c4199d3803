using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// The login bonus scene ("LoginBonus"), loaded additively over the home screen. It shows the
	/// days of the bonus loop, marks today's, opens the obtain popup, and unloads itself when that
	/// popup is closed (IsLevelWasLoaded turns false, which HomeMain waits for).
	/// </summary>
	public class LoginBonusMain : MonoBehaviour
	{
		public const string SCENE_NAME = "LoginBonus";

		[SerializeField] private LoginBonusAssetLoader assetLoader = null;
		[SerializeField] private Transform popupRoot = null;
		[SerializeField] private Text[] dayTexts = null;
		[SerializeField] private GameObject[] obtainedMarks = null;
		[SerializeField] private Animator animator = null;

		private LoginBonus loginBonus = null;

		public static LoginBonusMain Instance { get; private set; }

		/// <summary>True from Load until the scene has been unloaded.</summary>
		public static bool IsLevelWasLoaded { get; private set; }

		public static AsyncOperation Load()
		{
			IsLevelWasLoaded = true;
			return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(SCENE_NAME, UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
				IsLevelWasLoaded = false;
			}
		}

		public LoginBonusAssetLoader GetAssetLoader()
		{
			if (this.assetLoader == null)
			{
				this.assetLoader = this.gameObject.AddComponent<LoginBonusAssetLoader>();
			}
			return this.assetLoader;
		}

		public void SetLoginBonusData(LoginBonus _loginBonus)
		{
			this.loginBonus = _loginBonus;
			var items = _loginBonus.GetLoopObtainItems();
			for (int i = 0; this.dayTexts != null && i < this.dayTexts.Length; i++)
			{
				if (this.dayTexts[i] == null)
				{
					continue;
				}
				this.dayTexts[i].text = (items != null && i < items.Count) ? ("x " + items[i].ContentAmount) : string.Empty;
			}
			for (int i = 0; this.obtainedMarks != null && i < this.obtainedMarks.Length; i++)
			{
				if (this.obtainedMarks[i] == null)
				{
					continue;
				}
				// Days before today were taken earlier; today's mark appears with the animation.
				bool obtained = items != null && i < items.Count && (items[i].Obtained || i < _loginBonus.GetCurrentCount() - 1);
				this.obtainedMarks[i].SetActive(obtained);
			}
		}

		/// <summary>Plays today's stamp and opens the popup of today's reward.</summary>
		public void StartAnmation()
		{
			int today = (this.loginBonus == null) ? 0 : this.loginBonus.GetCurrentCount() - 1;
			if (this.obtainedMarks != null && 0 <= today && today < this.obtainedMarks.Length && this.obtainedMarks[today] != null)
			{
				this.obtainedMarks[today].SetActive(true);
			}
			if (this.animator != null)
			{
				this.animator.Play(0);
			}

			LoginBonus.ObtainItem item = (this.loginBonus == null) ? null : this.loginBonus.GetCurrentObtainItem();
			if (item == null)
			{
				this.OnClickObtained();
				return;
			}
			LoginBonusPopup popup = LoginBonusPopup.Show(item, this);
			Transform parent = this.popupRoot;
			if (parent == null)
			{
				GameObject uiRoot = GameObject.Find("UIRoot");
				parent = (uiRoot != null) ? uiRoot.transform : this.transform;
			}
			popup.transform.SetParent(parent, false);
		}

		/// <summary>The reward popup was closed: the scene goes away.</summary>
		public void OnClickObtained()
		{
			UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(SCENE_NAME);
			// A scene that the host did not build leaves nothing behind to unload.
			if (!UnityEngine.SceneManagement.SceneManager.GetSceneByName(SCENE_NAME).isLoaded)
			{
				IsLevelWasLoaded = false;
			}
		}
	}
}
