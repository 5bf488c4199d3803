/*
 * Fills one cell of an infinite scroll list. On each UpdateItem call it asks the achievement view
 * for the entry at the given index and, if one exists, hands it to the attached content view
 * together with the view's UpdateList as a callback.
 */
using UnityEngine.EventSystems;

namespace Saga
{
    [UnityEngine.RequireComponent(typeof(AchievementContentView))]
    public class ItemAchievement : UIBehaviour, Saga.InfiniteScrolls.Item
    {
        //===================================================
        #region Fields( SerializeField )
        //---------------------------------------------------
        [UnityEngine.SerializeField] AchievementContentView achievementContentView;
        [UnityEngine.SerializeField] AchievementUIView view;
        //---------------------------------------------------
        #endregion
        //===================================================

        //===================================================
        #region Lifecycle( InfiniteScroll  )
        //---------------------------------------------------
        public void UpdateItem(int count)
        {
            AchievementData data = view.GetAchievementData(count);

            // With no entry for the index, the cell keeps whatever it showed before.
            if( data != null )
            {
                achievementContentView.Initialize(data, view.UpdateList);
            }
        }
        //---------------------------------------------------
        #endregion
        //===================================================
    }
}
