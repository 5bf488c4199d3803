/*
 * Runs the battle pause popup. Awake finds child objects by name and routes every button to
 * ButtonAction with a string key. Callers supply the real behaviour later through AddEvent or
 * AddEvents, which fill the shared events table. SetActive pushes or pops a back-key entry on
 * SceneManager, and Hide is the handler it pushes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Saga
{
	public class QuestBattlePausePopup : MonoBehaviour
	{
		private GameObject debugMenu;
		private GameObject content;
		private GameObject cameraOff;
		private GameObject cameraOn;
		private I18nText textCameraOff;
		private I18nText textCameraOn;
		/// <summary>
		/// Maps a button key to its handler. The lookup happens at click time, so handlers may be
		/// registered after Awake.
		/// </summary>
		private Dictionary<string, UnityAction> events = new Dictionary<string, UnityAction>();
		private StyledText.COLORS colorStyleC = StyledText.COLORS.STYLE_C;
		private StyledText.COLORS colorStyleE = StyledText.COLORS.STYLE_E;

		/// <summary>
		/// Returns true once any handler has been registered.
		/// </summary>
		public bool IsInitalize()
		{
			return 0 < events.Count;
		}

		public void Awake()
		{
			// Returns early on a repeat call, so no button gets a second listener.
			if (content != null)
			{
				return;
			}
			content = transform.Find("Contents").gameObject;
			debugMenu = content.transform.Find("Debug").gameObject;
			// The debug panel is shown and its buttons are wired only in debug builds.
			debugMenu.SetActive(Debug.isDebugBuild);
			if (Debug.isDebugBuild)
			{
				debugMenu.transform.Find("ButtonStatus").GetComponent<Button>().onClick.AddListener(() => { ButtonAction("ButtonStatus"); });
				debugMenu.transform.Find("ButtonSkillCharge").GetComponent<Button>().onClick.AddListener(() => { ButtonAction("ButtonSkillCharge"); });
				debugMenu.transform.Find("ButtonTrinityCharge").GetComponent<Button>().onClick.AddListener(() => { ButtonAction("ButtonTrinityCharge"); });

				debugMenu.transform.Find("ButtonAllDefeat").GetComponent<Button>().onClick.AddListener(() => { ButtonAction("ButtonAllDefeat"); });
				debugMenu.transform.Find("ButtonWin").GetComponent<Button>().onClick.AddListener(() => { ButtonAction("ButtonWin"); });
				debugMenu.transform.Find("ButtonDamage1").GetComponent<Button>().onClick.AddListener(() => { ButtonAction("ButtonDamage1"); });

				debugMenu.transform.Find("ButtonSkillChargeHigh").GetComponent<Button>().onClick.AddListener(() => { ButtonAction("ButtonSkillChargeHigh"); });
				debugMenu.transform.Find("ButtonBurstChargeHigh").GetComponent<Button>().onClick.AddListener(() => { ButtonAction("ButtonBurstChargeHigh"); });
				debugMenu.transform.Find("ButtonAuto100").GetComponent<Button>().onClick.AddListener(() => { ButtonAction("ButtonAuto100"); });
			}
			content.transform.Find("RetryButton").GetComponent<Button>().onClick.AddListener(() => { ButtonAction("RetryButton"); });
			content.transform.Find("RetireButton").GetComponent<Button>().onClick.AddListener(() => { ButtonAction("RetireButton"); });

			Transform trans = content.transform.Find("Camera").transform;
			cameraOn = trans.Find("OnButton").FindChild("off").gameObject;
			cameraOff = trans.Find("OffButton").FindChild("off").gameObject;
			textCameraOn = trans.Find("OnButton/Text").GetComponent<I18nText>();
			textCameraOff = trans.Find("OffButton/Text").GetComponent<I18nText>();
			// ButtonAction runs first, so the redraw reads the setting after the registered
			// handler has run.
			trans.transform.Find("OnButton").GetComponent<Button>().onClick.AddListener(() =>
			{
				ButtonAction("CameraOnButton");
				UpdateCameraType();
			});
			trans.transform.Find("OffButton").GetComponent<Button>().onClick.AddListener(() =>
			{
				ButtonAction("CameraOffButton");
				UpdateCameraType();
			});
			UpdateCameraType();
		}

		/// <summary>
		/// Each button's "off" child hides only while its camera type is selected: OffButton
		/// matches ACTIVE and OnButton matches ACTIVE2. Both labels reset to style E, then the
		/// selected one turns style C. Any other type leaves both overlays shown.
		/// </summary>
		private void UpdateCameraType()
		{
			cameraOff.gameObject.SetActive(BattleConst.CameraType.ACTIVE != QuestBattleSetting.GetCameraType());
			cameraOn.gameObject.SetActive(BattleConst.CameraType.ACTIVE2 != QuestBattleSetting.GetCameraType());
			textCameraOn.SetColor(colorStyleE);
			textCameraOff.SetColor(colorStyleE);
			switch (QuestBattleSetting.GetCameraType())
			{
				case BattleConst.CameraType.ACTIVE:
					textCameraOff.SetColor(colorStyleC);
					break;
				case BattleConst.CameraType.ACTIVE2:
					textCameraOn.SetColor(colorStyleC);
					break;
			}
		}

		/// <summary>
		/// The first handler for a key wins; a later one with the same key is ignored, and
		/// AddEvents merges the same way.
		/// </summary>
		public void AddEvent(string _type, UnityAction _action)
		{
			if (!events.ContainsKey(_type))
			{
				events.Add(_type, _action);
			}
		}

		public void AddEvents(Dictionary<string, UnityAction> _events)
		{
			foreach (var item in _events)
			{
				if (!events.ContainsKey(item.Key))
				{
					events.Add(item.Key, item.Value);
				}
			}
		}

		public void ButtonAction(string _type)
		{
			if (events.ContainsKey(_type))
			{
				events[_type].Invoke();
			}
		}

		/// <summary>
		/// Pops the back-key entry and saves the volume settings before it hides the popup.
		/// </summary>
		public void Hide()
		{
			SceneManager.Instance.RemoveBackKeyActionEvent();
			SoundPlayer.Instance.SaveVolumeSetting();
			gameObject.SetActive(false);
			// After closing, runs whatever handler is registered under "RetryButton", if any.
			ButtonAction("RetryButton");
		}

		public void SetActive(bool _isActive, int _type = 1)
		{
			if (_isActive)
			{
				// Each activation pushes a back-key action, which Hide or a hide by this method
				// pops, so showing twice without hiding leaves an extra entry.
				SceneManager.Instance.AddBackKeyActionEvent(Hide);
			}
			else if (gameObject.activeSelf)
			{
				// Pops only while the popup is shown, so hiding an already hidden popup leaves the
				// back-key stack alone.
				SceneManager.Instance.RemoveBackKeyActionEvent();
			}
			gameObject.SetActive(_isActive);
			// Type 5 gives a compact layout: content height 500, close button at y 270, retry and
			// retire hidden, and background, camera and sound panels at y 0, 50 and 50. Nothing in
			// this class undoes these changes.
			if (_isActive && _type == 5)
			{
				RectTransform rectTrans;

				rectTrans = content.GetComponent<RectTransform>();
				rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, 500);

				rectTrans = transform.Find("CloseButton").GetComponent<RectTransform>();
				rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, 270);

				content.transform.Find("RetryButton").gameObject.SetActive(false);
				content.transform.Find("RetireButton").gameObject.SetActive(false);

				rectTrans = content.transform.Find("Background").gameObject.GetComponent<RectTransform>();
				rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, 0);

				rectTrans = content.transform.Find("Camera").gameObject.GetComponent<RectTransform>();
				rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, 50);

				rectTrans = content.transform.Find("SoundSetting").gameObject.GetComponent<RectTransform>();
				rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, 50);
			}
		}
	}
}
