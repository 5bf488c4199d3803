/*
 * Fills a loading screen tip panel from a numeric id. The tip text and title come from localized
 * tables, and the panel height switches between two fixed values. When an image is wanted, its
 * sprite is loaded from an asset bundle. The image starts transparent in Awake and becomes opaque
 * only when a sprite arrives; the fade callback runs at that point.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Saga
{
	public class UILoadingPanelTips : MonoBehaviour
	{
		[SerializeField] Image image;
		[SerializeField] Text text;
		[SerializeField] Text textTitle;
		bool destroyed;
		UnityAction fadeCallback;
		
		public static int HEIGHT_NO_IMAGE = 670;
		public static int HEIGHT_WITH_IMAGE = 935;
        
        void Awake()
        {
            if (image != null)
            {
                image.color = new Color(1f, 1f, 1f, 0f);
            }
        }
		
		public void InitializeWithId(int _id, bool _isImage)
		{
			text.text = I18n.Instance.t(_id.ToString(), "tips");
			textTitle.text = I18n.Instance.t("tips_title", "loading");
			
			RectTransform rectTransform = GetComponent<RectTransform>();
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, _isImage ? HEIGHT_WITH_IMAGE : HEIGHT_NO_IMAGE);

			image.gameObject.SetActive(_isImage);
			if(_isImage)
			{
                // For example, id 7 becomes img_tips_007.
                string path = "Additional/Images/Loadings/img_tips_" + string.Format("{0:D3}", _id);
				ResourceManager.Instance.GetAssetBundle(path, AssetType.SPRITE, false, (_res) => {
                    // The bundle callback can fire after the panel is gone, so it checks the flag
                    // that OnDestroy sets. If no sprite is found, the image stays transparent and
                    // no callback runs.
                    if (!destroyed)
                    {
                        Sprite res = ResourceManager.Instance.Fetch<Sprite>(path);
                        if (res != null)
                        {
                            image.sprite = ResourceManager.Instance.Fetch<Sprite>(path);
                            image.color = new Color(1f, 1f, 1f, 1f);
                            if (fadeCallback != null)
                            {
                                fadeCallback();
                            }
                        }
                    }
				});
			}
		}
		
		void OnDestroy()
		{
			destroyed = true;
		}
		
		public void SetFadeCallback(UnityAction _action)
		{
			fadeCallback = _action;
		}
	}
}
