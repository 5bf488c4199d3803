/*
 * Holds the medal shop screen's column count, token and shop data and the two button callbacks. It
 * sizes the InfiniteScroll to one row per colCount tokens. Rows register through AddRows and later
 * pull their data through the getters and GetsTokenIdList. With no tokens it shows the
 * no-possession text, greys the scroll area and builds no list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class ShopMedalUIView : MonoBehaviour
    {
        [SerializeField]
        private InfiniteScroll infiniteScroll = null;
        [SerializeField]
        private I18nText noPossetionText = null;
        [SerializeField]
        private Image imageScrollArea = null;

        private Token tokenDatas = null;
        private Shop shopDatas = null;
        private UnityEngine.Events.UnityAction<int> shopButtonAction;
        private UnityEngine.Events.UnityAction<int> detailButtonAction;
        private RectTransform rectTransform;

        private bool isInitialized;
        private int colCount;
        private List<ShopMedalListGeneratorRow> rowsList = new List<ShopMedalListGeneratorRow>();

        public void Initialize(int _colCount, Token _tokenDatas, Shop _shopDatas, UnityEngine.Events.UnityAction<int> _shopButtonAction, UnityEngine.Events.UnityAction<int> _detailButtonAction)
        {
            colCount = _colCount;
            tokenDatas = _tokenDatas;
            shopDatas = _shopDatas;
            shopButtonAction = _shopButtonAction;
            detailButtonAction = _detailButtonAction;
            rectTransform = this.GetComponent<RectTransform>();

            // Empty token data stops here and leaves isInitialized false.
            if (tokenDatas.Gets().Count == 0)
            {
                noPossetionText.gameObject.SetActive(true);
                imageScrollArea.color = Color.gray;
                return;
            }
            noPossetionText.gameObject.SetActive(false);
            isInitialized = true;

            GenerateList();
        }

        public int GetColumnCount()
        {
            return colCount;
        }

        public Token GetTokenDatas()
        {
            return tokenDatas;
        }

        public Shop GetShopData()
        {
            return shopDatas;
        }

        public UnityEngine.Events.UnityAction<int> GetShopButtonAction()
        {
            return shopButtonAction;
        }

        public UnityEngine.Events.UnityAction<int> GetDetailButtonAction()
        {
            return detailButtonAction;
        }

        /// <summary>
        /// A row that registers twice is kept once, so RowsInitialize rebuilds it only once.
        /// </summary>
        public void AddRows(ShopMedalListGeneratorRow _row)
        {
            if (rowsList.IndexOf(_row) != -1)
            {
                return;
            }
            rowsList.Add(_row);
        }

        private void GenerateList()
        {
            // On a repeat run, registered rows first rebuild their cells for a possibly new column
            // count, and then the scroll data is reset.
            if (infiniteScroll.isInitialized)
            {
                RowsInitialize();
                infiniteScroll.ResetData();
            }
            // The row count rounds up: 10 tokens in 4 columns give ceil(2.5) = 3 rows, and the
            // last row holds 2.
            infiniteScroll.Initialize(Mathf.CeilToInt((float)tokenDatas.Gets().Count / (float)colCount), 0, false);
            infiniteScroll.ShowLatestItem(0, 1);
        }

        private void RowsInitialize()
        {
            foreach (ShopMedalListGeneratorRow row in rowsList)
            {
                row.Initialize();
            }
        }

        public List<int> GetsTokenIdList(int _rowCount)
        {
            List<int> list = new List<int>();

            // Reads up to colCount ids starting at _rowCount * colCount. For example, row 2 with 4
            // columns reads indexes 8 to 11 and stops at the end of the list, so the last row can
            // be short.
            int tokenIndex = _rowCount * colCount;
            for (int i = tokenIndex; i < tokenIndex + colCount; i++)
            {
                if (i < tokenDatas.GetTokenIdList().Count)
                {
                    int tokenId = tokenDatas.GetTokenIdList()[i];
                    list.Add(tokenId);
                }
            }
            return list;
        }
    }
}
