/*
 * Shows raid results in an InfiniteScroll with one scroll entry per result, keeping a master list
 * and a working copy like the other list generators. Generate resets and rebuilds the scroll, then
 * shows it from the top. AnimateScrollToItem is a coroutine that glides the scroll to a given
 * entry and then settles the view there with ShowLatestItem.
 */
namespace Saga {
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	using System.Collections.Generic;

	public class RaidResultListGenerator : MonoBehaviour {
		const float ANIMATE_SCROLL_SPEED = 0.1f;	/* スクロールアニメーションのスピード */
		[SerializeField] InfiniteScroll infiniteScroll;

		List<RaidResult> __master__;
		List<RaidResult> datas;
		bool isInitialized;

		public bool isDoneInitializeCoroutine() {
			return this.infiniteScroll.isDoneInitializeCoroutine;
		}

		public bool CheckLast(int _num)
		{
			return infiniteScroll.CheckLast(_num);
		}

		public void Initialize(List<RaidResult> _datas) {
		 	this.SetMaster(_datas);
			this.InitializeList();
		 
			this.isInitialized = true;
		}

		public void Generate() {
			this.StartCoroutine(GenerateCroutine());
		}

		IEnumerator GenerateCroutine() {
			if (this.infiniteScroll.isInitialized) {
				this.infiniteScroll.ResetData(); 
			}

			this.infiniteScroll.Initialize(
				this.datas.Count, 
				0, 
				false);
			while (! this.infiniteScroll.isDoneInitializeCoroutine) {
				yield return null;
			}

			this.infiniteScroll.ShowLatestItem(0, 1); /* 上から順番に表示 */
		}

		void SetMaster(List<RaidResult> _datas)
		{
			this.__master__ = _datas;
		}

		public RaidResult GetData(int _count)
		{
			// Out-of-range indices give null instead of throwing.
			return this.datas.Count > _count ? this.datas[_count] : null;
		}

		public int GetDataCount()
		{
			return this.datas.Count;
		}

		public void InitializeList()
		{
			this.datas = new List<RaidResult>(this.__master__);
		}

		/* スクロールアニメーションに渡すresultItem一覧を返す */
        public List<RectTransform> GetItemList() {
            return this.infiniteScroll.GetItemList();
        }

        public IEnumerator AnimateScrollToItem(int _index, int _offset) {
            // Indices 0 and 1 are not animated. Index 0 shows from the top with offset 1, and
            // index 1 shows index 0 with offset 0.
            if (_index > 1) {
                /* _offsetを考慮しているので-Iをする */
                _index--;
                var _destinationY = this.infiniteScroll.GetItemPosition(_index, _offset);
                var _distance = _destinationY - this.infiniteScroll.GetCurrentPosition().y;

                var isFinish = false;
                while (! isFinish) {
                    yield return null;

                    // Each frame moves a share of the starting distance equal to deltaTime over
                    // 0.1, capped at 1. At 0.016 s per frame that is 16% per frame, about seven
                    // frames in all, and a frame longer than 0.1 s covers the whole distance at
                    // once.
                    var _speed = Time.deltaTime / RaidResultListGenerator.ANIMATE_SCROLL_SPEED;
                    _speed = (_speed > 1) ? 1 : _speed;
                    var _delta = _speed * _distance;
                    this.infiniteScroll.ManualScroll(_delta);

                    var _currentDistance = _destinationY - this.infiniteScroll.GetCurrentPosition().y;
                    // Reaching or passing the target in the direction of travel ends the move,
                    // unless an offset is still set. In that case the target is recomputed with
                    // offset 0 and the loop continues.
                    if (_distance == 0 || (_distance > 0 && _currentDistance <= 0) || (_distance < 0 && _currentDistance >= 0)) {
                        /* 1回offsetを補正した位置でスクロールする、もしくは端数部分を考慮して止める */
                        if (_offset != 0) {
                            _offset = 0;
                            _destinationY = this.infiniteScroll.GetItemPosition(_index, _offset);
                            _distance = _destinationY - this.infiniteScroll.GetCurrentPosition().y;
                        } else {
                            isFinish = true;
                        }
                    }
                }
                // The final view is shown at the decremented index with offset 0.
                _offset = 0;
            } else {
                _offset = (_index == 0) ? 1 : 0;
                _index = 0;
            }
            this.infiniteScroll.ShowLatestItem(_index, _offset);
        }
	}
}
