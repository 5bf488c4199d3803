/*
 * Supplies emoticon views by name from a single scene instance. Prefabs listed in emoticons are
 * indexed by name, and views handed back through Recycle are pooled per name and reused before new
 * copies are made. Results arrive through a callback, no earlier than the next frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	public class EmoticonDB : MonoBehaviour
	{
		public static readonly int DefaultEmoticonImageSize = 64;
		public static EmoticonDB Instance;
		
		private Dictionary<string, EmoticonUIView> emoticonMap = new Dictionary<string, EmoticonUIView>();
		private Dictionary<string, List<EmoticonUIView>> emoticonCache = new Dictionary<string, List<EmoticonUIView>>();
		public List<EmoticonUIView> emoticons;

		private void Awake()
		{
			// A newer instance destroys and replaces the older one.
			if(Instance != null)
			{
				Object.DestroyImmediate(Instance.gameObject);
			}
			Instance = this;
			Initialize();
		}

		private void Initialize()
		{
			for(int i = 0; i < emoticons.Count; i++)
			{
				EmoticonUIView emoticon = emoticons[i];
				// Null entries are skipped and, among duplicate names, the first entry wins.
				if(emoticon && !emoticonMap.ContainsKey(emoticon.name))
				{
					emoticonMap.Add(emoticon.name, emoticon);
				}
			}
		}

		private void OnDestroy()
		{
			Instance = null;
		}

		public void GetEmoticonImage(string _key, System.Action<EmoticonUIView> _callback)
		{
			StartCoroutine(IGetImage(_key, _callback));
		}

		private IEnumerator IGetImage(string _key, System.Action<EmoticonUIView> _callback)
		{
			EmoticonUIView view = null;
			yield return null;
			List<EmoticonUIView> cache = null;
			// A pooled view is taken first; if it has been destroyed, a new copy is made instead.
			// An unknown key never invokes the callback.
			if(emoticonCache.TryGetValue(_key, out cache) && cache.Count > 0)
			{
				view = cache[0];
				cache.RemoveAt(0);
				if(view != null)
				{
					_callback(view);
					yield break;
				}
			}
			if(emoticonMap.TryGetValue(_key, out view))
			{
				EmoticonUIView newone = Object.Instantiate(view);
				yield return newone;
				// Removing "(Clone)" makes the name equal the key, so Recycle files the view under
				// the same pool.
				newone.name = newone.name.Replace("(Clone)", string.Empty);
				_callback(newone);
			}
		}

		public void Recycle(EmoticonUIView _view)
		{
			if(_view == null)
			{
				return;
			}
			List<EmoticonUIView> list = null;
			if(!emoticonCache.TryGetValue(_view.name, out list))
			{
				list = new List<EmoticonUIView>();
				emoticonCache.Add(_view.name, list);
			}
			list.Add(_view);
		}
	}
}
