/*
 * Fills one medal cell of the shop medal list with a new item icon, the amount text, a detail
 * button and a shop button whose colour and interactable state follow the lock flag. Callers run
 * Initialize first, then SetDetailButtonAction and SetShopButtonAction. The click handlers read
 * tokenId and shopId when clicked, so a reused cell reports the ids of its latest Initialize. The
 * shop button's own colours are read on the first shown Initialize and used later to undo the grey
 * lock look.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class ShopMedalContentView : MonoBehaviour
    {
        [SerializeField]
        private GameObject iconEmitter = null;
        [SerializeField]
        private GameObject tokenAmountObject = null;
        [SerializeField]
        private Text tokenAmountText = null;
        [SerializeField]
        private Button detailButton = null;
        [SerializeField]
        private Button shopButton = null;

        /// <summary>
        /// Kept from the last shown Initialize and read by the click lambdas when clicked. A hidden
        /// cell (amount -1) keeps the old values.
        /// </summary>
        private int tokenId = 0;
        private int shopId = 0;

        /// <summary>
        /// Grey used for both the shop button image and its label while locked.
        /// </summary>
        private Color COLOR_INTERACTIVE = new Color(0.5f, 0.5f, 0.5f, 1f);
        /// <summary>
        /// Set once the default colours have been read, so a later call can't capture the grey lock
        /// colour as the default.
        /// </summary>
        private bool hasDefaultColors = false;
        private Color defaultButtonColor;
        private Color defaultTextColor;

        public void Initialize(int _tokenId, int _tokenAmount, int _shopId, bool _isLock)
        {
            // An amount of -1 hides the icon, text and buttons of the cell and returns.
            if (_tokenAmount == -1)
            {
                iconEmitter.SetActive(false);
                tokenAmountObject.SetActive(false);
                detailButton.gameObject.SetActive(false);
                shopButton.gameObject.SetActive(false);
                return;
            }

            tokenId = _tokenId;
            shopId = _shopId;

            // The cell is reused for other tokens, so earlier icons are destroyed before the new
            // icon is added.
            foreach (Transform child in iconEmitter.transform)
            {
                Destroy(child.gameObject);
            }
            GameObject iconPrefab = Resources.Load<GameObject>("UI/Common/ItemIcon");
            GameObject iconObject = Instantiate(iconPrefab) as GameObject;
            ItemIcon icon = iconObject.GetComponent<ItemIcon>();
            // BackGroudのアセットバンドル名が同名だけど形の違うメダルが存在するため直接指定
            icon.Initialize(5, _tokenId, _tokenAmount, ItemIcon.DefineParts.NONE, false);
            iconObject.transform.SetParent(iconEmitter.transform, false);
            iconEmitter.SetActive(true);

            tokenAmountObject.SetActive(true);
            tokenAmountText.text = _tokenAmount.ToString();

            detailButton.gameObject.SetActive(true);

            shopButton.gameObject.SetActive(true);
            // The locked case greys the button; otherwise its original colours and interactable flag are restored.
            if (!hasDefaultColors)
            {
                defaultButtonColor = shopButton.GetComponent<Image>().color;
                defaultTextColor = shopButton.GetComponentInChildren<Text>().color;
                hasDefaultColors = true;
            }
            if (_isLock)
            {
                shopButton.GetComponent<Image>().color = COLOR_INTERACTIVE;
                shopButton.interactable = false;
                shopButton.GetComponentInChildren<Text>().color = COLOR_INTERACTIVE;
            }
            else
            {
                shopButton.GetComponent<Image>().color = defaultButtonColor;
                shopButton.interactable = true;
                shopButton.GetComponentInChildren<Text>().color = defaultTextColor;
            }
        }

        public void SetDetailButtonAction(UnityEngine.Events.UnityAction<int> _action)
        {
            // Clearing first keeps a reused cell from also firing handlers bound by earlier calls;
            // the shop button does the same.
            detailButton.onClick.RemoveAllListeners();
            detailButton.onClick.AddListener(() =>
            {
                _action(tokenId);
            });
        }

        public void SetShopButtonAction(UnityEngine.Events.UnityAction<int> _aciton)
        {
            shopButton.onClick.RemoveAllListeners();
            shopButton.onClick.AddListener(() =>
            {
                _aciton(shopId);
                SoundPlayer.Instance.PlayButtonOK();
            });
        }
    }
}
