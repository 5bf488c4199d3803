/*
 * A chat message item with an extra delete button reference.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ChatListItem : ChatMessageItem
	{
		public Button deleteButton;
    }
}
