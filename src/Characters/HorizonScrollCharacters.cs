using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

namespace Saga.Characters
{
	/// <summary>
	/// Horizontal roster of every character, owned ones first, on an infinite scroll whose cells
	/// (CharactersListIcon) read the character of their index from here. Picking a cell selects
	/// that character on the screen.
	/// </summary>
	public class HorizonScrollCharacters : MonoBehaviour,
		CharactersMain.IReadyListener,
		CharactersUIViewModel.IRefreshListener,
		CharactersUIViewModel.IChangeViewState
	{
		/// <summary>
		/// Orders of the roster.
		/// </summary>
		public static class CharacterSort
		{
			/// <summary>
			/// Owned characters first, then by total power, level, star and grade, all
			/// descending, then by character id ascending.
			/// </summary>
			public static int Default(Character _a, Character _b)
			{
				if (_a.Has != _b.Has) return _a.Has ? -1 : 1;
				if (_a.totalPower != _b.totalPower) return _b.totalPower - _a.totalPower;
				if (_a.level != _b.level) return _b.level - _a.level;
				if (_a.star != _b.star) return _b.star - _a.star;
				if (_a.grade != _b.grade) return _b.grade - _a.grade;
				return _a.characterId - _b.characterId;
			}
		}

		[SerializeField] private InfiniteScroll infiniteScroll;

		/// <summary>
		/// Called when a character is picked; cells clear their check mark on it. It is emptied
		/// after each pick, and the picked cell adds itself again.
		/// </summary>
		public Action OnSelectedDeleg;

		/// <summary>
		/// Called when the current character changed, so its cell redraws.
		/// </summary>
		public Action OnRefreshDeleg;

		/// <summary>
		/// Called when the notify badges of the characters may have changed.
		/// </summary>
		public Action OnUpdateNotifyBadges;

		public int currentCharacterId { get; private set; }

		public CharactersViewState.ViewState viewState { get; private set; }

		private List<Character> characters = new List<Character>();

		private CharactersMain main;

		public Character GetCharacterAt(int _index)
		{
			return this.characters[_index];
		}

		/// <summary>
		/// Picks the character _characterId and tells the screen.
		/// </summary>
		public void OnSelect(int _characterId)
		{
			this.currentCharacterId = _characterId;

			if (this.OnSelectedDeleg != null)
			{
				Action selected = this.OnSelectedDeleg;
				this.OnSelectedDeleg = null;
				this.OnRefreshDeleg = null;
				selected();
			}

			if (this.main != null)
			{
				this.main.SetCharacterId(_characterId);
			}
		}

		/// <summary>
		/// Builds the roster once the screen is ready; the screen's character is the current one,
		/// or the first of the roster when it has none.
		/// </summary>
		public void OnReady(CharactersMain _mainScript)
		{
			this.main = _mainScript;

			this.characters = new List<Character>(GameManager.Instance.charactersHolder.Gets(false).Values);
			this.characters.Sort(new Comparison<Character>(CharacterSort.Default));

			this.currentCharacterId = _mainScript.currentCharacterId;
			if (this.currentCharacterId == 0 && this.characters.Count > 0)
			{
				this.currentCharacterId = this.characters[0].characterId;
				_mainScript.SetCharacterId(this.currentCharacterId);
			}

			if (this.infiniteScroll.isInitialized)
			{
				this.infiniteScroll.ResetData();
			}
			this.infiniteScroll.Initialize(this.characters.Count);
		}

		public void OnRefresh(int _characterId, CharactersUIViewModel.RefreshOption _option)
		{
			if (this.OnRefreshDeleg != null)
			{
				this.OnRefreshDeleg();
			}
			if (this.OnUpdateNotifyBadges != null)
			{
				this.OnUpdateNotifyBadges();
			}
		}

		public void OnChangeViewState(CharactersViewState.ViewState _viewState)
		{
			this.viewState = _viewState;
		}
	}
}
