/*
 * Fills one row of the equipment grid: in Awake it registers with the generator and creates as
 * many EquipmentIcon objects as there are columns. When the infinite scroll calls UpdateItem with
 * a row index, it fetches that row's slice from the generator, binds one icon per equipment and
 * hides the rest. Icon clicks and long presses are relayed to the generator's events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Saga;

namespace Saga
{
	public class EquipmentsListGeneratorRow : UIBehaviour, Saga.InfiniteScrolls.Item
	{
		/// <summary>
		/// Must be assigned in the inspector, because Awake calls into it.
		/// </summary>
		[SerializeField] private EquipmentsListGenerator generator;
		[SerializeField] private EquipmentIcon.DefineParts defineParts = EquipmentIcon.DefineParts.BASIC_ICON;

		private RectTransform rectTransform;

		private List<EquipmentIcon> children = new List<EquipmentIcon>();
		/// <summary>
		/// Slice last given by UpdateItem; slot i pairs with children[i], and the lookups rely on
		/// that.
		/// </summary>
		private List<Equipment> equipments = new List<Equipment>();

		protected bool m_isLayoutEnabled = true;

		protected override void Awake()
		{
			base.Awake();

			rectTransform = this.transform as RectTransform;
			generator.AddRows(this);
			Initialize();
		}

		/// <summary>
		/// Brings the icon count to the column count. Example: 5 icons and 3 columns destroys slots
		/// 3 and 4; 2 icons and 4 columns keeps 0 and 1 and creates 2 and 3. Before the first
		/// Generate the count is 0, so Awake creates none.
		/// </summary>
		public void Initialize()
		{
			int columnCount = generator.GetColumnCount();

			for (int i = Mathf.Max(columnCount, children.Count), j = 0; j < i; j++)
			{
				// オブジェクトを削除
				if (columnCount <= j && columnCount < children.Count)
				{
					GameObject.Destroy(children[j].gameObject);
					// Nulling instead of removing keeps later indices valid during the loop;
					// RemoveAll compacts the list afterwards.
					children[j] = null;
					continue;
				}
				else if (j < children.Count)
				{
					continue;
				}

				// オブジェクトを生成
				var obj = Resources.Load("UI/Blacksmith/EquipmentIcon");
				var gameObj = (GameObject.Instantiate(obj) as GameObject);
				var panel = gameObj.GetComponent<EquipmentIcon>();

				panel.transform.SetParent(this.transform, false);
				panel.SetClickAction((EquipmentIcon _icon, Equipment _equipment) => 
				{
					generator.CallOnClickIcon(_icon, _equipment);
				});

				panel.SetLongPressAction((EquipmentIcon _icon, Equipment _equipment) => 
				{
					generator.CallOnLongPressIcon(_icon, _equipment);
				});

				children.Add(panel);
				// New icons stay hidden until UpdateItem assigns them equipment.
				gameObj.SetActive(false);
			}

			children.RemoveAll(x => x == null);
		}

		public void UpdateItem(int count)
		{
			equipments = generator.GetsEquipment(count);

			for (int i = 0; i < children.Count; i++)
			{
				var child = children[i];

				if (i < equipments.Count)
				{
					child.Initialize(equipments[i], defineParts);
					child.gameObject.SetActive(true);

					generator.CallOnPostUpdateItem(child, equipments[i]);

					if (Tutorials.Tutorial.isPlayingUser)
					{
						child.name = equipments[i].equipmentId + "_" + equipments[i].level + "_" + equipments[i].skillLevel + "_" + equipments[i].equippedCharacterId;
					}
				}
				else
				{
					child.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// If several entries match, the last one wins; with no match, null is passed on and the
		/// result is null.
		/// </summary>
		public EquipmentIcon GetItemByUniqueId(long _uniqueId)
		{
			Equipment targetEquipment = null;
			foreach (Equipment equipment in equipments)
			{
				if (equipment.id != _uniqueId)
				{
					continue;
				}

				targetEquipment = equipment;
			}

			return GetItemByEquipment(targetEquipment);
		}

		public EquipmentIcon GetItemByEquipment(Equipment _equipment)
		{
			int index = equipments.IndexOf(_equipment);

			if (index == -1)
			{
				return null;
			}

			return index < children.Count ? children[index] : null;
		}
	}
}
