/*
 * Drives one row of an infinite scrolling list of guilds. The scroll calls UpdateItem with an
 * index, and the row pulls that guild's data from the generator and redraws itself. Initialize
 * fills the texts, keeps one emblem icon per row and re-initializes it on reuse. It also swaps the
 * frame sprites to the on set when a join request is pending. When the row is the player's own
 * guild, the request button is replaced by its off version and OnRequest refuses the request.
 */
using Frog.AssetBundles;
using Saga.Constant;
using static Saga.Extensions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Saga
{
	public class GuildListUIView : UIBehaviour, InfiniteScrolls.Item
	{
		[SerializeField] private GuildMain main;
		[SerializeField] private Text textGuildName;
		[SerializeField] private Text textGuildLevel;
		[SerializeField] private Text textMasterName;
		[SerializeField] private Text textNum;
		[SerializeField] private Text textActivity;
		[SerializeField] private Text textChat;
		[SerializeField] private Text textPlayPeak;
		[SerializeField] private Text textJoinRule;
		[SerializeField] private Text textIntroduction;
		[SerializeField] private Text textButtonRequest;
		[SerializeField] private GameObject goButtonRequest;
		[SerializeField] private GameObject goButtonRequestOff;
		[SerializeField] private Transform trnGuildIcon;
		[SerializeField] private Sprite spriteBaseFrameOn;
		[SerializeField] private Sprite spriteBaseFrameOff;
		[SerializeField] private Image imageBaseFrame;
		[SerializeField] private Sprite spriteNameOn;
		[SerializeField] private Sprite spriteNameOff;
		[SerializeField] private Image imageMasterName;
		[SerializeField] private Image imageNum;
		[SerializeField] private Sprite spriteParamNameOn;
		[SerializeField] private Sprite spriteParamNameOff;
		[SerializeField] private Image imageActivity;
		[SerializeField] private Image imageChat;
		[SerializeField] private Image imagePlayPeak;
		[SerializeField] private Image imageJoinRule;
		[SerializeField] private Sprite spriteParamOn;
		[SerializeField] private Sprite spriteParamOff;
		[SerializeField] private Image imageActivityParam;
		[SerializeField] private Image imageChatParam;
		[SerializeField] private Image imagePlayPeakParam;
		[SerializeField] private Image imageJoinRuleParam;
		[SerializeField] private Image imageIntroduction;
		[SerializeField] private Image imageButtonInformation;
		[SerializeField] private ToggleDisableButton tdbRequest;

		[SerializeField] private GuildsListGenerator generator;

		/// <summary>
		/// The guild shown by this row; it changes each time the scroll reuses the row.
		/// </summary>
		public GuildData data;

		private Guild guild;
		private GuildIcon icon;

		/// <summary>
		/// Makes sure the information button sprite is requested only once, however often the row
		/// is reused.
		/// </summary>
		private bool loadedAssetImage = false; // ロード済みフラグ
		private bool isMyGuild = false;

		/// <summary>
		/// Called by the scroll with the item's index into the generator's data.
		/// </summary>
		public void UpdateItem(int _count)
		{
			this.Initialize(this.generator.GetData(_count));
		}

		/// <summary>
		/// All three must be true for the on sprites: this flag, the _changeEnrolled argument and a
		/// pending request.
		/// </summary>
		private bool enableChangeEnrolledBackground = true;

		public void Initialize(GuildData _data, bool _changeEnrolled = true)
		{
			this.data = _data;
			this.guild = GameManager.GetGuild();

			// With null data, nothing is updated, and the row keeps showing whatever it showed
			// before.
			if (this.data != null)
			{
				// When the player has no guild, no row counts as their own.
				this.isMyGuild = GameManager.GetGuild().playerGuild != null && this.data.guildId == GameManager.GetGuild().playerGuild.guildId;

				this.textGuildName.text = this.data.name;
				this.textGuildLevel.text = string.Format(I18n.Instance.t("guild_level_with_num", string.Empty), this.data.level);
				this.textMasterName.text = this.data.masterName;
				this.textNum.text = this.data.cntMembers + "/" + this.data.maxMembers;
				this.textActivity.text = I18n.Instance.t("guild_activity_" + ((int)this.data.cfgActivity).ToString("D2"), "guild");
				this.textPlayPeak.text = I18n.Instance.t("guild_play_peak_" + ((int)this.data.cfgPlayPeak).ToString("D2"), "guild");
				this.textChat.text = I18n.Instance.t("guild_chat_" + ((int)this.data.cfgChat).ToString("D2"), "guild");
				this.textJoinRule.text = I18n.Instance.t("guild_join_rule_" + ((int)this.data.cfgJoinRule).ToString("D2"), "guild");
				this.textIntroduction.text = this.data.intro;

                // The emblem is created only for the first guild shown; later reuses re-initialize
                // the same icon with the new emblem ids.
                if (this.icon == null)
				{
					this.icon = GuildHelper.CreateIcon(this.data);
					this.icon.transform.SetParent(this.trnGuildIcon, false);
				}
                else
                {
					this.icon.Initialize(this.data.emblemEquipmentId, this.data.emblemSkillId);
				}

				if (this.enableChangeEnrolledBackground && _changeEnrolled && this.data.hasEnrolled)
				{
					this.imageBaseFrame.sprite = this.spriteBaseFrameOn;
					this.imageMasterName.sprite = this.spriteNameOn;
					this.imageNum.sprite = this.spriteNameOn;
					this.imageActivity.sprite = this.spriteParamNameOn;
					this.imageChat.sprite = this.spriteParamNameOn;
					this.imagePlayPeak.sprite = this.spriteParamNameOn;
					this.imageJoinRule.sprite = this.spriteParamNameOn;
					this.imageActivityParam.sprite = this.spriteParamOn;
					this.imageChatParam.sprite = this.spriteParamOn;
					this.imagePlayPeakParam.sprite = this.spriteParamOn;
					this.imageJoinRuleParam.sprite = this.spriteParamOn;
					this.imageIntroduction.sprite = this.spriteParamOn;
				}
				else
				{
					this.imageBaseFrame.sprite = this.spriteBaseFrameOff;
					this.imageMasterName.sprite = this.spriteNameOff;
					this.imageNum.sprite = this.spriteNameOff;
					this.imageActivity.sprite = this.spriteParamNameOff;
					this.imageChat.sprite = this.spriteParamNameOff;
					this.imagePlayPeak.sprite = this.spriteParamNameOff;
					this.imageJoinRule.sprite = this.spriteParamNameOff;
					this.imageActivityParam.sprite = this.spriteParamOff;
					this.imageChatParam.sprite = this.spriteParamOff;
					this.imagePlayPeakParam.sprite = this.spriteParamOff;
					this.imageJoinRuleParam.sprite = this.spriteParamOff;
					this.imageIntroduction.sprite = this.spriteParamOff;
				}

				// The button is kept transparent until the guild sprite sheet provides its sprite.
				if (!this.loadedAssetImage)
				{
					this.imageButtonInformation.color = new Color(1f, 1f, 1f, 0f);

					string path = ResourceManager.GetGuildAssetPath();

					Singleton<ResourceManager>.Instance.GetAssetBundle(path, AssetType.SPRITESHEET, true, (_pathes) =>
					{
						this.imageButtonInformation.sprite = Singleton<ResourceManager>.Instance.FetchGuildSprite("btn_information");
						this.imageButtonInformation.color = new Color(1f, 1f, 1f, 1f);
					}
					);
					this.loadedAssetImage = true;
				}

				this.textButtonRequest.text = (this.data.hasEnrolled ? I18n.Instance.t("request_cancel", "guild") : I18n.Instance.t("request", "guild"));
				this.tdbRequest.SetActive(!this.data.hasEnrolled);

				// Only one of the two request buttons is active: the usable one for other guilds
				// and the off one for the player's own guild.
				this.goButtonRequest.SetActive(!this.isMyGuild);
				this.goButtonRequestOff.SetActive(this.isMyGuild);
			}
		}

		public void OnInformation()
		{
			SoundPlayer.Instance.PlayButtonOK();

			// 自分のギルド
			if (this.guild.playerGuild != null && this.guild.playerGuild.guildId == this.data.guildId)
			{
				this.main.ShowInformation(false);
			}
			// 他人のギルド
			else
			{
				this.main.ShowOtherInformation(this.data.guildId);
			}
		}

		public void OnRequest()
		{
			// For the player's own guild, no request is sent, and the player gets an error message
			// with the cancel sound instead.
			if (!isMyGuild)
			{
				SoundPlayer.Instance.PlayButtonOK();
				if (!this.data.hasEnrolled)
				{
					this.main.JoinRequest(this.data, () =>
					{
						// 申請可能な場合のみ
						if (this.data.cfgJoinRule == GuildConst.JOIN_RULE.APPROVE)
						{
							this.SetHasEnrolled(true);
						}
					});
				}
				else
				{
					this.main.CancelJoinRequest(this.data, () =>
					{
						this.SetHasEnrolled(false);
					});
				}
			}
			else
			{
				SoundPlayer.Instance.PlayButtonCancel();
				MessageBox.Show(I18n.Instance.t("error_cannot_request_my_guild", "guild"));
			}
		}

		/// <summary>
		/// 申請の状態を変更
		/// </summary>
		/// <param name="_hasEnrolled"></param>
		public void SetHasEnrolled(bool _hasEnrolled)
		{
			this.data.SetHasEnrolled(_hasEnrolled);
			// The row redraws through Initialize with _changeEnrolled left at true, so the
			// background follows the new request state unless this row has disabled that.
			this.Initialize(this.data);
		}
		/// <summary>
		/// 背景色を変化させるか
		/// </summary>
		/// <param name="_bool"></param>
		public void EnableChangeEnrolledBackground(bool _bool)
		{
			// Setting this to false keeps the off sprites even when a request is pending.
			this.enableChangeEnrolledBackground = _bool;
		}
	}
}
