/*
 * Holds public references to the parts of a shop item view: name, price, amounts, held count,
 * detail text, icon parents, and the buy button with its on and off backgrounds. It has no logic
 * of its own; other code reads and fills these fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Saga
{
    public class UIShopItemContents : MonoBehaviour
    {
        [SerializeField]
        public Text itemName;
        [SerializeField]
        public StyledText price;
        [SerializeField]
        public Text amount;
        [SerializeField]
        public Text considerationAmount;
        [SerializeField]
        public Text held;
        [SerializeField]
        public Text detail;
        [SerializeField]
        public Transform iconTokenParent;
        [SerializeField]
        public Transform considerationIconTokenParent;
        [SerializeField]
        public Transform IconCenter;
        [SerializeField]
        public Button buttonBuy;
        [SerializeField]
        public GameObject  buttonBuyBgOn;
        [SerializeField]
        public GameObject buttonBuyBgOff;
    }
}
