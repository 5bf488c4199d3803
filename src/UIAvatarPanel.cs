/*
 * One selectable avatar face in a list. SetCharacter shows the character's icon, greyed and marked
 * locked when the face is not owned. OnClick passes the panel and its face data to whatever action
 * was set with SetClickAction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Saga
{
	public class UIAvatarPanel : MonoBehaviour
	{
		[SerializeField] private Image image;
		[SerializeField] private GameObject goIconLock;
		[SerializeField] private GameObject goImageCheck;
		[SerializeField] private Button button;
		public UnityAction<UIAvatarPanel, AvatarListGenerator.AvatarFaceData> clickAction{ get; protected set; }
		
		private bool isLock;
		private AvatarListGenerator.AvatarFaceData data;
		
		/// <summary>
		/// Both colours have alpha 1, so assigning either one also makes the image opaque.
		/// </summary>
		private static Color ENABLE_COLOR = new Color(1f, 1f, 1f);
		private static Color DISABLE_COLOR = new Color (0.5f, 0.5f, 0.5f);
		
		public void SetCharacter(AvatarListGenerator.AvatarFaceData _data)
		{
			data = _data;
			// A face the player does not have is locked, and the lock drives both the grey tint
			// and the lock mark.
			isLock = !data.Has;
			
			var path = Character.GetIconPath(data.character.characterId, data.displayLevel);
			if(ResourceManager.Instance.GetLoadingState(path) == Frog.AssetBundles.AssetBundleManager.LoadingState.LOADED) {
				image.sprite = ResourceManager.Instance.FetchCharacterIcon(data.character.characterId, data.displayLevel);
				image.color = isLock ? DISABLE_COLOR : ENABLE_COLOR;
			} else {
				var initColor = isLock ? DISABLE_COLOR : ENABLE_COLOR;
				initColor.a = 0f;	//alpha:0で初期化して読み込み成功後に変更する
				image.color = initColor;
				// The callback fetches the sprite and restores full alpha, using the tint for the
				// lock state as it stands when loading ends.
				ResourceManager.Instance.GetAssetBundle(path, AssetType.SPRITESHEET, false, (_ab) => {
					image.sprite = ResourceManager.Instance.FetchCharacterIcon(data.character.characterId, data.displayLevel);
					var color = isLock ? DISABLE_COLOR : ENABLE_COLOR;
					image.color = color;
				});
			}
			EnableCheck(false);
			EnableIconLock(isLock);
		}

		public void EnableIconLock(bool _bool)
		{
			goIconLock.SetActive(_bool);
			//ロックがかかるときはテクスチャを薄く表示する
			if(_bool) image.color = DISABLE_COLOR;
		}
		
		public void EnableCheck(bool _bool)
		{
			goImageCheck.SetActive(_bool);
		}
		
		public void SetClickAction(UnityAction<UIAvatarPanel, AvatarListGenerator.AvatarFaceData> _action)
		{
			clickAction = _action;
		}
		
		public void OnClick()
		{
			// With no action set, a click does nothing.
			if(clickAction != null) clickAction(this, data);
		}

		public Button GetButton()
		{
			return button;
		}
	}
}
