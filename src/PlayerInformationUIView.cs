/*
 * Shows the player's profile page: name, id, level, experience, follow counts, guild, comment,
 * arena record and avatar, filled by Show from the Player and a server data dictionary. Show
 * registers this view for packet replies and player-change notices, and Dispose removes both. Name
 * and comment edits swap a label for an input field, check the length locally, then send a
 * request. The reply either shows an error or, for the name, writes the new text. Changes to the
 * name, icon or frame capture the avatar from the screen and pass it with the name to the chat
 * window.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	public class PlayerInformationUIView : MonoBehaviour, IDisposable, NotifyHandler.INotifyListener, Player.IChangeSymbolListener , Player.IChangeCommentListener
	{
		/// <summary>
		/// Full width of the experience bar in UI units; Show scales it by the fraction of
		/// experience gained.
		/// </summary>
		private const float EXP_BAR_WIDTH = 152f;

		[SerializeField] private Text playerName = null;
		[SerializeField] private Text playerId = null;
		[SerializeField] private Text playerLevel = null;
		[SerializeField] private Text textTotalPower = null;
		[SerializeField] private Text textFollow = null;
		[SerializeField] private Text textFollower = null;
		[SerializeField] private Text playerExp = null;
		[SerializeField] private Image playerExpBar = null;
		[SerializeField] private GameObject goGuild = null;
		[SerializeField] private GameObject GoNoGuild = null;
		[SerializeField] private Transform trnGuildIcon = null;
		[SerializeField] private Text textGuildName = null;
		[SerializeField] private Text textGuildLevel = null;
		[SerializeField] private Text textComment = null;
		[SerializeField] private Text textArenaHighestRanking = null;
		[SerializeField] private Text textArenaWinCount = null;
		[SerializeField] private Transform trnAvatar = null;
		[SerializeField] private InputField inputNameField = null;
		[SerializeField] private InputField inputCommentField = null;

		private SessionBase.EventHandler packetDispatchHandler;

		void Player.IChangeCommentListener.ChangeCommentText(string _param)
		{
			textComment.text = _param;
		}

		void Player.IChangeSymbolListener.ChangePlayerName(string _param)
		{
			playerName.text = _param;
			//Chatにも名前を通知
			StartCoroutine(SendChatNicknameAndAvatar());
		}

		/// <summary>
		/// Icon and frame changes carry no new text, but the capture re-reads the avatar picture
		/// and its ids, so chat still gets the new image.
		/// </summary>
		void Player.IChangeSymbolListener.ChangeIconId(int _param)
		{
			StartCoroutine(SendChatNicknameAndAvatar());
		}

		void Player.IChangeSymbolListener.ChangeIconFrameId(int _param)
		{
			StartCoroutine(SendChatNicknameAndAvatar());
		}

		//=======================================================//
		// public
		//=======================================================//
		private Player player;
		public void Show(Player _player,Dictionary<string, object> _data)
		{
			player = _player;
			
			// The null check keeps repeated Show calls from registering a second packet handler.
			if (packetDispatchHandler == null) {
				packetDispatchHandler = Network.Instance.GetPacketHandler(this);
				Network.Instance.RegisterPacketHandler(packetDispatchHandler);
			}
			GameManager.Instance.AddPlayerListener(this);
			SceneManager.Instance.SetDisposable(this);

			playerName.text = player.name;
			playerId.text = player.playerId.ToString ();
			playerLevel.text = string.Format (I18n.Instance.t ("lv_with_param"), player.level);
			textFollow.text = GameManager.Instance.friendsHolder.countFollow.ToString ();
			textFollower.text = GameManager.Instance.friendsHolder.countFollower.ToString ();
			avatarIcon = AvatarHelper.CreateIcon (player);
			avatarIcon.transform.SetParent (trnAvatar, false);
			// Example: with currentExp 30 and toNextExp(0) 60, the text shows 30 remaining and the
			// bar is 152 * 30 / 60 = 76 wide. When toNextExp(0) is 0 or less, the text reads max
			// and the bar is full width.
			playerExp.text = player.toNextExp (0) > 0 ? string.Format (I18n.Instance.t ("remain_exp_with_num", "home"), player.toNextExp (0) - player.currentExp) : I18n.Instance.t ("max");
			playerExpBar.rectTransform.sizeDelta = new Vector2 (player.toNextExp (0) > 0 ? EXP_BAR_WIDTH * player.currentExp / player.toNextExp (0) : EXP_BAR_WIDTH, playerExpBar.rectTransform.sizeDelta.y);
			// The guild block and the no-guild block are switched as a pair, so exactly one of
			// them is visible.
			if(GameManager.GetGuild().playerGuild != null) {
				GuildData guild = (GuildData)GameManager.GetGuild().playerGuild;
				goGuild.SetActive(true);
				GuildIcon guildIcon = GuildHelper.CreateIcon(guild.emblemEquipmentId, guild.emblemSkillId);
				guildIcon.transform.SetParent(trnGuildIcon, false);
				textGuildName.text = guild.name;
				textGuildLevel.text = string.Format (I18n.Instance.t("guild_level_with_num"), guild.level);
				GoNoGuild.SetActive(false);
			} else {
				goGuild.SetActive(false);
				GoNoGuild.SetActive(true);
			}
			// Values missing from _data show a dash. For the arena fields a value of zero or less
			// also shows a dash, so a player with no ranking is not shown as place 0.
			textTotalPower.text = _data.ContainsKey ("total_power") ? _data ["total_power"].ToString () : "-";
			textComment.text = player.comment;
			textArenaHighestRanking.text = string.Format (I18n.Instance.t ("place"), _data.ContainsKey ("arena_highest_ranking") && Extensions.ToInt(_data ["arena_highest_ranking"]) > 0 ? _data ["arena_highest_ranking"].ToString () : "-");
			textArenaWinCount.text = string.Format (I18n.Instance.t ("win_count_with_num", "arena"), _data.ContainsKey ("arena_win_count") && Extensions.ToInt(_data ["arena_win_count"]) > 0 ? _data ["arena_win_count"].ToString () : "-");
		}

		public void CopyPlayerId()
		{
			// The id is copied through a native Java helper. Any exception from it is caught and
			// dropped, so the confirmation message and sound follow in every case.
			try{
				using(AndroidJavaObject nativeHelper = new AndroidJavaObject("jp.co.atm.vcon.NativeHelper")){
					nativeHelper.CallStatic("SetClipBoard", playerId.text);
				}
			} catch(Exception){
			}
			MessageBox.Show (I18n.Instance.t("message_copied"));
			SoundPlayer.Instance.PlayButtonOK ();
		}

		public void EditPlayerName()
		{
			inputNameField.gameObject.SetActive (true);
			playerName.gameObject.SetActive (false);
			// A synthetic pointer click activates the input field, so typing can start without the
			// user tapping it.
			inputNameField.OnPointerClick (new UnityEngine.EventSystems.PointerEventData (UnityEngine.EventSystems.EventSystem.current));
			inputNameField.text = playerName.text;
			SoundPlayer.Instance.PlayButtonOK ();
		}

		public void CancelEditPlayerName()
		{
			inputNameField.text = playerName.text;
			inputNameField.gameObject.SetActive (false);
			playerName.gameObject.SetActive (true);
			SoundPlayer.Instance.PlayButtonCancel ();
		}

		public void EditComment()
		{
			inputCommentField.gameObject.SetActive (true);
			textComment.gameObject.SetActive (false);
			inputCommentField.OnPointerClick (new UnityEngine.EventSystems.PointerEventData (UnityEngine.EventSystems.EventSystem.current));
			inputCommentField.text = player.comment;
			SoundPlayer.Instance.PlayButtonOK ();
		}

		public void CancelEditComment()
		{
            inputCommentField.text = player.comment;
			inputCommentField.gameObject.SetActive (false);
			textComment.gameObject.SetActive (true);
			SoundPlayer.Instance.PlayButtonCancel ();
		}

		public void ChangePlayerName()
		{
			// The typed name is read before CancelEditPlayerName resets and hides the field, so
			// every path below uses this copy. That call also plays the cancel sound, even when
			// the name is then sent.
			var playerName = inputNameField.text;
			CancelEditPlayerName ();
			// An over-long name is rejected with the limit message before the canceled, empty and
			// unchanged checks run.
			if (!Utility.CheckCharacters (playerName, PlayerConst.CHARACTER_NAME_MAX)) {
				MessageBox.Show (string.Format (I18n.Instance.t ("error_character_limit_over_with_num", "error"), PlayerConst.CHARACTER_NAME_MAX));
				return;
			}
			// Nothing is sent for a canceled edit, an empty name or a name equal to the current
			// one.
			if (inputNameField.wasCanceled || playerName == string.Empty || GameManager.GetPlayer ().name == playerName) {
				return;
			}
			
			LoadingManager.Instance.ShowLoading (1f);
			// changingString keeps the sent name so the OK reply can show it without reading it
			// from the message.
			changingString = playerName;
			Network.Instance.GameServer.Send2 (PacketMessage.Create (202, new Dictionary<string, object> () {
				{"name", playerName}
			}));
		}

		public void ChangeComment()
		{
			string comment_msg = inputCommentField.text;
			CancelEditComment ();
			if (!Utility.CheckCharacters (comment_msg, PlayerConst.COMMENT_MAX)) {
				MessageBox.Show (string.Format (I18n.Instance.t ("error_character_limit_over_with_num", "error"), PlayerConst.COMMENT_MAX));
				return;
			}
			// Unlike the name, an empty comment passes, so a comment can be cleared; only a
			// canceled or unchanged text is held back.
			if (inputCommentField.wasCanceled || GameManager.GetPlayer ().comment == comment_msg) {
				return;
			}
			LoadingManager.Instance.ShowLoading (1f);
			changingString = comment_msg;
			Network.Instance.GameServer.Send2 (PacketMessage.Create (203, new Dictionary<string, object> () {
				{"comment", comment_msg}
			}));
		}

		[PacketDispatch(202)]
		public PacketResult ReceiveChangePlayerName(IMessage _msg)
		{
			switch (_msg.StateCode) {
			case MessageState.OK:
				// On success the label takes the name that was sent, held in changingString.
				playerName.text = changingString;
				break;
			case MessageState.NG_CHARACTER_LIMIT_NAME:
				MessageBox.Show (string.Format (I18n.Instance.t ("error_character_limit_over_with_num", "error"), PlayerConst.CHARACTER_NAME_MAX));
				break;
			case MessageState.NG_CONTAIN_NGWORDS:
				MessageBox.Show (I18n.Instance.t ("error_ng_word", "error"));
				break;
			case MessageState.ERROR_ALERADY_USING_NAME: //同じ名前は変更出来ない
				break;
			case MessageState.INVALID_CHAR:
				MessageBox.Show (I18n.Instance.t ("error_invalid_character", "error"));
				break;
			case MessageState.SPACE_ONLY:
				MessageBox.Show (I18n.Instance.t ("error_space_only", "error"));
				break;
			default:
				MessageBox.Show (string.Format (I18n.Instance.t ("update_error"), _msg.StateCode));
				break;
			}

			// HideLoading runs after every case, so the overlay opened in ChangePlayerName closes
			// whatever the result. Unknown codes show the raw state code in the update error
			// message.
			LoadingManager.Instance.HideLoading ();
			return PacketResult.SUCCESS;
		}

		[PacketDispatch(203)]
		public PacketResult ReceiveChangeComment(IMessage _msg)
		{
			switch (_msg.StateCode) {
			case MessageState.OK:
				break;
			case MessageState.NG_CHARACTER_LIMIT_COMMENT:
				MessageBox.Show (string.Format (I18n.Instance.t ("error_character_limit_over_with_num", "error"), PlayerConst.COMMENT_MAX));
				break;
			case MessageState.NG_CONTAIN_NGWORDS_COMMENT:
				MessageBox.Show (I18n.Instance.t ("error_ng_word", "error"));
				break;
			// An already-used comment shows no message, just like the matching name case.
			case MessageState.ERROR_ALERADY_USING_COMMENT:
				break;
			case MessageState.INVALID_CHAR_COMMENT:
				MessageBox.Show (I18n.Instance.t ("error_invalid_character", "error"));
				break;
			default:
				MessageBox.Show (string.Format (I18n.Instance.t ("update_error"), _msg.StateCode));
				break;
			}
			LoadingManager.Instance.HideLoading ();
			return PacketResult.SUCCESS;
		}

		public void ShowAvatorEditor ()
		{
			AvatarEditorPopup popup = AvatarEditorPopup.Show(920f, 630f);
			// The editor receives the same AvatarIcon instance that Show created.
			popup.SetContents (avatarIcon);
			// SetUIRoot must have been called first, because the editor popup is parented to
			// trnUIRoot.
			popup.transform.SetParent (trnUIRoot, false);
			SoundPlayer.Instance.PlayButtonOK ();
		}

		private Transform trnUIRoot;
		public void SetUIRoot(Transform _transform)
		{
			trnUIRoot = _transform;
		}

		private string changingString = string.Empty;
		private AvatarIcon avatarIcon;

		/// <summary>
		/// ギルド編集画面へ
		/// </summary>
		public void EditGuild()
		{
			// Unregistering before the scene load stops this view from receiving packets or player
			// notices after it leaves.
			Dispose ();
			SceneManager.Instance.LoadScene (SceneManager.SceneId.GUILD, null);
			SoundPlayer.Instance.PlayButtonOK ();
		}

		public void Dispose()
		{
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
			GameManager.Instance.RemovePlayerListener (this);
		}

		private IEnumerator SendChatNicknameAndAvatar()
		{
			// Waiting for the end of the frame lets ReadPixels copy the frame after it has been
			// rendered, with the updated avatar drawn.
			yield return new WaitForEndOfFrame();

			RectTransform rect = (RectTransform)trnAvatar;
			var v = RectTransformUtility.WorldToScreenPoint(Camera.current, rect.transform.position);
			// The capture is the avatar rect shrunk by 10 pixels in each direction and centred on
			// its screen position. For a 100 by 100 rect at (400, 300), it reads 90 by 90 pixels
			// starting at (355, 255). width / 2 uses integer division.
			int width = Convert.ToInt32(rect.rect.width) - 10;
			int height = Convert.ToInt32(rect.rect.height) - 10;
			float startX = v.x - (width / 2);
			float startY = v.y - (height / 2);
			Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
			tex.ReadPixels(new Rect(startX, startY, width, height), 0, 0);
			tex.Apply();
			// Only the PNG bytes are kept; the temporary texture is destroyed straight away.
			var bytes = tex.EncodeToPNG();
			Texture2D.Destroy(tex);

			// With no chat window the capture is discarded. Otherwise the ids go along as the
			// string "iconId,iconFrameId".
			if (ChatRoot.Instance.ChatWindow != null) {
				ChatRoot.Instance.ChatWindow.SendChatNicknameAndAvatar(playerName.text,
				                                                       bytes,
				                                                       string.Format("{0},{1}", avatarIcon.iconId, avatarIcon.iconFrameId));
			}
		}
	}
}
