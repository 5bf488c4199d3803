/*
 * Fills a scroll container with character icons for one item id, using either a supplied character
 * list or a search of every held character's orb slots, and records whether any icon was made.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Saga
{
	public class EquipmentableUIView : MonoBehaviour
	{
		public bool isEquipmentable
		{
			get;
			private set;
		}

		[SerializeField]
		private Transform trnScrollObject;


		/// <summary>
		/// A non-null list skips the search. Whichever list is used is sorted in place, so a
		/// caller's own list comes back reordered.
		/// </summary>
		public void Initialize(int _itemId, List<Character> _characters = null)
		{
			List<Character> exploreCharacters = (_characters != null) ? _characters : ExploreEquipmentableCharacters(_itemId);
			exploreCharacters.Sort(new Comparison<Character>(Characters.HorizonScrollCharacters.CharacterSort.Default));
			for (int i = 0; i < exploreCharacters.Count; ++i)
			{
				CharacterIcon icon = CharacterHelper.CreateIcon(exploreCharacters[i], CharacterRawIcon.DefineParts.BASIC_ICON, delegate(Character _chara)
				{
					GameObject UIRoot = GameObject.Find("UIRoot/UIPopupRoot");
					if (UIRoot == null)
					{
						UIRoot = GameObject.Find("UIRoot");
					}
					if (UIRoot != null)
					{
						CharacterDetailPopup.Show(_chara, UIRoot.transform);
						SoundPlayer.Instance.PlayButtonOK();
					}
				}, false);
				icon.ChangeScale(1.4f);
				icon.gameObject.transform.SetParent(trnScrollObject, false);
			}
			isEquipmentable = (exploreCharacters.Count > 0);
		}


		private List<Character> ExploreEquipmentableCharacters(int _itemId)
		{
			List<Character> retValue = new List<Character>();
			foreach (Character characterData in GameManager.Instance.charactersHolder.Gets().Values)
			{
				// Checks slot indices 0 to 5 and counts only slots whose state is not EQUIPED. The
				// break adds a character at most once, even when several slots hold the item.
				int ORB_EQUIPMENT_LOOP_NUM = 6;
				for (int n = 0; n < ORB_EQUIPMENT_LOOP_NUM; ++n)
				{
					if (characterData.GetOrbId(n) == _itemId && characterData.GetOrbState(n) != Character.OrbState.EQUIPED)
					{
						retValue.Add(characterData);
						break;
					}
				}
			}
			return retValue;
		}
	}
}
