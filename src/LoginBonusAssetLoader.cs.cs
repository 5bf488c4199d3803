/*
 * Loads the login bonus sprite atlas and assigns its title, wing, day bar and day effect sprites
 * to the serialized Image slots. InitCoroutine requests the bundle and waits frame by frame until
 * the load callback has run. It then removes this component, and the images keep their sprites.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class LoginBonusAssetLoader : MonoBehaviour
    {
        [SerializeField] Image titleImage;
        [SerializeField] Image[] wingImages;
        [SerializeField] Image[] dayImages;
		[SerializeField] Image[] effImages;
        
        string atlasPath = "Additional/Images/Scenes/LoginBonus/loginbonus";
        string atlasName = "loginbonus";

        public IEnumerator InitCoroutine()
        {
            bool isLoaded = false;
            
            ResourceManager.Instance.GetAssetBundle(atlasPath, AssetType.SPRITESHEET, true, (_paths) => {
                Object[] sprites = ResourceManager.Instance.FetchWithSubAssets<Sprite>(atlasPath, atlasName);
                if (sprites != null)
                {
                    SetImages(sprites);
                }
                sprites = null;
                // Set even when no sprites come back, so the wait loop below ends whenever the
                // callback fires.
                isLoaded = true;
            });
            
            while (!isLoaded)
            {
                yield return null;
            }
            
            // Destroy on this removes only this component, not its GameObject.
            GameObject.Destroy(this);
        }
        
        void SetImages(Object[] sprites)
        {
            // Sprites are matched by exact sub-asset name; a name not found gives null, which
            // clears that Image's sprite.
            Sprite title = System.Array.Find(sprites, res => res.name == "title") as Sprite; 
            titleImage.sprite = title;
                for (int i = 0, l = wingImages.Length; i < l; i++)
                {
                    Sprite wing = System.Array.Find(sprites, res => res.name == "wing") as Sprite;
                    wingImages[i].sprite = wing;
                }
                for (int i = 0, l = dayImages.Length; i < l; i++)
                {
                    Sprite day = System.Array.Find(sprites, res => res.name == "bar_day") as Sprite;
                    dayImages[i].sprite = day;
                }
				for (int i = 0, l = effImages.Length; i < l; i++)
                {
                    Sprite eff = System.Array.Find(sprites, res => res.name == "bar_day_eff") as Sprite;
                    effImages[i].sprite = eff;
                }
        }
    }
}
