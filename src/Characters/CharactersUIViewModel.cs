/*
 * Relays character list events between CharactersMain and the panels. A select from the main scene
 * is first applied to viewState and then rebroadcast to notifyGameObjects through this class's own
 * listener interfaces. Each On* action method maps to a RefreshOption and goes through
 * NotifyRefresh, which updates viewState before the listeners. ChangeViewState shows the status
 * summary for every view except EQUIPMENT and broadcasts the new view. Dispose broadcasts a select
 * of id 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

namespace Saga.Characters 
{
	public class CharactersUIViewModel : MonoBehaviour, IDisposable, CharactersMain.ISelectListener
	{
		[SerializeField] private CharactersViewState viewState;

		public List<GameObject> notifyGameObjects = new List<GameObject>();

		public enum RefreshOption
		{
			NONE,
			EQUIPPED_ORB,
			GRADE_UP,
			ENHANCED,
			EVOLUTION,
			RELEASE,
			EQUIPPED,
		}

		public void OnSelect(int _characterId)
		{
			viewState.OnSelect(_characterId);
			NotifyChange(_characterId);
		}

		public void ChangeViewState(CharactersViewState.ViewState _viewState)
		{
			// The summary is hidden only for EQUIPMENT and shown for every other view.
			viewState.DisplayStatusSummary(!(_viewState == CharactersViewState.ViewState.EQUIPMENT));
			NotifyChangeViewState(_viewState);
		}

		public void OnEquipOrb(int _characterId)
		{
			NotifyRefresh(_characterId, RefreshOption.EQUIPPED_ORB);
		}

		public void OnGradeUp(int _characterId)
		{
			NotifyRefresh(_characterId, RefreshOption.GRADE_UP);
		}

		public void OnEnhance(int _characterId)
		{
			NotifyRefresh(_characterId, RefreshOption.ENHANCED);
		}

		public void OnEvolution(int _characterId)
		{
			NotifyRefresh(_characterId, RefreshOption.EVOLUTION);
		}

		public void OnRelease(int _characterId)
		{
			NotifyRefresh(_characterId, RefreshOption.RELEASE);
		}

		public void OnEquip(int _characterId)
		{
			NotifyRefresh(_characterId, RefreshOption.EQUIPPED);
		}
		
		private void NotifyChange(int _characterId)
		{
			for(int i = 0; i < notifyGameObjects.Count; i++)
			{
				var go = notifyGameObjects[i];
				
				// The listener here is this class's own ISelectListener, not CharactersMain's
				// interface of the same name.
				ExecuteEvents.Execute<ISelectListener>(go, null, (tar, data) =>
				                                       {
					tar.OnSelect(_characterId);
				});
			}
		}

		private void NotifyRefresh(int _characterId, RefreshOption _option)
		{
			// viewState gets the refresh before any listener, so listeners run after it has been
			// updated.
			viewState.OnRefresh(_characterId, _option);

			for(int i = 0; i < notifyGameObjects.Count; i++)
			{
				var go = notifyGameObjects[i];
				ExecuteEvents.Execute<IRefreshListener>(go, null, (tar, data) =>
				                                        {
					tar.OnRefresh(_characterId, _option);
				});
			}
		}

		private void NotifyChangeViewState(CharactersViewState.ViewState _viewState)
		{
			for(int i = 0; i < notifyGameObjects.Count; i++)
			{
				var go = notifyGameObjects[i];
				ExecuteEvents.Execute<IChangeViewState>(go, null, (tar, data) =>
				                                        {
					tar.OnChangeViewState(_viewState);
				});
			}
		}
		
		public interface ISelectListener : IEventSystemHandler
		{
			void OnSelect(int _characterId);
		}
		
		public interface IRefreshListener : IEventSystemHandler
		{
			void OnRefresh(int _characterId, RefreshOption _option);
		}

		public interface IChangeViewState : IEventSystemHandler
		{
			void OnChangeViewState(CharactersViewState.ViewState _viewState);
		}

		public void Dispose()
		{
			// Id 0 is sent as the final selection; CharacterStatusSummary.OnSelect returns early
			// on 0.
			NotifyChange(0);
		}
	}
}
