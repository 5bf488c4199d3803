/*
 * Builds avatar icons by loading the AvatarIcon prefab from Resources, instantiating it, and
 * initializing its AvatarIcon component with icon, frame and player ids plus optional click and
 * long-press callbacks. The other overloads take those ids from a Player or OtherPlayer.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Saga;

namespace Saga
{
	public static class AvatarHelper
	{
		public static AvatarIcon	CreateIcon (int _iconId, int _iconFrameId = 0, int _playerId = 0, UnityAction <AvatarIcon> _clickAction = null, UnityAction <AvatarIcon> _longPressedAction = null) {
			var _prefab = Resources.Load<GameObject>("UI/Common/AvatarIcon");
			var _obj = Object.Instantiate(_prefab);

			var _avatar = _obj.GetComponent<AvatarIcon>();
			// If the prefab has no AvatarIcon component, null is returned, and the instantiated
			// object is left in the scene.
			if (_avatar == null) {
				return null;
			}
			_avatar.Initialize (_iconId, _iconFrameId, _playerId);

			_avatar.SetClickAction (_clickAction);
			_avatar.SetLongPressedAction (_longPressedAction);

			return _avatar;
		}

		/// <summary>
		/// No long-press action is passed here, so it is set to null.
		/// </summary>
		public static AvatarIcon CreateIcon (Player _player, UnityAction <AvatarIcon> _clickAction = null) {
			return CreateIcon (_player.iconId, _player.iconFrameId, _player.playerId, _clickAction);
		}

		public static AvatarIcon CreateIcon (OtherPlayer _player, UnityAction <AvatarIcon> _clickAction = null, UnityAction <AvatarIcon> _longPressedAction = null) {
			return CreateIcon (_player.iconId, _player.iconFrameId, _player.playerId, _clickAction, _longPressedAction);
		}
	}
}
