/*
 * RawImage that on Awake swaps its texture for the same-named texture under the current locale's
 * image folder in Resources. When none is found it keeps the original.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class I18nRawImage : RawImage
    {
        public string folderPath = string.Empty;

        protected override void Awake()
        {
            base.Awake();

            SetTexture();
        }

        public void SetTexture()
        {
            string middlePath = folderPath;
            if (middlePath != string.Empty)
            {
                middlePath = folderPath + "/";
            }

            // The texture already assigned supplies the file name. For example, folderPath "title"
            // with texture "logo" loads Localized/ja/Image/title/logo.
            Texture texture = Resources.Load<Texture>(I18n.Instance.GetImagePath(
                middlePath + this.texture.name));

            if (texture != null)
            {
                this.texture = texture;
            }
        }
    }
}
