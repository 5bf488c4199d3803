/*
 * Popup for a new user's first paid gem reward, fixed at 800 by 500. Show fills the
 * ReceiveFirstTimeReward prefab at once and then moves the whole popup under the given parent. The
 * contents show the remaining receive count, a receiving-method note, the gem amount with its
 * name, and a money icon. The single button plays the OK sound and closes through the base Hide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// 新規ユーザ向け「はじめて有料ジェムを入手しました」ポップアップ
	/// （表示要件はServerのQuestManager.php::getMCoinShopReceiveItem()参照）
	/// </summary>
	public class ReceiveFirstTimeRewardPopup : Popup 
	{

		/// <summary>
		/// ポップアップを表示する
		/// </summary>
		/// <param name="_amount">獲得ジェム数</param>
		/// <param name="_remainingCount">受け取り期限内に受け取れる残りの受取回数</param>
		/// <returns>生成したプレハブのインスタンス（引数で指定した場所、あるいはシーンに直接ぶら下がった状態で返ってくる）</returns>
		static public ReceiveFirstTimeRewardPopup Show(int _amount, int _remainingCount, Transform _parent)
		{
			ReceiveFirstTimeRewardPopup popup = Popup.Create( 800, 500, (_gameObject) => {
				return _gameObject.AddComponent<ReceiveFirstTimeRewardPopup>();
			}) as ReceiveFirstTimeRewardPopup;
			popup.SetContents(_amount, _remainingCount);
			// Reparenting comes after SetContents with worldPositionStays false, so the popup
			// keeps its local position, rotation and scale under the new parent.
			popup.transform.SetParent(_parent, false);
			return popup;
		}

		/// <summary>
		/// 表示内容をセットする
		/// </summary>
		/// <param name="_amount">獲得ジェム数</param>
		/// <param name="_remainingCount">受け取り期限内に受け取れる残りの受取回数</param>
		private void SetContents(int _amount, int _remainingCount)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/ReceiveFirstTimeReward"));
			obj.transform.SetParent(contents.transform, false);

			// 「残り x回」
			string text = string.Format(I18n.Instance.t("remaining_reward_obtain_count"), _remainingCount);
			obj.transform.Find("RemainObtainText").GetComponent<StyledText>().text = text;

			// 「こちらは自動的に受け取り」
			obj.transform.Find("ReceivingMethodText").GetComponent<StyledText>().text = I18n.Instance.t("reward_granted");
			// 「こちらからも受取れます」
			obj.transform.Find("ReceivingMethodText").GetComponent<StyledText>().text = I18n.Instance.t("receive_from_inbox");

			// ジェム画像
			text = string.Format(I18n.Instance.t("amount_item"), I18n.Instance.t("gem"), _amount);
			// The localized gem name fills the first placeholder and _amount the second.
			obj.transform.Find("AmountGem/Text").GetComponent<StyledText>().text = text;

			ItemIcon icon = ItemHelper.CreateIcon(ItemHelper.ItemType.Money, 0, 0, ItemIcon.DefineParts.NONE, false);
			// If CreateIcon returns null, the GemIcon slot is left empty.
			if (icon != null)
			{
				icon.transform.SetParent(obj.transform.Find("GemIcon"), false);
			}

			// ボタン追加
			var okButton = obj.transform.Find("Button").GetComponent<UnityEngine.UI.Button>();
			okButton.onClick.AddListener(() =>
			{
				SoundPlayer.Instance.PlayButtonOK();
				Hide();
			});
		}
	}
}
