/*
 * Loads one spritesheet asset bundle and assigns sprites to Images by matching each configured
 * name against the sheet's sub-assets. It runs on Awake when initOnAwake is set, or through Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace Saga
{

	public class AtlasAssetImageLoader : MonoBehaviour
	{
		[SerializeField]
		bool initOnAwake = false;

		[SerializeField]
		private bool	isUnload = false;

		[SerializeField]
		private string	atlasPath;

		[SerializeField]
		private string	atlasName;

		[SerializeField]
		private ImageRef[] assetNames;

		[SerializeField]		// set false if u use unknown img
		private bool	enableAfterSet	= true;


		[Serializable]
		private class ImageRef
		{
			[SerializeField]
			public Image image;

			[SerializeField]
			public string name;
		}


		void Awake()
		{
			if (initOnAwake)
			{
				Init();
			}
		}


		public void Init(bool _isDestroy = true)
		{
			// 対象のユニットのSpriteを全部すべて読み込む
			ResourceManager.Instance.GetAssetBundle(this.atlasPath, AssetType.SPRITESHEET, this.isUnload,
				(UnityEngine.Object _paths) =>
				{
					UnityEngine.Object[] obj = ResourceManager.Instance.FetchWithSubAssets<Sprite>(this.atlasPath, this.atlasName) as UnityEngine.Object[];
					if (obj != null)
					{
						this.SetImages(obj);
					}
				
					// This runs even when no sprites were fetched, so with _isDestroy the
					// component also removes itself after a failed fetch.
					if (_isDestroy)
					{
						Destroy(this);
					}
				});
		}


		private void SetImages(UnityEngine.Object[] _sprites)
		{
			int refCount = this.assetNames.Length;
			for (int i = 0; i < refCount; i++)
			{
				var element = this.assetNames[i];
				// A name with no matching sub-asset, or a match that is not a Sprite, leaves that
				// Image unchanged.
				Sprite assetImage = System.Array.Find<UnityEngine.Object>(_sprites, res => res.name == element.name) as Sprite;
			
				if (assetImage != null)
				{
					element.image.sprite = assetImage;
					// When enableAfterSet is false, the Image keeps its current enabled state.
					if (this.enableAfterSet)
					{
						element.image.enabled = true;
					}
				}
			}
		}
	}
}
