/*
 * Renders one guild member as a row in a recycled scrolling list. UpdateItem maps a row index to a
 * member through the generator, and Initialize fills the avatar, labels, role badge and button
 * states from that member. Button presses are not handled here but forwarded to the generator.
 * Denial and approval pass the whole view, so a handler such as GuildManageUIView can read its
 * data.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Saga
{
    public class GuildMemberUIView : UIBehaviour, Saga.InfiniteScrolls.Item
    {
        [SerializeField]
        private GuildMembersListGenerator generator;

        // ギルドメンバーのアイコン
        [SerializeField]
        private Transform trnIcon;
        // ギルドの役職
        [SerializeField]
        private GuildRole role;

        // どういう情報を表示するのか
        [SerializeField]
        private Text txtName;
        [SerializeField]
        private Text txtTotalPower;
        [SerializeField]
        private Text txtExp;
        [SerializeField]
        private Text txtLevel;

        // 最終ログイン日時

        [SerializeField]
        private Text txtLastLoginAt;

        // 役職変更ボタン

        [SerializeField]
        private Button buttonRole;

        // 応援ボタン

        [SerializeField]
        private Button buttonCheer;

        [SerializeField]
        private GameObject goCheerDisable;

        [SerializeField]
        private Text textCheer;

        public GuildMember data;
        private Guild guild;
        private GameObject playerIcon;

        /// <summary>
        /// Called by the infinite scroll when this row object is reused for index _count.
        /// </summary>
        public void UpdateItem(int _count)
        {
            Initialize(generator.GetMember(_count));
        }

        public void Initialize(GuildMember _data)
        {
            data = _data;
            guild = GameManager.GetGuild();

            // The avatar is created once per row object and re-initialized on reuse, so scrolling
            // does not pile up icons. Both tap callbacks open the player's information.
            if (playerIcon == null)
            {
                var icon = AvatarHelper.CreateIcon(data.iconId, data.iconFrameId, data.playerId, _icon =>
                {
                    ShowPlayerInformation();
                }, _icon =>
                {
                    ShowPlayerInformation();
                });
                playerIcon = icon.gameObject;
            }
            else
            {
                var icon = playerIcon.GetComponent<AvatarIcon>();
                if (icon != null)
                {
                    icon.Initialize(data.iconId, data.iconFrameId, data.playerId);
                }
            }

            playerIcon.transform.SetParent(trnIcon, false);

            if (txtName != null)
            {
                txtName.text = data.name;
            }


            if (txtTotalPower != null)
            {
                txtTotalPower.text = data.totalPower.ToString();
            }

            if (txtExp != null)
            {
                txtExp.text = data.accExp3Days.ToString();
            }

            if (txtLastLoginAt != null)
            {
                txtLastLoginAt.text = I18n.Instance.t("last_play_time") + " " + data.lastPlayTime;
            }

            if (txtLevel != null)
            {
                txtLevel.text = string.Format(I18n.Instance.t("lv_with_param"), data.level);
            }

            if (role != null)
            {
                role.Initialize(data.role);
            }

            // ギルド役職変更ボタンの有効化
            if (buttonRole != null)
            {
                // A master can change anyone's role and a sub-master anyone's except the master's.
                // Every other role sees no button.
                bool enableChange = false;

                // マスターが操作する場合
                if (GameManager.GetGuild().playerRole == GuildConst.ROLE.MASTER)
                {
                    enableChange = true;
                }
                else if (GameManager.GetGuild().playerRole == GuildConst.ROLE.SUB_MASTER && data.role != GuildConst.ROLE.MASTER)
                {
                    enableChange = true;
                }

                buttonRole.gameObject.SetActive(enableChange);
            }

            // ギルド応援ボタンの有効化
            if (buttonCheer != null)
            {
                // 自分は応援できない
                buttonCheer.gameObject.SetActive(data.playerId != GameManager.GetPlayer().playerId);

                // 応援したか？
                if (data.isAlreadyCheered)
                {
                    textCheer.text = I18n.Instance.t("cheered", "guild");
                    goCheerDisable.SetActive(true);
                }
                else
                {
                    textCheer.text = I18n.Instance.t("cheer", "guild");
                    goCheerDisable.SetActive(false);
                }

                // 現状のスタミナが最大値になってしまったら強制disable化の判定
                if (GameManager.GetPlayer().stamina >= GameManager.GetPlayer().staminaMax
                    || (5 - guild.playerGuild.cheerSendMembers.Count) <= 0)
                {
                    // This overrides the not-yet-cheered state. The button is greyed out when
                    // stamina is at or above its maximum, or when cheerSendMembers already holds 5
                    // entries. With 3 entries, 5 - 3 = 2 keeps it enabled; with 5 entries the
                    // result is 0 and it is disabled.
                    goCheerDisable.SetActive(true);
                }
            }
        }

        public void OnRoleAction()
        {
            generator.CallOnButtonRole(data);
        }

        public void OnCheerAction()
        {
            generator.CallOnButtonCheer(this);
        }

        public void OnDenialAction()
        {
            generator.CallOnButtonDenial(this);
        }

        public void OnApprovalAction()
        {
            generator.CallOnButtonApproval(this);
        }

        /// <summary>
        /// Taps on the player's own row are ignored. For other players, the information view opens
        /// under the object named UIRoot, which is looked up by name on each tap.
        /// </summary>
        public void ShowPlayerInformation()
        {
            // 自分ならタップしても無効
            if (data.playerId == GameManager.GetPlayer().playerId)
            {
                return;
            }

            PlayerInformation.Show(data.playerId, PlayerInformation.InformationType.PLAYER, GameObject.Find("UIRoot").transform);
        }
    }
}
