using System;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Shows queued popups one at a time: the next popup is made when the one showing is gone.
	/// Popups queued for HOME wait until the HOME scene asks for them (CheckContents); the others
	/// belong to the scene they were queued in and go with it.
	/// </summary>
	public class PopupManager : MonoBehaviour
	{
		private static PopupManager instance;

		private readonly Queue<Func<GameObject>> immediate = new Queue<Func<GameObject>>();
		private readonly Queue<Func<GameObject>> waitForHome = new Queue<Func<GameObject>>();
		private GameObject showing;

		public static PopupManager Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("PopupManager");
					instance = go.AddComponent<PopupManager>();
					DontDestroyOnLoad(go);
				}
				return instance;
			}
		}

		/// <summary>True while a popup is open or queued to open.</summary>
		public bool isShowing
		{
			get { return this.showing != null || this.immediate.Count > 0; }
		}

		public void AddImmediately(Func<GameObject> _create)
		{
			this.immediate.Enqueue(_create);
			this.ShowNext();
		}

		public void AddWaitForHomeScene(Func<GameObject> _create)
		{
			this.waitForHome.Enqueue(_create);
		}

		/// <summary>Moves the popups waiting for HOME into the queue (called by HOME when it is ready).</summary>
		public void CheckContents()
		{
			if (SceneManager.Instance.CurrentScene != SceneManager.SceneId.HOME)
			{
				return;
			}
			while (this.waitForHome.Count > 0)
			{
				this.immediate.Enqueue(this.waitForHome.Dequeue());
			}
			this.ShowNext();
		}

		/// <summary>Drops the popups still queued for the scene that is left; those waiting for HOME stay.</summary>
		public void DropQueued()
		{
			this.immediate.Clear();
		}

		private void Update()
		{
			this.ShowNext();
		}

		private void ShowNext()
		{
			while (this.showing == null && this.immediate.Count > 0)
			{
				this.showing = this.immediate.Dequeue()();
			}
		}
	}
}
