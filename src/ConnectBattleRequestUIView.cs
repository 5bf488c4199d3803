/*
 * Fills one row of the connect-battle request list from a request dictionary and wires its join
 * button. It shows the creator avatar and name, the boss icon, quest title, time since the room
 * was made, the first-time gem bonus and a five-step difficulty gauge. The join button is then
 * styled by the player's level against unlock_level. Icons are created on the first SetUp and
 * refreshed on later ones, so a row can be reused. Pressing join sends a copy of the request
 * through the chat window's connect-battle requester and closes the chat window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Saga
{
	
	public class ConnectBattleRequestUIView : MonoBehaviour
	{
		[SerializeField] private Transform avatarIconEmitter = null;
		[SerializeField] private Text	 textPlayerName = null;
		[SerializeField] private Text    textRequestTime = null;

		[SerializeField] private GameObject bonusInformation = null;

		[SerializeField] private Transform iconEmitter = null; 
		[SerializeField] private Text textQuestName = null;

		[SerializeField] private Transform difficultyGauge = null;

		[SerializeField] private Text textJewel = null;
		[SerializeField] private Button entryButton = null;
		[SerializeField] private I18nText textEntry = null;
		[SerializeField] private GameObject entryLock;
		[SerializeField] private Sprite spriteEnableButton;
		[SerializeField] private Sprite spriteDisableButton;

		/// <summary>
		/// Copy of the last request passed to SetUp, sent when join is pressed.
		/// </summary>
		private Dictionary<string, object> request;

		private AvatarIcon icon = null;
		private CharacterRawIcon characterIcon = null;

		/// <summary>
		/// Join label styles: C when the player meets the level limit, E when locked.
		/// </summary>
		private StyledText.COLORS colorStyleC = StyledText.COLORS.STYLE_C;
		private StyledText.COLORS colorStyleE = StyledText.COLORS.STYLE_E;

		public void SetUp(Dictionary<string, object> _request)
		{
			// Created once at half scale under avatarIconEmitter; later calls only swap the face
			// and frame images.
			if (icon == null)
			{
				icon = AvatarHelper.CreateIcon(_request["creator_icon_id"].ToInt(), _request["creator_icon_frame_id"].ToInt());
				if (icon != null)
				{
					icon.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
					icon.transform.SetParent(this.avatarIconEmitter, false);
				}
			}
			else
			{
				icon.SetFaceImage(_request["creator_icon_id"].ToInt());
				icon.SetFrameImage(_request["creator_icon_frame_id"].ToInt());
			}

			// クエストキャラクター
			Character character = Character.Create(new Dictionary<string, object>()
			{
				{ "character_id", _request["boss_character_id"].ToInt() },
				{ "star", _request["boss_star"].ToInt() },
				{ "level", _request["boss_level"].ToInt() },
				{ "grade", _request["boss_grade"].ToInt() },
			});
			if (characterIcon == null)
			{
				this.characterIcon = CharacterHelper.CreateIcon(character, CharacterRawIcon.DefineParts.SIMPLE_ICON);
				if (this.characterIcon != null)
				{
					this.characterIcon.ChangeScale(0.9f);
					this.characterIcon.gameObject.transform.SetParent(this.iconEmitter, false);
				}
			}
			else
			{
				this.characterIcon.Initialize(character, CharacterRawIcon.DefineParts.SIMPLE_ICON);
			}

			// クエストNO
			this.textQuestName.text = string.Empty;
			if (_request.ContainsKey("resources_id"))
			{
				this.textQuestName.text = I18n.Instance.t(string.Format("event_top_{0}", _request["resources_id"].ToInt()), "event");
			}

			// プレイヤー名
			textPlayerName.text = _request["creator_player_name"].ToString();

			// 経過時間
			var elapsedTime = TimeUtil.SecondsToStringTimeAgo(_request["room_elapsed_at"].ToInt(), false);
			textRequestTime.text = elapsedTime;
			// The elapsed-time text sits at y -235 while the bonus block shows and moves up to
			// -205 when the checks below hide it.
			textRequestTime.transform.localPosition = new Vector3(555f, -235f, 0f);

			// 必要ジェム表示
			bonusInformation.SetActive(true);
			// The bonus block stays visible only when from_first_time is a dictionary whose
			// is_valid is true; the gem amount is written whenever the dictionary exists, even if
			// the block is then hidden.
			if (_request["from_first_time"] is Dictionary<string, object>)
			{
				var fromFirstTime = _request["from_first_time"] as Dictionary<string, object>;
				this.textJewel.text = fromFirstTime["gem"].ToString();
				if (!System.Convert.ToBoolean(fromFirstTime["is_valid"]))
				{
					bonusInformation.SetActive(false);
					textRequestTime.transform.localPosition = new Vector3(555f, -205f, 0f);
				}	
			}
			else
			{
				bonusInformation.SetActive(false);
				textRequestTime.transform.localPosition = new Vector3(555f, -205f, 0f);
			}

			// 難易度
			for (int i = 1; i <= 5; ++i)
			{
				Transform gaugeLayer = this.difficultyGauge.Find(i.ToString());
				if (gaugeLayer != null)
				{
					if (i <= _request["difficulty"].ToInt())
					{
						gaugeLayer.gameObject.SetActive(true);
					}
					else
					{
						gaugeLayer.gameObject.SetActive(false);
					}
				}
			}

			// Copied so later changes to the caller's dictionary do not alter what join sends.
			request = new Dictionary<string, object>(_request);

			// 参戦レベル制限
			int lockLevel = _request["unlock_level"].ToInt();
			UnityEngine.UI.Image img = this.entryButton.GetComponent<UnityEngine.UI.Image>();

			// Players below unlock_level get the disabled sprite, style E and the lock overlay;
			// others get the enabled sprite, style C and no lock. A missing Image keeps its
			// current sprite.
			if (GameManager.GetPlayer().level < lockLevel)
			{
				if (img != null)
				{
					img.sprite = this.spriteDisableButton;
				}
				textEntry.SetColor(colorStyleE);
				this.entryLock.SetActive(true);
			}
			else
			{
				if (img != null)
				{
					img.sprite = this.spriteEnableButton;
				}
				textEntry.SetColor(colorStyleC);
				this.entryLock.SetActive(false);
			}

			// Cleared first so a reused row joins only its current request.
			entryButton.onClick.RemoveAllListeners();
			entryButton.onClick.AddListener(() =>
			{
				// Level is checked again at press time against the captured lockLevel; a locked
				// press shows the level-limit message and sends nothing.
				if (GameManager.GetPlayer().level < lockLevel)
				{
					MessageBox.Show(string.Format(I18n.Instance.t("event_level_limit"), lockLevel));
					return;
				}

				SoundPlayer.Instance.PlayButtonOK();

				var cbRequester = ChatRoot.Instance.ChatWindow.GetConnectBattleRequester();
				if( cbRequester!=null )
				{
					cbRequester.RequestConnectBattleJoin( request );
				}
				
				ChatRoot.Instance.ChatWindow.CloseChatWindow();
			});
		}
	}
}
