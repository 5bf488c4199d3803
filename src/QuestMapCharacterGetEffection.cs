/*
 * Plays the character-acquired sequence. It waits a frame, then pauses the animator and hides chat
 * while the character's standing image loads. After that it resumes the animation, plays a jingle
 * after 3 seconds and shows the received-items popup a second later. OnClick restores chat and
 * hides the object only once that popup has appeared.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class QuestMapCharacterGetEffection : MonoBehaviour
	{
        [SerializeField]
        Animator animator;
        [SerializeField]
        Image charagetImage;
        bool allowClose;

        public Coroutine StartCharacterGetEffection(int _characterId, List<Dictionary<string, object>> _recievedItem)
        {
            gameObject.SetActive(true);
            this.animator.enabled = true;
            this.allowClose = false;
            return StartCoroutine(this.effectionProcess(_characterId, _recievedItem));
        }

		private IEnumerator effectionProcess(int _characterId, List<Dictionary<string, object>> _recievedItem)
		{
            yield return null;
            this.animator.enabled = false;
            ChatRoot.Instance.ChatWindow.SetVisible(false);
            var characterImageLoaded = false;
            this.charagetImage.gameObject.SetActive(false);
            var character = GameManager.Instance.charactersHolder.Get(_characterId);
            this.charagetImage.material = Character.CreateStandingMaterial(character.characterId, character.DisplayLevel, delegate() 
            {
                // Unity's overloaded null check also catches an image destroyed before the
                // material finished loading.
                if (this.charagetImage == null) return;
                this.charagetImage.gameObject.SetActive(true);
                characterImageLoaded = true;
            });
            while(!characterImageLoaded) yield return null;

            this.animator.enabled = true;
            yield return new WaitForSeconds(3.0f);
            SoundPlayer.Instance.PlaySE(SoundPlayer.SE.ITEM_GET_JINGLE01);
            yield return new WaitForSeconds(1.0f);
            ItemReceivedPopup.Show(_recievedItem, transform.parent);
            this.allowClose = true;
		}

		public void OnClick()
		{
            // Clicks are ignored until allowClose is set after the received-items popup is shown.
            if (!allowClose) return;
            ChatRoot.Instance.ChatWindow.SetVisible(true);
            gameObject.SetActive(false);
		}
	}
}
