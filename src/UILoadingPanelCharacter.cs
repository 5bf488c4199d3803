/*
 * Fills a loading screen character card. InitializeWithId builds a five-digit key for the name, cv
 * and story text and hides the portrait. It then requests a standing material, and the completion
 * callback shows the portrait and fires any callback set through SetFadeCallback, so that callback
 * must be set before loading ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Saga
{
	public class UILoadingPanelCharacter : MonoBehaviour
	{
		[SerializeField] Text textName;
		[SerializeField] Text textCV;
		[SerializeField] Text textDetail;
		[SerializeField] Image image;
		bool destroyed;
		UnityAction fadeCallback;
		
		public void InitializeWithId(int _id)
		{
			// For example, id 42 becomes "00042", which gives the keys name_00042, cv_00042 and
			// story_00042.
			string strId = string.Format("{0:D5}", _id);
			textName.text = I18n.Instance.t("name_" + strId, "characters");
			textCV.text = I18n.Instance.t("cv_" + strId, "characters");
			textDetail.text = I18n.Instance.t("story_" + strId, "characters");
			
			image.gameObject.SetActive(false);
            image.material = Character.CreateStandingMaterial(_id, 1, () => {
                // The callback can arrive after this object is destroyed; a destroyed Unity Image
                // compares equal to null, so the method returns early.
                if (image == null)
                {
                    return;
                }
                ShowImageNoFade();
            }, null, 0);
		}
		
		void OnDestroy()
		{
			destroyed = true;
		}
		
		public void SetFadeCallback(UnityAction _action)
		{
			fadeCallback = _action;
		}
		
		IEnumerator ShowImage()
		{
			float alpha = 0f;
			Color color = new Color(1f,1f,1f,0f);
			while(alpha < 1f)
			{
				alpha += Time.deltaTime * 5.0f;
				color.a = alpha;
				image.color = color;
				yield return null;
			}
			if(fadeCallback != null)
			{
				fadeCallback();
			}
		}
		
		void ShowImageNoFade()
		{
			image.gameObject.SetActive(true);
			if(fadeCallback != null)
			{
				fadeCallback();
			}
		}
	}
}
