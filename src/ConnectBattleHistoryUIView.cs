/*
 * Fills one row of the connect-battle history list from a history dictionary: quest title, boss
 * icon, creator avatar, name and level, a five-step difficulty gauge and a result badge. SetUp can
 * run again on the same row, because the icons are created on the first call and only refreshed
 * afterwards. The detail button hides the owning popup, opens the player popup for the room, and
 * shows the owning popup again when that one closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Saga
{
	public class ConnectBattleHistoryUIView : MonoBehaviour
	{
		[SerializeField] private Transform avatarIconEmitter = null;

		// 戦績アイコン
		[SerializeField] private GameObject knockdownIcon = null;
		[SerializeField] private GameObject victoryIcon = null;
		[SerializeField] private GameObject defeatIcon = null;

		[SerializeField] private Transform difficultyGauge = null;
		
		[SerializeField] private Text textQuestName = null;
		[SerializeField] private Text textPlayerName = null;
		[SerializeField] private Text textPlayerLevel = null;
		[SerializeField] private Transform iconEmitter = null;
		[SerializeField] private Button detailButton = null;

		/// <summary>
		/// Popup that holds this row, kept so the detail button can hide it while the player popup
		/// is open and restore it afterwards.
		/// </summary>
		private GameObject popup = null;

		private CharacterRawIcon characterIcon = null;
		private AvatarIcon icon = null;

		public void SetUp(Dictionary<string,object> _history, GameObject _popup)
		{			
			popup = _popup;

			// Cleared first so a reused row does not keep the previous quest title when the entry
			// has no resources_id.
			textQuestName.text = string.Empty;
			// クエストNO
			if (_history.ContainsKey("resources_id"))
			{
				textQuestName.text = I18n.Instance.t(string.Format("event_top_{0}", _history["resources_id"].ToInt()), "event");
			}

			// クエストキャラクター
			Character character = Character.Create(new Dictionary<string, object>()
			{
				{ "character_id", _history["boss_character_id"].ToInt() },
				{ "star", _history["boss_star"].ToInt() },
				{ "level", _history["boss_level"].ToInt() },
				{ "grade", _history["boss_grade"].ToInt() },
			});

			// Created once, at 0.7 scale under iconEmitter; later calls re-initialise it with the
			// new boss and reset its colour to NORMAL, since a knockdown result below turns it
			// DISABLE.
			if (characterIcon == null)
			{
				this.characterIcon = CharacterHelper.CreateIcon(character, CharacterRawIcon.DefineParts.SIMPLE_ICON);
				if (this.characterIcon != null)
				{
					this.characterIcon.SetIconColor(CharacterRawIcon.IconColors.NORMAL, true);
					this.characterIcon.ChangeScale(0.7f);
					this.characterIcon.gameObject.transform.SetParent(this.iconEmitter, false);
				}
			}
			else
			{
				this.characterIcon.Initialize(character, CharacterRawIcon.DefineParts.SIMPLE_ICON);
				this.characterIcon.SetIconColor(CharacterRawIcon.IconColors.NORMAL, true);
			}
			
			if (icon == null)
			{
				this.icon = AvatarHelper.CreateIcon(_history["creator_icon_id"].ToInt(), _history["creator_icon_frame_id"].ToInt());
				if (this.icon != null)
				{
					this.icon.transform.localScale = new Vector2(0.4f, 0.4f);
					this.icon.transform.SetParent(this.avatarIconEmitter, false);
				}
			}
			else
			{
				icon.SetFaceImage(_history["creator_icon_id"].ToInt());
				icon.SetFrameImage(_history["creator_icon_frame_id"].ToInt());
			}

			// プレイヤー名
			textPlayerName.text = _history["creator_name"].ToString();

			// プレイヤーレベル
			textPlayerLevel.text = string.Format(I18n.Instance.t("lv_with_param", "main"), _history["creator_level"].ToInt());

			// 難易度
			for (int i = 1; i <= 5; ++i)
			{
				// Gauge children are named "1" to "5": with difficulty 3, layers 1 to 3 are shown
				// and 4 and 5 hidden, and a missing child is skipped.
				Transform gaugeLayer = difficultyGauge.Find(i.ToString());
				if (gaugeLayer != null)
				{
					if (i <= _history["difficulty"].ToInt())
					{
						gaugeLayer.gameObject.SetActive(true);
					}
					else
					{
						gaugeLayer.gameObject.SetActive(false);
					}
				}
			}
			
			// 非表示
			knockdownIcon.SetActive(false);
			victoryIcon.SetActive(false);
			defeatIcon.SetActive(false);

			// 勝利
			if(_history["state_party"].ToInt() == 2)
			{
				// All badges were hidden first. With state_party 2, state_room 3 shows victory
				// plus knockdown and greys the boss icon, 4 shows the defeat text and 5 the
				// time-over text; state_party 3 shows defeat, and any other value leaves every
				// badge hidden.
				switch(_history["state_room"].ToInt())
				{
				// 勝利（撃破）
				case 3:
					victoryIcon.SetActive(true);
					knockdownIcon.SetActive(true);
					if(this.characterIcon != null)
					{
						this.characterIcon.SetIconColor(CharacterRawIcon.IconColors.DISABLE, true);
					}
				break;
				// 敗北
				case 4:
					defeatIcon.transform.Find("TextDefeat").GetComponent<Text>().text = I18n.Instance.t("defeat", "main");
					defeatIcon.SetActive(true);
				break;
				// 時間切れ
				case 5:
					defeatIcon.transform.Find("TextDefeat").GetComponent<Text>().text = I18n.Instance.t("time_over", "main");
					defeatIcon.SetActive(true);
					break;
				}
			}
			// 敗北
			else if(_history["state_party"].ToInt() == 3)
			{
				defeatIcon.transform.Find("TextDefeat").GetComponent<Text>().text = I18n.Instance.t("defeat", "main");
				defeatIcon.SetActive(true);
			}

			// Cleared before adding so a reused row opens only its current entry.
			detailButton.onClick.RemoveAllListeners();
			detailButton.onClick.AddListener(() =>
			{	
				if (popup != null)
				{
					popup.SetActive(false);
				}

				SoundPlayer.Instance.PlayButtonOK();
				// Falls back to UIRoot when the popup root is absent; the close callback re-shows
				// the hidden history popup.
				GameObject uiRoot = GameObject.Find("UIRoot/UIPopupRoot");
				if (uiRoot == null)
				{
					uiRoot = GameObject.Find("UIRoot");
				}

				if (uiRoot != null)
				{
					ConnectBattlePlayerPopup.Show(
						_history["server_id"].ToInt(),
						_history["room_id"].ToInt(),
						_history["room_created_at"].ToString(),
						5503,
						uiRoot.transform,
						() =>
						{
							if (popup != null)
							{
								popup.SetActive(true);
							}
						});
				}
			});
		}
	}
}
