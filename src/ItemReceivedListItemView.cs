/*
 * Fills one row of a received-items list. Initialize clears whatever icons sit under iconEmitter,
 * then builds a single icon and a name label from the ReceivedItem, choosing how by its
 * ContentType. Each branch parents the new icon with worldPositionStays false, so it takes the
 * emitter's local layout. A ContentType with no case leaves the emitter empty and the label text
 * unchanged.
 */
namespace Saga {
	using UnityEngine;
	using UnityEngine.UI;


	public class ItemReceivedListItemView : MonoBehaviour {
		[SerializeField] GameObject		iconEmitter;
		[SerializeField] Text			itemName;

		public void Initialize(ReceivedItem _data) {
			// Old icons are removed first so that calling Initialize again on a reused row shows
			// only the new reward.
			foreach (Transform t in iconEmitter.transform) {
				Destroy(t.gameObject);
			}

			ItemIcon icon = null;
			switch (_data.ContentType)
			{
				case 4:	
				{
					// Character and equipment are built from a dictionary holding the id and star
					// under the keys Character.Create and Equipment.Create read. Their labels show
					// the name only, without an amount.
					var dic = new System.Collections.Generic.Dictionary<string, object>() {
						{"character_id", _data.ContentId},
						{"star", _data.ContentStar}
					};
					var character = Character.Create(dic);
					
					CharacterRawIcon charaIcon = CharacterHelper.CreateIcon(character, CharacterRawIcon.DefineParts.SIMPLE_STAR_ICON);
					charaIcon.transform.SetParent(iconEmitter.transform, false);
					itemName.text = character.characterName;
				}
				break;
				
				case 8:	
				{
					var dic = new System.Collections.Generic.Dictionary<string, object>() {
						{"equipment_id", _data.ContentId},
						{"star", _data.ContentStar}
					};
					var eDat = Equipment.Create(dic);

					var iEqIcon = EquipmentHelper.CreateIcon(eDat, EquipmentIcon.DefineParts.SIMPLE_ICON, true);
					iEqIcon.ChangeSize(new Vector2(100, 100)); // サイズ補正
					iEqIcon.transform.SetParent(iconEmitter.transform, false);
					itemName.text = iEqIcon.data.itemName;
				}
				break;

				case 3:	
					{
					var dat = Item.Create(_data.ContentId, _data.ContentAmount);
					icon = ItemHelper.CreateIcon(dat, ItemIcon.DefineParts.FRAME);
					icon.transform.SetParent(iconEmitter.transform, false);
					// Amount-based types are labelled as name, " x ", amount, so an amount of 3
					// gives "Name x 3".
					itemName.text = dat.itemName + " x " + _data.ContentAmount;
				}
				break;

				case 5:	
				{
					icon = ItemHelper.CreateIcon(5, _data.ContentId, _data.ContentAmount, ItemIcon.DefineParts.FRAME);
					icon.transform.SetParent(iconEmitter.transform, false);
					itemName.text = Token.GetTokenName(_data.ContentId) + " x " + _data.ContentAmount;
				}
				break;

				case 2:	
				{
					// This type and the two after it pass a fixed id of 0 and take their label
					// from an I18n key rather than from the content id.
					icon = ItemHelper.CreateIcon(2, 0, _data.ContentAmount, ItemIcon.DefineParts.FRAME);
					icon.transform.SetParent(iconEmitter.transform, false);
					itemName.text = I18n.Instance.t("gem") + " x " + _data.ContentAmount;
				}
				break;

				case 1:	
				{
					icon = ItemHelper.CreateIcon(1, 0, _data.ContentAmount, ItemIcon.DefineParts.FRAME);
					icon.transform.SetParent(iconEmitter.transform, false);
					itemName.text = I18n.Instance.t("mana") + " x " + _data.ContentAmount;
				}
				break;
				case 6:	
				{
					icon = ItemHelper.CreateIcon(6, 0, _data.ContentAmount, ItemIcon.DefineParts.FRAME);
					icon.transform.SetParent(iconEmitter.transform, false);
					itemName.text = I18n.Instance.t("stamina") + " x " + _data.ContentAmount;
				}
				break;

				case 7:	
				{
					GameObject resource = Resources.Load<GameObject>("UI/Common/ExpIcon");
					GameObject obj = GameObject.Instantiate(resource);
					AchievementExpIcon exp = obj.GetComponent<AchievementExpIcon>();
					// The exp icon is parented only when the loaded prefab carries an
					// AchievementExpIcon, but the label is set either way.
					if (exp != null){
						exp.Initialize(_data.ContentAmount, AchievementExpIcon.DefineParts.FRAME);
						exp.transform.SetParent(iconEmitter.transform, false);
					}
					itemName.text = I18n.Instance.t("exp") + " x " + _data.ContentAmount;
				}
				break;
			}
		}
	}
}
