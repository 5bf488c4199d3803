/*
 * Builds character icons by loading the IconChara prefab from Resources, instantiating it, and
 * adding the requested icon component. That component is then initialized with the character and
 * its parts. The last overload also attaches a click callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Saga;

namespace Saga
{
	public static class CharacterHelper
	{
		// クラス内で使いまわす
		static T CreateIcon<T> () where T : CharacterRawIcon {
			var _prefab = Resources.Load<GameObject>("Common/IconChara");
			var _obj = Object.Instantiate(_prefab);

			// The component is added fresh to the new instance rather than taken from the prefab.
			var _icon = _obj.AddComponent<T> ();
			if (_icon == null) {
				return null;
			}

			return _icon;
		}

		// CharacterRawIcon
		public static CharacterRawIcon CreateIcon (Character _chara, CharacterRawIcon.DefineParts _defParts) {
			var _icon = CreateIcon<CharacterRawIcon>();
			if (_icon == null) {
				return null;
			}

			_icon.Initialize (_chara, _defParts);

			return _icon;
		}

		public static CharacterIcon CreateIcon (Character _chara, CharacterRawIcon.DefineParts _defParts, bool _isPopup) {
			var _icon = CreateIcon<CharacterIcon>();
			if (_icon == null) {
				return null;
			}

			_icon.Initialize (_chara, _defParts, _isPopup);

			return _icon;
		}

		public static CharacterIcon CreateIcon (Character _chara, CharacterRawIcon.DefineParts _defParts, CharacterIcon.NotifyClicked _clicked, bool _isPopup) {
			// Built through the popup overload, with the click callback assigned afterwards.
			var _icon = CreateIcon(_chara, _defParts, _isPopup);
			if (_icon == null) {
				return null;
			}

			_icon.notifyClicked = _clicked;

			return _icon;
		}
	}
}
