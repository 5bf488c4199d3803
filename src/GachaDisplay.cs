/*
 * Sizes an infinite scroll grid for the model's display contents once the model is assigned,
 * laying them out six per row.
 */
using System.Collections;
using UnityEngine;

namespace Saga
{
    public class GachaDisplay : MonoBehaviour
    {
        public GachaModel gachaModel;

        [SerializeField]
        private InfiniteScroll infScroll = null;


        public const int COLUMN_COUNT = 6;


        private void Awake()
        {
            this.StartCoroutine(this.Initialize());
        }

        private IEnumerator Initialize()
        {
            while(gachaModel == null)
            {
                yield return null;
            }

            // Rounds up, so 13 contents make 3 rows.
            int rowCount = Mathf.CeilToInt((float)this.gachaModel.displayContents.Count / (float)COLUMN_COUNT);
            this.infScroll.Initialize(rowCount);
        }

        /// <summary>
        /// Maps a row and column offset to a content index: row 2, offset 3 gives 15.
        /// </summary>
        public int CountToIndex(int _count, int _offset)
        {
            if(_count == 0)
            {
                return _offset;
            }
            int wait = _count * COLUMN_COUNT;
            return wait + _offset;
        }
    }
}
