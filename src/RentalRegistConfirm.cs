/*
 * Asks the player to confirm setting or unsetting a character for rental. The popup shows the
 * character's icon and a localized message chosen by Type, and OK passes the character to the
 * caller's callback before closing. Only the SET case offers a Cancel button.
 */
namespace Saga
{
	using System;
	using SimpleJSON;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;

	public class RentalRegistConfirm : Popup
	{
		//確認種別
		public enum Type{
			SET,
			UNSET
		}
		/// <summary>
		/// Builds a 600x400 popup and fills it immediately, so callers need only this one call.
		/// </summary>
		public static RentalRegistConfirm Show (Type _type,Character _character,UnityAction <Character> okCallback)
		{
			var popup = Popup.Create (600, 400, (GameObject _gameObject) => {
				return _gameObject.AddComponent<RentalRegistConfirm> ();
			}) as RentalRegistConfirm;
			popup.SetContents (_type, _character, okCallback);
			return popup;
		}

		public void SetContents (Type _type, Character _character, UnityAction<Character> okCallback)
		{
			var prefab = GameObject.Instantiate (Resources.Load<UnityEngine.GameObject> ("UI/Popup/RentalRegistConfirm"));
			prefab.transform.SetParent (contents.transform, false);
            // The icon is enlarged 1.4 times and placed inside the prefab's "bg" child.
            var characterSprite = CharacterHelper.CreateIcon(_character, CharacterRawIcon.DefineParts.BASIC_ICON);
            characterSprite.ChangeScale(1.4f);
            characterSprite.transform.SetParent(prefab.transform.Find("bg").transform, false);
            Text comment = prefab.transform.Find ("Comment").GetComponent<Text> ();
            Button ok = prefab.transform.Find("Button/Ok").GetComponent<Button>();
            Button cancel = prefab.transform.Find("Button/Cancel").GetComponent<Button>();
			// SET keeps Cancel, which only closes the popup. UNSET hides Cancel, so OK is the only
			// way out.
			if (_type == Type.SET){
				comment.text = I18n.Instance.t("regist_confirm_title", "rental");
                cancel.onClick.AddListener(() => {
                    SoundPlayer.Instance.PlayButtonCancel();
					this.Hide();
                });
			} else {
				comment.text = I18n.Instance.t("unset_title", "rental");
				cancel.gameObject.SetActive(false);
			}

			// The callback runs before Hide, so it receives the character while the popup is still
			// open.
			ok.onClick.AddListener(() => {
                SoundPlayer.Instance.PlayButtonOK();
				okCallback(_character);
				this.Hide();
			});
		}
	}
}
