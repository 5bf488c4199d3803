/*
 * Shows the token reward earned from rentals, splitting the total amount into a rental share and
 * the remainder. The token node must carry "type", "id" and "amount"; these select the icon, the
 * localized name key "token_" plus the id, and the counts. OK only plays a sound and closes.
 */
namespace Saga
{
	using SimpleJSON;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;

	public class RentalReward : Popup
	{
		public static RentalReward Show (JSONNode _tokens,int _rental)
		{
			var popup = Popup.Create(500, 500, (GameObject _gameObject) => {
				return _gameObject.AddComponent<RentalReward>();
			}) as RentalReward;
			popup.SetContents (_tokens, _rental);
			return popup;
		}

		public void SetContents (JSONNode _tokens,int _rental)
		{
			var prefab = GameObject.Instantiate (Resources.Load<UnityEngine.GameObject> ("UI/Popup/RentalReward"));
			prefab.transform.SetParent (contents.transform, false);
			var tf = prefab.transform.FindChild ("Icon");
			// Builds the large framed icon for the header; the two reward rows below get plain
			// icons built from the same type and id.
			var icon = ItemHelper.CreateIcon (_tokens ["type"].AsInt, _tokens ["id"].AsInt, 0, ItemIcon.DefineParts.FRAME);
			icon.transform.SetParent (tf, false);
			Text itemName = prefab.transform.Find ("ItemName").GetComponent<Text> ();
			Text itemNum = prefab.transform.Find ("ItemNum").GetComponent<Text> ();
			Text rentalNum = prefab.transform.Find ("Reward/RewardRentalNum").GetComponent<Text> ();
			Text setNum = prefab.transform.Find ("Reward/RewardSetNum").GetComponent<Text> ();
			itemName.text = I18n.Instance.t("token_" + _tokens ["id"].AsInt, "item");
			// The total count is inserted into the localized "amount_num" format.
			itemNum.text = string.Format(I18n.Instance.t("amount_num"), _tokens ["amount"].AsInt);
			rentalNum.text = _rental.ToString();
			// The remainder is the total minus the rental share; for example, amount 10 with
			// rental 3 shows 3 and 7. No check keeps it from going negative when rental exceeds
			// amount.
			setNum.text = (_tokens ["amount"].AsInt - _rental).ToString();
			tf = prefab.transform.FindChild ("Reward/RewardRentalIcon");
			icon = ItemHelper.CreateIcon (_tokens ["type"].AsInt, _tokens ["id"].AsInt);
			icon.transform.SetParent (tf, false);
			tf = prefab.transform.FindChild ("Reward/RewardSetIcon");
			icon = ItemHelper.CreateIcon (_tokens ["type"].AsInt, _tokens ["id"].AsInt);
			icon.transform.SetParent (tf, false);
			prefab.transform.Find ("Ok").GetComponent<Button> ().onClick.AddListener (() => {
				SoundPlayer.Instance.PlayButtonOK();
				this.Hide();
			});

		}
	}
}
