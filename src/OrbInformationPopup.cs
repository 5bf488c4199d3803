/*
 * Shows a popup describing an item. Show builds the popup through Popup.Create with this component
 * attached and disables the contents' vertical layout. SetContents is then called with the item:
 * it loads the information prefab under contents and an equip panel inside that, then either moves
 * both panels or removes the equip panel. isInitialized is cleared while contents are built and
 * set again by Hide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class OrbInformationPopup : Popup
	{
		private const float TOKEN_ICON_SCALE = 0.5F;
		private const float ICON_SCALE = 1.3F;
		private const float POPUP_LEFT_POSX = -100;
		private const float POPUP_RIGHT_POSX = 450;

		public bool isInitialized;

		public OrbInformationPopup() : base() {
		}

		/// <summary>
		/// The returned popup has empty contents until SetContents is called.
		/// </summary>
		public static OrbInformationPopup Show( float _width = 570, float _height = 620 ) {
			OrbInformationPopup _popup = Popup.Create( _width, _height, (GameObject _gameObject ) => {
				return _gameObject.AddComponent<OrbInformationPopup>();
			}) as OrbInformationPopup;

			VerticalLayoutGroup _contentsVerticalLayoutGroup = _popup.contents.GetComponent<VerticalLayoutGroup>();
			// With the layout group disabled, the anchored position set in SetContents is not
			// overridden.
			_contentsVerticalLayoutGroup.enabled = false;

			return _popup;
		}

		public void SetContents( Item _item = null ) {
			// A null item closes the popup, which also sets isInitialized through Hide.
			if( _item == null ) {
				Hide();
				return;
			}
			isInitialized = false;
			GameObject _contentObject = Object.Instantiate<GameObject>( Resources.Load<GameObject>( "UI/Popup/OrbInformation" ) );
			_contentObject.transform.SetParent( contents.transform, false );

			OrbInformationUIView _controlUIView = _contentObject.GetComponent<OrbInformationUIView>();
			_controlUIView.Initialize( _item, this );

			GameObject _equipmentAbleObject = Object.Instantiate<GameObject>( Resources.Load<GameObject>( "UI/Popup/Equipmentable" ) );
			EquipmentableUIView _equipmentableView = _equipmentAbleObject.GetComponent<EquipmentableUIView>();
			_equipmentableView.transform.SetParent(_contentObject.transform, false);
			_equipmentableView.Initialize( _item.id, null );
			// For an equippable item, the popup moves to world x = -100 and the equip panel to
			// anchored x = 450 within the information panel.
			if( _equipmentableView.isEquipmentable ) {
				Vector3 _tempVector3 = GetComponent<RectTransform>().position;
				_tempVector3.x = POPUP_LEFT_POSX;
				GetComponent<RectTransform>().position = _tempVector3;

				_tempVector3 = _equipmentableView.GetComponent<RectTransform>().anchoredPosition;
				_tempVector3.x = POPUP_RIGHT_POSX;
				_equipmentableView.GetComponent<RectTransform>().anchoredPosition = _tempVector3;
			} else {
				// Otherwise only the item information remains.
				Destroy(_equipmentableView.gameObject);
			}

		}

		protected override void Hide() {
			isInitialized = true;
			base.Hide();
		}
	}
}
