/*
 * Fills the guild information screen, either for the player's own guild (INFORMATION) or for
 * another guild (OTHER_INFORMATION). Initilize stores the guild data, the state and the global
 * Guild object that the other methods share. It fills the common header (name, level, ranking,
 * emblem) and then hands off to the member or other-guild setup. Button handlers send navigation
 * and join requests to GuildMain and send sorting to the member list generator. Cheering passes
 * client-side checks and then runs a coroutine that polls guild.waiting for each API call.
 */
using System.Collections;
using System.Collections.Generic;
using Saga.Constant;
using static Saga.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class GuildInformationUIView : MonoBehaviour
    {
        [SerializeField] private GuildMain main;
        [SerializeField] private GuildSearchUIView search;
        [SerializeField] private GameObject goHeaderMember;
        [SerializeField] private GameObject goHeaderOther;
        [SerializeField] private GameObject goContentsMember;
        [SerializeField] private GameObject goContentsOther;
        [SerializeField] private Transform trnEmblem;
        [SerializeField] private Text textGuildName;
        [SerializeField] private Text textGuildLevel;
        [SerializeField] private Text textGuildRanking;
        [SerializeField] private GameObject goButtonManagement;
        [SerializeField] private GameObject goGuildNotifyBadge;
        [SerializeField] private Text textStrategy;
        [SerializeField] private Text textTopics;
        [SerializeField] private Text textSort;
        [SerializeField] private Text textMemberNum;
        [SerializeField] private GameObject goSortAsc;
        [SerializeField] private GameObject goSortDesc;
        [SerializeField] private Text textOtherMemberNum;
        [SerializeField] private Text textActivity;
        [SerializeField] private Text textChat;
        [SerializeField] private Text textPlayPeak;
        [SerializeField] private Text textJoinRule;
        [SerializeField] private Text textIntroduction;
        [SerializeField] private Text textButtonRequest;
        [SerializeField] private ToggleDisableButton tdbRequest;
        [SerializeField] private GuildMembersListGenerator memberListGenerator;
        [SerializeField] private GuildMembersListGenerator otherMemberListGenerator;

        /// <summary>
        /// Only INFORMATION and OTHER_INFORMATION lead to a content setup in Initilize. With any
        /// other state, only the header is filled.
        /// </summary>
        private GuildMain.State state = GuildMain.State.INFORMATION;

        private GuildData data;
        private Guild guild;

        /// <summary>
        /// Filled only in the INFORMATION state from the player's own guild. It is also what
        /// OnTopics passes to the activity popup.
        /// </summary>
        private List<Guild.ActivityLog> activityLogs = new List<Guild.ActivityLog>();
        /// <summary>
        /// Stays false until the first member setup, so the member list event handlers are
        /// subscribed only once across repeated Initilize calls.
        /// </summary>
        private bool initialized = false;

        public void Initilize(GuildData _data, GuildMain.State _state)
        {
            this.data = _data;
            this.state = _state;
            this.guild = GameManager.GetGuild();

            // All four panels are hidden first, and the chosen branch then shows only its own
            // header and contents.
            this.goHeaderMember.SetActive(false);
            this.goContentsMember.SetActive(false);
            this.goHeaderOther.SetActive(false);
            this.goContentsOther.SetActive(false);

            this.textGuildName.text = this.data.name;
            this.textGuildLevel.text = string.Format(I18n.Instance.t("guild_level_with_num", string.Empty), this.data.level);

            // ランキング表示
            string sRank = string.Empty;
            // A ranking of 0 means unranked and is shown as "-"; otherwise the number fills the
            // "place" template, so 12 becomes that template applied to 12. While ranking is being
            // aggregated, a fixed message replaces both cases.
            if (this.data.isAggregatingBestRanking)
            {
                sRank = I18n.Instance.t("aggregating_ranking", "guild");
            }
            else
            {
                if (this.data.ranking == 0)
                {
                    sRank = string.Format(I18n.Instance.t("place", string.Empty), "-");
                }
                else
                {
                    sRank = string.Format(I18n.Instance.t("place", string.Empty), this.data.ranking);
                }
            }
            this.textGuildRanking.text = I18n.Instance.t("activity_ranking", "guild") + " " + sRank;
            // Cleared here so another guild's screen, or a guild with no logs, shows no old topic.
            this.textTopics.text = string.Empty;

            // Reads the generator's current field and direction, so the sort label and arrows
            // match whatever order the list will use.
            this.SetCurrentOrderText();

            // エンブレム
            foreach (Transform trn in this.trnEmblem)
            {
                Destroy(trn.gameObject);
            }
            GuildIcon icon = GuildHelper.CreateIcon(this.data);
            icon.transform.SetParent(this.trnEmblem, false);

            if (this.state == GuildMain.State.INFORMATION)
            {
                // The logs come from the player's guild on the global Guild object rather than
                // from the data argument.
                this.activityLogs = this.guild.playerGuild.activityLogs;
                this.InitializeForMember();
            }
            else if (this.state == GuildMain.State.OTHER_INFORMATION)
            {
                // 情報画面
                this.InitializeForOther();
            }
        }

        /// <summary>
        /// 通常ギルドの初期化
        /// </summary>
        private void InitializeForMember()
        {
            this.goHeaderMember.SetActive(true);
            this.goContentsMember.SetActive(true);

            // 基本方針
            this.textStrategy.text = this.data.strategy;

            if (!this.initialized)
            {
                // These handlers route each member row's role and cheer buttons back to this view.
                this.memberListGenerator.onClickRole += this.OnButtonRole;
                this.memberListGenerator.onClickCheer += this.OnButtonCheer;
            }

            // 人数
            this.textMemberNum.text = this.data.cntMembers + "/" + this.data.maxMembers;

            // メンバー一覧
            this.memberListGenerator.Initialize(this.data.GetMembers());
            // Sort runs before Generate so the rows are built already in order.
            this.memberListGenerator.Sort();
            this.memberListGenerator.Generate();

            // 活動内容
            if (this.activityLogs.Count > 0)
            {
                // Only the first log entry is shown as the headline topic.
                this.textTopics.text = this.activityLogs[0].message;
            }

            // ギルド管理ボタン
            this.goButtonManagement.SetActive(this.guild.playerRole == GuildConst.ROLE.MASTER || this.guild.playerRole == GuildConst.ROLE.SUB_MASTER);
                
            //申請中メンバーのバッジ表示
            if (null != goGuildNotifyBadge)
            {
                // The badge shows only to a master or sub-master and only when at least one join
                // request is pending. Every other role always gets false.
                bool bIsNotify = false;
                switch (guild.playerRole)
				{
				case GuildConst.ROLE.MASTER:
				case GuildConst.ROLE.SUB_MASTER:
					bIsNotify = (guild.enrollNum > 0);
					break;
				}
				goGuildNotifyBadge.SetActive(bIsNotify);
            }

            this.initialized = true;
        }

        /// <summary>
        /// 他人のギルドの初期化
        /// </summary>
        private void InitializeForOther()
        {
            this.goHeaderOther.SetActive(true);
            this.goContentsOther.SetActive(true);

            // メンバー一覧
            this.otherMemberListGenerator.Initialize(this.data.GetMembers());
            // Another guild's members are always listed by login time in ascending order, whatever
            // order the player picked for their own guild.
            this.otherMemberListGenerator.Sort(GuildMembersListGenerator.OrderField.LOGIN_AT, GuildMembersListGenerator.Order.ASC);
            this.otherMemberListGenerator.Generate();

            // 人数
            this.textOtherMemberNum.text = this.data.cntMembers + "/" + this.data.maxMembers;

            // 活動内容
            this.textActivity.text = I18n.Instance.t("guild_activity_" + ((int)this.data.cfgActivity).ToString("D2"), "guild");
            this.textPlayPeak.text = I18n.Instance.t("guild_play_peak_" + ((int)this.data.cfgPlayPeak).ToString("D2"), "guild");
            this.textChat.text = I18n.Instance.t("guild_chat_" + ((int)this.data.cfgChat).ToString("D2"), "guild");
            this.textJoinRule.text = I18n.Instance.t("guild_join_rule_" + ((int)this.data.cfgJoinRule).ToString("D2"), "guild");

            // ギルド紹介文
            this.textIntroduction.text = this.data.intro;

            // 申請ボタン
            this.textButtonRequest.text = I18n.Instance.t((this.data.hasEnrolled ? "request_cancel" : "request"), "guild");
            this.tdbRequest.SetActive(!this.data.hasEnrolled);
        }

        /// <summary>
        /// ランキングボタン
        /// </summary>
        public void OnButtonRanking()
        {
            SoundPlayer.Instance.PlayButtonOK();
            SceneManager.Instance.LoadScene(SceneManager.SceneId.RANKING);
        }

        /// <summary>
        /// ギルド管理ボタン
        /// </summary>
        public void OnButtonManagement()
        {
            SoundPlayer.Instance.PlayButtonOK();
            this.main.ShowManage();
        }

        /// <summary>
        /// 活動履歴ポップアップ表示ボタン
        /// </summary>
        public void OnTopics()
        {
            SoundPlayer.Instance.PlayButtonOK();
            GuildActivityPopup popup = GuildActivityPopup.Show(850f, 600f);
            popup.SetContents(this.activityLogs);
            // The popup is parented to this view's parent, so it sits beside this view instead of
            // inside it.
            popup.transform.SetParent(this.transform.parent, false);
        }

        /// <summary>
        /// ギルド情報ボタン
        /// </summary>
        public void OnButtonInformation()
        {
            SoundPlayer.Instance.PlayButtonOK();
            this.main.ShowDetail();
        }

        /// <summary>
        /// (他人のギルド informaion): 申請ボタン
        /// </summary>
        public void OnButtonRequest()
        {
            SoundPlayer.Instance.PlayButtonOK();
            // Sends a join or a cancel depending on the current state. The view is updated only
            // when GuildMain invokes the callback.
            if (!this.data.hasEnrolled)
            {
                this.main.JoinRequest(this.data, () =>
                {
                    this.SetHasEnrolled(true);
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
        /// <summary>
        /// 外部からの申請ステータス変更
        /// </summary>
        /// <param name="_hasEnrolled"></param>
        public void SetHasEnrolled(bool _hasEnrolled)
        {
            // Keeps the guild data, the search list's row and this screen's button in agreement
            // about the pending request.
            this.data.SetHasEnrolled(_hasEnrolled);
            this.search.SetHasEnrollForView(this.data, _hasEnrolled);

            // 申請ボタン
            this.textButtonRequest.text = I18n.Instance.t((this.data.hasEnrolled ? "request_cancel" : "request"), "guild");
            this.tdbRequest.SetActive(!this.data.hasEnrolled);
        }

        /// <summary>
        /// ソートボタン
        /// </summary>
        public void OnButtonSort()
        {
            SoundPlayer.Instance.PlayButtonOK();
            // The sort popup writes the chosen field into textSort.
            this.memberListGenerator.ShowSortPopup(this.main.transform, this.textSort);
        }

        /// <summary>
        /// 昇順ボタン
        /// </summary>
        public void PressChangeAsc()
        {
            // Re-sorts the member list and switches the arrow indicators to match.
            this.memberListGenerator.SortAsc();
            this.goSortAsc.gameObject.SetActive(true);
            this.goSortDesc.gameObject.SetActive(false);
        }

        /// <summary>
        /// 降順ボタン
        /// </summary>
        public void PressChangeDesc()
        {
            this.memberListGenerator.SortDesc();
            this.goSortAsc.gameObject.SetActive(false);
            this.goSortDesc.gameObject.SetActive(true);
        }

        /// <summary>
        /// ギルドのメンバーの役職ボタン
        /// メンバーアイコン下のボタン
        /// </summary>
        /// <param name="_member"></param>
        public void OnButtonRole(GuildMember _member)
        {
            SoundPlayer.Instance.PlayButtonOK();

            GuildRolePopup popup = GuildRolePopup.Show();
            popup.SetContents(_member, this.main.transform);
            popup.AddRefreshAction(() =>
            {
                // After a role change, the view reloads from the player's guild and rebuilds the
                // member list.
                this.data = this.guild.playerGuild;
                this.memberListGenerator.Initialize(this.data.GetMembers());
                this.memberListGenerator.Sort();
                this.memberListGenerator.Generate();
            });
            // Some role changes require GuildMain to rebuild the whole guild screen instead of
            // just refreshing the list.
            popup.SetInitializeGuildAction(() => {
                this.main.Initialize();
            });
            popup.transform.SetParent(this.transform.parent, false);
        }

        /// <summary>
        /// ギルドのメンバーの応援ボタン
        /// </summary>
        /// <param name="_view"></param>
        public void OnButtonCheer(GuildMemberUIView _view)
        {
            // 応援出来ない場合
            if (_view.data.isAlreadyCheered)
            {
				MessageBox.Show(I18n.Instance.t("message_already_cheered", "guild"));
                return;
            }

            // スタミナ回復出来ない場合
            if (GameManager.GetPlayer().stamina >= GameManager.GetPlayer().staminaMax)
            {
                MessageBox.Show(I18n.Instance.t("alert_cannot_cheer_whith_stamina_max", "guild"));
                return;
            }

            // 上限を超えている
            if (this.guild.playerGuild.cheerSendMembers.Count >= 5)
            {
				MessageBox.Show(I18n.Instance.t("message_cannot_cheer", "guild"));
                return;
            }

            SoundPlayer.Instance.PlayButtonOK();
            this.StartCoroutine(this.CheerCoroutine(_view));
        }

        /// <summary>
        /// 応援処理
        /// </summary>
        /// <param name="_view"></param>
        private IEnumerator CheerCoroutine(GuildMemberUIView _view)
        {
            // The loading overlay is hidden at the end of the coroutine in every outcome.
            LoadingManager.Instance.ShowLoading();

            // API通信
            this.guild.Cheer(_view.data.playerId);
            while (this.guild.waiting) yield return null;

            // 成功時
            if (this.guild.state == (int)GuildConst.STATE.SUCCESS)
            {
                // Data is refreshed before the popup so the remaining count is current. With 2
                // cheers sent, the popup shows 5 - 2 = 3 remaining.
                this.guild.UpdateData();
                while (this.guild.waiting) yield return null;

                // メッセージ
                MessageCheerPopup popup = MessageCheerPopup.Show(650f, 350f);
                popup.SetContents(_view.data.name, 5 - this.guild.playerGuild.cheerSendMembers.Count);
                popup.transform.SetParent(this.transform.parent, false);
            }
            else if (this.guild.state == (int)GuildConst.STATE.ERROR_GUILD_ALREADY_CHEERED)
            {
				MessageBox.Show(I18n.Instance.t("message_cannot_cheer", "guild"));
            }
            // 既に対象者に応援していた場合
            else if (this.guild.state == (int)GuildConst.STATE.ERROR_GUILD_CHEER_ALREADY_CHEERED) {
				MessageBox.Show(I18n.Instance.t("message_already_cheered", "guild"));
            }

            // The member rows are refreshed in every outcome, so already-cheered flags match the
            // server.
            this.memberListGenerator.UpdateData(this.guild.playerGuild.GetMembers());

            LoadingManager.Instance.HideLoading();
        }

        private void SetCurrentOrderText()
        {
            // Exactly one sort arrow is shown, chosen from the generator's current order.
            bool isOrderAsc = this.memberListGenerator.order == GuildMembersListGenerator.Order.ASC;
            this.goSortAsc.SetActive(isOrderAsc);
            this.goSortDesc.SetActive(!isOrderAsc);

            // ソート順
            string text = string.Empty;
            // A field not listed here leaves the sort label empty.
            switch (this.memberListGenerator.orderField)
            {
                case GuildMembersListGenerator.OrderField.TOTAL_POWER:
                    text = I18n.Instance.t("total_power", string.Empty);
                    break;
                case GuildMembersListGenerator.OrderField.ROLE:
                    text = I18n.Instance.t("role", string.Empty);
                    break;
                case GuildMembersListGenerator.OrderField.TODAY_EXP:
                    text = I18n.Instance.t("todays_exp", string.Empty);
                    break;
                case GuildMembersListGenerator.OrderField.LOGIN_AT:
                    text = I18n.Instance.t("order_login", string.Empty);
                    break;
            }
            this.textSort.text = text;
        }
    }
}
