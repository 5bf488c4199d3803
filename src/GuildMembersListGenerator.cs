/*
 * Keeps the guild member list given to it and a separate working copy, sorts the copy by one of
 * four fields in either direction, and shows it through an InfiniteScroll while answering index
 * lookups through GetMember. Initialize or UpdateData sets the list, and Generate then resets and
 * rebuilds the scroll in a coroutine. The current field and direction are stored, so UpdateData,
 * SortAsc, SortDesc and the sort popup reapply them. Row button presses reach subscribers through
 * the CallOnButton methods and the four events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Saga;

namespace Saga
{
    public class GuildMembersListGenerator : MonoBehaviour
    {
        /// <summary>
        /// ギルド情報からユーザー情報にタブ切替したときのメンバー用
        /// </summary>
        [SerializeField]
        private InfiniteScroll infiniteScroll = null;

        /// <summary>
        /// __master__ is the caller's list as passed, while members is the copy that gets sorted;
        /// InitializeList rebuilds members from __master__, so sorting reorders only the copy and
        /// never the caller's list.
        /// </summary>
        private List<GuildMember> __master__ = null;
        private List<GuildMember> members = null;

        /// <summary>
        /// Each event is raised by the matching CallOnButton method, which returns quietly when no
        /// handler is attached.
        /// </summary>
        public event Action<GuildMember> onClickRole;
        public event Action<GuildMemberUIView> onClickCheer;
        public event Action<GuildMemberUIView> onClickDenial;
        public event Action<GuildMemberUIView> onClickApproval;

        public GuildMain.State state = GuildMain.State.INFORMATION;

        private bool isInitialized = false;

        /// <summary>
        /// 現在のソート順選択
        /// </summary>
        public OrderField orderField { get; private set; }

        /// <summary>
        /// 現在のソート順選択
        /// </summary>
        public Order order { get; private set; }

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

        /// <summary>
        /// Lets callers poll until the scroll's own setup coroutine, started by Generate, has
        /// finished.
        /// </summary>
        public bool isDoneInitializeCoroutine()
        {
            return infiniteScroll.isDoneInitializeCoroutine;
        }

        /// <summary>
        /// These are the defaults used by the parameterless Sort and shown first in the popup: last
        /// login, ascending.
        /// </summary>
        private void Start()
        {
            orderField = OrderField.LOGIN_AT;
            order = Order.ASC;
        }

        /// <summary>
        /// This only sets the data; nothing is sorted or shown until Sort and Generate are called.
        /// </summary>
        public void Initialize(List<GuildMember> _members)
        {
            SetMaster(_members);
            InitializeList();
            isInitialized = true;
        }

        /// <summary>
        /// データの更新
        /// </summary>
        public void UpdateData(List<GuildMember> _members)
        {
            // Going back to the new master order before Sort keeps the user's chosen field and
            // direction, whatever order the old list had.
            SetMaster(_members);
            InitializeList();
            Sort();
            // This refreshes the rows from the new master list, in the chosen order.
            infiniteScroll.UpdateItems(_members.Count);
        }

        public void Generate()
        {
            StartCoroutine(GenerateCroutine());
        }

        /// <summary>
        /// Resets a scroll that was set up before, builds it for members.Count rows, and waits one
        /// frame at a time for its setup coroutine, so ShowLatestItem(0, 1) runs only after setup
        /// is done.
        /// </summary>
        IEnumerator GenerateCroutine()
        {
            if (infiniteScroll.isInitialized)
            {
                infiniteScroll.ResetData();
            }
            // The row count comes from the sorted copy, so GetMember indices 0 to Count - 1 line
            // up with the rows.
            infiniteScroll.Initialize(members.Count, 0, false);
            while (!infiniteScroll.isDoneInitializeCoroutine)
            {
                yield return null;
            }
            infiniteScroll.ShowLatestItem(0, 1);
        }

        /// <summary>
        /// マスターデータをセット
        /// </summary>
        void SetMaster(List<GuildMember> _members)
        {
            __master__ = _members;
        }

        public void CallOnButtonRole(GuildMember _member)
        {
            if (onClickRole == null) { return; }
            onClickRole(_member);
        }

        public void CallOnButtonCheer(GuildMemberUIView _view)
        {
            if (onClickCheer == null) { return; }
            onClickCheer(_view);
        }

        public void CallOnButtonDenial(GuildMemberUIView _view)
        {
            if (onClickDenial == null) { return; }
            onClickDenial(_view);
        }

        public void CallOnButtonApproval(GuildMemberUIView _view)
        {
            if (onClickApproval == null) { return; }
            onClickApproval(_view);
        }

        /// <summary>
        /// メンバーデータを取得する
        /// </summary>
        public GuildMember GetMember(int _count)
        {
            // An index at or above Count gives null, for example index 5 with five members; a
            // negative index is not checked and must not be passed.
            return members.Count > _count ? members[_count] : null;
        }

        /// <summary> ソート用ポップアップ表示 デフォルトではスクロールView直下に設置、_transformで設置先変更 </summary>
        public void ShowSortPopup(Transform _transform = null, Text _text = null)
        {
            // The popup opens on the current field and direction and calls SortWithGenerate when
            // one is picked, so the list is re-sorted and rebuilt. Without a _transform the popup
            // goes under this object's parent, and passing false to SetParent keeps its local
            // position and scale instead of its world placement.
            GuildMemberSortSettingPopup _popup = GuildMemberSortSettingPopup.Show();
            _popup.SetContents(orderField, order, _text);
            _popup.onSort += SortWithGenerate;
            _popup.transform.SetParent(_transform != null ? _transform : this.transform.parent, false);
        }

        #region Sort

        /// <summary>
        /// リストの並び順を初期状態に戻す
        /// </summary>
        public void InitializeList()
        {
            // The new List is copied from __master__, so earlier sorts are undone and the master
            // order comes back.
            members = new List<GuildMember>(__master__);
        }

        /// <summary>
        /// Field and direction are stored before sorting, so the parameterless Sort, SortAsc,
        /// SortDesc and the popup reuse them. A field outside the four cases is stored but leaves
        /// the list as it is.
        /// </summary>
        public void Sort(OrderField _orderField, Order _order)
        {
            orderField = _orderField;
            order = _order;
            switch (_orderField)
            {
                case OrderField.TOTAL_POWER:
                    if (_order == Order.ASC)
                    {
                        OrderByTotalPowerAsc();
                    }
                    else
                    {
                        OrderByTotalPowerDesc();
                    }
                    break;
                case OrderField.ROLE:
                    if (_order == Order.ASC)
                    {
                        OrderByRoleAsc();
                    }
                    else
                    {
                        OrderByRoleDesc();
                    }
                    break;
                // TODAY_EXP sorts on accExp3Days.
                case OrderField.TODAY_EXP:
                    if (_order == Order.ASC)
                    {
                        OrderByAccExpAsc();
                    }
                    else
                    {
                        OrderByAccExpDesc();
                    }
                    break;
                case OrderField.LOGIN_AT:
                    if (_order == Order.ASC)
                    {
                        OrderByLastLoginAtAsc();
                    }
                    else
                    {
                        OrderByLastLoginAtDesc();
                    }
                    break;
            }

        }

        /// <summary>
        /// Sorting alone does not touch the scroll; Generate rebuilds it so the new order is shown.
        /// </summary>
        public void SortWithGenerate(OrderField _orderField, Order _order)
        {
            Sort(_orderField, _order);
            Generate();
        }

        /// <summary>
        /// Keeps the stored field and sets only the direction; SortDesc does the same with DESC.
        /// </summary>
        public void SortAsc()
        {
            SortWithGenerate(orderField, Order.ASC);
        }

        public void SortDesc()
        {
            SortWithGenerate(orderField, Order.DESC);
        }

        /// <summary>
        /// Reapplies the stored field and direction to the current copy; UpdateData relies on this
        /// after it restores the master order.
        /// </summary>
        public void Sort()
        {
            Sort(orderField, order);
        }

        // ギルドメンバーのパワー(降順)
        public void OrderByTotalPowerDesc()
        {
            // The comparison returns b minus a, so larger power comes first: with a = 300 and b =
            // 500 it returns 200, which puts a after b. List.Sort is not stable, so members with
            // equal power may change places.
            members.Sort(delegate (GuildMember a, GuildMember b)
            {
                return (b.totalPower - a.totalPower);
            });
        }

        // ギルドメンバーのパワー(昇順)
        public void OrderByTotalPowerAsc()
        {
            // a minus b puts smaller power first; every ascending and descending pair below
            // follows the same sign rule.
            members.Sort(delegate (GuildMember a, GuildMember b)
            {
                return (a.totalPower - b.totalPower);
            });
        }

        // ギルドメンバーの役職(降順)
        public void OrderByRoleDesc()
        {
            // Builds a lookup from role to its sort value out of the player's guild role list on
            // every call. Each role may appear there only once, since Dictionary.Add throws on a
            // repeat, and every member's role must be in it or the indexer throws.
            Dictionary<GuildConst.ROLE, int> sortDatas = new Dictionary<GuildConst.ROLE, int>();
            List<Guild.RoleData> list = GameManager.GetGuild().playerGuild.roleList;
            for (int i = 0; i < list.Count; i++)
            {
                sortDatas.Add(list[i].role, list[i].sort);
            }
            members.Sort(delegate (GuildMember a, GuildMember b)
            {
                // Higher sort value comes first: roles with sort values 1 and 3 come out as 3,
                // then 1.
                return (sortDatas[b.role] - sortDatas[a.role]);
            });
        }

        // ギルドメンバーの役職(昇順)
        public void OrderByRoleAsc()
        {
            Dictionary<GuildConst.ROLE, int> sortDatas = new Dictionary<GuildConst.ROLE, int>();
            List<Guild.RoleData> list = GameManager.GetGuild().playerGuild.roleList;
            for (int i = 0; i < list.Count; i++)
            {
                sortDatas.Add(list[i].role, list[i].sort);
            }
            members.Sort(delegate (GuildMember a, GuildMember b)
            {
                // Lower sort value comes first: sort values 3 and 1 come out as 1, then 3.
                return (sortDatas[a.role] - sortDatas[b.role]);
            });
        }

        // 獲得経験値(降順)
        public void OrderByAccExpDesc()
        {
            members.Sort(delegate (GuildMember a, GuildMember b)
            {
                // Larger accExp3Days comes first.
                return (b.accExp3Days - a.accExp3Days);
            });
        }

        // 獲得経験値(昇順)
        public void OrderByAccExpAsc()
        {
            members.Sort(delegate (GuildMember a, GuildMember b)
            {
                return (a.accExp3Days - b.accExp3Days);
            });
        }

        // ログイン時間(降順)
        public void OrderByLastLoginAtDesc()
        {
            members.Sort(delegate (GuildMember a, GuildMember b)
            {
                // Larger lastLoginAt comes first; the ascending version below puts the smallest
                // first, and that ascending order is the default set in Start.
                return (b.lastLoginAt - a.lastLoginAt);
            });
        }

        // ログイン時間(昇順)
        public void OrderByLastLoginAtAsc()
        {
            members.Sort(delegate (GuildMember a, GuildMember b)
            {
                return (a.lastLoginAt - b.lastLoginAt);
            });
        }

        #endregion
    }
}
