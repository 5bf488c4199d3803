/*
 * Builds the guild-creation form and sends the create request. Initialize shows localized labels
 * for the four setting enums at their current values, places the default emblem, fills in a
 * templated default name and registers this object's packet handlers. It also gives itself to the
 * scene manager as a disposable. The name is edited in an input field that replaces the label, and
 * the four settings and the emblem come back from popups through the Set* callbacks. CreateGuild
 * validates the label text, asks for confirmation when the player has enroll guilds, and sends
 * packet 1904. ReceiveCreateGuild handles the reply, and Dispose removes the handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Saga
{
    public class GuildGenerateUIView : MonoBehaviour, IDisposable
    {
        /// <summary>デフォルトのエンブレム.</summary>
        private const int DEFAULT_EMBLEM_EQUIPMENT = 0;
        private const int DEFAULT_EMBLEM_SKILL = 0;

        [SerializeField]
        private GuildMain main;

        /// <summary>エンブレムTransform.</summary>
        [SerializeField]
        private Transform trnEmblem;

        /// <summary>ギルド名.</summary>
        [SerializeField]
        private Text textGuildName;

        [SerializeField]
        private Text textActivity;

        [SerializeField]
        private Text textChat;

        [SerializeField]
        private Text textPlayPeak;

        [SerializeField]
        private Text textJoinRule;

        [SerializeField]
        private InputField inputField;

        /// <summary>
        /// Together with skillId, this is the emblem sent in the request, and SetEmblem keeps both
        /// in step with the icon under trnEmblem.
        /// </summary>
        private int equipmentId = 0;
        private int skillId = 0;

        /// <summary>
        /// These four fields start at the enum's zero value, and Initialize labels them with
        /// whatever they hold.
        /// </summary>
        private GuildConst.ACTIVITY activity;
        private GuildConst.PLAY_PEAK playPeak;
        private GuildConst.CHAT chat;
        private GuildConst.JOIN_RULE joinRule;

        private SessionBase.EventHandler packetDispatchHandler;

        public void Initialize()
        {
            textActivity.text = I18n.Instance.t(String.Format("guild_activity_{0:D2}", (int)activity), "guild");
            textPlayPeak.text = I18n.Instance.t(String.Format("guild_play_peak_{0:D2}", (int)playPeak), "guild");
            textChat.text = I18n.Instance.t(String.Format("guild_chat_{0:D2}", (int)chat), "guild");
            textJoinRule.text = I18n.Instance.t(String.Format("guild_join_rule_{0:D2}", (int)joinRule), "guild");

            equipmentId = DEFAULT_EMBLEM_EQUIPMENT;
            skillId = DEFAULT_EMBLEM_SKILL;
            GuildIcon _guildIcon = GuildHelper.CreateIcon(DEFAULT_EMBLEM_EQUIPMENT, DEFAULT_EMBLEM_SKILL);
            _guildIcon.transform.SetParent(trnEmblem, false);

            textGuildName.text = String.Format(I18n.Instance.t("guild_name_default", "guild"), GameManager.GetPlayer().name);

            inputField.gameObject.SetActive(false);

            // The handler is created and registered once, so calling Initialize again does not
            // register a second copy.
            if (packetDispatchHandler == null)
            {
                packetDispatchHandler = Network.Instance.GetPacketHandler(this);
                Network.Instance.RegisterPacketHandler(packetDispatchHandler);
            }

            // Registered with the scene manager so that Dispose can unregister the packet handler.
            SceneManager.Instance.SetDisposable(this);
        }

        public void EditGuildName()
        {
            SoundPlayer.Instance.PlayButtonOK();

            inputField.gameObject.SetActive(true);
            textGuildName.gameObject.SetActive(false);
            // A synthetic pointer click puts the field in its editing state, then the current
            // label text is copied in as the starting value.
            inputField.OnPointerClick(new PointerEventData(EventSystem.current));
            inputField.text = textGuildName.text;
        }

        public void CancelEditGuildName()
        {
            inputField.gameObject.SetActive(false);
            textGuildName.gameObject.SetActive(true);
        }

        public void ChangeGuildName()
        {
            CancelEditGuildName();

            // If the check fails, the label keeps its previous name, and the rejected text is not
            // applied.
            if (!Utility.CheckCharacters(inputField.text, GuildConst.GUILD_NAME_MAX))
            {
                MessageBox.Show(String.Format(I18n.Instance.t("error_character_limit_over_with_num", "error"), GuildConst.GUILD_NAME_MAX));
                return;
            }

            textGuildName.text = inputField.text;
        }

        #region ギルド作成

        public void CreateGuild()
        {
            SoundPlayer.Instance.PlayButtonOK();

            // The check runs on the label text, which is the name the request sends.
            if (!Utility.CheckCharacters(textGuildName.text, GuildConst.GUILD_NAME_MAX))
            {
                MessageBox.Show(String.Format(I18n.Instance.t("error_character_limit_over_with_num", "error"), GuildConst.GUILD_NAME_MAX));
                return;
            }

            // Enrollギルド所属中なら確認メッセージを出す
            if (main.enrollGuildIds.Count > 0)
            {
                RecommendPopup popup = RecommendPopup.Show(600, 350);
                popup.SetContents(RecommendPopup.Type.GUILD_CONFIRM_CREATE_GUILD_WITH_CANCEL, null);
                popup.SetTransformParent(transform);
                popup.SetOnOKAction(() =>
                {
                    SendCreateRequest();
                });
            }
            else
            {
                SendCreateRequest();
            }
        }

        private void SendCreateRequest()
        {
           // The loading overlay stays until ReceiveCreateGuild hides it.
           LoadingManager.Instance.ShowLoading();

            // The intro is sent empty, and the enums are sent as their int values under the cfg_
            // keys.
            Network.Instance.GameServer.Send2(PacketMessage.Create(1904, new Dictionary<String, object>()
                {
                    {"name", textGuildName.text},
                    {"intro", string.Empty},
                    {"emblem_equipment_id", equipmentId},
                    {"emblem_skill_id", skillId},
                    {"cfg_activity", (int)activity},
                    {"cfg_play_peak", (int)playPeak},
                    {"cfg_chat", (int)chat},
                    {"cfg_join_rule", (int)joinRule},
                })
            );
        }

        /// <summary>
        /// The PacketDispatch attribute ties this method to replies for packet 1904, through the
        /// handler registered in Initialize.
        /// </summary>
        [PacketDispatch(1904)]
        public PacketResult ReceiveCreateGuild(IMessage _msg)
        {
            if (_msg.IsStateOK)
            {
                RecommendPopup popup = RecommendPopup.Show(600, 350);
                popup.SetContents(RecommendPopup.Type.GUILD_CREATE, null);
                popup.SetTransformParent(transform);
                popup.SetOnOKAction(() =>
                {
                    // After success, the main screen reinitializes with null once the player
                    // confirms the popup.
                    main.Initialize(null);
                });
            }
            else
            {
                // Each group of state codes maps to one message: 1916, 1920 and 1923 show the
                // invalid-length message; 1917, 1921 and 1924 the invalid-character message; 1918,
                // 1922 and 1925 the NG-word message; 1919 the spaces-only message. Any other code
                // is shown in the update_error template.
                switch (_msg.StateCode)
                {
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
                        MessageBox.Show(String.Format(I18n.Instance.t("update_error"), _msg.StateCode));
                        break;
                }
            }

            // Runs on both success and failure, which closes the overlay opened by
            // SendCreateRequest.
            LoadingManager.Instance.HideLoading();

            // SUCCESS is returned even for error states, because each one has already been shown
            // to the player.
            return PacketResult.SUCCESS;
        }

        #endregion

        public void ShowEmblemPopup()
        {
            SoundPlayer.Instance.PlayButtonOK();

            // The popup opens with the current emblem ids, and the chosen icon comes back through
            // SetEmblem.
            GuildEmblemEditorPopup popup = GuildEmblemEditorPopup.Show(equipmentId, skillId, transform.parent, SetEmblem);
            
        }

        public void ShowActivityPopup()
        {
            SoundPlayer.Instance.PlayButtonOK();

            // Each settings popup gets its type, a callback and the current value, and it is
            // parented beside this view under the same parent.
            GuildSettingParamPopup popup = GuildSettingParamPopup.Show();
            popup.SetContents(GuildSettingParamUIView.TYPE.ACTIVITY, SetActivity, (int)activity);
            popup.transform.SetParent(transform.parent, false);
        }

        public void ShowChatPopup()
        {
            SoundPlayer.Instance.PlayButtonOK();

            GuildSettingParamPopup popup = GuildSettingParamPopup.Show();
            popup.SetContents(GuildSettingParamUIView.TYPE.CHAT, SetChat, (int)chat);
            popup.transform.SetParent(transform.parent, false);
        }

        public void ShowPlayPeakPopup()
        {
            SoundPlayer.Instance.PlayButtonOK();

            GuildSettingParamPopup popup = GuildSettingParamPopup.Show();
            popup.SetContents(GuildSettingParamUIView.TYPE.PLAY_PEAK, SetPlayPeak, (int)playPeak);
            popup.transform.SetParent(transform.parent, false);
        }

        public void ShowJoinRulePopup()
        {
            SoundPlayer.Instance.PlayButtonOK();

            GuildSettingParamPopup popup = GuildSettingParamPopup.Show();
            popup.SetContents(GuildSettingParamUIView.TYPE.JOIN_RULE, SetJoinRule, (int)joinRule);
            popup.transform.SetParent(transform.parent, false);
        }

        public void SetActivity(int _num, String _string)
        {
            // The popup's index is cast straight to the enum, and its display string becomes the
            // label, so the label and the value come from the same choice.
            activity = (GuildConst.ACTIVITY)_num;
            textActivity.text = _string;
        }

        public void SetPlayPeak(int _num, String _string)
        {
            playPeak = (GuildConst.PLAY_PEAK)_num;
            textPlayPeak.text = _string;
        }

        public void SetChat(int _num, String _string)
        {
            chat = (GuildConst.CHAT)_num;
            textChat.text = _string;
        }

        public void SetJoinRule(int _num, String _string)
        {
            joinRule = (GuildConst.JOIN_RULE)_num;
            textJoinRule.text = _string;
        }

        public void SetEmblem(GuildIcon _guildIcon)
        {
            // Only the ids are taken from the passed icon; a new icon is built from them, and the
            // passed one is left where it is.
            equipmentId = _guildIcon.equipmentId.ToInt();
            skillId = _guildIcon.skillId.ToInt();

            foreach (Transform _t in trnEmblem)
            {
                Destroy(_t.gameObject);
            }

            _guildIcon = GuildHelper.CreateIcon(equipmentId, skillId);
            _guildIcon.transform.SetParent(trnEmblem, false);
        }

        public void Dispose()
        {
            // Removes the handler registered in Initialize, so replies to packet 1904 no longer
            // reach this object.
            Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
        }
    }
}
