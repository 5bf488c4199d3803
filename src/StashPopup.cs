using UnityEngine;
using UnityEngine.Events;

namespace Saga
{
	/// <summary>
	/// The present box popup: the prefab "UI/Popup/Stash" (a StashUIView) inside a standard popup.
	/// </summary>
	public class StashPopup : Popup
	{
		public const string PREFAB_PATH = "UI/Popup/Stash";

		private StashUIView stashUIView = null;

		public static StashPopup Show()
		{
			return Popup.Create(920f, 600f, _gameObject => _gameObject.AddComponent<StashPopup>()) as StashPopup;
		}

		/// <summary>
		/// Builds the list; _action receives one present by id, _allReceiveAction receives all.
		/// </summary>
		public void SetContents(UnityAction<long> _action, UnityAction _allReceiveAction)
		{
			GameObject content = (GameObject)Instantiate(Resources.Load<GameObject>(PREFAB_PATH));
			content.transform.SetParent(this.contents.transform, false);
			this.stashUIView = content.GetComponent<StashUIView>();
			if (this.stashUIView == null)
			{
				this.stashUIView = content.AddComponent<StashUIView>();
			}
			this.stashUIView.Initialize(_action, _allReceiveAction);
		}

		public StashUIView GetStashUIView()
		{
			return this.stashUIView;
		}
	}
}
