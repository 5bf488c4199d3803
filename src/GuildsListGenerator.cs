/*
 * Holds the guild list given to Initialize and a working copy, and shows the copy through an
 * InfiniteScroll that Generate resets and rebuilds in a coroutine. GetData answers index lookups,
 * and CallOnButtonRole and CallOnButtonCheer pass row presses on to subscribers. SetHasEnrolled
 * changes one guild's enrolled flag both on its visible row and in the copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Saga;

namespace Saga
{
    public class GuildsListGenerator : MonoBehaviour
    {
        [SerializeField]
        private InfiniteScroll infiniteScroll = null;

        /// <summary>
        /// __master__ is the caller's list as passed; datas is a new List copied from it by
        /// InitializeList, so the copy's order can change without touching the caller's list.
        /// </summary>
        private List<GuildData> __master__ = null;
        private List<GuildData> datas = null;

        public event Action<GuildData> onClickRole;
        public event Action<GuildData> onClickCheer;

        public enum OrderField
        {
            TOTAL_POWER = 0,
            ROLE = 1,
            TODAY_EXP = 2,
            LOGIN_AT = 3,
        }

        public enum Order
        {
            ASC = 0,
            DESC = 1,
        }

        OrderField orderField;

        private Order order = Order.DESC;

        private bool isInitialized = false;

        public bool isDoneInitializeCoroutine()
        {
            return infiniteScroll.isDoneInitializeCoroutine;
        }

        /// <summary>
        /// This only sets the data; Generate must follow before any rows appear.
        /// </summary>
        public void Initialize(List<GuildData> _datas)
        {
            SetMaster(_datas);
            InitializeList();
            isInitialized = true;
        }

        public void Generate()
        {
            StartCoroutine(GenerateCroutine());
        }

        /// <summary>
        /// Resets a scroll that was set up before, builds it for datas.Count rows, waits frame by
        /// frame for its setup, then calls ShowLatestItem(0, 1).
        /// </summary>
        IEnumerator GenerateCroutine()
        {
            if (infiniteScroll.isInitialized)
            {
                infiniteScroll.ResetData();
            }
            infiniteScroll.Initialize(datas.Count, 0, false);
            while (!infiniteScroll.isDoneInitializeCoroutine)
            {
                yield return null;
            }
            infiniteScroll.ShowLatestItem(0, 1);
        }

        /// <summary>
        /// マスターデータをセット
        /// </summary>
        void SetMaster(List<GuildData> _datas)
        {
            __master__ = _datas;
        }

        public void CallOnButtonRole(GuildData _data)
        {
            if (onClickRole == null) { return; }
            onClickRole(_data);
        }

        public void CallOnButtonCheer(GuildData _data)
        {
            if (onClickCheer == null) { return; }
            onClickCheer(_data);
        }

        /// <summary>
        /// メンバーデータを取得する
        /// </summary>
        public GuildData GetData(int _count)
        {
            // An index at or past Count gives null, for example 3 with three guilds.
            return datas.Count > _count ? datas[_count] : null;
        }

        #region Sort

        /// <summary>
        /// リストの並び順を初期状態に戻す
        /// </summary>
        public void InitializeList()
        {
            datas = new List<GuildData>(__master__);
        }

        public void SetHasEnrolled(GuildData _data, bool _bool)
        {
            // Before Initialize there is no copy, so nothing is changed.
            if (datas == null) { return; }

            // Only the first on-screen row whose guildId matches is updated, and rows with no data
            // are skipped.
            foreach (var item in infiniteScroll.GetItemList())
            {
                var itemComponet = item.GetComponent<GuildListUIView>();
                if (itemComponet.data != null && itemComponet.data.guildId == _data.guildId)
                {
                    itemComponet.SetHasEnrolled(_bool);
                    break;
                }
            }
            // Updating the data item as well means a row bound to it again later shows the same
            // flag.
            foreach (var item in datas)
            {
                if (item.guildId == _data.guildId)
                {
                    item.SetHasEnrolled(_bool);
                    break;
                }
            }
        }

        #endregion
    }
}
