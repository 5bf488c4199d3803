/*
 * Shows one redeemable item: its name, the amount in the "amount_num" i18n format, and a framed
 * icon scaled to 0.8 under transformIcon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class UIRedeemItem : MonoBehaviour
    {
        [SerializeField]
        private Text textName = null;
        [SerializeField]
        private Text textAmount = null;
        [SerializeField]
        private Transform transformIcon = null;

        public void Initialize(Item _item)
        {
            textName.text = _item.itemName;
            textAmount.text = string.Format(I18n.Instance.t("amount_num"), _item.amount);

            ItemIcon icon = ItemHelper.CreateIcon(_item, ItemIcon.DefineParts.FRAME, false);
            icon.ChangeScale(0.8f);
            icon.transform.SetParent(transformIcon, false);
        }
    }
}
