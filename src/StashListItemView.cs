/*
 * Fills one row of a stash list from a StashData record. Initialize first destroys whatever icon
 * is under iconEmitter, so a row can be reused for another record. It then picks an icon and a
 * display name from contentType: icons come from the item, equipment and character helpers, or
 * from a prefab loaded from Resources for achievement experience, and names come from the model
 * objects or from I18n lookups. Finally it sets the remaining-time text and a comment that is
 * either free text or a localized entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Saga
{
    public class StashListItemView : MonoBehaviour
    {
        [SerializeField]
        private GameObject iconEmitter;
        [SerializeField]
        private UnityEngine.UI.Text itemName;
        [SerializeField]
        private UnityEngine.UI.Text comment;
        [SerializeField]
        private UnityEngine.UI.Text messageText;

        public UnityEngine.UI.Button receiveButton;

        // 初期化.
        public void Initialize(StashData _stashData) {
            // Destroy only takes effect at the end of the frame, so the old children are still
            // present while the new icon is parented below.
            foreach (Transform _t in iconEmitter.transform) {
                Destroy(_t.gameObject);
            }
            ItemIcon _iconItem = null;

            // contentType is stored as an int and cast to the enum; a value that matches no case
            // adds no icon and leaves itemName as it was from the row's previous use.
            switch ((DefineData.STASH_CONTENT_TYPE)_stashData.contentType) {
                case DefineData.STASH_CONTENT_TYPE.ITEM:
                    // For items the name comes from the Item model with the amount appended, e.g.
                    // amount 3 gives "<name> x 3".
                    Item _item = Item.Create(_stashData.contentId, _stashData.contentAmount);
                    _iconItem = ItemHelper.CreateIcon(_item, ItemIcon.DefineParts.FRAME);
                    _iconItem.transform.SetParent(iconEmitter.transform, false);
                    itemName.text = _item.itemName + " x " + _stashData.contentAmount.ToString();
                    break;
                case DefineData.STASH_CONTENT_TYPE.TOKEN:
                    // Token, gem, mana and stamina use the type-based CreateIcon overload; gem,
                    // mana and stamina pass 0 as the id and are told apart by type and amount
                    // only.
                    _iconItem = ItemHelper.CreateIcon((int)ItemDetailInfoManager.ITEM_TYPE.TOKEN, _stashData.contentId, _stashData.contentAmount,
                            ItemIcon.DefineParts.FRAME, false);
                    _iconItem.transform.SetParent(iconEmitter.transform, false);
                    itemName.text = Token.GetTokenName(_stashData.contentId) + " x " + _stashData.contentAmount.ToString();
                    break;
                case DefineData.STASH_CONTENT_TYPE.GEM:
                    _iconItem = ItemHelper.CreateIcon((int)ItemDetailInfoManager.ITEM_TYPE.GEM, 0, _stashData.contentAmount,
                        ItemIcon.DefineParts.FRAME, false);
                    _iconItem.transform.SetParent(iconEmitter.transform, false);
                    itemName.text =  I18n.Instance.t("gem") + " x " + _stashData.contentAmount.ToString();
                    break;
                case DefineData.STASH_CONTENT_TYPE.MANA:
                    _iconItem = ItemHelper.CreateIcon((int)ItemDetailInfoManager.ITEM_TYPE.MANA, 0, _stashData.contentAmount,
                        ItemIcon.DefineParts.FRAME, false);
                    _iconItem.transform.SetParent(iconEmitter.transform, false);
                    itemName.text = I18n.Instance.t("mana") + " x " + _stashData.contentAmount.ToString();
                    break;
                case DefineData.STASH_CONTENT_TYPE.STAMINA:
                    _iconItem = ItemHelper.CreateIcon((int)ItemDetailInfoManager.ITEM_TYPE.STAMINA, 0, _stashData.contentAmount,
                        ItemIcon.DefineParts.FRAME, false);
                    _iconItem.transform.SetParent(iconEmitter.transform, false);
                    itemName.text = I18n.Instance.t("stamina") + " x " + _stashData.contentAmount.ToString();
                    break;
                case DefineData.STASH_CONTENT_TYPE.EQUIPMOENT:
                    Equipment _equipment = Equipment.Create(new Dictionary<string, object>
                    {
                        { "equipment_id", _stashData.contentId },
                        { "equipment_type", _stashData.equipmentType },
                        { "star", _stashData.star },
                    });
                    EquipmentIcon _iconEquipment = EquipmentHelper.CreateIcon(_equipment, EquipmentIcon.DefineParts.SIMPLE_ICON);
                    // Only the equipment icon is resized, to 100x100; the other icons keep the
                    // size they are created with.
                    _iconEquipment.ChangeSize(new Vector2(100f, 100f));
                    _iconEquipment.transform.SetParent(iconEmitter.transform, false);
                    // The equipment name key is name_ plus the content id in the equipment table,
                    // e.g. id 12 gives name_12, followed by " x " and the amount.
                    itemName.text =  I18n.Instance.t("name_" + _stashData.contentId.ToString(), "equipment") + " x " + _stashData.contentAmount.ToString();
                    break;
                case DefineData.STASH_CONTENT_TYPE.CHARACTER:
                    Character _character = Character.Create(new Dictionary<string, object>
                    {
                        { "character_id", _stashData.contentId },
                        { "star", _stashData.star }
                    });
                    CharacterRawIcon _iconCharacter = CharacterHelper.CreateIcon(_character, CharacterRawIcon.DefineParts.SIMPLE_STAR_ICON);
                    _iconCharacter.transform.SetParent(iconEmitter.transform, false);
                    // Characters show only the character name, with no amount.
                    itemName.text = _character.characterName;
                    break;
                case DefineData.STASH_CONTENT_TYPE.ACHIEVEMENT_EXP:
                    // The experience icon is instantiated from the UI/Common/ExpIcon resource; if
                    // it has no AchievementExpIcon component, it is not parented under
                    // iconEmitter, and the name is still set.
                    GameObject achievementExpIconPrefab = Resources.Load<GameObject>("UI/Common/ExpIcon");
                    GameObject achievementExpIconObj = GameObject.Instantiate(achievementExpIconPrefab);
                    AchievementExpIcon achievementExpIcon = achievementExpIconObj.GetComponent<AchievementExpIcon>();
                    if (achievementExpIcon != null) {
                        achievementExpIcon.Initialize(_stashData.contentAmount, AchievementExpIcon.DefineParts.FRAME);
                        achievementExpIcon.transform.SetParent(iconEmitter.transform, false);
                    }
                    itemName.text = I18n.Instance.t("exp");
                    break;
            }

            // expiredAt goes through SecondsToStringTimeRemaining, so the message text shows
            // remaining time formatted by TimeUtil.
            messageText.text = TimeUtil.SecondsToStringTimeRemaining(_stashData.expiredAt);

            // コメント.
            if (_stashData.commentId == 0) {
                // A commentId of 0 means the comment text is carried in the record itself.
                comment.text = _stashData.commentText;
            } else {
                // Otherwise the id is zero-padded to at least four digits to build a key in the
                // stash table, e.g. id 7 gives comment_0007 and id 12345 gives comment_12345.
                string _key = string.Format("comment_{0:0000}", _stashData.commentId);
                comment.text = I18n.Instance.t(_key, "stash");
            }
        } // Initialize().
    } // class StashListItemView.
} // namespace Saga.
