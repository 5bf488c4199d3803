/*
 * Shows an item name and an amount on two Text labels, exposed as string properties that read and
 * write the labels directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class ItemPopup : MonoBehaviour
    {
        [SerializeField]
        private Text nameText = null;
        [SerializeField]
        private Text amountText = null;

        /// <summary> アイテムの名前 </summary>
        public string itemName
        {
            // Reading returns the label's current text, whatever set it last.
            get
            {
                return nameText.text;
            }
            set
            {
                nameText.text = value;
            }
        }

        /// <summary> 個数 </summary>
        public string amount
        {
            get
            {
                return amountText.text;
            }
            set
            {
                amountText.text = value;
            }
        }

        void Start()
        {
    
        }

        void Update()
        {
    
        }
    }
}
