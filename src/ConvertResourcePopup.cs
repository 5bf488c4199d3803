/*
 * Wraps ConvertResourceUIView in a fixed 600 by 450 popup. Show passes every argument on to the
 * view. Confirming runs the caller's action, closes through base.Hide and plays the OK sound.
 * Closing through the override plays the cancel sound instead.
 */
using System;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// 素材を変換するウィンドウ
	/// </summary>
	public class ConvertResourcePopup : Popup
	{
		private ConvertResourceUIView view = null;
		
		public static ConvertResourcePopup Show(int _baseContentType, int _baseContentId, int _resourceContentType, int _resourceContentId, int _value, Transform _parent, Action _action)
		{
			var component = Popup.Create(600.0f, 450.0f, (GameObject _gameObject) => {
				return _gameObject.AddComponent<ConvertResourcePopup>();
			});
			
			var popup = component as ConvertResourcePopup;
			
			popup.SetContents(_baseContentType, _baseContentId, _resourceContentType, _resourceContentId, _value, _action);
			popup.transform.SetParent(_parent, false);
			
			return popup;
		}
		
		protected void SetContents(int _baseContentType, int _baseContentId, int _resourceContentType, int _resourceContentId, int _value, Action _action)
		{
			GameObject prefab = Resources.Load<GameObject>("UI/Popup/ConvertResource");
			UnityEngine.Object resource = GameObject.Instantiate(prefab);
			GameObject obj = resource as GameObject;
			obj.transform.SetParent(this.contents.transform, false);
			
			this.view = obj.GetComponent<ConvertResourceUIView>();
			
			// The view stores this lambda and runs it from OnOk. base.Hide here bypasses the
			// override, so confirming plays only the OK sound.
			this.view.Initialize(_baseContentType, _baseContentId, _resourceContentType, _resourceContentId, _value, this, () => {
				if(_action != null)
				{
					_action();
				}
				
				base.Hide();
				SoundPlayer.Instance.PlayButtonOK();
			});
		}
		
		#region Popup & DestroyObject
		/// <summary>
		/// Only closes that go through this override play the cancel sound.
		/// </summary>
		protected override void Hide()
		{
			base.Hide();
			SoundPlayer.Instance.PlayButtonCancel();
		}
		#endregion
	}
}
