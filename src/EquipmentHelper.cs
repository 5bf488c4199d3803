/*
 * Builds equipment icon objects from prefabs under Resources/UI/Blacksmith, either from an
 * Equipment instance or from a bare equipment id. Each call loads the prefab, instantiates it, and
 * initializes the attached icon component with the equipment, parts definition and popup flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Saga
{
	public static class EquipmentHelper
	{
		public static EquipmentIcon CreateIcon(Equipment _equipment, EquipmentIcon.DefineParts _defParts, bool _isPopup = true)
		{
			GameObject prefab = Resources.Load<GameObject>("UI/Blacksmith/EquipmentIcon");
			GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
			EquipmentIcon icon = obj.GetComponent<EquipmentIcon>();
			// Returns null if the prefab lacks an EquipmentIcon component, so callers must check
			// the result.
			if (icon == null)
			{
				return null;
			}

			icon.Initialize(_equipment, _defParts, _isPopup);

			return icon;
		}

		public static EquipmentIcon CreateIcon(Equipment _equipment, EquipmentIcon.DefineParts _defParts, EquipmentIcon.NotifyClicked _clicked, bool _isPopup = true)
		{
			EquipmentIcon icon = CreateIcon(_equipment, _defParts, _isPopup);
			// The click callback is set after Initialize has already run on the icon.
			icon.notifyClicked = _clicked;
			return icon;
		}

		public static EquipmentIcon CreateIcon(int _equipmentId, EquipmentIcon.DefineParts _defParts, bool _isPopup = true)
		{
			// The id overloads wrap the id in an Equipment built from only an equipment_id entry,
			// so per-instance data such as a sequence id is absent.
			Equipment equipment = Equipment.Create(new Dictionary<string, object>() { { "equipment_id", _equipmentId } });
			return CreateIcon(equipment, _defParts, _isPopup);
		}

		public static EquipmentLargeIcon CreateLargeIcon(int _equipmentId, EquipmentLargeIcon.DefineParts _defParts = EquipmentLargeIcon.DefineParts.NONE, bool _isPopup = true)
		{
			Equipment equipment = Equipment.Create(new Dictionary<string, object>() { { "equipment_id", _equipmentId } });
			return CreateLargeIcon(equipment, _defParts, _isPopup);
		}

		public static EquipmentLargeIcon CreateLargeIcon(Equipment _equipment, EquipmentLargeIcon.DefineParts _defParts = EquipmentLargeIcon.DefineParts.NONE, bool _isPopup = true)
		{
			GameObject prefab = Resources.Load<GameObject>("UI/Blacksmith/EquipmentLargeIcon");
			GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
			EquipmentLargeIcon icon = obj.GetComponent<EquipmentLargeIcon>();
			if (icon == null)
			{
				return null;
			}

			icon.Initialize(_equipment, _defParts, _isPopup);

			return icon;
		}
	}
}
