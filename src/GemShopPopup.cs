/*
 * Hosts an existing UIGemShop inside a fixed 1080 by 645 popup: Show creates the frame,
 * SetContents moves the shop object into the content area and initializes it, then the popup is
 * attached under the given UI root.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class GemShopPopup : Popup
    {
        public static string gemShopPath = "Additional/UI/Purchase/GemShop";

        private GameObject content;

        private UIGemShop uiGemShop;

        private static float width = 1080;

        private static float height = 645;

        public static GemShopPopup Show(UIGemShop _gemShop, Transform _uiRoot)
        {
            var popup = Create(width, height, _gameObject => {
                return _gameObject.AddComponent<GemShopPopup>();
            }) as GemShopPopup;
            popup.SetContents(_gemShop, _uiRoot);
            popup.transform.SetParent(_uiRoot, false);
            return popup;
        }

        public void SetContents(UIGemShop _gemShop, Transform _uiRoot)
        {
            content = _gemShop.gameObject;
            content.transform.SetParent(contents.transform, false);
            uiGemShop = _gemShop;
            // Initialize runs before uiRoot is assigned, so during Initialize uiRoot still holds
            // its previous value.
            uiGemShop.Initialize();
            uiGemShop.uiRoot = _uiRoot;
        }
    }
}
