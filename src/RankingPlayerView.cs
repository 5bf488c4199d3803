/*
 * Fills one ranking row for another player, the local player or a guild. It sets the rank badge,
 * name, level, relationship icons, avatar or guild emblem, last-play line, guild master line and
 * score line, choosing the score by the owning RankingUIView's current tab. SetView must be called
 * before any Initialize overload or OnClickShowDescription, because both read view.typeTab. The
 * row remembers the last OtherPlayer it showed and registers itself as that player's notify
 * listener. It disposes that registration when it is re-initialised or destroyed, and a tap either
 * opens player details or loads the other-guild scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>ランキングプレイヤー名ビュー</summary>
	public class RankingPlayerView : MonoBehaviour, NotifyHandler.INotifyListener, OtherPlayer.IChangeStateListener
	{
		/// <summary>
		/// Records whether the row was last filled from the local Player (Players) or from an
		/// OtherPlayer (Others). OnClickShowDescription fetches player details only for Others.
		/// </summary>
		public enum AllianceType
		{
			Players = 0,
			Others
		}

		/// <summary>
		/// Chooses the label and value that ChangeMessageText writes. NONE clears both and hides
		/// messageBase.
		/// </summary>
		public enum MessageTextType
		{
			NONE,
			TOTAL_POWER,
			ARENA_POWER,
			GUILD_EXP,
		}

		/// <summary>メッセージ : 共通</summary>
		[SerializeField]
		GameObject messageBase;
		/// <summary>
		/// Label and value halves of the score line. ChangeMessageText checks only messageText for
		/// null but writes to both.
		/// </summary>
		[SerializeField]
		Text messageLabel;
		[SerializeField]
		Text messageText;

		/// <summary>画像 : プレイヤーランキング表示(TOP3)</summary>
		[SerializeField]
		Image playerRankImage;
		/// <summary>テキスト : プレイヤーランキング表示(4位以下)</summary>
		[SerializeField]
		Text playerRankText;
		/// <summary>テキスト : プレイヤーの名前</summary>
		[SerializeField]
		Text playerNameText;
		/// <summary>テキスト : プレイヤーのレベル</summary>
		[SerializeField]
		Text playerLevelText;
		/// <summary>ゲームオブジェクト : フォローかどうか</summary>
		[SerializeField]
		GameObject followIcon;
		/// <summary>ゲームオブジェクト : フォロワーかどうか</summary>
		[SerializeField]
		GameObject followerIcon;
		/// <summary>ゲームオブジェクト : ブロックリストかどうか</summary>
		[SerializeField]
		GameObject blockIcon;
		/// <summary>ゲームオブジェクト : playerIcon エミッター</summary>
		[SerializeField]
		GameObject playerIconEmitter;
		/// <summary>ゲームオブジェクト : guildIcon エミッター</summary>
		[SerializeField]
		GameObject guildIconEmitter;
		/// <summary>テキスト : 最終プレイ日時</summary>
		[SerializeField]
		Text playerLastLoginLabel;
		/// <summary>
		/// Value half of the last-play line. SetLastLogin checks only this field for null, yet
		/// writes to both it and playerLastLoginLabel.
		/// </summary>
		[SerializeField]
		Text playerLastLoginText;
		/// <summary>
		/// Shown or hidden together with guildMasterText by SetGuildMaster.
		/// </summary>
		[SerializeField]
		GameObject guildMasterIcon;
		[SerializeField]
		Text guildMasterText;
		/// <summary>アイコンタップ</summary>
		[SerializeField]
		Button descriptionButton;

		/// <summary>ランキング表示用：一位</summary>
		[SerializeField]
		Sprite rank1Sprite;

		/// <summary>ランキング表示用：二位</summary>
		[SerializeField]
		Sprite rank2Sprite;

		/// <summary>ランキング表示用：三位</summary>
		[SerializeField]
		Sprite rank3Sprite;

		/// <summary>ビュー</summary>
		RankingUIView view;
		/// <summary>icon : playerIconEmitter</summary>
		MonoBehaviour playerIcon;
		/// <summary>
		/// Set only by the two player overloads of Initialize; the guild overload leaves the
		/// previous value in place.
		/// </summary>
		AllianceType allianceType;
		/// <summary>
		/// The player this row last registered with as notify listener. It is kept so that
		/// registration can be disposed when the row is reused or destroyed.
		/// </summary>
		OtherPlayer otherPlayer;
		/// <summary>
		/// Guild shown by the guild overload. OnClickShowDescription reads its id to pass to the
		/// other-guild scene.
		/// </summary>
		GuildData guildData;

		#region IChangeStateListener interface
		/// <summary>
		/// Called back when the follow state changes. The icon is updated first, then the new value
		/// is written into the player's own state.
		/// </summary>
		void OtherPlayer.IChangeStateListener.ChangeFollow(bool _follow)
		{
			ActivateFollowIcon(_follow);
			otherPlayer.state.SetFollow(otherPlayer, _follow);
		}
		void OtherPlayer.IChangeStateListener.ChangeFollower(bool _follower)
		{
			ActivateFollowerIcon(_follower);
			otherPlayer.state.SetFollower(otherPlayer, _follower);
		}
		void OtherPlayer.IChangeStateListener.ChangeBlock(bool _block)
		{
			ActivateBlockIcon(_block);
			otherPlayer.state.SetBlock(otherPlayer, _block);
		}
		#endregion

		/// <summary>
		/// Fills the row for another player. The previous player's listener is disposed before this
		/// one is added, so a reused row is registered only with the player it now shows. NPC rows
		/// get no last-play time, and together with the player's own row they get a disabled
		/// description button.
		/// </summary>
		public virtual void Initialize(OtherPlayer _other, int _rank)
		{
			if(otherPlayer != null) {
				otherPlayer.DisposeNotifyListener();
			}

			allianceType = AllianceType.Others;
			otherPlayer = _other;
			otherPlayer.AddNotifyListener(this);

			SetPlayerRank(_rank);
			SetPlayerName(_other.name);
			SetPlayerLevel(_other.level, false);
			ActivateFollowIcon(_other.state.follow);
			ActivateFollowerIcon(_other.state.follower);
			ActivateBlockIcon(_other.state.block);

			SetPlayerAvator(_other);
			SetLastLogin(_other.isNpcPlayer ? null : _other.lastPlayTime);
			SetGuildMaster(null);

			switch(view.typeTab) {
				case RankingUIView.TypeRankTabGroups.TOTAL_POWER:
				case RankingUIView.TypeRankTabGroups.ROOKIE_POWER:
					ChangeMessageText(MessageTextType.TOTAL_POWER, _other.totalPower.ToString());
					break;
				case RankingUIView.TypeRankTabGroups.ARENA:
					// On the ARENA tab, -2 blanks the score line entirely. Any other negative
					// value, or an NPC, shows a dash, and any other value shows the number. For
					// example, -1 gives "-" and 12000 gives "12000".
					if(_other.totalPower == -2) {
						ChangeMessageText(MessageTextType.NONE);
					}
					else {
						ChangeMessageText(MessageTextType.ARENA_POWER, _other.totalPower < 0 || _other.isNpcPlayer ? "-" : _other.totalPower.ToString());
					}
					break;
				default:
					ChangeMessageText(MessageTextType.NONE);
					break;
			}

			if(GameManager.GetPlayer().playerId == otherPlayer.playerId || otherPlayer.isNpcPlayer) {
				descriptionButton.interactable = false;
			} else {
				descriptionButton.interactable = true;
			}
		}

		/// <summary>
		/// Fills the row for the local player. The score comes from _param rather than from the
		/// player. Relationship icons are hidden, otherPlayer keeps its previous reference, and the
		/// description button is always disabled.
		/// </summary>
		public virtual void Initialize(Player _player, int _rank, int _param)
		{
			if(otherPlayer != null) {
				otherPlayer.DisposeNotifyListener();
			}

			allianceType = AllianceType.Players;

			SetPlayerRank(_rank);
			SetPlayerName(_player.name);
			SetPlayerLevel(_player.level, false);
			ActivateFollowIcon(false);
			ActivateFollowerIcon(false);
			ActivateBlockIcon(false);

			SetPlayerAvator(_player);

			SetLastLogin(null);
			SetGuildMaster(null);

			switch(view.typeTab) {
				case RankingUIView.TypeRankTabGroups.TOTAL_POWER:
				case RankingUIView.TypeRankTabGroups.ROOKIE_POWER:
					ChangeMessageText(MessageTextType.TOTAL_POWER, _param.ToString());
					break;
				case RankingUIView.TypeRankTabGroups.ARENA:
					ChangeMessageText(MessageTextType.ARENA_POWER, _param.ToString());
					break;
				default:
					ChangeMessageText(MessageTextType.NONE);
					break;
			}
			descriptionButton.interactable = false;
		}

		/// <summary>
		/// Fills the row for a guild. The level uses the guild text pattern, the master name is
		/// shown, and the exp value appears only on the GUILD tab. The button is disabled when the
		/// guild id equals the own guild's id from the ranking holder.
		/// </summary>
		public virtual void Initialize(GuildData _guildData, int _rank)
		{
			if(otherPlayer != null) {
				otherPlayer.DisposeNotifyListener();
			}

			guildData = _guildData;

			SetPlayerRank(_rank);
			SetPlayerName(_guildData.name);
			SetPlayerLevel(_guildData.level, true);
			ActivateFollowIcon(false);
			ActivateFollowerIcon(false);
			ActivateBlockIcon(false);

			SetPlayerAvator(_guildData);

			SetLastLogin(null);
			SetGuildMaster(_guildData.masterName);

			switch(view.typeTab) {
				case RankingUIView.TypeRankTabGroups.GUILD:
					ChangeMessageText(MessageTextType.GUILD_EXP, _guildData.exp.ToString());
					break;
				default:
					ChangeMessageText(MessageTextType.NONE);
					break;
			}

			if(_guildData.guildId == GameManager.Instance.rankingHolder.GetGuild().MyGuildData.guildId) {
				descriptionButton.interactable = false;
			} else {
				descriptionButton.interactable = true;
			}
		}

		/// <summary>
		/// Writes the localized label and the given text, then keeps messageBase visible exactly
		/// when the label is non-empty. For example, NONE writes two empty strings and hides it,
		/// while TOTAL_POWER with "5000" shows the total-power label and 5000. activeSelf is
		/// checked so SetActive runs only when the state actually changes.
		/// </summary>
		public void ChangeMessageText(MessageTextType _msgType, string _text = null)
		{
			if(messageText == null) {
				return;
			}

			string label = string.Empty;
			string text = string.Empty;

			switch(_msgType) {
				case MessageTextType.TOTAL_POWER:
					label = I18n.Instance.t("total_power");
					text = _text;
					break;
				case MessageTextType.ARENA_POWER:
					label = I18n.Instance.t("total_power");	// メッセージは総合力で。。
					text = _text;
					break;
				case MessageTextType.GUILD_EXP:
					label = I18n.Instance.t("acquisition_guild_exp", "guild");
					text = _text;
					break;
				case MessageTextType.NONE:
				default:
					label = string.Empty;
					text = string.Empty;
					break;
			}

			messageLabel.text = label;
			messageText.text = text;
			if(!messageBase.activeSelf && label != string.Empty) {
				messageBase.SetActive(true);
			}
			else if(messageBase.activeSelf && label == string.Empty) {
				messageBase.SetActive(false);
			}
		}

		/// <summary>
		/// Must run before any Initialize overload, since they all read view.typeTab.
		/// </summary>
		public void SetView(RankingUIView _view)
		{
			view = _view;
		}

		// プレイヤーのIcon設定
		void SetPlayerAvator(OtherPlayer _other)
		{
			if(playerIconEmitter == null) {
				return;
			}

			// One icon under playerIconEmitter is created on first use and reused afterwards. An
			// icon of another kind, such as a guild emblem left by an earlier guild row, is
			// destroyed immediately. The method then calls itself; Unity reports the destroyed
			// object as null, so that second call takes the create branch.
			if(playerIcon == null) {
				playerIcon = AvatarHelper.CreateIcon(_other);
				playerIcon.transform.SetParent(playerIconEmitter.transform, false);
			} else if(!(playerIcon is AvatarIcon)) {
				DestroyImmediate(playerIcon.gameObject);
				SetPlayerAvator(_other);
			} else {
				((AvatarIcon)playerIcon).Initialize(_other.iconId, _other.iconFrameId, _other.playerId);
				((AvatarIcon)playerIcon).SetNPC(_other.isNpcPlayer);
			}

			// 子供のタップをやめさせる
			var images = playerIcon.transform.GetComponentsInChildren<Image>();
			// Setting raycastTarget to false makes each child image ignore pointer raycasts, so
			// taps are not caught by the icon's images.
			foreach(var img in images) {
				img.raycastTarget = false;
			}
		}
		/// <summary>
		/// Same create, replace or reuse rule as the OtherPlayer overload, without the NPC flag and
		/// without changing raycast targets.
		/// </summary>
		void SetPlayerAvator(Player _player)
		{
			if(playerIconEmitter == null) {
				return;
			}

			if(playerIcon == null) {
				playerIcon = AvatarHelper.CreateIcon(_player);
				playerIcon.transform.SetParent(playerIconEmitter.transform, false);
			} else if(!(playerIcon is AvatarIcon)) {
				DestroyImmediate(playerIcon.gameObject);
				SetPlayerAvator(_player);
			} else {
				((AvatarIcon)playerIcon).Initialize(_player.iconId, _player.iconFrameId, _player.playerId);
			}
		}

		/// <summary>
		/// Guild counterpart of the player overloads: any icon that is not a GuildIcon is replaced,
		/// otherwise its emblem is re-initialised.
		/// </summary>
		void SetPlayerAvator(GuildData _guildData)
		{
			if(playerIconEmitter == null) {
				return;
			}

			if(playerIcon == null) {
				playerIcon = GuildHelper.CreateIcon(_guildData);
				playerIcon.transform.SetParent(playerIconEmitter.transform, false);
			} else if(!(playerIcon is GuildIcon)) {
				DestroyImmediate(playerIcon.gameObject);
				SetPlayerAvator(_guildData);
			} else {
				((GuildIcon)playerIcon).Initialize(_guildData.emblemEquipmentId, _guildData.emblemSkillId);
			}
		}

		/// <summary>ギルドIcon設定</summary>
		/// <param name="_other">Other.</param>
		void SetGuildIcon(OtherPlayer _other)
		{
			if(_other.guildId == 0 || guildIconEmitter == null || GameManager.GetPlayer().guildId != _other.guildId) {
				return;
			}
		}

		/// <summary>ギルドIcon設定</summary>
		/// <param name="_player">Player.</param>
		void SetGuildIcon(Player _player)
		{
			if(_player.guildId == 0 || guildIconEmitter == null || GameManager.GetPlayer().guildId != _player.guildId) {
				return;
			}
		}

		/// <summary>プレイヤーランク設定</summary>
		/// <param name="_rank"> rank</param>
		void SetPlayerRank(int _rank)
		{
			// Ranks 1 to 3 show a sprite and hide the text, and 0 shows a dash. Any other value,
			// including a negative one, is shown as a number, so 4 gives "4". playerRankImage is
			// used without a null check of its own.
			if(playerRankText == null) {
				return;
			}

			if(_rank == 1) {
				playerRankImage.gameObject.SetActive(true);
				playerRankText.gameObject.SetActive(false);
				playerRankImage.sprite = rank1Sprite;
			}
			else if(_rank == 2) {
				playerRankImage.gameObject.SetActive(true);
				playerRankText.gameObject.SetActive(false);
				playerRankImage.sprite = rank2Sprite;
			}
			else if(_rank == 3) {
				playerRankImage.gameObject.SetActive(true);
				playerRankText.gameObject.SetActive(false);
				playerRankImage.sprite = rank3Sprite;
			}
			else if(_rank == 0) {
				playerRankImage.gameObject.SetActive(false);
				playerRankText.gameObject.SetActive(true);
				playerRankText.text = "-";
			}
			else {
				playerRankImage.gameObject.SetActive(false);
				playerRankText.gameObject.SetActive(true);
				playerRankText.text = _rank.ToString();
			}
		}

		/// <summary>プレイヤーネーム設定</summary>
		/// <param name="_name"> name</param>
		void SetPlayerName(string _name)
		{
			if(playerNameText == null) {
				return;
			}
			playerNameText.text = _name;
		}

		/// <summary>プレイヤーレベル設定</summary>
		/// <param name="_level">Level.</param>
		void SetPlayerLevel(int _level, bool _isGuild)
		{
			if(playerLevelText == null) {
				return;
			}
			if(_isGuild) {
				// The localized pattern has {0} replaced by the level, so level 12 puts "12"
				// there. Guilds and players use different keys.
				playerLevelText.text = I18n.Instance.t("guild_level_with_num").Replace("{0}", _level.ToString());
			} else {
				playerLevelText.text = I18n.Instance.t("lv_with_param").Replace("{0}", _level.ToString());
			}
		}

		/// <summary>フォローアイコン設定</summary>
		/// <param name="_follow">If set to <c>true</c> follow.</param>
		void ActivateFollowIcon(bool _follow)
		{
			if(followIcon == null) {
				return;
			}
			followIcon.SetActive(_follow);
		}

		/// <summary>フォロワーアイコン設定</summary>
		/// <param name="_follower">If set to <c>true</c> follower.</param>
		void ActivateFollowerIcon(bool _follower)
		{
			if(followerIcon == null) {
				return;
			}
			followerIcon.SetActive(_follower);
		}

		/// <summary>ブロックアイコン設定</summary>
		/// <param name="_block">If set to <c>true</c> block.</param>
		void ActivateBlockIcon(bool _block)
		{
			if(blockIcon == null) {
				return;
			}
			blockIcon.SetActive(_block);
		}

		void SetLastLogin(string _text)
		{
			// Null or empty text clears both label and value. This is how NPC, local-player and
			// guild rows end up with no last-play line.
			if(playerLastLoginText == null) {
				return;
			}

			string label = string.Empty;
			string text = string.Empty;

			if(!string.IsNullOrEmpty(_text)) {
				label = I18n.Instance.t("last_play_time");
				text = _text;
			}

			playerLastLoginLabel.text = label;
			playerLastLoginText.text = text;
		}

		void SetGuildMaster(string _text)
		{
			// A non-empty name shows the master icon and text. Otherwise both are hidden and the
			// text is cleared.
			if(guildMasterText == null) {
				return;
			}

			if(!string.IsNullOrEmpty(_text)) {
				guildMasterIcon.SetActive(true);
				guildMasterText.gameObject.SetActive(true);
				guildMasterText.text = _text;
			}
			else {
				guildMasterIcon.SetActive(false);
				guildMasterText.gameObject.SetActive(false);
				guildMasterText.text = string.Empty;
			}
		}

		/// <summary>
		/// Player tabs: for Others rows that are not NPCs, the player's details are fetched and
		/// then shown over the ranking view. GUILD tab: the current tab is stored for the ranking
		/// scene, then the other-guild scene is loaded with the guild id. Every case except default
		/// breaks, so all of them play the OK sound.
		/// </summary>
		public void OnClickShowDescription()
		{
			switch(view.typeTab) {
				case RankingUIView.TypeRankTabGroups.TOTAL_POWER:
				case RankingUIView.TypeRankTabGroups.ROOKIE_POWER:
				case RankingUIView.TypeRankTabGroups.ARENA:
					if(otherPlayer.isNpcPlayer) {
						break;
					}

					if(allianceType == AllianceType.Others) {
						//ローディング開始
						var pi = new PlayerInformation();
						pi.Initialize();
						pi.GetPlayerOtherInformation(otherPlayer.playerId, 5, _otherPlayer =>
						{
							//ローディング終了
							pi.Dispose();
							//オーナーの更新通知受取対象に自分を加える
							_otherPlayer.AddNotifyListener(this);
							// The detail panel is placed under the ranking view's transform, using
							// the freshly fetched player.
							PlayerInformation.Show(_otherPlayer.playerId, PlayerInformation.InformationType.PLAYER, view.transform, _otherPlayer);
						});
					}
					break;

				case RankingUIView.TypeRankTabGroups.GUILD:
					// タブ情報を保管
					SceneManager.Instance.StoreSceneData(SceneManager.SceneId.RANKING, new System.Collections.Generic.Dictionary<string, object> {
						{ "tabType", RankingUIView.TypeRankTabGroups.GUILD }
					});

					// Handed to the OTHER_GUILD scene as its load data under the key guildId.
					System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object>() {
						{ "guildId", guildData.guildId }
					};
					SceneManager.Instance.LoadScene(SceneManager.SceneId.OTHER_GUILD, data);
					break;

				default: return;
			}
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// Disposes the last shown player's notify listener, as re-initialising does.
		/// </summary>
		void OnDestroy()
		{
			if(otherPlayer != null) {
				otherPlayer.DisposeNotifyListener();
			}
		}
	}
}
