using UnityEngine;
using System;

namespace Saga.Characters
{
	/// <summary>
	/// Which panel of the character screen is open: the status (NORMAL), the orb panel or the
	/// equipment panel. Opening a panel pushes a back button action that returns to NORMAL.
	/// </summary>
	public class CharactersViewState : MonoBehaviour
	{
		public enum ViewState
		{
			NORMAL,
			ORB,
			EQUIPMENT,
		}

		[SerializeField] private CharactersUIViewModel viewModel;
		[SerializeField] private OrbUIView orbView;
		[SerializeField] private EquipmentsUIView equipmentsView;
		[SerializeField] private ItemWizard itemWizard;
		[SerializeField] private GameObject statusSummary;
		[SerializeField] private GameObject normalMenu;

		private ViewState viewState = ViewState.NORMAL;

		private CharactersMain main;

		private CharactersMain Main
		{
			get
			{
				if (this.main == null)
				{
					this.main = UnityEngine.Object.FindObjectOfType<CharactersMain>();
				}
				return this.main;
			}
		}

		/// <summary>
		/// Opens the orb panel for the current character.
		/// </summary>
		public void OnPressOrb(bool _isPlaySE)
		{
			if (this.viewState == ViewState.ORB)
			{
				return;
			}
			if (_isPlaySE)
			{
				SoundPlayer.Instance.PlayButtonOK();
			}

			this.CloseView();
			this.ChangeViewState(ViewState.ORB);
			this.orbView.Open(this.Main.currentCharacterId);
			this.Main.PushBackButtonEvent(() => {
				this.BackToNormal();
			});
		}

		/// <summary>
		/// Opens the equipment panel for the current character.
		/// </summary>
		public void OnPressEquip(bool _isPlaySE)
		{
			if (this.viewState == ViewState.EQUIPMENT)
			{
				return;
			}
			if (_isPlaySE)
			{
				SoundPlayer.Instance.PlayButtonOK();
			}

			this.CloseView();
			this.ChangeViewState(ViewState.EQUIPMENT);
			this.equipmentsView.Open(this.Main.currentCharacterId);
			this.Main.PushBackButtonEvent(() => {
				this.BackToNormal();
			});
		}

		/// <summary>
		/// The orb panel, which the orb wizard equips through when it is reopened.
		/// </summary>
		public OrbUIView GetOrbViewForRestore()
		{
			return this.orbView;
		}

		/// <summary>
		/// Runs before the other listeners when a character is picked: an open panel follows it
		/// (an open orb wizard, which holds the character before, closes).
		/// </summary>
		public void OnSelect(int _characterId)
		{
			this.CloseView();
			switch (this.viewState)
			{
				case ViewState.ORB:
					this.orbView.Open(_characterId);
					break;
				case ViewState.EQUIPMENT:
					this.equipmentsView.Open(_characterId);
					break;
			}
		}

		/// <summary>
		/// Runs before the other listeners when a character changes: an open panel is rebuilt for
		/// the character shown.
		/// </summary>
		public void OnRefresh(int _characterId, CharactersUIViewModel.RefreshOption _option)
		{
			switch (_option)
			{
				case CharactersUIViewModel.RefreshOption.EVOLUTION:
				case CharactersUIViewModel.RefreshOption.RELEASE:
					if (this.viewState == ViewState.ORB && _characterId == this.Main.currentCharacterId)
					{
						this.orbView.Open(_characterId);
					}
					break;
			}
		}

		/// <summary>
		/// Shows or hides the status summary of the current character.
		/// </summary>
		public void DisplayStatusSummary(bool _isDisplay)
		{
			this.statusSummary.SetActive(_isDisplay);
		}

		/// <summary>
		/// Tells the player that a character they do not own can't be picked in this panel.
		/// </summary>
		public static void ShowUnavailablePopup()
		{
			SoundPlayer.Instance.PlayButtonCancel();
			MessageBox.Show(I18n.Instance.t("unavailable_not_possessed_character", "character_list"));
		}

		private void BackToNormal()
		{
			this.CloseView();
			this.ChangeViewState(ViewState.NORMAL);
		}

		private void CloseView()
		{
			switch (this.viewState)
			{
				case ViewState.ORB:
					if (this.itemWizard.createState != ItemWizard.ContentLoadingState.NONE)
					{
						this.itemWizard.Close();
					}
					this.orbView.Close();
					break;
				case ViewState.EQUIPMENT:
					this.equipmentsView.Close();
					break;
			}
		}

		private void ChangeViewState(ViewState _viewState)
		{
			this.viewState = _viewState;
			this.Main.viewState = _viewState;
			this.normalMenu.SetActive(_viewState == ViewState.NORMAL);
			this.viewModel.ChangeViewState(_viewState);
		}
	}
}
