/*
 * Acts as one reusable row of the activity scroll: each time the scroll assigns it an index,
 * UpdateItem fetches that log from the list view and shows its message and elapsed-time text.
 */
using Saga.InfiniteScrolls;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Saga
{
    public class GuildActivityUIView : UIBehaviour, InfiniteScrolls.Item
    {
        [SerializeField]
        private GuildActivityListUIView view;

        [SerializeField]
        private Text textMessage;

        [SerializeField]
        private Text textDate;

        private Guild.ActivityLog activityLog;

        public void UpdateItem(int _count)
        {
            // The index comes from the infinite scroll, which was sized with the log count in
            // GuildActivityListUIView.Initialize.
            activityLog = view.GetAcitvityLog(_count);

            textMessage.text = activityLog.message;
            textDate.text = activityLog.elapseTimeString;
        }

        public void OnClick()
        {
        }
    }
}
