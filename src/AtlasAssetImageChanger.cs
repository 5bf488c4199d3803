/*
 * Switches an Image between named sprites taken from one spritesheet asset bundle, and loads the
 * sheet lazily on the first Change call. Init fills elements with sprites matched by name in
 * assetNames order, and SetImageParam applies the entry at an index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	[RequireComponent(typeof(Image))]
	public class AtlasAssetImageChanger : MonoBehaviour
	{

		[SerializeField]
		private string atlasPath;
		[SerializeField]
		private string atlasName;

		[SerializeField]
		private int currentIndex;

		[SerializeField]
		private string[] assetNames;

		private Sprite[]		elements;
		private Image			image;

		private static Color COLOR_NONE = new Color(1f, 1f, 1f, 0f);
		private static Color COLOR_NORMAL = new Color(1f, 1f, 1f, 1f);


		// 初期化
		private void Init(int _index)
		{
			int count = this.assetNames.Length;
			this.currentIndex = _index;
			// elements is non-null from here on, so a Change that arrives before the load finishes
			// goes to SetImageParam. That method sees null sprites and shows the image
			// transparent, and the load callback then applies the latest currentIndex.
			this.elements = new Sprite[this.assetNames.Length];

			// Imageコンポーネントを取得
			this.image = base.gameObject.GetComponent<Image>();
			this.image.enabled = false;

			// アセットバンドル読み込み
			ResourceManager.Instance.GetAssetBundle(this.atlasPath, AssetType.SPRITESHEET, true,
				(Object _paths) =>
				{
					Object[] obj = ResourceManager.Instance.FetchWithSubAssets<Sprite>(this.atlasPath, this.atlasName) as Object[];
					if (obj != null)
					{
						for (int i = 0; i < count; i++)
						{
							this.elements[i] = System.Array.Find<Object>(obj, res => res.name == this.assetNames[i]) as Sprite;
						}

						SetImageParam(this.currentIndex);
					}
				});
		}


		// 外部から呼ばれる切り替え処理
		public void Change(int _index)
		{
			if (this.elements != null)
			{
				// すでに切り替わっていたらそのまま
				if (this.currentIndex == _index)
				{
					return;
				}
				else
				{
					SetImageParam(_index);
				}
			}
			else
			{
				Init(_index);
			}
		
			this.currentIndex = _index;
		}


		// Imageコンポーネントへの画像の設定
		private void SetImageParam(int _index)
		{
			// An index past the end of the list disables the image; for example, three names and
			// index 3 hide it.
			if (this.elements.Length <= _index)
			{
				this.image.enabled = false;
				return;
			}
		
			this.image.color = this.elements[_index] == null ? COLOR_NONE : COLOR_NORMAL;
			this.image.sprite = this.elements[_index];
			this.image.enabled = true;
		}
	}
}
