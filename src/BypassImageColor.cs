/*
 * Reapplies the serialized color to the target Image every frame, overriding other changes to it.
 */
namespace Saga
{
    using UnityEngine;
    using UnityEngine.UI;

    public class BypassImageColor : MonoBehaviour
    {
        public Image image = null;
		public Color color = Color.white;

		private void Update()
		{
            image.color = color;
        }
    }
}
