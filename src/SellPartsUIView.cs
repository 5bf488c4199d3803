/*
 * Holds inspector references for a sell price label and an icon container. The price label can be
 * read and replaced, while the icon container is read-only.
 */
namespace Saga
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    public class SellPartsUIView : MonoBehaviour
    {
        [SerializeField]
        protected I18nText sellPrice;

        [SerializeField]
        protected GameObject iconTarget;

        public I18nText sellPriceText
        {
            get
            {
                return this.sellPrice;
            }
            set
            {
                this.sellPrice = value;
            }
        }
        /// <summary>
        /// Other code parents the sell icon under this object.
        /// </summary>
        public GameObject icon
        {
            get
            {
                return this.iconTarget;
            }
        }

    }

}
