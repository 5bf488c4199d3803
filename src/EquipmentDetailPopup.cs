/*
 * Shows one equipment's details. Show only creates the popup, so SetContents must run before the
 * other methods, which use view and icon. SetContents instantiates the prefab, caches the optional
 * buttons, initializes the view and icon, and disables enhance and evolution for material types 1
 * to 3. It wires the favorite toggle only when a requester is given. That toggle runs a coroutine
 * that waits on the requester and then refreshes the view and icon from the equipment holder. Hide
 * fires the callback, while Close skips it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Saga
{
	public class EquipmentDetailPopup : Popup
	{
		protected Equipment data = null;
		
		protected EquipmentDetailUIView view = null;
		
		/// <summary>
		/// Any of these can stay null if the prefab lacks the child; the disable methods check for
		/// that.
		/// </summary>
		protected UnityEngine.UI.Button enhanceButton = null;
		protected UnityEngine.UI.Button evolutionButton = null;
		protected UnityEngine.UI.Button favoriteButton = null;
		
		protected EquipmentIcon icon = null;
		
		/// <summary>
		/// Fired only by the Hide override, not by Close.
		/// </summary>
		private Action resultCallback = null;
		
		public static EquipmentDetailPopup Show(Action _resultCallback = null)
 		{
			var component = Popup.Create(720.0f, 640.0f, (GameObject _gameObject) => {
                return _gameObject.AddComponent<EquipmentDetailPopup>();
            });
			var popup = component as EquipmentDetailPopup;

			popup.resultCallback = _resultCallback;
			return popup;
		}
		
		public void SetContents(Equipment _data, EquipmentRequester _requester = null, bool _isOtherPlayer = false)
		{
			data = _data;
			
			GameObject prefab = Resources.Load<GameObject>("UI/Popup/EquipmentDetail");
			UnityEngine.Object view = GameObject.Instantiate(prefab);
			GameObject obj = view as GameObject;
			obj.transform.SetParent(this.contents.transform, false);
			
			Transform t = obj.transform.Find("ButtonEnhance");
			if(t != null)
			{
				this.enhanceButton = t.GetComponent<UnityEngine.UI.Button>();
			}
			
			t = obj.transform.Find("ButtonEvolution");
			if(t != null)
			{
				this.evolutionButton = t.GetComponent<UnityEngine.UI.Button>();
			}
			
			t = obj.transform.Find("ButtonFavorite");
			if(t != null)
			{
				this.favoriteButton = t.GetComponent<UnityEngine.UI.Button>();
			}
			
			this.view = obj.GetComponent<EquipmentDetailUIView>();
			this.view.Initilize(this.data, _isOtherPlayer, false);
			
			// The icon is created here and shared with SetFavoriteStatus, which updates it
			// together with the view.
			this.icon = EquipmentHelper.CreateIcon(this.data, EquipmentIcon.DefineParts.ICON, true);
			this.view.SetIcon(this.icon.gameObject);
			
			// Material types 1, 2 and 3 get both upgrade buttons made non-interactable; other
			// types leave them as the prefab sets them.
			switch(_data.materialType)
			{
			case 1:
			case 2:
			case 3:
				this.DisableEnhanceButton();
				this.DisableEvolutionButton();
				break;
			}
			
			// Without a requester, the favorite button is hidden and no favorite action is wired.
			if(_requester == null)
			{
				if(this.favoriteButton != null)
				{
					this.favoriteButton.gameObject.SetActive(false);
				}
				return;
			}
			
			this.view.SetFavoriteAction(() => {
				StartCoroutine(FavoriteCoroutine(_data, _requester));
			});
		}
		
		/// <summary>
		/// Shows loading, then polls the requester's waiting flag once per frame until the request
		/// finishes.
		/// </summary>
		private IEnumerator FavoriteCoroutine(Equipment _equipment, EquipmentRequester _requester)
		{
			LoadingManager.Instance.ShowLoading(1.0f);
			
			_requester.FavoriteEquipment(_equipment);
			while(_requester.waiting)
			{
				yield return null;
			}
			
			// State 1 takes the stored copy from the holder by id, so the displayed status matches
			// what the holder now holds rather than the passed object.
			if(_requester.state == 1)
			{
				Equipment equipment = GameManager.Instance.equipmentHolder.Get(_equipment.id);
				this.SetFavoriteStatus(equipment.favorite);
			}
			else
			{
				// Any other state shows its raw code in a message box.
				MessageBox.Show("Erro Code : " + _requester.state, null, null, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
			}
			
			// Loading is hidden on both the success and the error path.
			LoadingManager.Instance.HideLoading();
		}
		
		public void SetEnhanceAction(UnityEngine.Events.UnityAction _action)
		{
			this.view.SetEnhanceAction(_action);
		}
		
		public void SetEvolutionAction(UnityEngine.Events.UnityAction _action)
		{
			this.view.SetEvolutionAction(_action);
		}
		
		public void DisableEnhanceButton()
		{
			if(this.enhanceButton != null)
			{
				this.enhanceButton.interactable = false;
			}
		}
		
		public void DisableEvolutionButton()
		{
			if(this.evolutionButton != null)
			{
				this.evolutionButton.interactable = false;
			}
		}
		
		public void SetFavoriteStatus(bool _bool)
		{
			this.view.SetFavoriteStatus(_bool);
			this.icon.SetFavoriteStatus(_bool);
		}
		
		#region Object And Popup Destructor
		protected override void Hide()
		{
			if(this.resultCallback != null)
			{
				this.resultCallback();
			}
			
			base.Hide();
		}
		#endregion
		
		/// <summary>
		/// Closes without firing resultCallback, unlike Hide.
		/// </summary>
		public void Close()
		{
			base.Hide();
		}
	}
}
