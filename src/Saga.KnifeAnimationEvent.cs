/*
 * Plays the knife sound effect once, on the first frame the object's world y drops below 1.0;
 * Reset arms it again for the next drop.
 */
using System;
using UnityEngine;
namespace Saga
{
    /// <summary>
    /// ナイフのSEを鳴らす
    /// </summary>
    public class KnifeAnimationEvent : MonoBehaviour
    {
        private Boolean seEnable = true;

        private static float SE_PLAY_HEIGHT = 1.0f;

        public void Reset()
        {
            seEnable = true;
        }

        void Update()
        {
            if (seEnable)
            {
                if (this.gameObject.transform.position.y < SE_PLAY_HEIGHT)
                {
                    SoundPlayer.Instance.PlaySE(SoundPlayer.SE.GACHA_KNIFE, gameObject);
                    // Disarming here keeps later frames below the height from repeating the sound.
                    seEnable = false;
                }
            }
        }
    }
}
