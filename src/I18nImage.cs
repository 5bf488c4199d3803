/*
 * Image component whose sprite is replaced by a locale-specific one loaded through the resource
 * manager. Awake and both SetSprite overloads turn filePath into a localized path with
 * I18n.GetImagePath and request the sprite. The callback either shows the sprite or hides the
 * image by making its color transparent. It remembers the earlier color so that a later successful
 * load restores it. isLoaded and loadedAction signal completion in both cases.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Frog.AssetBundles;

namespace Saga
{
    public class I18nImage : Image
    {
        public bool isLoaded = false;
        public string filePath = string.Empty;
        public Action loadedAction;
        private Color? colorBeforeHidden;

        protected override void Awake()
        {
            base.Awake();

            SetSprite();
        }

        public void SetSprite(string _filePath)
        {
            this.filePath = _filePath;
            SetSprite();
        }

        public void SetSprite()
        {
            // No request is made when no path was set, so the image keeps its current sprite.
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            string path = I18n.Instance.GetImagePath(filePath);
            Singleton<ResourceManager>.Instance.GetAssetBundle(
                path, AssetType.SPRITE, true, (UnityEngine.Object bundle) =>
                {
                    // The component may be destroyed before the callback runs; Unity's overloaded
                    // null comparison skips the work then.
                    if (this != null)
                    {
                        var sprite = Singleton<ResourceManager>.Instance.Fetch<Sprite>(path);

                        // ファイルが見つからず、AssetBundleから用意できない場合は
                        // 見えないスプライトを表示する
                        if (sprite != null)
                        {
                            this.sprite = sprite;
                            if (colorBeforeHidden.HasValue)
                            {
                                color = colorBeforeHidden.Value;
                                colorBeforeHidden = null;
                            }
                        }
                        else
                        {
                            // The color is saved only once, so repeated failures do not overwrite
                            // it with the transparent color.
                            if (!colorBeforeHidden.HasValue)
                            {
                                colorBeforeHidden = color;
                            }
                            color = new Color(0f, 0f, 0f, 0f);
                        }
                        
                        isLoaded = true;

                        if (loadedAction != null)
                        {
                            loadedAction();
                        }
                    }
                });
        }
    }
}
