/*
 * Opens an 860 by 500 popup listing characters. SetContents instantiates the list prefab from
 * Resources, passes the list to its CharactersListGenerator, generates it and subscribes to its
 * click and long-press events, each of which plays the OK sound and forwards the character to the
 * caller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Saga
{
	public class CharacterListPopup : Popup
	{
		[SerializeField]
		public Text title;

		public static CharacterListPopup Show(Action<Character> onClick, Action<Character> onLongPress, List<Character> _characters = null)
		{
			CharacterListPopup popup = Create(860, 500, (GameObject _gameObject) =>
			{
				return _gameObject.AddComponent<CharacterListPopup>();
			})
				as CharacterListPopup;

			popup.SetContents (onClick, onLongPress, _characters);

			return popup;
		}

		public void SetContents(Action<Character> onClick, Action<Character> onLongPress, List<Character> _characters)
		{
			GameObject load = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/CharacterList"));
			load.transform.SetParent(contents.transform, false);
			CharactersListGenerator generator = load.transform.Find("CharactersList").GetComponent<CharactersListGenerator>();
			generator.Initialize(_characters);
			generator.Generate(5);
            // A tap forwards the character and closes the popup, while a long press forwards it
            // and leaves the popup open.
            generator.onClick += (Character _character) =>
                {
                    SoundPlayer.Instance.PlayButtonOK();
                    onClick(_character);
                    Hide();
                };
            generator.onLongPress += (Character _character) => {
				SoundPlayer.Instance.PlayButtonOK();
				onLongPress(_character);
            };

		}
	}
}
