/*
 * Places a caller-created EnemyInformationUIView in an 860 by 510 popup and initializes it with
 * the character; the view is reparented, not instantiated here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// 敵の詳細情報を表示するポップアップ
	/// </summary>
	public class EnemyInformationPopup : Popup
	{
		public static EnemyInformationPopup Show(Character _character, Transform _parent, EnemyInformationUIView _view)
 		{
			var component = Popup.Create(860.0f, 510.0f, (GameObject _gameObject) => {
                return _gameObject.AddComponent<EnemyInformationPopup>();
            });

			var popup = component as EnemyInformationPopup;

			popup.SetContents(_character, _view);

			popup.transform.SetParent(_parent, false);

			return popup;
		}
		
		private void SetContents(Character _character, EnemyInformationUIView _view)
		{
			// Passing false keeps the view's local layout under the popup contents.
			_view.transform.SetParent(this.contents.transform, false);
			
			_view.Initialize(_character);
		}
	}
}
