/*
 * Swaps the sprite on a serialized image, ignoring a null sprite or an unassigned image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class RewardTypeUIView : MonoBehaviour
	{
		[SerializeField]
		private Image rewardTypeImage;

		public void SetRewardTypeImage(Sprite _sprite)
		{
			if (_sprite == null)
			{
				return;
			}
			if (rewardTypeImage != null)
			{
				rewardTypeImage.sprite = _sprite;
			}
		}
	}
}
