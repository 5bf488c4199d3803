/*
 * Forwards the end of the character image's scale-down animation to the callback stored by
 * Initialize. With no callback stored, the event does nothing.
 */
using UnityEngine;

namespace Saga
{
    // キャラクターの画像用のアニメーションが終わったときの処理
    public class CharacterImageUIView : MonoBehaviour
    {
        private System.Action eventCallback;
        public CharacterImageUIView()
        {
        }

        public void Initialize(System.Action _eventCallback)
        {
            this.eventCallback = _eventCallback;
        }

        public void ScaledownAnimationEndEvent()
        {
            if (this.eventCallback != null) {
                this.eventCallback();
            }
        }
    }
}
