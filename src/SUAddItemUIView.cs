using UnityEngine;
using Saga.InfiniteScrolls;
using UnityEngine.UI;

/// <summary>
/// スーパーユーザー用優待アイテム纏め選択画面
/// </summary>
namespace Saga
{
    /// <summary>
    /// One row of the admin item search list, showing an "id@name" string.
    /// </summary>
    public class SUAddItemUIView : MonoBehaviour, Saga.InfiniteScrolls.Item
    {
        [SerializeField]
        private SuperUser superUser = null;

        [SerializeField]
        private Text textItem;

        /// <summary>
        /// Updates the item.
        /// </summary>
        /// <param name="_count">_count.</param>
        public void UpdateItem(int _count)
        {
            // Rows past the end of the filtered list get an empty string rather than throwing.
            Initialize(superUser.GetItemWithNum(_count));
        }

        /// <summary>
        /// Initialize the specified _itemText.
        /// </summary>
        /// <param name="_itemText">_item text.</param>
        public void Initialize(string _itemText)
        {
            textItem.text = _itemText;
        }

        /// <summary>
        /// 優待アイテム選択.
        /// </summary>
        public void OnClick()
        {
            // Selection sends the displayed text, so the row must hold the full "id@name" string.
            superUser.OnItemSelectID(textItem.text);
        }
    }
}
