/*
 * Drives the collapsible main menu, whose Animator bool isVisible holds whether it is open. Awake
 * sets the starting state, ToggleAnimation flips it with an animated trigger, and the remaining
 * methods each load one scene. For a HOME instance the open or closed choice is saved to
 * EncryptedPlayerPrefs and restored on the next Awake. OnLevelWasLoaded hides the home button and
 * menu base while the current scene is HOME.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class HomeMainMenu : MonoBehaviour
	{
		[SerializeField] private Button ToHomeButton = null;
		[SerializeField] private GameObject MenuBase = null;
		[SerializeField] private NotifyIconMainMenu NotifyMainMenu = null;
		/// <summary>
		/// Inspector default; on a HOME instance a saved preference overrides it.
		/// </summary>
		[SerializeField] private bool openedAtStart = true;
		public Animator toggleAnim = null;
		[SerializeField]
		private SceneManager.SceneId sceneId;

		private void Awake()
		{
			// A saved 1 means open and any other value closed; with no saved key the inspector
			// default stands.
			if (this.sceneId == SceneManager.SceneId.HOME)
			{
				if (EncryptedPlayerPrefs.HasKey("main_menu_visible"))
				{
					int value = EncryptedPlayerPrefs.GetInt("main_menu_visible", 0);
					this.openedAtStart = (value == 1) ? true : false;
				}
			}

			// The State triggers set the starting state, while ToggleAnimation uses the plain Show
			// and Hide triggers; isVisible is kept in step either way.
			if (openedAtStart) {
				toggleAnim.SetTrigger("ShowStateTrigger");
				toggleAnim.SetBool("isVisible", true);
			} else {
				toggleAnim.SetTrigger("HideStateTrigger");
				toggleAnim.SetBool("isVisible", false);
			}
		}

		private void OnLevelWasLoaded(int level)
		{
			if(SceneManager.Instance.CurrentScene == SceneManager.SceneId.HOME) {
				ToHomeButton.gameObject.SetActive(false);
				MenuBase.SetActive(false);
			} else {
				ToHomeButton.gameObject.SetActive(true);
				MenuBase.SetActive(true);
			}
		}

		public void ToggleAnimation()
		{
			var info = toggleAnim.GetCurrentAnimatorStateInfo(0);
			// Presses during a running ShowAnim or HideAnim on layer 0 are ignored, so isVisible
			// is not flipped mid-animation.
			if(info.IsName("ShowAnim") || info.IsName("HideAnim")) {return;}

			var value = !toggleAnim.GetBool("isVisible");
			if (value) {
				toggleAnim.SetTrigger("ShowTrigger");
			} else {
				toggleAnim.SetTrigger("HideTrigger");
			}

			if (this.sceneId == SceneManager.SceneId.HOME)
			{
				EncryptedPlayerPrefs.SetInt("main_menu_visible", (value)? 1: 0);
			}

			toggleAnim.SetBool("isVisible", value);
			SoundPlayer.Instance.PlayButtonOK();
		}

		public void PressToCharacterList()
		{
			SoundPlayer.Instance.PlayButtonOK();
			SceneManager.Instance.LoadScene(SceneManager.SceneId.CHARACTER_LIST);
		}

		public void PressToItemList()
		{
			// LoadScene reports false when it cannot load the scene, and a message box then names
			// it; this button plays no sound.
			bool result = SceneManager.Instance.LoadScene(SceneManager.SceneId.INVENTORY);
			if (!result)
			{
				MessageBox.Show(SceneManager.SceneId.INVENTORY.ToString() + " is not implemented.");
			}
		}

		public void PressToBlacksmith()
		{
			SoundPlayer.Instance.PlayButtonOK();
			SceneManager.Instance.LoadScene(SceneManager.SceneId.BLACKSMITH);
		}

		public void PressToSummon()
		{
			SoundPlayer.Instance.PlayButtonOK();
			SceneManager.Instance.LoadScene(SceneManager.SceneId.GACHA);
		}

		public void PressToShop()
		{
			SoundPlayer.Instance.PlayButtonOK();
			SceneManager.Instance.LoadScene(SceneManager.SceneId.SHOP);
		}

		public void PressToFriend()
		{
			SoundPlayer.Instance.PlayButtonOK();
			SceneManager.Instance.LoadScene(SceneManager.SceneId.FRIEND_LIST);
		}

		public void PressToMission()
		{
			SoundPlayer.Instance.PlayButtonOK();
			SceneManager.Instance.LoadScene(SceneManager.SceneId.ACHIEVEMENT);
		}

		public void PressToOption()
		{
			SoundPlayer.Instance.PlayButtonOK();
			SceneManager.Instance.LoadScene(SceneManager.SceneId.OPTION);
		}

		public void PressToHome()
		{
			SoundPlayer.Instance.PlayButtonOK();
			SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME);
		}
	}
}
