using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// A loading-screen page that shows an event: its title and its top banner, which is shown
	/// (and the fade callback run) once the banner is loaded.
	/// </summary>
	public class UILoadingPanelEvent : MonoBehaviour
	{
		private const string BANNER_PATH = "Additional/Event/event_top_{0}_s";

		[SerializeField]
		private Image image;

		[SerializeField]
		private Text textTitle;

		private bool destroyed;
		private UnityAction fadeCallback;

		public void InitializeWithId(int _id)
		{
			this.textTitle.text = I18n.Instance.t("title_" + _id, "event");
			this.image.color = new Color(1f, 1f, 1f, 0f);
			string path = string.Format(BANNER_PATH, _id);
			ResourceManager.Instance.GetAssetBundle(path, AssetType.SPRITE, false, (_res) => {
				if (this.destroyed)
				{
					return;
				}
				Sprite sprite = ResourceManager.Instance.Fetch<Sprite>(path);
				if (sprite != null)
				{
					this.image.sprite = sprite;
					this.image.color = new Color(1f, 1f, 1f, 1f);
					if (this.fadeCallback != null)
					{
						this.fadeCallback();
					}
				}
			});
		}

		private void OnDestroy()
		{
			this.destroyed = true;
		}

		public void SetFadeCallback(UnityAction _action)
		{
			this.fadeCallback = _action;
		}
	}
}
