/*
 * Fills the guild detail screen from a GuildData snapshot: the name, level, id, member count,
 * localized setting labels, emblem, experience gauge and best ranking. The player's role, read
 * from the current guild, decides whether the leave button shows, and whether OnLeaveGuild leaves
 * at once or shows an explanatory popup. OnCopy puts the guild id on the clipboard through an
 * Android Java helper and then shows a "copied" message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class GuildDetailUIView : MonoBehaviour
    {
        [SerializeField]
        private GuildMain main;

        /// <summary>ギルド名.</summary>
        [SerializeField]
        private Text textGuildName;

        /// <summary>ギルドレベル.</summary>
        [SerializeField]
        private Text textGuildLevel;

        /// <summary>次のレベルに上がるまでの経験値.</summary>
        [SerializeField]
        private Text textNextGuildLevel;

        [SerializeField]
        private Text textGuildId;

        [SerializeField]
        private Text textNum;

        [SerializeField]
        private Text textActivity;

        [SerializeField]
        private Text textChat;

        [SerializeField]
        private Text textPlayPeak;

        [SerializeField]
        private Text textJoinRule;

        [SerializeField]
        private Text textActiveRanking;

        [SerializeField]
        private Text textBattleRanking;

        [SerializeField]
        private Text textIntroduction;

        [SerializeField]
        private GameObject goExpGauge;

        /// <summary>エンブレムTransform.</summary>
        [SerializeField]
        private Transform trnGuildIcon;

        [SerializeField]
        private ToggleDisableButton tdLeftButton;

        private GuildData data;
        private Guild guild;

        public void Initialize(GuildData _data)
        {
            data = _data;
            // The guild is stored even when data is null, because OnLeaveGuild reads the player's
            // role from it.
            guild = GameManager.GetGuild();

            if (data != null)
            {
                // Text設定
                textGuildName.text = data.name;
                textGuildLevel.text = String.Format(I18n.Instance.t("guild_level_with_num"), data.level);
                textGuildId.text = data.guildId.ToString();
                textNum.text = data.cntMembers + "/" + data.maxMembers;
                // The setting enums become two-digit key suffixes; for example, activity value 3
                // gives the key "guild_activity_03".
                textActivity.text = I18n.Instance.t(String.Format("guild_activity_{0:D2}", (int)data.cfgActivity), "guild");
                textPlayPeak.text = I18n.Instance.t(String.Format("guild_play_peak_{0:D2}", (int)data.cfgPlayPeak), "guild");
                textChat.text = I18n.Instance.t(String.Format("guild_chat_{0:D2}", (int)data.cfgChat), "guild");
                textJoinRule.text = I18n.Instance.t(String.Format("guild_join_rule_{0:D2}", (int)data.cfgJoinRule), "guild");
                textIntroduction.text = data.intro;

                // エンブレムの生成
                foreach (Transform _t in trnGuildIcon)
                {
                    // Unity's Destroy takes effect at the end of the frame, so the old icons are
                    // removed only after the new one is parented.
                    Destroy(_t.gameObject);
                }
                GuildIcon _guildIcon = GuildHelper.CreateIcon(data);
                _guildIcon.transform.SetParent(trnGuildIcon, false);

                // Only the guild master's view hides this button.
                tdLeftButton.SetActive(guild.playerRole != GuildConst.ROLE.MASTER);

                // 経験値ゲージ
                int _displayNextExp = data.displayNextExp;
                int _displayExp = data.displayExp;
                // When the next threshold is 0 or already reached, the text is empty and the gauge
                // is full. Example: next 200 and current 50 show 150 remaining and a gauge x-scale
                // of 0.25, and a negative current value draws an empty gauge.
                textNextGuildLevel.text = (_displayNextExp == 0 || _displayNextExp == _displayExp) ? string.Empty : String.Format(I18n.Instance.t("remain_exp_to_next_guild_level", "guild"), (_displayNextExp - _displayExp));
                goExpGauge.transform.localScale = new Vector2((_displayNextExp == 0 || _displayNextExp == _displayExp) ? 1f : (float)(_displayExp < 0 ? 0 : _displayExp) / _displayNextExp, goExpGauge.transform.localScale.y);

                // ギルド順位
                string _bestRankingStr = string.Empty;
                // Ranking text in priority order: the "aggregating" message while ranking is being
                // tallied, a dash when the best ranking is 0, otherwise the number in the place
                // template.
                if (data.isAggregatingRanking)
                {
                    _bestRankingStr = I18n.Instance.t("aggregating_ranking", "guild");
                }
                else if (data.bestRanking == 0)
                {
                    _bestRankingStr = string.Format(I18n.Instance.t("place"), "-");
                }
                else
                {
                    _bestRankingStr = string.Format(I18n.Instance.t("place"), data.bestRanking);
                }
                textActiveRanking.text = _bestRankingStr;
            }
        }

        public void OnLeaveGuild()
        {
            SoundPlayer.Instance.PlayButtonOK();

            // A master does not leave from here; a popup of type GUILD_LEFT_FOR_MASTER is shown
            // under the main view instead.
            if(guild.playerRole == GuildConst.ROLE.MASTER)
            {
                RecommendPopup popup = RecommendPopup.Show(750, 350);
                popup.SetContents(RecommendPopup.Type.GUILD_LEFT_FOR_MASTER, null);
                popup.SetTransformParent(main.transform);
            }
            else
            {
                main.LeaveGuild();
            }
        }

        public void OnCopy()
        {
            SoundPlayer.Instance.PlayButtonOK();

            // Any exception from the native call is swallowed, and the "copied" message below
            // shows whether or not the copy worked.
            try
            {
                using (AndroidJavaObject helper = new AndroidJavaObject("jp.co.atm.vcon.NativeHelper"))
                {
                    helper.CallStatic("SetClipBoard", new object[] { data.guildId.ToString() });
                }
            }
            catch (Exception)
            {
            }

            MessageBox.Show(I18n.Instance.t("message_copied"));
        }
    }
}
