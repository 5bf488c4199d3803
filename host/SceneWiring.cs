// Stands in for the scene files of the debug scenes and of some game scenes: the links between a
// scene's objects that the code reads and a blank placeholder cannot give (a list of pages, a list
// row that points back at the scene's main behaviour, the view the main reaches on a named object).
// Everything else in these scenes is the engine's blank wiring.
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
			{ "Gacha", WireGacha },
			{ "Shop", WireShop },
			{ "_CreateAnimation", WireCreateAnimation },
			{ "TestBattle", WireTestBattle },
			{ "TestMotion", WireTestMotion },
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
		/// The admin screen: its pages (the first one shown; the fourth holds the item list), the rows
		/// of its max mana and max gem buttons, and the item list's row, a SUAddItemUIView.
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

			// The max mana and max gem buttons each sit in a row with the amount field ("num") they fill.
			foreach (string button in new[] { "maxManaButton", "maxGemButton" })
			{
				GameObject buttonRow = new GameObject(button + "Row");
				buttonRow.transform.SetParent(_main.transform, false);
				((Component)Get(_main, button)).transform.SetParent(buttonRow.transform, false);
				new GameObject("num").AddComponent<UnityEngine.UI.InputField>().transform.SetParent(buttonRow.transform, false);
			}

			InfiniteScroll itemList = (InfiniteScroll)Get(_main, "infiniteScollItemIds");
			RectTransform row = (RectTransform)Get(itemList, "itemPrototype");
			// The list shows copies of its row prototype: a SUAddItemUIView, which the engine links
			// to the screen that holds the list.
			row.gameObject.SetActive(false);
			row.gameObject.AddComponent<SUAddItemUIView>();
		}

		/// <summary>
		/// The gacha screen: its view sits on the UIRoot object, where the main reaches it
		/// (IUIViewGacha); the result cut-scene's shock waves are one particle system per rarity.
		/// </summary>
		private static void WireGacha(Component _main)
		{
			GachaUIView view = GameObject.Find("UIRoot").AddComponent<GachaUIView>();
			List<ParticleSystem> shockWaves = new List<ParticleSystem>();
			for (int rarity = 1; rarity <= 3; rarity++)
			{
				GameObject shockWave = new GameObject("ShockWave" + rarity);
				shockWave.transform.SetParent(view.transform, false);
				shockWaves.Add(shockWave.AddComponent<ParticleSystem>());
			}
			Set(view, "ShockWaveParticles", shockWaves);
		}

		/// <summary>The shop screen: the merchant tab list's row, a ShopTabUIView (the engine links it to the list and the screen).</summary>
		private static void WireShop(Component _main)
		{
			ShopListGenerator generator = (ShopListGenerator)Get(_main, "generator");
			InfiniteScroll tabList = (InfiniteScroll)Get(generator, "infiniteScroll");
			RectTransform row = (RectTransform)Get(tabList, "itemPrototype");
			row.gameObject.SetActive(false);
			row.gameObject.AddComponent<ShopTabUIView>();
		}

		/// <summary>
		/// The battle builder: its five unit frames (each with its selection frame), its six orb
		/// toggles, its popups hidden until opened, and the ranges of the settings' sliders (wave
		/// times 30-180 s, level limit 1-60).
		/// </summary>
		private static void WireTestBattle(Component _main)
		{
			List<Transform> units = new List<Transform>();
			for (int i = 0; i < 5; i++)
			{
				GameObject unit = new GameObject("Unit" + i);
				unit.transform.SetParent(_main.transform, false);
				unit.AddComponent<UnityEngine.UI.Image>();
				new GameObject("SelectFlame").transform.SetParent(unit.transform, false);
				units.Add(unit.transform);
			}
			Set(_main, "unitTransforms", units);

			List<UnityEngine.UI.Toggle> orbs = new List<UnityEngine.UI.Toggle>();
			for (int i = 0; i < 6; i++)
			{
				GameObject orb = new GameObject("Orb" + i);
				orb.transform.SetParent(_main.transform, false);
				orbs.Add(orb.AddComponent<UnityEngine.UI.Toggle>());
			}
			Set(_main, "orbToggles", orbs);

			Component config = (Component)Get(_main, "testBattleConfigPopup");
			List<UnityEngine.UI.Slider> waveSliders = new List<UnityEngine.UI.Slider>();
			List<UnityEngine.UI.InputField> waveInputs = new List<UnityEngine.UI.InputField>();
			for (int i = 0; i < 3; i++)
			{
				GameObject wave = new GameObject("Wave" + (i + 1));
				wave.transform.SetParent(config.transform, false);
				UnityEngine.UI.Slider slider = wave.AddComponent<UnityEngine.UI.Slider>();
				slider.minValue = 30;
				slider.maxValue = 180;
				waveSliders.Add(slider);
				GameObject input = new GameObject("WaveTimeInputField");
				input.transform.SetParent(wave.transform, false);
				waveInputs.Add(input.AddComponent<UnityEngine.UI.InputField>());
			}
			Set(config, "waveTimeSliders", waveSliders);
			Set(config, "waveTimeInputFields", waveInputs);
			UnityEngine.UI.Slider levelLimit = (UnityEngine.UI.Slider)Get(config, "levelLimitSlider");
			levelLimit.minValue = 1;
			levelLimit.maxValue = 60;
			((UnityEngine.UI.Slider)Get(_main, "levelSlider")).minValue = 1;

			foreach (string popup in new[] { "testBattleCharacterPopup", "testBattleEquipmentPopup", "testBattleSkillPopup", "testBattleParameterPopup", "testBattleSavePopup", "testBattleConfigPopup" })
			{
				((Component)Get(_main, popup)).gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The motion viewer: the choices its scene lists in its dropdowns ("id@name" for skills and
		/// stages, the skill motions by name).
		/// </summary>
		private static void WireTestMotion(Component _main)
		{
			((UnityEngine.UI.Dropdown)Get(_main, "skills")).AddOptions(new List<string> { "10003@Fire rain" });
			((UnityEngine.UI.Dropdown)Get(_main, "skillMotions")).AddOptions(new List<string> { "Action", "Auto01", "Auto02" });
			((UnityEngine.UI.Dropdown)Get(_main, "stages")).AddOptions(new List<string> { "501@Co-op field" });
		}

		/// <summary>The win-pose test: the character model the scene shows (chr101_1), animated, is the one it poses.</summary>
		private static void WireCreateAnimation(Component _main)
		{
			GameObject model = new GameObject("chr101_1");
			model.transform.SetParent(_main.transform, false);
			model.AddComponent<Animator>();
			Set(_main, "charas", new[] { model.AddComponent<CharacterBaseView>() });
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
