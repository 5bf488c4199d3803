/*
 * Drives the guild management screen. It fills text labels and an emblem from a GuildData record,
 * switches between a settings pane and a join-request pane, and turns button presses into requests
 * on the Guild object from GameManager. Every edit goes through UpdateGuildData, whose coroutine
 * sends the change, waits while guild.waiting is true, reports any error code and then calls
 * Initialize again so the screen shows guild.playerGuild. Join requests are fetched with
 * GetEnrollList and drawn by ShowJoinRequest, which also hides the loading indicator shown before
 * each fetch. CheckEnableChange lets only the guild master edit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using WebSocketSharp;

namespace Saga
{
    public class GuildManageUIView : MonoBehaviour
    {
        [SerializeField]
        private GuildMain main;

        // エンブレムを表示しているTransform
        [SerializeField]
        private Transform trnEmblem;

        // 各セッティングを確認する画面
        [SerializeField]
        private GameObject goSetting;

        // 参加リクエストを管理する画面
        [SerializeField]
        private GameObject goJoinRequest;
        [SerializeField]
        private GameObject goNoJoinRequest;

        // ボタン用のOFFグラフィック
        [SerializeField]
        private GameObject goBtnSettingOff;
        [SerializeField]
        private GameObject goBtnJoinRequestOff;

        // 各表示するText
        [SerializeField]
        private Text textActivity;
        [SerializeField]
        private Text textChat;
        [SerializeField]
        private Text textPlayPeak;
        [SerializeField]
        private Text textJoinRule;
        [SerializeField]
        private Text textGuildName;
        [SerializeField]
        private InputField inputFieldForGuildName;
        [SerializeField]
        private Text textIntroduction;
        [SerializeField]
        private InputField inputFieldForIntroduction;
        [SerializeField]
        private Text textStrategy;
        [SerializeField]
        private InputField inputFieldForStrategy;

        // 参加リクエストで申請者を表示するList
        [SerializeField]
        private GuildMembersListGenerator generator;

        // ギルド通知バッジ
        [SerializeField]
        private GameObject goGuildNotifyBadge;

        // DBから持ってきたギルドのデータ
        private Guild guild;
        private GuildData data;
        //初めてかどうか
        private bool initialized = false;

        // ギルドデータから持ってくる情報
        private int equipmentId;
        /// <summary>
        /// These working copies of the emblem ids and the four settings are what the editor popups
        /// open with and what the Set methods change before sending. Initialize refreshes the four
        /// settings on every call, but refreshes the emblem ids only when it rebuilds the emblem.
        /// </summary>
        private int skillId;
        private GuildConst.ACTIVITY activity;
        private GuildConst.PLAY_PEAK playPeak;
        private GuildConst.CHAT chat;
        private GuildConst.JOIN_RULE joinRule;

        /// <summary>
        /// Fills every label from _data, using each setting's numeric value padded to two digits as
        /// the translation key. For example, an activity of 3 looks up guild_activity_03 in the
        /// guild table. With _isEmblemReload false, as UpdateGuildDataCoroutine passes, the emblem
        /// objects and ids are left untouched, so ids already changed by SetEmblem survive the
        /// refresh.
        /// </summary>
        public void Initialize(GuildData _data, bool _isEmblemReload = true)
        {
            // 各表示面の初期化
            data = _data;
            guild = GameManager.GetGuild();

            textGuildName.text = data.name;
            textActivity.text = I18n.Instance.t(string.Format("guild_activity_{0:D2}", (int)data.cfgActivity), "guild");
            textPlayPeak.text = I18n.Instance.t(string.Format("guild_play_peak_{0:D2}", (int)data.cfgPlayPeak), "guild");
            textChat.text = I18n.Instance.t(string.Format("guild_chat_{0:D2}", (int)data.cfgChat), "guild");
            textJoinRule.text = I18n.Instance.t(string.Format("guild_join_rule_{0:D2}", (int)data.cfgJoinRule), "guild");
            textIntroduction.text = data.intro;
            textStrategy.text = data.strategy;
            activity = data.cfgActivity;
            playPeak = data.cfgPlayPeak;
            chat = data.cfgChat;
            joinRule = data.cfgJoinRule;

            // エンブレムの再生成
            if (_isEmblemReload)
            {
                // Unity defers Destroy to the end of the frame, so removing children during this
                // loop does not disturb the enumeration. The new icon is parented after the loop,
                // so it is not among the children removed.
                foreach (Transform n in trnEmblem)
                {
                    GameObject.Destroy(n.gameObject);
                }

                var emblem = GuildHelper.CreateIcon(data);
                emblem.transform.SetParent(trnEmblem, false);
                equipmentId = data.emblemEquipmentId;
                skillId = data.emblemSkillId;
            }

            // Everything is hidden first so that OnSetting, which returns early when goSetting is
            // already active, always runs and leaves the screen on the settings pane.
            goSetting.SetActive(false);
            goJoinRequest.SetActive(false);
            goNoJoinRequest.SetActive(false);
            goBtnSettingOff.SetActive(false);
            goBtnJoinRequestOff.SetActive(false);

            // Subscribing only on the first call stops OnDenial and OnApproval from being attached
            // again each time Initialize reruns after an update. Without this check, each tap
            // would open one confirmation popup per extra subscription.
            if (!initialized)
            {
                generator.onClickDenial += OnDenial;
                generator.onClickApproval += OnApproval;
            }

            OnSetting();

            // ギルド通知バッジの制御
            if (goGuildNotifyBadge != null)
            {
                // The badge appears only for a master or sub-master while guild.enrollNum is above
                // zero. A plain member sees no badge even when enrollNum is 4.
                bool visible = false;
                switch (guild.playerRole)
                {
                    case GuildConst.ROLE.MASTER:
                    case GuildConst.ROLE.SUB_MASTER:
                        visible = guild.enrollNum > 0;
                        break;
                }

                goGuildNotifyBadge.SetActive(visible);
            }

            initialized = true;
        }

        /// <summary>
        /// Switches to the settings pane and shows the join-request tab's off graphic. The early
        /// return when the pane is already visible keeps repeated taps on the active tab from
        /// playing the sound again.
        /// </summary>
        public void OnSetting()
        {
            // ギルド設定
            if (goSetting.activeSelf)
            {
                return;
            }
            SoundPlayer.Instance.PlayButtonOK();
            goSetting.SetActive(true);
            goJoinRequest.SetActive(false);
            goNoJoinRequest.SetActive(false);
            goBtnSettingOff.SetActive(false);
            goBtnJoinRequestOff.SetActive(true);
        }

        /// <summary>
        /// Does not switch panes itself. It shows the loading indicator and requests the list,
        /// leaving the pane change and the hiding of the indicator to ShowJoinRequest, which is
        /// passed as the callback.
        /// </summary>
        public void OnJoinRequest()
        {
            // 申請者リスト
            if (goJoinRequest.activeSelf)
            {
                return;
            }
            SoundPlayer.Instance.PlayButtonOK();
            LoadingManager loadingManager = LoadingManager.Instance;
            loadingManager.ShowLoading(1f);
            guild.GetEnrollList(ShowJoinRequest);
        }

        /// <summary>
        /// Callback for every enrollment fetch, including the refetches after a denial or approval.
        /// An empty list shows goNoJoinRequest and skips the generator. The badge is recomputed
        /// here so it follows the current enrollNum after those actions, and this is where the
        /// loading indicator from before the fetch is hidden.
        /// </summary>
        public void ShowJoinRequest(List<GuildMember> _members)
        {
            bool hasMembers = _members.Count > 0;
            goSetting.SetActive(false);
            goJoinRequest.SetActive(hasMembers);
            goNoJoinRequest.SetActive(!hasMembers);
            goBtnSettingOff.SetActive(true);
            goBtnJoinRequestOff.SetActive(false);

            if (hasMembers)
            {
                generator.Initialize(_members);
                generator.Generate();
            }

            // ギルド通知バッジの制御
            if (goGuildNotifyBadge != null)
            {
                bool visible = false;
                switch (guild.playerRole)
                {
                    case GuildConst.ROLE.MASTER:
                    case GuildConst.ROLE.SUB_MASTER:
                        visible = guild.enrollNum > 0;
                        break;
                }

                goGuildNotifyBadge.SetActive(visible);
            }

            LoadingManager loadingManager = LoadingManager.Instance;
            loadingManager.HideLoading();
        }

        /// <summary>
        /// Handler for the generator's denial event, attached in Initialize. Nothing is sent until
        /// the player confirms the popup that names the applicant. The popup is parented under
        /// main's transform.
        /// </summary>
        public void OnDenial(GuildMemberUIView _view)
        {
            // 加入申請リストからリクエストしてきた人を削除する
            SoundPlayer.Instance.PlayButtonOK();

            var popup = RecommendPopup.Show(600, 350);

            popup.SetContents(RecommendPopup.Type.GUILD_CANCEL_ENROLL_PLAYER, new Dictionary<string, object>(){
                {"name", _view.data.name}
            });
            popup.SetTransformParent(main.transform);
            popup.SetOnOKAction(() =>
            {
                StartCoroutine(DenialCoroutine(_view));
            });
        }

        /// <summary>
        /// Sends the cancel request, waits one frame at a time while guild.waiting is true, then
        /// refetches the list. The loading indicator shown here is not hidden in this coroutine;
        /// ShowJoinRequest hides it when the refetched list arrives.
        /// </summary>
        private IEnumerator DenialCoroutine(GuildMemberUIView _view)
        {
            LoadingManager.Instance.ShowLoading(1f);

            guild.CancelEnrollWithPlayerId(_view.data.playerId);
            while (guild.waiting)
            {
                yield return null;
            }

            // リストを再生成して更新する
            guild.GetEnrollList(ShowJoinRequest);
        }

        // 加入申請リストから承認した人を加入申請リストを削除して、モードをメンバーにする
        public void OnApproval(GuildMemberUIView _view)
        {
            SoundPlayer.Instance.PlayButtonOK();

            var popup = RecommendPopup.Show(600, 350);

            popup.SetContents(RecommendPopup.Type.GUILD_APPROVE_ENROLL, new Dictionary<string, object>(){
                {"name", _view.data.name}
            });
            popup.SetTransformParent(main.transform);
            // As with denial, the approval request is sent only from the popup's OK action.
            popup.SetOnOKAction(() =>
            {
                StartCoroutine(ApprovalCoroutine(_view));
            });
        }

        /// <summary>
        /// After the approve request finishes, guild.state chooses the popup: 1 shows the approved
        /// notice and 1904 shows the member-cap notice. Any other state shows nothing here. In
        /// every case the list is refetched, so the rows are rebuilt from the server's current
        /// list.
        /// </summary>
        private IEnumerator ApprovalCoroutine(GuildMemberUIView _view)
        {
            LoadingManager.Instance.ShowLoading(1f);

            guild.ApproveEnroll(_view.data.playerId);
            while (guild.waiting)
            {
                yield return null;
            }

            RecommendPopup popup = null;
            switch (guild.state)
            {
                case 1:
                    // 通ったとき
                    popup = RecommendPopup.Show(600, 350);
                    popup.SetContents(RecommendPopup.Type.GUILD_APPROVED_ENROLL);
                    popup.SetTransformParent(main.transform);
                    break;
                case 1904:
                    // メンバーが上限を超えていたとき
                    popup = RecommendPopup.Show(600, 350);
                    popup.SetContents(RecommendPopup.Type.GUILD_CANNOT_JOIN_WITH_MAX);
                    popup.SetTransformParent(main.transform);
                    break;
            }

            // リストを再生成して更新する
            guild.GetEnrollList(ShowJoinRequest);
        }

        /// <summary>
        /// The master goes ahead only after two confirmations in a row. The second popup is created
        /// inside the first one's OK action, so the request is sent only if both are confirmed.
        /// Other roles hear the cancel sound and get a popup saying only the master can disband the
        /// guild.
        /// </summary>
        public void OnBreakUp()
        {
            if (guild.playerRole == GuildConst.ROLE.MASTER)
            {
                SoundPlayer.Instance.PlayButtonOK();

                // ギルドを解散する
                var popup = RecommendPopup.Show(750, 350);

                popup.SetContents(RecommendPopup.Type.GUILD_CONFIRM_BREAK_UP);
                popup.SetTransformParent(main.transform);
                popup.SetOnOKAction(() =>
                {
                    var popupAgain = RecommendPopup.Show(750, 350);

                    popupAgain.SetContents(RecommendPopup.Type.GUILD_CONFIRM_BREAK_UP_AGAIN);
                    popupAgain.SetTransformParent(main.transform);
                    popupAgain.SetOnOKAction(() =>
                    {
                        StartCoroutine(BreakUpCoroutine());
                    });
                });
            }
            else
            {
                SoundPlayer.Instance.PlayButtonCancel();

                // ギルドを解散できるのはギルドマスターだけというPopup
                var popup = RecommendPopup.Show(750, 350);
                popup.SetContents(RecommendPopup.Type.GUILD_BREAK_UP_ONLY_MASTER);
                popup.SetTransformParent(main.transform);
            }
        }

        /// <summary>
        /// After the disband request finishes, the OK action on the notice calls main.Initialize to
        /// rebuild the guild screen. This coroutine hides the loading indicator itself, because no
        /// list fetch follows.
        /// </summary>
        private IEnumerator BreakUpCoroutine()
        {
            LoadingManager.Instance.ShowLoading(1f);

            guild.BreakUp();
            while (guild.waiting)
            {
                yield return null;
            }

            // ギルド解散のお知らせ
            var popupAgain = RecommendPopup.Show(600, 350);

            popupAgain.SetContents(RecommendPopup.Type.GUILD_BREAK_UP);
            popupAgain.SetTransformParent(main.transform);
            popupAgain.SetOnOKAction(() =>
            {
                main.Initialize();
            });

            LoadingManager loadingManager = LoadingManager.Instance;
            loadingManager.HideLoading();
        }

        /// <summary>
        /// Opens the emblem editor on the current working ids, parented to this view's parent.
        /// SetEmblem is the callback that receives the chosen icon.
        /// </summary>
        public void ShowEmblemPopup()
        {
            // エンブレムを編集し、変更をEmblemEquipmentIdに渡す
            if (!CheckEnableChange())
            {
                return;
            }

            SoundPlayer.Instance.PlayButtonOK();

            var popup = GuildEmblemEditorPopup.Show(equipmentId, skillId, transform.parent, SetEmblem);
        }

        /// <summary>
        /// The four Show methods share one pattern: check permission, open a 900 by 300 parameter
        /// popup for one setting type, and pass it the matching Set method and the current value
        /// cast to int. The popup is then parented to this view's parent.
        /// </summary>
        public void ShowActivityPopup()
        {
            if (!CheckEnableChange())
            {
                return;
            }

            SoundPlayer.Instance.PlayButtonOK();

            var popup = GuildSettingParamPopup.Show(900, 300);

            popup.SetContents(GuildSettingParamUIView.TYPE.ACTIVITY, SetActivity, (int)activity);
            popup.transform.SetParent(transform.parent, false);
        }

        public void ShowChatPopup()
        {
            if (!CheckEnableChange())
            {
                return;
            }

            SoundPlayer.Instance.PlayButtonOK();

            var popup = GuildSettingParamPopup.Show(900, 300);

            popup.SetContents(GuildSettingParamUIView.TYPE.CHAT, SetChat, (int)chat);
            popup.transform.SetParent(transform.parent, false);
        }

        public void ShowPlayPeakPopup()
        {
            if (!CheckEnableChange())
            {
                return;
            }

            SoundPlayer.Instance.PlayButtonOK();

            var popup = GuildSettingParamPopup.Show(900, 300);

            popup.SetContents(GuildSettingParamUIView.TYPE.PLAY_PEAK, SetPlayPeak, (int)playPeak);
            popup.transform.SetParent(transform.parent, false);
        }

        public void ShowJoinRulePopup()
        {
            if (!CheckEnableChange())
            {
                return;
            }

            SoundPlayer.Instance.PlayButtonOK();

            var popup = GuildSettingParamPopup.Show(900, 300);

            popup.SetContents(GuildSettingParamUIView.TYPE.JOIN_RULE, SetJoinRule, (int)joinRule);
            popup.transform.SetParent(transform.parent, false);
        }

        /// <summary>
        /// Callback from the parameter popup with the chosen value and its display label. The label
        /// is written at once and the value is sent. Whatever the result, Initialize at the end of
        /// UpdateGuildDataCoroutine rewrites the label from guild.playerGuild.
        /// </summary>
        public void SetActivity(int _num, string _string)
        {
            if (!CheckEnableChange())
            {
                return;
            }

            activity = (GuildConst.ACTIVITY)_num;
            textActivity.text = _string;
            UpdateGuildData(new Dictionary<string, object> {
                {"cfg_activity",  (int)activity }
            });
        }

        public void SetPlayPeak(int _num, string _string)
        {
            if (!CheckEnableChange())
            {
                return;
            }

            playPeak = (GuildConst.PLAY_PEAK)_num;
            textPlayPeak.text = _string;

            UpdateGuildData(new Dictionary<string, object> {
                {"cfg_play_peak",  (int)playPeak }
            });
        }

        public void SetChat(int _num, string _string)
        {
            if (!CheckEnableChange())
            {
                return;
            }

            chat = (GuildConst.CHAT)_num;
            textChat.text = _string;

            UpdateGuildData(new Dictionary<string, object> {
                {"cfg_chat",  (int)chat }
            });
        }

        /// <summary>
        /// Unlike the other settings, a join-rule change first opens a confirmation popup about
        /// deleting waiting players. joinRule, the label and the request are all applied only in
        /// its OK action, so nothing here changes them before the player confirms.
        /// </summary>
        public void SetJoinRule(int _num, string _string)
        {
            if (!CheckEnableChange())
            {
                return;
            }

            var popup = RecommendPopup.Show(600, 350);

            popup.SetContents(RecommendPopup.Type.GUILD_CONFIRM_DELETE_WAITING_PLAYER);
            popup.SetOnOKAction(() =>
            {
                joinRule = (GuildConst.JOIN_RULE)_num;
                textJoinRule.text = _string;
                UpdateGuildData(new Dictionary<string, object> {
                    {"cfg_join_rule",  (int)joinRule }
                });
            });
            popup.SetTransformParent(main.transform);
        }

        /// <summary>
        /// Callback from the emblem editor. When both ids match the working copies, nothing
        /// happens. Otherwise the ids are stored, the shown emblem is rebuilt from them before the
        /// server answers, and both ids are sent in one update.
        /// </summary>
        public void SetEmblem(GuildIcon _guildIcon)
        {
            if (!CheckEnableChange())
            {
                return;
            }

            // 違いを検出して、違う場合のみ更新処理を入れる
            if (equipmentId == _guildIcon.equipmentId && skillId == _guildIcon.skillId)
            {
                return;
            }

            equipmentId = _guildIcon.equipmentId.ToInt();
            skillId = _guildIcon.skillId.ToInt();

            foreach (Transform n in trnEmblem)
            {
                GameObject.Destroy(n.gameObject);
            }

            var emblem = GuildHelper.CreateIcon(equipmentId, skillId);
            emblem.transform.SetParent(trnEmblem, false);

            UpdateGuildData(new Dictionary<string, object> {
                {"emblem_equipment_id",  equipmentId },
                {"emblem_skill_id", skillId }
            });
        }

        // ギルドの名前を編集する
        public void EditGuildName()
        {
            if (!CheckEnableChange())
            {
                return;
            }

            SoundPlayer.Instance.PlayButtonOK();
            // Swaps the label for the input field and simulates a click through the current
            // EventSystem so the field takes focus. The field is then seeded with the current
            // name.
            inputFieldForGuildName.gameObject.SetActive(true);
            textGuildName.gameObject.SetActive(false);
            inputFieldForGuildName.OnPointerClick(new PointerEventData(EventSystem.current));
            inputFieldForGuildName.text = textGuildName.text;
        }

        /// <summary>
        /// Shows the label again and hides the field. FinishEditGuildName also ends with this call
        /// to leave edit mode.
        /// </summary>
        public void CancelEditGuildName()
        {
            inputFieldForGuildName.gameObject.SetActive(false);
            textGuildName.gameObject.SetActive(true);
        }

        // ギルド名の編集を確定する
        public void FinishEditGuildName()
        {
            // When the text fails the GUILD_NAME_MAX check, the field is reset to the current
            // name. The ChangeGuildName call below then finds no difference and sends nothing.
            if (!Utility.CheckCharacters(inputFieldForGuildName.text, GuildConst.GUILD_NAME_MAX))
            {
                MessageBox.Show(string.Format(I18n.Instance.t("error_character_limit_over_with_num", "error"), GuildConst.GUILD_NAME_MAX));
                inputFieldForGuildName.text = textGuildName.text;
            }

            ChangeGuildName(inputFieldForGuildName.text);
            CancelEditGuildName();
        }

        /// <summary>
        /// Sends only when the player may edit, the text is not empty and it differs from the
        /// label; otherwise the field is put back to the label. Clearing the name to an empty
        /// string therefore just restores the old name.
        /// </summary>
        private void ChangeGuildName(string _string)
        {
            if (CheckEnableChange() && _string != string.Empty && textGuildName.text != _string)
            {
                textGuildName.text = _string;
                UpdateGuildData(new Dictionary<string, object> {
                    {"name", _string}
                });
            }
            else
            {
                inputFieldForGuildName.text = textGuildName.text;
            }
        }

        public void EditIntroduction()
        {
            if (!CheckEnableChange())
            {
                return;
            }

            SoundPlayer.Instance.PlayButtonOK();
            inputFieldForIntroduction.gameObject.SetActive(true);
            textIntroduction.gameObject.SetActive(false);
            inputFieldForIntroduction.OnPointerClick(new PointerEventData(EventSystem.current));
            inputFieldForIntroduction.text = textIntroduction.text;
        }

        public void CancelEditIntroduction()
        {
            inputFieldForIntroduction.gameObject.SetActive(false);
            textIntroduction.gameObject.SetActive(true);
        }

        public void FinishEditIntroduction()
        {
            // Follows the same flow as the guild name, with INTRODUCTION_MAX as the limit.
            if (!Utility.CheckCharacters(inputFieldForIntroduction.text, GuildConst.INTRODUCTION_MAX))
            {
                MessageBox.Show(string.Format(I18n.Instance.t("error_character_limit_over_with_num", "error"), GuildConst.INTRODUCTION_MAX));
                inputFieldForIntroduction.text = textIntroduction.text;
            }

            ChangeIntroduction(inputFieldForIntroduction.text);
            CancelEditIntroduction();
        }

        /// <summary>
        /// Unlike ChangeGuildName, there is no empty-string test, so an emptied introduction that
        /// differs from the label is sent.
        /// </summary>
        private void ChangeIntroduction(string _string)
        {
            if (CheckEnableChange() && textIntroduction.text != _string)
            {
                textIntroduction.text = _string;
                UpdateGuildData(new Dictionary<string, object>
                {
                    {"intro", _string}
                });
            }
            else
            {
                inputFieldForIntroduction.text = textIntroduction.text;
            }
        }

        public void EditStrategy()
        {
            if (!CheckEnableChange())
            {
                return;
            }

            SoundPlayer.Instance.PlayButtonOK();
            inputFieldForStrategy.gameObject.SetActive(true);
            textStrategy.gameObject.SetActive(false);
            inputFieldForStrategy.OnPointerClick(new PointerEventData(EventSystem.current));
            inputFieldForStrategy.text = textStrategy.text;
        }

        public void CancelEditStrategy()
        {
            inputFieldForStrategy.gameObject.SetActive(false);
            textStrategy.gameObject.SetActive(true);
        }

        public void FinishEditStrategy()
        {
            // Follows the same flow again, with STRATEGY_MAX as the limit.
            if (!Utility.CheckCharacters(inputFieldForStrategy.text, GuildConst.STRATEGY_MAX))
            {
                MessageBox.Show(string.Format(I18n.Instance.t("error_character_limit_over_with_num", "error"), GuildConst.STRATEGY_MAX));
                inputFieldForStrategy.text = textStrategy.text;
            }

            ChangeStrategy(inputFieldForStrategy.text);
            CancelEditStrategy();
        }

        private void ChangeStrategy(string _string)
        {
            if (CheckEnableChange() && textStrategy.text != _string)
            {
                textStrategy.text = _string;
                UpdateGuildData(new Dictionary<string, object>
                {
                    {"strategy", _string}
                });
            }
            else
            {
                inputFieldForStrategy.text = textStrategy.text;
            }
        }

        // ギルドのデータを更新する
        public void UpdateGuildData(Dictionary<string, object> _datas)
        {
            if (!CheckEnableChange())
            {
                return;
            }

            // The keys in _datas are server field names such as cfg_activity or
            // emblem_equipment_id, and the dictionary is passed to GuildUpdate as is.
            StartCoroutine(UpdateGuildDataCoroutine(_datas));
        }

        /// <summary>
        /// Sends the update and waits on guild.waiting. State 1 triggers a refresh through
        /// UpdateData, which is awaited the same way. Each group of codes maps to one message
        /// (length, invalid character, banned word, spaces only), and any other state shows a
        /// network error that includes the number.
        /// </summary>
        private IEnumerator UpdateGuildDataCoroutine(Dictionary<string, object> _datas)
        {
            LoadingManager.Instance.ShowLoading(1f);

            guild.GuildUpdate(_datas);
            while (guild.waiting)
            {
                yield return null;
            }

            switch (guild.state)
            {
                case 1:
                    guild.UpdateData();
                    while (guild.waiting)
                    {
                        yield return null;
                    }
                    break;
                case 1916:
                case 1920:
                case 1923:
                    MessageBox.Show(I18n.Instance.t("error_invalid_length", "error"));
                    break;
                case 1917:
                case 1921:
                case 1924:
                    MessageBox.Show(I18n.Instance.t("error_invalid_character", "error"));
                    break;
                case 1918:
                case 1922:
                case 1925:
                    MessageBox.Show(I18n.Instance.t("error_ng_word", "error"));
                    break;
                case 1919:
                    MessageBox.Show(I18n.Instance.t("error_space_only", "error"));
                    break;
                default:
                    MessageBox.Show(string.Format(I18n.Instance.t("error_netowork_state", "error"), guild.state));
                    break;
            }

            // Runs in every branch, with the emblem left as is, so the labels are redrawn from
            // guild.playerGuild and the screen returns to the settings pane.
            Initialize(guild.playerGuild, false);

            LoadingManager loadingManager = LoadingManager.Instance;
            loadingManager.HideLoading();
        }

        // ギルド情報の編集権限を持っているか
        private bool CheckEnableChange()
        {
            // Only MASTER passes. A sub-master, who does see the notification badge, is refused
            // like any other role. Showing the refusal popup is a side effect of the check, so
            // each failed call opens one.
            if (guild.playerRole == GuildConst.ROLE.MASTER)
            {
                return true;
            }
            
            var popup = RecommendPopup.Show(750, 350);

            popup.SetContents(RecommendPopup.Type.GUILD_CHANGE_ONLY_MASTER);
            popup.SetTransformParent(main.transform);
            return false;
        }
    }
}
