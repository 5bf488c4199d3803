// Stands in for the scene files of the debug scenes: the links between a scene's objects that the
// code reads and a blank placeholder cannot give (a list of pages, a list row that points back at
// the scene's main behaviour). Everything else in these scenes is the engine's blank wiring.
using System;
using System.Collections.Generic;
using System.Reflection;
using Saga;
using UnityEngine;

namespace Host
{
	internal static class SceneWiring
	{
		private static readonly Dictionary<string, Action<Component>> wirings = new Dictionary<string, Action<Component>>
		{
			{ "SuperUser", WireSuperUser },
		};

		/// <summary>Links the scene's objects to its main behaviour, when the scene needs it.</summary>
		public static void Wire(string _sceneName, Component _main)
		{
			Action<Component> wire;
			if (_main != null && wirings.TryGetValue(_sceneName, out wire))
			{
				wire(_main);
			}
		}

		/// <summary>
		/// The admin screen: its pages (the first one shown; the fourth holds the item list) and the
		/// item list's row, a SUAddItemUIView.
		/// </summary>
		private static void WireSuperUser(Component _main)
		{
			List<GameObject> pages = new List<GameObject>();
			for (int i = 0; i < 4; i++)
			{
				GameObject page = new GameObject("Page" + i);
				page.transform.SetParent(_main.transform, false);
				page.SetActive(i == 0);
				pages.Add(page);
			}
			Set(_main, "pages", pages);

			InfiniteScroll itemList = (InfiniteScroll)Get(_main, "infiniteScollItemIds");
			RectTransform row = (RectTransform)Get(itemList, "itemPrototype");
			// The list shows copies of its row prototype: a SUAddItemUIView, which the engine links
			// to the screen that holds the list.
			row.gameObject.SetActive(false);
			row.gameObject.AddComponent<SUAddItemUIView>();
		}

		private static object Get(object _target, string _field)
		{
			return Field(_target, _field).GetValue(_target);
		}

		private static void Set(object _target, string _field, object _value)
		{
			Field(_target, _field).SetValue(_target, _value);
		}

		private static FieldInfo Field(object _target, string _name)
		{
			for (Type t = _target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return field;
				}
			}
			throw new MissingFieldException(_target.GetType().FullName, _name);
		}
	}
}
