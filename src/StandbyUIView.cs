/*
 * Runs the pre-battle waiting room: three fixed player slots, a start button whose label and state
 * follow the local player's status, and a countdown line. Awake caches each slot's child objects
 * in StandbyPlayer records, and the other methods find slots by player id, with id 0 marking an
 * empty slot. AddPlayer fills the first empty slot and RemovePlayer shifts later players up, so
 * occupied slots stay packed at the front.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// Holds cached references to one slot's children plus the player id shown there, where 0 means
	/// the slot is empty.
	/// </summary>
	public class StandbyPlayer
	{
		public GameObject ready;

		public Text textPlayerLevel;

		public Text textPlayerName;

		public Transform iconEmitter;

		public GameObject balloon;

		public AvatarIcon icon;

		public GameObject accepting;

		public GameObject playerInformation;

		public int playerId;
	}

	public class StandbyUIView : MonoBehaviour
	{
		/// <summary>
		/// The slot array and every loop use the literal 3, so a change here needs matching changes
		/// there.
		/// </summary>
		public const int STANDBY_MAX_PLAYER_COUNT = 3;

		[SerializeField]
		private Text textTimeRemaining;

		[SerializeField]
		private Button startButton;

		[SerializeField]
		private StyledText textStartButton;

		[SerializeField]
		private Transform playerList;

		[SerializeField]
		private Sprite spriteEnableButton;

		[SerializeField]
		private Sprite spriteDisableButton;

		private StandbyPlayer[] standbyPlayers;

		private StyledText.COLORS colorStyleC = StyledText.COLORS.STYLE_C;

		private StyledText.COLORS colorStyleE = StyledText.COLORS.STYLE_E;

		private void Awake()
		{
			// A slot with no child under playerList stays null, and the other methods index every
			// slot without a null check, so the list needs children named 0, 1 and 2.
			standbyPlayers = new StandbyPlayer[3];
			for (int i = 0; i < 3; i++)
			{
				Transform transform = playerList.Find(i.ToString());
				if (transform != null)
				{
					standbyPlayers[i] = new StandbyPlayer();
					standbyPlayers[i].ready = transform.Find("Ready").gameObject;
					standbyPlayers[i].iconEmitter = transform.Find("PlayerIconEmitter");
					standbyPlayers[i].textPlayerLevel = transform.Find("PlayerInformation/TextPlayerLevel").GetComponent<Text>();
					standbyPlayers[i].textPlayerName = transform.Find("PlayerInformation/TextPlayerName").GetComponent<Text>();
					standbyPlayers[i].balloon = transform.Find("Balloon").gameObject;
					standbyPlayers[i].accepting = transform.Find("Accepting").gameObject;
					standbyPlayers[i].playerInformation = transform.Find("PlayerInformation").gameObject;
					standbyPlayers[i].playerInformation.SetActive(false);
					standbyPlayers[i].ready.SetActive(false);
					standbyPlayers[i].balloon.SetActive(false);
					standbyPlayers[i].playerId = 0;
				}
			}
			textStartButton.text = I18n.Instance.t("start", "connectbattle");
		}

		/// <summary>
		/// Returns without change if the id is already seated. With all three slots taken, num
		/// stays 0 and the new player is written into slot 0.
		/// </summary>
		public void AddPlayer(int _playerId, string _name, int _level, int _iconId, int _frameId, bool _isAuthor)
		{
			int num = 0;
			for (int i = 0; i < 3; i++)
			{
				if (standbyPlayers[i].playerId == _playerId)
				{
					return;
				}
				if (standbyPlayers[i].playerId == 0)
				{
					num = i;
					break;
				}
			}
			standbyPlayers[num].playerId = _playerId;
			standbyPlayers[num].ready.SetActive(false);
			standbyPlayers[num].playerInformation.SetActive(true);
			standbyPlayers[num].textPlayerLevel.text = string.Format(I18n.Instance.t("lv_with_param", "main"), _level);
			standbyPlayers[num].textPlayerName.text = _name;
			standbyPlayers[num].accepting.SetActive(false);
			standbyPlayers[num].icon = AvatarHelper.CreateIcon(_iconId, _frameId, 0, null, null);
			if (standbyPlayers[num].icon != null)
			{
				standbyPlayers[num].icon.transform.SetParent(standbyPlayers[num].iconEmitter, false);
			}
		}

		/// <summary>
		/// Clears the matching slot, then moves each later occupied slot up one position with its
		/// id, ready state, texts and icon, and clears the position it left; for example, removing
		/// A from [A, B, C] gives [B, C, empty]. The removed icon is deactivated, not destroyed.
		/// </summary>
		public void RemovePlayer(int _playerId)
		{
			bool flag = false;
			for (int i = 0; i < 3; i++)
			{
				if (standbyPlayers[i].playerId == _playerId)
				{
					standbyPlayers[i].playerId = 0;
					standbyPlayers[i].ready.SetActive(false);
					standbyPlayers[i].playerInformation.SetActive(false);
					standbyPlayers[i].textPlayerLevel.text = string.Empty;
					standbyPlayers[i].textPlayerName.text = string.Empty;
					standbyPlayers[i].balloon.SetActive(false);
					standbyPlayers[i].accepting.SetActive(true);
					if (standbyPlayers[i].icon != null)
					{
						standbyPlayers[i].icon.gameObject.SetActive(false);
						standbyPlayers[i].icon = null;
					}
					flag = true;
				}
				else
				{
					// flag is set once the removed slot is passed and stays set, so every later
					// slot is checked for shifting.
					if (!flag)
					{
						continue;
					}
					if (standbyPlayers[i].playerId == 0)
					{
						continue;
					}
					standbyPlayers[i - 1].playerId = standbyPlayers[i].playerId;
					standbyPlayers[i - 1].ready.SetActive(standbyPlayers[i].ready.activeSelf);
					standbyPlayers[i - 1].textPlayerLevel.text = standbyPlayers[i].textPlayerLevel.text;
					standbyPlayers[i - 1].textPlayerName.text = standbyPlayers[i].textPlayerName.text;
					standbyPlayers[i - 1].balloon.SetActive(false);
					standbyPlayers[i - 1].playerInformation.SetActive(true);
					standbyPlayers[i - 1].accepting.SetActive(false);
					if (standbyPlayers[i].icon != null)
					{
						standbyPlayers[i].icon.transform.SetParent(standbyPlayers[i - 1].iconEmitter, false);
						standbyPlayers[i - 1].icon = standbyPlayers[i].icon;
					}
					standbyPlayers[i].playerId = 0;
					standbyPlayers[i].ready.SetActive(false);
					standbyPlayers[i].textPlayerLevel.text = string.Empty;
					standbyPlayers[i].textPlayerName.text = string.Empty;
					standbyPlayers[i].balloon.SetActive(false);
					standbyPlayers[i].playerInformation.SetActive(false);
					standbyPlayers[i].accepting.SetActive(true);
					standbyPlayers[i].icon = null;
					flag = true;
				}
			}
		}

		/// <summary>
		/// Forwards to the slot's balloon view, which replaces any emoticon already showing; an
		/// unknown id does nothing.
		/// </summary>
		public void ShowEmoticon(int _playerId, EmoticonUIView _emoticon)
		{
			for (int i = 0; i < 3; i++)
			{
				if (standbyPlayers[i].playerId == _playerId)
				{
					EmoticonBalloonUIView component = standbyPlayers[i].balloon.GetComponent<EmoticonBalloonUIView>();
					if (component != null)
					{
						component.AddEmoticon(_emoticon);
					}
				}
			}
		}

		/// <summary>
		/// Only the local player's entry changes the button. The key picks the label, "ready" greys
		/// the button out with the disabled sprite and style E, and any other key enables it with
		/// style C. For any matched player, the slot's ready marker is shown only for "ready".
		/// </summary>
		public void UpdateStartButton(int _playerId, string _key)
		{
			for (int i = 0; i < 3; i++)
			{
				if (standbyPlayers[i].playerId != _playerId)
				{
					continue;
				}
				if (_playerId == GameManager.GetPlayer().playerId)
				{
					textStartButton.text = I18n.Instance.t(_key, "connectbattle");
					startButton.interactable = true;
					startButton.image.sprite = spriteEnableButton;
					textStartButton.SetColor(colorStyleC);
					if (_key.Equals("ready"))
					{
						startButton.interactable = false;
						startButton.image.sprite = spriteDisableButton;
						textStartButton.SetColor(colorStyleE);
					}
				}
				if (standbyPlayers[i].ready != null)
				{
					standbyPlayers[i].ready.SetActive(false);
					if (_key.Equals("ready"))
					{
						standbyPlayers[i].ready.SetActive(true);
					}
				}
				break;
			}
		}

		/// <summary>
		/// Sets only the slot's ready marker and never touches the start button.
		/// </summary>
		public void UpdateReadyIcon(int _playerId, bool _isReady)
		{
			for (int i = 0; i < 3; i++)
			{
				if (standbyPlayers[i].playerId == _playerId)
				{
					standbyPlayers[i].ready.SetActive(_isReady);
					break;
				}
			}
		}

		/// <summary>
		/// _time is inserted into the localized format string as given, with no formatting of the
		/// value here.
		/// </summary>
		public void UpdateRemainingTimeUpToStart(string _time)
		{
			textTimeRemaining.text = string.Format(I18n.Instance.t("until_start", "connectbattle"), _time);
		}
	}
}
