/*
 * Shows a localized join message for a world channel and reports a fixed size to Unity's layout
 * system. SetContent puts the room id into the world_channel_join_message template. The
 * ILayoutElement members report 400 by 40 for minimum, preferred and flexible size and do no
 * layout work of their own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ChatJoinItem : MonoBehaviour, ILayoutElement
	{
		[SerializeField]
		private I18nText joinMessage;

        private int textByteCount = 0;
        private float rayoutHeight = 40.0f;
        private float rayoutWidth = 400.0f;

        public void SetContent(string _roomId)
        {
			// If no text component is assigned, the call does nothing.
			if (this.joinMessage != null)
			{
				var text = I18n.Instance.t("world_channel_join_message", string.Empty);
				this.joinMessage.text = string.Format(text, _roomId);
			}
		}

        #region Implementation of ILayoutElement
        public virtual float flexibleHeight { get { return rayoutHeight; } }
        public virtual float flexibleWidth { get { return rayoutWidth; } }
        public virtual int layoutPriority { get { return 0; } }
        public virtual float minHeight { get { return rayoutHeight; } }
        public virtual float minWidth { get { return rayoutWidth; } }
        public virtual float preferredHeight { get { return rayoutHeight; } }
        public virtual float preferredWidth { get { return rayoutWidth; } }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        #endregion
    }
}
