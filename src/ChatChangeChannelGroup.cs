/*
 * Holds a Content object reference set in the inspector and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ChatChangeChannelGroup : MonoBehaviour
	{
		public GameObject Content;
	}
}
