/*
 * Shows a 640 by 360 popup for one login bonus reward. Show creates the popup, adds this component
 * and calls SetContents, which instantiates the reward prefab inside the popup, picks an icon and
 * a name by content type, and fills in the title and amount. Every close runs through _Hide, which
 * first notifies the stored LoginBonusMain and then hides the popup. The OK button closes with
 * only the OK sound, while a close through the overridden Hide plays the cancel sound.
 */
namespace Saga
{
	using UnityEngine;
	using UnityEngine.UI;

	using System;

	/// <summary>
	/// ログインボーナスポップアップ.
	/// </summary>
	public class LoginBonusPopup : Popup
	{
		/// <summary>
		/// Set by SetContents and may be null, in which case closing notifies nothing.
		/// </summary>
		private LoginBonusMain main;

		public static LoginBonusPopup Show(LoginBonus.ObtainItem _obtainItem, LoginBonusMain _main)
		{
			// The factory adds this component to the new popup object, so the cast returns that
			// new instance.
			LoginBonusPopup popup = Popup.Create(640, 360, (gameObject) =>
			{
				return gameObject.AddComponent<LoginBonusPopup>();

			}) as LoginBonusPopup;
			popup.SetContents(_obtainItem, _main);

			return popup;
		}

		public void SetContents(LoginBonus.ObtainItem _obtainItem, LoginBonusMain _main)
		{
			this.main = _main;
			var loginBonusHolder = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("UI/Popup/LoginBonusObtain"));
			loginBonusHolder.transform.SetParent(this.contents.transform, false);

			loginBonusHolder.transform.Find("ButtonOK").GetComponent<Button>().onClick.AddListener(() => {
				SoundPlayer.Instance.PlayButtonOK();
				// Passing false keeps _Hide from playing the cancel sound after the OK sound.
				_Hide(false);
			});

            // The prefab must have children named IconEmitter, Title, ItemName, ItemAmount and
            // ButtonOK, because each one is found by name.
            GameObject iconEmitter = loginBonusHolder.transform.Find("IconEmitter").gameObject;
			Text title = loginBonusHolder.transform.Find("Title").GetComponent<Text>();
			Text itemName = loginBonusHolder.transform.Find("ItemName").GetComponent<Text>();
			Text itemAmount = loginBonusHolder.transform.Find("ItemAmount").GetComponent<Text>();
            Transform iconTrans = null;
			string itemNameStr = string.Empty;
			// Only four content types are handled; any other leaves iconTrans null and no icon
			// is shown.
			switch(_obtainItem.ContentType) {
				case ReceivedItem.CONTENT_TYPE_SOUL_CRYSTAL: {
					iconTrans = ItemHelper.CreateIcon(ItemConst.TYPE.MANA, 0, _obtainItem.ContentAmount, ItemIcon.DefineParts.FRAME).transform;
					itemNameStr = I18n.Instance.t("mana");
					break;
				}
				
				case ReceivedItem.CONTENT_TYPE_SOUL: {
					iconTrans = ItemHelper.CreateIcon(ItemConst.TYPE.GEM, 0, _obtainItem.ContentAmount, ItemIcon.DefineParts.FRAME).transform;
					itemNameStr = I18n.Instance.t("gem");
					break;
				}

				case ReceivedItem.CONTENT_TYPE_ITEM: {
					Item item = Item.Create(_obtainItem.ContentId, _obtainItem.ContentAmount);
	                ItemIcon itemIcon = ItemHelper.CreateIcon(item, ItemIcon.DefineParts.FRAME);
					iconTrans = itemIcon.transform;
					itemNameStr = item.itemName;
		            break;
				}

				case ReceivedItem.CONTENT_TYPE_TOKEN: {
					iconTrans = ItemHelper.CreateIcon(ItemConst.TYPE.TOKEN, _obtainItem.ContentId, _obtainItem.ContentAmount, ItemIcon.DefineParts.FRAME).transform;
					itemNameStr = Token.GetTokenName(_obtainItem.ContentId);
					break;
				}
			}

			// A non-empty comment from the bonus data replaces the default localized title.
			if(!string.IsNullOrEmpty(_obtainItem.CommentText)) {
				title.text = _obtainItem.CommentText;
			}else {
				title.text = I18n.Instance.t("login_bonus_reward");
			}
			// The icon is created without a parent and moved under the emitter here; with
			// worldPositionStays false it keeps its local position and scale.
			if(iconTrans != null) {
				iconTrans.SetParent(iconEmitter.transform, false);
			}

			itemName.text = itemNameStr;
			itemAmount.text = "x " + _obtainItem.ContentAmount;
		}

		protected override void Hide()
		{
			this._Hide(true);
		}

		private void _Hide(bool _playSE = true) {
			if(this.main != null) {
				this.main.OnClickObtained();
			}

			if(_playSE) {
                SoundPlayer.Instance.PlayButtonCancel();
			}

			base.Hide();
		}
	}
}
