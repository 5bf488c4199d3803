/*
 * Asks the player to confirm following another player, showing that player's name, level, last
 * login, comment and avatar, plus the local player's follow count against its limit. For one
 * second after building, a guard makes Hide ignore close requests until TapWait sets isReady.
 * Confirming starts a FriendRequester and polls it in the SendFollow coroutine until it stops
 * waiting. It then opens a FollowSuccessPopup whose close callback hides this popup directly
 * through the base class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class FollowConfirmPopup : Popup
    {
        private FriendRequester requester;
        private OtherPlayer otherPlayer;
        /// <summary>
        /// Gate checked by Hide; SetContents clears it and TapWait sets it again one second later.
        /// </summary>
        private bool isReady = true;

        public static FollowConfirmPopup Show(OtherPlayer _otherPlayer)
        {
            var popup = Popup.Create(750, 500, _gameObject => {
                return _gameObject.AddComponent<FollowConfirmPopup>();
            }) as FollowConfirmPopup;
            popup.SetContents(_otherPlayer);
            return popup;
        }

        public void SetContents(OtherPlayer _otherPlayer)
        {
            isReady = false;
            otherPlayer = _otherPlayer;

            // 画面組み立て.
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("UI/Popup/FollowConfirm");
            UnityEngine.GameObject instantiate = UnityEngine.GameObject.Instantiate(prefab) as UnityEngine.GameObject;
            instantiate.transform.SetParent(this.contents.transform, false);

            instantiate.transform.Find("ButtonOK").GetComponent<Button>().onClick.AddListener(() => 
            {
                RequestFollow();
            });

            instantiate.transform.Find("ButtonNO").GetComponent<Button>().onClick.AddListener(() => 
            {
                Hide();
                SoundPlayer.Instance.PlayButtonCancel();
            });

            // テキスト設定.
            Text followNumText = instantiate.transform.Find("FollowNum").GetComponent<Text>();
            Transform otherPlayerTransform = instantiate.transform.Find("OtherPlayer").transform;
            
            Text name = otherPlayerTransform.transform.Find("name").GetComponent<Text>();
            Text level = otherPlayerTransform.transform.Find("lv").GetComponent<Text>();
            Text lastPlayTime = otherPlayerTransform.transform.Find("lastLogin").GetComponent<Text>();
            Text comment = otherPlayerTransform.transform.Find("comment").GetComponent<Text>();

            GameObject iconEmitter = otherPlayerTransform.transform.Find("IconEmitter").gameObject;
            
			// Falls back to the numeric player id when no name is set.
			name.text = _otherPlayer.name == null ? _otherPlayer.playerId.ToString() : _otherPlayer.name;
			level.text = string.Format (I18n.Instance.t ("lv_with_param", string.Empty), _otherPlayer.level);
			lastPlayTime.text = I18n.Instance.t("last_login", string.Empty) + _otherPlayer.lastPlayTime;
			comment.text = _otherPlayer.comment;
            // Counts are read from the local player while the popup is built and are not refreshed
            // while it stays open.
            followNumText.text = GameManager.GetPlayer().followNum + "/" + GameManager.GetPlayer().followLimit;
            
            // 相手プレイヤーのアイコン取得
            AvatarIcon avatarIcon = AvatarHelper.CreateIcon(_otherPlayer);
            avatarIcon.transform.SetParent(iconEmitter.transform, false);
            avatarIcon.transform.localScale = new Vector3(0.8f , 0.8f , 0.8f);
            
            // Starts the one-second window during which Hide does nothing, so a close request in
            // that window is dropped.
            this.StartCoroutine(TapWait());
        }

        private IEnumerator TapWait()
        {
            yield return new WaitForSeconds(1);
            isReady = true;
            yield break;
        }

        /// <summary>
        /// The loading indicator is shown before the request is sent; SendFollow hides it once the
        /// requester finishes.
        /// </summary>
        public void RequestFollow()
        {
            LoadingManager.Instance.ShowLoading(1f);

            this.requester = new FriendRequester();
            this.requester.SendFollow(otherPlayer);

            SoundPlayer.Instance.PlayButtonOK();

            // The coroutine is started by its method name, so renaming SendFollow requires
            // changing this string too.
            this.StartCoroutine("SendFollow");
        }

        /// <summary>
        /// Checks requester.waiting once per frame and continues only after it turns false.
        /// </summary>
        private IEnumerator SendFollow()
        {
            while (this.requester.waiting) 
            {
                yield return null;
            }

            // ポップアップ表示
            var popup = FollowSuccessPopup.Show(otherPlayer, GameManager.GetPlayer().followNum, GameManager.GetPlayer().followLimit, delegate() {
                // Calls base.Hide so the close skips this class's isReady check.
                base.Hide();
            });
			// The success popup is placed under this popup in the hierarchy.
			popup.transform.SetParent(this.transform, false);

            LoadingManager.Instance.HideLoading();
        }

        /// <summary>
        /// Ignores close requests until isReady is true.
        /// </summary>
        protected override void Hide()
        {
            if (!isReady) return;
            base.Hide();
        }
    }
}
