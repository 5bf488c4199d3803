/*
 * Loads one sprite per configured path through ResourceManager and assigns each to its Image,
 * either on Awake when initOnAwake is set or when Init is called. A shared counter tracks finished
 * loads so that the component can remove itself after the last one.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Saga
{

	public class AssetImageLoader : MonoBehaviour
	{
		[SerializeField]
		bool initOnAwake = false;

		[SerializeField]
		private bool isUnload = false;

		[SerializeField]
		private ImageRef[] assetPaths;

		private int finishCounter = 0;


		[System.Serializable]
		private class ImageRef
		{
			[SerializeField]
			public Image image;
		
			[SerializeField]
			public string path;
		}


		private void Awake()
		{
			if (initOnAwake)
			{
				Init();
			}
		}


		public void Init(bool _isDestroy = true)
		{
			var refCount = assetPaths.Length;
			this.finishCounter = 0;

			for (var i = 0; i < refCount; i++)
			{
				var element = this.assetPaths[i];
				this.LoadAssetBundle(element.path, element.image, refCount, _isDestroy);
			}
		}


		public void LoadAssetBundle(string _path, Image _image, int _count, bool _isDestroy)
		{
			ResourceManager.Instance.GetAssetBundle(_path, AssetType.SPRITE, isUnload,
				(UnityEngine.Object _res) =>
				{
					var assetImage = ResourceManager.Instance.Fetch<Sprite>(_path);
					if (assetImage != null)
					{
						_image.sprite = assetImage;
						_image.color = new Color(1f, 1f, 1f, 1f);
						_image.enabled = true;
					}

					// Every completion counts, whether or not a sprite was found. With an empty
					// assetPaths no callback runs, so the component is never destroyed.
					finishCounter++;
					if (finishCounter >= _count && _isDestroy)
					{
						Destroy(this);
					}
				});
		}
	}
}
