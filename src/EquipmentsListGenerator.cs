/*
 * Builds the scrolling equipment grid: a master list (given, or every item from the game's
 * equipment holder) is copied into a working list, which is sorted by one of the OrderField keys
 * and optionally filtered, then handed out a row at a time to an InfiniteScrollEquipment. Rows
 * register through AddRows, pull their slice with GetsEquipment and relay icon clicks, long
 * presses and post-update hooks back through this object's events. The chosen sort key and
 * direction are saved in EncryptedPlayerPrefs and restored by Initialize. Sort and the Select
 * filters change only the working list, while Generate and SortWithGenerate rebuild the scroll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class EquipmentsListGenerator : MonoBehaviour
	{
		/// <summary>
		/// Optional marker switched on whenever the working list is empty; ShowNoEquipment skips it
		/// when unassigned.
		/// </summary>
		[SerializeField] private GameObject goNoEquipment;
		[SerializeField] public InfiniteScrollEquipment infiniteScroll;

		private RectTransform rectTransform;
		/// <summary>
		/// Unfiltered source list; SetMaster stores the caller's reference, and InitializeList
		/// copies from it so the filters never remove anything from it.
		/// </summary>
		private List<Equipment> __equipmentsMaster__;
		
		public enum OrderField
		{
			SEQUENCE_ID,
			RARITY,
			LEVEL,
			PHYSICAL_ATTACK,
			PHYSICAL_DEFENCE,
			SKILL_LEVEL,
			MAGICAL_ATTACK,
			MAGICAL_DEFENCE,
			AGILITY,
			HP,
			HIT,
			DODGE,
		}

		public enum Order
		{
			ASC,
			DESC,
		}

		public event Action<EquipmentIcon, Equipment> onClick;
		public event Action<EquipmentIcon, Equipment> onLongPress;
		public event Action<EquipmentIcon, Equipment> onPostUpdateItem;

		/// <summary>
		/// Rows that have called AddRows; searched by the icon lookups and re-initialized when the
		/// scroll is rebuilt.
		/// </summary>
		private List<EquipmentsListGeneratorRow> rowsList = new List<EquipmentsListGeneratorRow>();
		private bool isFitParent = true;

		/// <summary>
		/// Working copy that Sort reorders and the Select methods shrink; it is null until
		/// InitializeList runs, so GetsEquipment and Generate depend on Initialize having run.
		/// </summary>
		private List<Equipment> equipments;
		/// <summary>
		/// Columns per row; stays 0 until the first Generate, and each row sizes its icon count
		/// from it.
		/// </summary>
		private int colCount;

		private OrderField orderField;
		private Order order;

		/// <summary>
		/// Set at the end of Initialize; Generate reads it to choose between a full Initialize and
		/// only refitting.
		/// </summary>
		private bool isInitialized;

		public void SetFitParent(bool _bool)
		{
			isFitParent = _bool;
		}

		public bool isDoneInitializeCoroutine()
		{
			return infiniteScroll.isDoneInitializeCoroutine;
		}

		/// <summary>
		/// Restores the saved sort key and direction, updates the optional label and arrow objects,
		/// builds the working list and sorts it. When a key is absent the field keeps its zero
		/// default, SEQUENCE_ID or ASC, and the label is then left untouched.
		/// </summary>
		public void Initialize(List<Equipment> _equipments = null, Text _text = null, GameObject _askObject = null, GameObject _descObject = null)
		{
			rectTransform = this.transform as RectTransform;

			if (EncryptedPlayerPrefs.HasKey("prefs_equip_sort_orderfield_key"))
			{
				this.orderField = (OrderField)EncryptedPlayerPrefs.GetInt("prefs_equip_sort_orderfield_key", 0);
				
				if (_text != null)
				{
					_text.text = getOnSortText(this.orderField);
				}
			}

			if (EncryptedPlayerPrefs.HasKey("prefs_equip_sort_order_key"))
			{
				this.order = (Order)EncryptedPlayerPrefs.GetInt("prefs_equip_sort_order_key", 0);

				// Both indicator objects are needed; if either is null, neither is toggled.
				if (_askObject != null && _descObject != null && this.order == Order.ASC)
				{
					_askObject.SetActive(true);
					_descObject.SetActive(false);
				}
				else if (_askObject != null && _descObject != null && this.order == Order.DESC)
				{
					_askObject.SetActive(false);
					_descObject.SetActive(true);
				}
			}

			// A null list means every equipment in the holder, taken from the Value of each entry
			// it returns.
			if (_equipments == null)
			{
				_equipments = new List<Equipment>();
				foreach (var value in GameManager.Instance.equipmentHolder.Gets())
				{
					_equipments.Add(value.Value);
				}
			}
			SetMaster(_equipments);
			InitializeList();
			if (isFitParent)
			{
				FitParent();
			}

			// Sorting after InitializeList reorders only the copy, so the master keeps its
			// original order.
			Sort(this.orderField, this.order);

			this.isInitialized = true;
		}

		/// <summary>
		/// Sets the column count, toggles the empty marker and starts the rebuild coroutine. The
		/// first call runs Initialize with every held equipment; later calls keep the current
		/// working list, filters included, and only refit.
		/// </summary>
		public void Generate(int _colCount)
		{
			if (this.isInitialized)
			{
				if (this.isFitParent)
				{
					this.FitParent();
				}
			}
			else
			{
				this.Initialize();
			}

			colCount = _colCount;
			ShowNoEquipment(equipments.Count == 0);
			StartCoroutine(GenerateCroutine());
		}

		IEnumerator GenerateCroutine()
		{
			// On a rebuild, rows first resize their icons to the new column count and the scroll's
			// old data is reset.
			if (infiniteScroll.isInitialized)
			{
				RowsInitialize();
				infiniteScroll.ResetDataEquipment();
			}

			// The row count rounds up: 12 items at 5 columns is 2.4, so 3 rows with the last
			// holding 2 items; 0 items gives 0 rows.
			infiniteScroll.Initialize(Mathf.CeilToInt((float)equipments.Count / (float)colCount), 0, false);

			// Yields one frame per check until the scroll reports its setup finished;
			// ShowLatestItem runs only after that.
			while (infiniteScroll.isDoneInitializeCoroutine == false)
			{
				yield return null;
			}

			infiniteScroll.ShowLatestItem();
		}

		void RowsInitialize()
		{
			foreach (EquipmentsListGeneratorRow row in rowsList)
			{
				row.Initialize();
			}
		}

		void SetMaster(List<Equipment> _equipments)
		{
			__equipmentsMaster__ = _equipments;
		}

		void FitParent()
		{
			RectTransform parentRectTransform = this.transform.parent.transform as RectTransform;
			rectTransform.sizeDelta = new Vector2(parentRectTransform.rect.width, parentRectTransform.rect.height);
		}

		/// <summary>
		/// Asks each registered row in turn and returns the first icon found, or null; only
		/// equipment currently assigned to a row can be found.
		/// </summary>
		public EquipmentIcon GetListItemByUniqueId(long _uniqueId)
		{
			EquipmentIcon result = null;
			foreach (EquipmentsListGeneratorRow row in this.rowsList)
			{
				result = row.GetItemByUniqueId(_uniqueId);
				if (result != null)
				{
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Same search as GetListItemByUniqueId, but each row matches the Equipment with
		/// List.IndexOf.
		/// </summary>
		public EquipmentIcon GetListItemByEquipment(Equipment _equipment)
		{
			EquipmentIcon result = null;
			foreach (EquipmentsListGeneratorRow row in this.rowsList)
			{
				result = row.GetItemByEquipment(_equipment);
				if (result != null)
				{
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// A row already in the list is ignored.
		/// </summary>
		public void AddRows(EquipmentsListGeneratorRow _row)
		{
			if (rowsList.IndexOf (_row) != -1) {
				return;
			}
			rowsList.Add(_row);
		}

		public int GetColumnCount()
		{
			return colCount;
		}

		/// <summary>
		/// Does nothing when no handler is subscribed; the other two Call methods behave the same
		/// way.
		/// </summary>
		public void CallOnClickIcon(EquipmentIcon _icon, Equipment _equipment)
		{
			if (onClick == null)
			{
				return;
			}
			onClick.Invoke(_icon, _equipment);
		}

		public void CallOnLongPressIcon(EquipmentIcon _icon, Equipment _equipment)
		{
			if (onLongPress == null)
			{
				return;
			}
			onLongPress.Invoke(_icon, _equipment);
		}

		public void CallOnPostUpdateItem(EquipmentIcon _icon, Equipment _equipment)
		{
			if (onPostUpdateItem == null)
			{
				return;
			}
			onPostUpdateItem.Invoke(_icon, _equipment);
		}

		/// <summary>
		/// Returns the slice for row index _rowCount: with 5 columns, row 2 covers indices 10 to
		/// 14, and with 12 items only items 10 and 11 come back. A row past the end gets an empty
		/// list.
		/// </summary>
		public List<Equipment> GetsEquipment(int _rowCount)
		{
			List<Equipment> result = new List<Equipment>();

			int baseIndex = _rowCount * this.colCount;
			for (int i = baseIndex; i < baseIndex + this.colCount; i++)
			{
				if (i < this.equipments.Count)
				{
					result.Add(this.equipments[i]);
				}
			}

			return result;
		}

		/// <summary>
		/// Opens the sort popup preset with the current key and direction. Choosing a sort saves
		/// it, re-sorts and regenerates through SortWithGenerate, and then calls _sortedCallback,
		/// which is subscribed second. The popup goes under _transform, or else under this object's
		/// parent, keeping its local layout values.
		/// </summary>
		public void ShowSortPopup(Transform _transform = null, Text _text = null, Action<OrderField, Order> _sortedCallback = null)
		{
			var popUp = EquipmentSortSettingPopup.Show();
			popUp.SetContents(this.orderField, this.order, _text); 
			popUp.onSort += SortWithGenerate;

			if (_sortedCallback != null)
			{
				popUp.onSort += _sortedCallback;
			}

			popUp.transform.SetParent((_transform != null) ? _transform : this.transform.parent, false);
		}

		/// <summary>
		/// Replaces the working list with a new copy of the master, undoing earlier Select filters;
		/// it does not sort.
		/// </summary>
		public void InitializeList()
		{
			this.equipments = new List<Equipment>(__equipmentsMaster__);
		}

		/// <summary>
		/// Records the key and direction, then sorts the working list in place. It neither saves
		/// the choice nor refreshes the scroll; an OrderField value outside the enum leaves the
		/// order unchanged but is still recorded.
		/// </summary>
		public void Sort(OrderField _orderField, Order _order)
		{
			this.orderField = _orderField;
			this.order = _order;

			switch (_orderField)
			{
				case OrderField.SEQUENCE_ID:
					if (_order == Order.ASC)
					{
						this.OrderBySequentialIdAsc();
					}
					else
					{
						this.OrderBySequentialIdDesc();
					}
					break;
				case OrderField.RARITY:
					if (_order == Order.ASC)
					{
						this.OrderByStarAsc();
					}
					else
					{
						this.OrderByStarDesc();
					}
					break;
				case OrderField.LEVEL:
					if (_order == Order.ASC)
					{
						this.OrderByLevelAsc();
					}
					else
					{
						this.OrderByLevelDesc();
					}
					break;
				case OrderField.PHYSICAL_ATTACK:
					if (_order == Order.ASC)
					{
						this.OrderByPhysicalAttackAsc();
					}
					else
					{
						this.OrderByPhysicalAttackDesc();
					}
					break;
				case OrderField.PHYSICAL_DEFENCE:
					if (_order == Order.ASC)
					{
						this.OrderByPhysicalDefenceAsc();
					}
					else
					{
						this.OrderByPhysicalDefenceDesc();
					}
					break;
				case OrderField.SKILL_LEVEL:
					if (_order == Order.ASC)
					{
						this.OrderBySkillLevelAsc();
					}
					else
					{
						this.OrderBySkillLevelDesc();
					}
					break;
				case OrderField.MAGICAL_ATTACK:
					if (_order == Order.ASC)
					{
						this.OrderByMagicalAttackAsc();
					}
					else
					{
						this.OrderByMagicalAttackDesc();
					}
					break;
				case OrderField.MAGICAL_DEFENCE:
					if (_order == Order.ASC)
					{
						this.OrderByMagicalDefenceAsc();
					}
					else
					{
						this.OrderByMagicalDefenceDesc();
					}
					break;
				case OrderField.AGILITY:
					if (_order == Order.ASC)
					{
						this.OrderByAgilityAsc();
					}
					else
					{
						this.OrderByAgilityDesc();
					}
					break;
				case OrderField.HP:
					if (_order == Order.ASC)
					{
						this.OrderByHPAsc();
					}
					else
					{
						this.OrderByHPDesc();
					}
					break;
				case OrderField.HIT:
					if (_order == Order.ASC)
					{
						this.OrderByHitAsc();
					}
					else
					{
						this.OrderByHitDesc();
					}
					break;
				case OrderField.DODGE:
					if (_order == Order.ASC)
					{
						this.OrderByDodgeAsc();
					}
					else
					{
						this.OrderByDodgeDesc();
					}
					break;
			}
		}

		/// <summary>
		/// Keeps the current key, switches to ascending, saves the choice and regenerates; SortDesc
		/// does the same with descending.
		/// </summary>
		public void SortAsc()
		{
			SortWithGenerate(this.orderField, Order.ASC);
		}

		public void SortDesc()
		{
			SortWithGenerate(this.orderField, Order.DESC);
		}

		/// <summary>
		/// Saves both choices before sorting so the next Initialize restores them, then rebuilds
		/// the grid with the current column count.
		/// </summary>
		public void SortWithGenerate(OrderField _orderField, Order _order)
		{
			EncryptedPlayerPrefs.SetInt("prefs_equip_sort_orderfield_key", _orderField.ToInt());
			EncryptedPlayerPrefs.SetInt("prefs_equip_sort_order_key", _order.ToInt());

			this.Sort(_orderField, _order);
			this.Generate(this.colCount);
		}

		/// <summary>
		/// Re-applies the stored key and direction and regenerates with the stored column count.
		/// </summary>
		public void SortWithGenerate(int _colCount)
		{
			this.Sort(this.orderField, this.order);
			this.Generate(this.colCount);
		}

		/// <summary>
		/// Tie-breaker shared by the sorts: star first, then equipmentId, then id, each ascending
		/// for (a, b). Example: equal star and equipmentId with ids 10 and 7 gives 3, so id 7 comes
		/// first. The descending sorts pass (b, a), which reverses all three keys.
		/// </summary>
		int OrderByCommon(Equipment _equipmentA, Equipment _equipmentB)
		{
			var result = 0;
			if (_equipmentA.star == _equipmentB.star)
			{
				// 星が同じ場合は装備IDでソートする
				if (_equipmentA.equipmentId == _equipmentB.equipmentId)
				{
					// 装備IDも同じ場合は所持装備IDかuniqueIdでソートする
					result = (int)(_equipmentA.id - _equipmentB.id);
				}
				else
				{
					result = _equipmentA.equipmentId - _equipmentB.equipmentId;
				}
			}
			else
			{
				result = _equipmentA.star - _equipmentB.star;
			}

			return result;
		}
		/// <summary>
		/// Primary key is star, highest first; with equal stars, OrderByCommon moves on to
		/// equipmentId and id, also highest first.
		/// </summary>
		public void OrderByStarDesc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = b.star - a.star;

				if (result == 0)
				{
					result = OrderByCommon(b, a);
				}

				return result;
			});
		}

		public void OrderByStarAsc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = a.star - b.star;

				if (result == 0)
				{
					result = OrderByCommon(a, b);
				}

				return result;
			});
		}

		/// <summary>
		/// Plain id order with no tie-break; the long difference is cast to int to form the
		/// comparison result.
		/// </summary>
		public void OrderBySequentialIdDesc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				return (int)(b.id - a.id);
			});
		}

		public void OrderBySequentialIdAsc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				return (int)(a.id - b.id);
			});
		}

		/// <summary>
		/// Every stat sort below follows this pattern: the difference of its key decides, and ties
		/// go to OrderByCommon so equal keys still land in a fixed order, which List.Sort alone
		/// does not guarantee because it is not stable.
		/// </summary>
		public void OrderByLevelDesc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = b.level - a.level;

				if (result == 0)
				{
					result = OrderByCommon(b, a);
				}

				return result;
			});
		}

		public void OrderByLevelAsc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = a.level - b.level;

				if (result == 0)
				{
					result = OrderByCommon(a, b);
				}

				return result;
			});
		}

		public void OrderBySkillLevelDesc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = b.skillLevel - a.skillLevel;

				if (result == 0)
				{
					result = OrderByCommon(b, a);
				}

				return result;
			});
		}

		public void OrderBySkillLevelAsc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = a.skillLevel - b.skillLevel;

				if (result == 0)
				{
					result = OrderByCommon(a, b);
				}

				return result;
			});
		}

		public void OrderByPhysicalAttackDesc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = b.parameter.physicalAttack - a.parameter.physicalAttack;

				if (result == 0)
				{
					result = OrderByCommon(b, a);
				}

				return result;
			});
		}

		public void OrderByPhysicalAttackAsc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = a.parameter.physicalAttack - b.parameter.physicalAttack;

				if (result == 0)
				{
					result = OrderByCommon(a, b);
				}

				return result;
			});
		}

		public void OrderByPhysicalDefenceDesc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = b.parameter.physicalDefense - a.parameter.physicalDefense;

				if (result == 0)
				{
					result = OrderByCommon(b, a);
				}

				return result;
			});
		}

		public void OrderByPhysicalDefenceAsc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = a.parameter.physicalDefense - b.parameter.physicalDefense;

				if (result == 0)
				{
					result = OrderByCommon(a, b);
				}

				return result;
			});
		}

		public void OrderByMagicalAttackDesc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = b.parameter.magicAttack - a.parameter.magicAttack;

				if (result == 0)
				{
					result = OrderByCommon(b, a);
				}

				return result;
			});
		}

		public void OrderByMagicalAttackAsc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = a.parameter.magicAttack - b.parameter.magicAttack;

				if (result == 0)
				{
					result = OrderByCommon(a, b);
				}

				return result;
			});
		}

		public void OrderByMagicalDefenceDesc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = b.parameter.magicDefense - a.parameter.magicDefense;

				if (result == 0)
				{
					result = OrderByCommon(b, a);
				}

				return result;
			});
		}

		public void OrderByMagicalDefenceAsc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = a.parameter.magicDefense - b.parameter.magicDefense;

				if (result == 0)
				{
					result = OrderByCommon(a, b);
				}

				return result;
			});
		}

		public void OrderByAgilityDesc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = b.parameter.agility - a.parameter.agility;

				if (result == 0)
				{
					result = OrderByCommon(b, a);
				}

				return result;
			});
		}

		public void OrderByAgilityAsc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = a.parameter.agility - b.parameter.agility;

				if (result == 0)
				{
					result = OrderByCommon(a, b);
				}

				return result;
			});
		}

		public void OrderByHPDesc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = b.parameter.hp - a.parameter.hp;

				if (result == 0)
				{
					result = OrderByCommon(b, a);
				}

				return result;
			});
		}

		public void OrderByHPAsc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = a.parameter.hp - b.parameter.hp;

				if (result == 0)
				{
					result = OrderByCommon(a, b);
				}

				return result;
			});
		}

		public void OrderByHitDesc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = b.parameter.hit - a.parameter.hit;

				if (result == 0)
				{
					result = OrderByCommon(b, a);
				}

				return result;
			});
		}

		public void OrderByHitAsc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = a.parameter.hit - b.parameter.hit;

				if (result == 0)
				{
					result = OrderByCommon(a, b);
				}

				return result;
			});
		}

		public void OrderByDodgeDesc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = b.parameter.dodge - a.parameter.dodge;

				if (result == 0)
				{
					result = OrderByCommon(b, a);
				}

				return result;
			});
		}

		public void OrderByDodgeAsc()
		{
			equipments.Sort((Equipment a, Equipment b) => {
				var result = a.parameter.dodge - b.parameter.dodge;

				if (result == 0)
				{
					result = OrderByCommon(a, b);
				}

				return result;
			});
		}

		/// <summary>
		/// Keeps only equipmentType 1 in the working list. Filters stack on earlier ones and only
		/// InitializeList undoes them; the scroll is not rebuilt here.
		/// </summary>
		public void SelectGear()
		{
			equipments.RemoveAll(x => x.equipmentType != 1);
			ShowNoEquipment(equipments.Count == 0);
		}

		/// <summary>
		/// Same as SelectGear, but keeps equipmentType 2.
		/// </summary>
		public void SelectAccessory()
		{
			equipments.RemoveAll(x => x.equipmentType != 2);
			ShowNoEquipment(equipments.Count == 0);
		}

		public void SelectMaterialsForEvolution(Equipment _equipment)
		{
			// Keeps items that have the same star and equipmentType as _equipment and either share
			// its equipmentId or have materialType 2; _equipment passes this test itself, so it
			// stays if it is in the list.
			equipments.RemoveAll(x => !((x.equipmentId == _equipment.equipmentId || x.materialType == 2) && x.star == _equipment.star && x.equipmentType == _equipment.equipmentType));
			ShowNoEquipment(equipments.Count == 0);
		}

		private void ShowNoEquipment(bool _bool)
		{
			if (this.goNoEquipment != null)
			{
				this.goNoEquipment.SetActive(_bool);
			}
		}

		public Transform GetScrollContens()
		{
			return this.infiniteScroll.transform;
		}

		/// <summary>
		/// Localized label for a sort key; a value outside the enum gives an empty string.
		/// </summary>
		public static string getOnSortText(OrderField _orderField)
		{
			var result = string.Empty;
			switch (_orderField)
			{
				case OrderField.SEQUENCE_ID:
					result = I18n.Instance.t("order_by_getting");
				break;
				case OrderField.RARITY:
					result = I18n.Instance.t("rarity", "blacksmith");
				break;
				case OrderField.LEVEL:
					result = I18n.Instance.t("level");
				break;
				case OrderField.PHYSICAL_ATTACK:
					result = I18n.Instance.t("physical_attack");
				break;
				case OrderField.PHYSICAL_DEFENCE:
					result = I18n.Instance.t("physical_defence");
				break;
				case OrderField.SKILL_LEVEL:
					result = I18n.Instance.t("skill_lv", "blacksmith");
				break;
				case OrderField.MAGICAL_ATTACK:
					result = I18n.Instance.t("magical_attack");
				break;
				case OrderField.MAGICAL_DEFENCE:
					result = I18n.Instance.t("magical_defence");
				break;
				case OrderField.AGILITY:
					result = I18n.Instance.t("agility");
				break;
				case OrderField.HP:
					result = I18n.Instance.t("hp");
				break;
				case OrderField.HIT:
					result = I18n.Instance.t("hit");
				break;
				case OrderField.DODGE:
					result = I18n.Instance.t("dodge");
				break;
			}
			return result;
		}
	}
}
