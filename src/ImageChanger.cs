/*
 * Swaps the sprite, and by default the color, of the Image on the same object to one of a
 * serialized list of entries picked by index, and applies the serialized index at Awake.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Saga
{
    /// <summary>
    /// RequireComponent keeps an Image on the object, and SetImageParam fetches it on first use.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class ImageChanger : MonoBehaviour
    {
        [SerializeField]
        private DataHolder[] elements = new DataHolder[0];

        [SerializeField]
        private int currentIndex;

        private Image image;

        [Serializable]
        private class DataHolder
        {
            [SerializeField]
            public Sprite sourceImage;
            
            [SerializeField]
            public Color color = Color.white;
        }

        void Awake()
        {
            Change(currentIndex);
        }

        /// <summary> 画像の切り替え </summary>
        public void Change(int _index, bool _changeColor = true)
        {
            // The index is stored even when it is out of range, and SetImageParam then leaves the
            // image as it was. A negative index would throw when elements is indexed.
            currentIndex = _index;
            SetImageParam(_index, _changeColor);
        }

        void SetImageParam(int _index, bool _changeColor)
        {
            if (elements.Length <= _index) { return; }
            if(image==null)
            {
                image = gameObject.GetComponent<Image>();
            }

            var target = elements[_index];
            image.sprite = target.sourceImage;

            // Passing false keeps the current color and swaps only the sprite.
            if (_changeColor)
            {
                image.color = target.color;
            }
        }

    }
}
