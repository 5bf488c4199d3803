/*
 * One row of the infinite-scroll medal list, holding a pool of ShopMedalContentView cells sized to
 * the parent view's column count. On Awake it registers with the parent ShopMedalUIView and builds
 * its cells. When the scroll asks for a row index, it gets that row's token ids from the parent
 * and fills one cell per frame. Then it disables the HorizontalLayoutGroup and leaves active only
 * the cells that got a token.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Saga
{
    public class ShopMedalListGeneratorRow : UIBehaviour, InfiniteScrolls.Item
    {
        [SerializeField]
        private ShopMedalUIView shopMedalUIVeiw = null;

        private List<int> tokenIdList = new List<int>();
        private List<ShopMedalContentView> children = new List<ShopMedalContentView>();

        /// <summary>
        /// True while the HorizontalLayoutGroup is on. A fill turns it off, and Initialize turns it
        /// back on only before adding new cells so they get laid out.
        /// </summary>
        bool _isLayoutEnabled = true;

        protected override void Awake()
        {
            base.Awake();
            shopMedalUIVeiw.AddRows(this);
            Initialize();
        }

        public void Initialize()
        {
            int colCount = shopMedalUIVeiw.GetColumnCount();
            // Visits the larger of column count and pool size. With 4 columns and 6 cells, indexes
            // 4 and 5 are surplus and are destroyed. With 4 columns and 2 cells, cells 2 and 3 are
            // created.
            int currentCount = Mathf.Max(colCount, children.Count);
            for (int i = 0; i < currentCount; i++)
            {
                if (colCount <= i)
                {
                    if (colCount < children.Count)
                    {
                        Destroy(children[i].gameObject);
                        children[i] = null;
                    }
                    continue;
                }
                // Existing cells inside the column count are kept as they are.
                if (children.Count > i)
                {
                    continue;
                }
                if (_isLayoutEnabled == false)
                {
                    GetComponent<HorizontalLayoutGroup>().enabled = true;
                    _isLayoutEnabled = true;
                }
                GameObject resource = Resources.Load<GameObject>("UI/Shop/ItemShopMedal");
                GameObject newObject = Instantiate(resource);
                ShopMedalContentView newChild = newObject.GetComponent<ShopMedalContentView>();
                newObject.transform.SetParent(transform, false);
                children.Add(newChild);
            }
        }

        public void UpdateItem(int _count)
        {
            StartCoroutine(UpdateItemCoroutine(_count));
        }

        private IEnumerator UpdateItemCoroutine(int _count)
        {
            tokenIdList = shopMedalUIVeiw.GetsTokenIdList(_count);
            for (int i = 0; i < children.Count; i++)
            {
                ShopMedalContentView child = children[i];

                if (i < tokenIdList.Count)
                {
                    int tokenId = tokenIdList[i];
                    // Amount and shop id come from the parent's Token data. A shop id with no
                    // entry in the Shop data marks the cell locked.
                    int tokenAmount = shopMedalUIVeiw.GetTokenDatas().Get(tokenId);
                    int shopId = shopMedalUIVeiw.GetTokenDatas().GetShopId(tokenId);
                    ShopData shopData = shopMedalUIVeiw.GetShopData().Get(shopId);
                    bool isLock = shopData == null;
                    child.Initialize(tokenId, tokenAmount, shopId, isLock);
                    child.SetShopButtonAction(shopMedalUIVeiw.GetShopButtonAction());
                    child.SetDetailButtonAction(shopMedalUIVeiw.GetDetailButtonAction());
                }
                // Yielding after each cell spreads the icon creation over frames.
                yield return null;
            }
            if (_isLayoutEnabled)
            {
                GetComponent<HorizontalLayoutGroup>().enabled = false;
                _isLayoutEnabled = false;
            }
            for (int i = 0; i < children.Count; i++)
            {
                ShopMedalContentView child = children[i];
                bool isActive = i < tokenIdList.Count;
                child.gameObject.SetActive(isActive);
            }
        }
    }
}
