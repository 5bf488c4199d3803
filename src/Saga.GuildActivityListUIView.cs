/*
 * Holds a guild's activity log list and sizes an infinite scroll to its count; the scroll's item
 * views then pull entries by index through GetAcitvityLog.
 */
using System;
using System.Collections.Generic;
using Saga.InfiniteScrolls;
using UnityEngine;

namespace Saga
{
    public class GuildActivityListUIView : MonoBehaviour
    {
        [SerializeField]
        private InfiniteScroll infiniteScroll;

        private List<Guild.ActivityLog> activityLogs;
        
        public void Initialize(List<Guild.ActivityLog> _activityLogs)
        {
            activityLogs = _activityLogs;

            // The logs are stored even without a scroll, so lookups still work.
            if (infiniteScroll == null)
                return;

            infiniteScroll.Initialize(activityLogs.Count);
        }

        public Guild.ActivityLog GetAcitvityLog(int _num)
        {
            // An index at or past the end returns null instead of throwing; for example, with 3
            // logs, index 3 gives null.
            return activityLogs.Count > _num ? activityLogs[_num] : null;
        }
    }
}
