/*
 * Sets up one quest icon on the map from its QuestInformation. Initialize takes three sprites
 * (small, small flag, story) and picks one look: large when symbolId is 10 or more, story when
 * type is 1, otherwise small. Locked states are drawn at half brightness. Large icons also show
 * earned stars. Any open quest with no stars gets the new mark, scaled to the look.
 * balloonContentType 2, 3 or 4 adds a drop icon, which the getters return only while it is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class QuestMapIconUIView : MonoBehaviour
    {
        [SerializeField]
        private Image imageSmall;
        [SerializeField]
        private Image imageSmallFlag;
        [SerializeField]
        private Image imageStory;
        [SerializeField]
        private Image imageLarge;
        [SerializeField]
        private List<GameObject> stars = new List<GameObject>();
        [SerializeField]
        private List<Image> starsBase = new List<Image>();
        [SerializeField]
        private GameObject star;
        [SerializeField]
        private GameObject effectNew;
        public Image imageNew;
        [SerializeField]
        private GameObject dropItemIcon;
        [SerializeField]
        private I18nImage dropCharacterIcon;

        protected enum QuestState
        {
            NONE,
            OPEN,
            CLEAR
        }

        protected QuestMap.QuestInformation data;

        /// <summary>
        /// symbolId 10 or more makes the icon large; for example, 9 is small or story and 10 is
        /// large.
        /// </summary>
        public bool large { get { return data.symbolId >= 10; } }
        public void Initialize(QuestMap.QuestInformation _data, Sprite[] _sprites)
        {
            this.data = _data;

            // _sprites must hold at least three entries, in the order small, small flag, story.
            this.imageSmall.sprite = _sprites[0];
            this.imageSmallFlag.sprite = _sprites[1];
            this.imageStory.sprite = _sprites[2];
            this.ShowIcon();
            if (this.large) this.SetStar();
            SetDropItem();
            // Open with zero stars counts as new. The mark is scaled 0.8 for large, 0.6 for story
            // and 0.5 for small icons.
            if (data.open && data.star == 0)
            {
                this.imageNew.gameObject.SetActive(true);
                this.effectNew.SetActive(true);
                if (large)
                {
                    this.effectNew.transform.localScale = Vector3.one * 0.8f;
                }
                else 
                {
                    if (data.type == 1)
                    {
                        this.effectNew.transform.localScale = Vector3.one * 0.6f;
                    }
                    else
                    {
                        this.effectNew.transform.localScale = Vector3.one * 0.5f;
                    }
                }
            }
        }

        public void SetSymbol(Sprite _sprite)
        {
            this.imageLarge.sprite = _sprite;
        }

        /// <summary>
        /// Each look uses its own greying rule. Large greys when it has no stars, is not current
        /// and is not open. Story greys when not open. Small shows the flag whenever it has no
        /// stars and greys both images only when it is also not current.
        /// </summary>
        protected void ShowIcon()
        {
            if (this.large)
            {
                this.imageLarge.gameObject.SetActive(true);
                if (data.star == 0 && !data.current && !data.open)
                {
                    this.imageLarge.color = new Color(0.5f, 0.5f, 0.5f);
                }
            }
            else if (data.type == 1)
            {
                this.imageStory.gameObject.SetActive(true);
                if (!data.open)
                {
                    this.imageStory.color = new Color(0.5f, 0.5f, 0.5f);
                }
            }
            else
            {
                this.imageSmall.gameObject.SetActive(true);
                if( data.star == 0)
                {
                    this.imageSmallFlag.gameObject.SetActive(true);
                    if (!data.current)
                    {
                        this.imageSmallFlag.color = new Color(0.5f, 0.5f, 0.5f);
                        this.imageSmall.color = new Color(0.5f, 0.5f, 0.5f);
                    }
                }
            }
        }
        /// <summary>
        /// Lights the first data.star entries; for example, star 2 lights indices 0 and 1.
        /// starsBase is indexed alongside stars, so it needs at least as many entries when greying
        /// applies.
        /// </summary>
        protected void SetStar()
        {
            star.SetActive(true);
            for (int i = 0; i < stars.Count; i++)
            {
                stars[i].SetActive(i < data.star);
                if (data.star == 0 && !data.current && !data.open)
                {
                    this.starsBase[i].color = new Color(0.5f, 0.5f, 0.5f);
                }
            }

        }

        /// <summary>
        /// Types 2 and 3 place an item icon under the first child of dropItemIcon; type 3 shows the
        /// item balloonContentId. Type 4 loads the sprite named "get_" plus the id plus "_s" into
        /// the character icon. The icon stays fully transparent until loadedAction sets alpha to 1,
        /// so nothing appears before the sprite arrives. Any other type shows no drop icon.
        /// </summary>
        private void SetDropItem()
        {
            if (data.balloonContentType == 2)
            {
                this.dropItemIcon.SetActive(true);
                var icon = ItemHelper.CreateIcon(2, 0, 0, ItemIcon.DefineParts.NONE);
                icon.transform.SetParent(this.dropItemIcon.transform.GetChild(0), false);
            }
            else if (data.balloonContentType == 3)
            { 
                this.dropItemIcon.SetActive(true);
                var item = Saga.Item.Create(data.balloonContentId, 1);
                var icon = ItemHelper.CreateIcon(item, ItemIcon.DefineParts.FRAME);
                icon.transform.SetParent(this.dropItemIcon.transform.GetChild(0), false);
            }
            else if (data.balloonContentType == 4)
            {
                this.dropCharacterIcon.gameObject.SetActive(true);
                var rawImage = this.dropCharacterIcon as UnityEngine.UI.Graphic;
                rawImage.canvasRenderer.SetAlpha(0);
                this.dropCharacterIcon.SetSprite("get_" + data.balloonContentId + "_s");
                this.dropCharacterIcon.loadedAction = delegate() {
                    rawImage.canvasRenderer.SetAlpha(1);
                };
            }
        }

        /// <summary>
        /// Returns null when no item drop was set, since only SetDropItem activates this object.
        /// </summary>
        public GameObject GetDropItemGameObject()
        {
            return this.dropItemIcon.activeSelf ? this.dropItemIcon : null;
        }

        public GameObject GetDropCharacterGameObject()
        {
            return this.dropCharacterIcon.gameObject.activeSelf ? this.dropCharacterIcon.gameObject : null;
        }

    }
}
