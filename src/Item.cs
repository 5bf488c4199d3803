/*
 * Wraps an item's server data in a Core object and exposes it through read-only properties, plus a
 * few lookups that are computed lazily and cached (orb category, star, orb detail). Amount changes
 * go through Add, Sub or UpdateByServerParameters. Unless makeState is DISABLE, a real change
 * triggers UpdateMakeStatus, which asks GameManager's itemHolder for a new status. When the status
 * is CRAFTABLE or HAVE, or has just changed to NONE, it recomputes the craftable amount and the
 * parent items' statuses.
 */
using System.Collections.Generic;

namespace Saga
{
	public class Item
	{
		/// <summary>
		/// 他プロパティを持っているとUpdate時に都合が悪いためCoreに格納
		/// </summary>
		private Item.Core core;
		/// <summary>
		/// A soul item's character id is its id modulo this value. Example: 4000123 gives 123.
		/// </summary>
		private static int SOUL_ID_RULE = 4000000;

		/// <summary>
		/// OTHER also means not yet computed, so an item whose real category is OTHER asks
		/// ResourceManager again on every read.
		/// </summary>
		private ItemConst.OrbCategory m_OrbCategory = ItemConst.OrbCategory.OTHER;
		/// <summary>
		/// Zero means not yet computed. Grades above 18 map to 0 and are recomputed on each read.
		/// </summary>
		private int m_Star = 0;
		private OrbDetail m_OrbDetail = null;
		
		/// <summary>
		/// makeState starts at DISABLE, the enum's zero value, so amount changes skip make-status
		/// updates until UpdateMakeStatus has run once.
		/// </summary>
		private Item()
		{
			this.isNew = false;
		}

		public int id
		{
			get
			{
				return this.core.id;
			}
		}

		public ItemConst.Category category
		{
			get
			{
				return this.core.category;
			}
		}
		public ItemConst.OrbCategory orbCategory
		{
			get
			{
				if ( this.m_OrbCategory == ItemConst.OrbCategory.OTHER )
				{
					this.m_OrbCategory = ResourceManager.JudgeOrbCategory( this.id );
				}
				return this.m_OrbCategory;
			}
		}

		public string itemName
		{
			get
			{
				// Equipment ids look up name_{id} in the equipment table, and all other ids look
				// it up in the item table.
				if ( ResourceManager.JudgeItemCategory( id ) == ResourceManager.ITEM_RES_CATEGORY.EQUIP )
				{
					return I18n.Instance.t(string.Format("name_{0}", this.core.id), "equipment" );
				}
				return I18n.Instance.t(string.Format("name_{0}", this.core.id), "item" );
			}
		}

		public string description
		{
			get
			{
				if ( ResourceManager.JudgeItemCategory( id ) == ResourceManager.ITEM_RES_CATEGORY.EQUIP )
				{
					return I18n.Instance.t(string.Format("detail_{0}", this.core.id), "equipment" );
				}
				return I18n.Instance.t(string.Format("detail_{0}", this.core.id), "item" );
			}
		}

		public int sellPrice
		{
			get
			{
				return this.core.sellPrice;
			}
		}

		public int grade
		{
			get
			{
				return this.core.grade;
			}
		}


		public int star
		{
			get
			{
				if ( this.m_Star == 0 )
				{
					m_Star = GradeToStar( grade );
				}
				return this.m_Star;
			}
		}

		public int convertTokenAmount
		{
			get
			{
				return this.core.convertTokenAmount;
			}
		}


		public int amount
		{
			get
			{
				return this.core.amount;
			}
			protected set
			{
				// While DISABLE, the amount is only stored. Otherwise, only an actual change
				// triggers a status refresh.
				if ( this.makeState == MakeStatus.DISABLE )
				{
					this.core.amount = value;
				}
				else
				{
					int prevAmount = this.core.amount;
					this.core.amount = value;
					if ( prevAmount != this.core.amount )
					{
						this.UpdateMakeStatus();
					}
				}
			}
		}


		public bool isNew { get; protected set; }
		public int combineCost
		{
			get
			{
				return this.core.combineCost;
			}
		}
		public MakeStatus makeState { get; private set; }
		/// <summary>
		/// The first call moves DISABLE to NONE, which turns on change tracking in the amount
		/// setter. The new status arrives through the itemHolder callback, and a null ignore list
		/// is passed on as an empty list.
		/// </summary>
		public void UpdateMakeStatus( List<int> _ignoreList = null)
		{
			if ( this.makeState == MakeStatus.DISABLE )
			{
				this.makeState = MakeStatus.NONE;
			}

			GameManager.Instance.itemHolder.UpdateMakeStatus( this.core.id, ( MakeStatus _makeState ) =>
			{
				MakeStatus prevMakeState = this.makeState;
				this.makeState = _makeState;
				bool isChangeMakeState = ( prevMakeState != _makeState ); 

				switch ( this.makeState )
				{
					case MakeStatus.CRAFTABLE:
					case MakeStatus.HAVE:
						this.UpdateCraftableCount();
						GameManager.Instance.itemHolder.UpdateParentMakeStatus( this.id );
						break;

					case MakeStatus.NONE:
						// NONE refreshes only when the status has just changed into it, which
						// avoids repeated parent updates.
						if ( isChangeMakeState )
						{
							this.UpdateCraftableCount();
							GameManager.Instance.itemHolder.UpdateParentMakeStatus( this.id );
						}
						break;
					default:
						// do no thing
						break;
				}
			}, _ignoreList ?? new List<int>() );
		}

		private void UpdateCraftableCount()
		{
			this.core.craftableAmount = GameManager.Instance.itemHolder.CalculateCraftAmount( this.id );
		}

		public int maxAmount
		{
			get
			{
				return this.core.maxAmount;
			}
		}

		public int craftableAmount
		{
			get
			{
				return this.core.craftableAmount;
			}
		}

		public int sort
		{
			get
			{
				return this.core.sort;
			}
		}

		public OrbDetail orbDetail
		{
			get
			{
				if ( this.m_OrbDetail == null )
				{
					this.m_OrbDetail = GameManager.Instance.itemHolder.GetOrbDetail( this.id );
				}
				return this.m_OrbDetail;
			}
		}

		public ItemHolder.CombineState GetCombineState()
		{
			return GameManager.Instance.itemHolder.GetCombineState( this.id );
		}

		/// <summary>
		/// If itemHolder already holds this id, the static fields are copied from that held item.
		/// Otherwise, only id and amount are set. The result starts with isNew false and makeState
		/// DISABLE.
		/// </summary>
		public static Item Create( int _id, int _amount )
		{
			Item item = new Item();
			item.core = new Core();
			item.core.id = _id;
			item.core.amount = _amount;

			if ( GameManager.Instance.itemHolder.Has( _id ) )
			{
				Item holdItem = GameManager.Instance.itemHolder.Get( _id );
				item.core.grade = holdItem.grade;
				item.core.sellPrice = holdItem.sellPrice;
				item.core.convertTokenAmount = holdItem.convertTokenAmount;
				item.core.category = holdItem.category;
				item.core.maxAmount = holdItem.maxAmount;
				item.core.craftableAmount = holdItem.craftableAmount;
				item.core.combineCost = holdItem.combineCost;
			}
			return item;
		}

		/// <summary>
		/// Wraps the given Core without copying it, so the caller and the item share it.
		/// </summary>
		public static Item Create( Core _core )
		{
			return new Item(){ core = _core };
		}

		public enum Valid
		{
			FAILURE,
			SUCCESS = 999,
		}

		/// <summary>
		/// Fails and leaves the amount unchanged when the result would exceed maxAmount. Example:
		/// amount 95, max 99, adding 5 gives 100, which fails. With maxAmount still 0, any result
		/// above 0 fails.
		/// </summary>
		public Valid Add( int _addAmount )
		{
			int updateAmount = this.amount + _addAmount;
			if ( this.core.maxAmount < updateAmount )
			{
				return Item.Valid.FAILURE;
			}
			this.amount = updateAmount;
			return Item.Valid.SUCCESS;
		}

		/// <summary>
		/// Fails and leaves the amount unchanged when the result would go negative. Example: amount
		/// 3, subtracting 5 gives -2, which fails.
		/// </summary>
		public Valid Sub( int _subAmount )
		{
			int updateAmount = this.amount - _subAmount;
			if ( updateAmount < 0 )
			{
				return Item.Valid.FAILURE;
			}
			this.amount = updateAmount;
			return Item.Valid.SUCCESS;
		}

		/// <summary>
		/// Grade 2 or below (including 0 and negatives) gives 1 star, 3 to 8 gives 2, 9 to 18 gives
		/// 3, and anything above gives 0.
		/// </summary>
		private static int GradeToStar( int _grade )
		{
			int star = 0;
			if ( _grade <= 2 ) { star = 1; }
			else if ( _grade <= 8 ) { star = 2; }
			else if ( _grade <= 18 ) { star = 3; }
			return star;
		}

		public void UpdateByServerParameters( Dictionary<string, object> _params )
		{
			if ( _params.ContainsKey("item_id") )
			{
				// 未指定IDは全て通す
				int updateItemId = _params["item_id"].ToInt();
				if ( updateItemId != this.core.id )
				{
					return;
				}
			}

			if ( this.core == null )
			{
				this.core = new Item.Core();
			}

			if ( _params.ContainsKey("item_id") ) { this.core.id = _params["item_id"].ToInt(); }
			if ( _params.ContainsKey("item_type") ) {
				ItemConst.Category category = (ItemConst.Category)_params["item_type"].ToInt();
				// isNew is raised only when the category changes after itemHolder has initialized,
				// so the first load flags nothing. Nothing here clears it.
				if ( this.category != category && GameManager.Instance.itemHolder.IsInitialized() )
				{
					this.isNew = true;
				}
				this.core.category = category;
			}
			if ( _params.ContainsKey("sell_price") ) { this.core.sellPrice = _params["sell_price"].ToInt(); }
			if ( _params.ContainsKey("grade") ) { this.core.grade = _params["grade"].ToInt(); }
			if ( _params.ContainsKey("convert_token_amount") ) { this.core.convertTokenAmount = _params["convert_token_amount"].ToInt(); }
			// Goes through the amount property, so the make status may refresh.
			if ( _params.ContainsKey("amount") ) { this.amount = _params["amount"].ToInt(); }
			if ( _params.ContainsKey("amount_max") ) { this.core.maxAmount = _params["amount_max"].ToInt(); }
			if ( _params.ContainsKey("combine_cost") ) { this.core.combineCost = _params["combine_cost"].ToInt(); }
			if ( _params.ContainsKey("sort") )
			{
				this.core.sort = _params["sort"].ToInt();
			}

			Item tempItem = Item.Create( this.core );
			this.core = tempItem.core;
		}

		/// <summary>
		/// Non-orb items use their own id as is. Orb items use the base id from ResourceManager,
		/// padded to at least four digits. Example: base id 12 gives icon_item_0012.
		/// </summary>
		public static string GetItemPath( Item _item )
		{
			int itemId = _item.id;
			if ( _item.orbCategory == ItemConst.OrbCategory.OTHER )
			{
				return string.Format( "Additional/Images/icon_item_{0}", itemId );
			}
			itemId = ResourceManager.GetOrbBaseItemId( itemId, _item.orbCategory );
			return string.Format( "Additional/Images/icon_item_{0:D4}", itemId );
		}

		public static string GetBaseFramePath()
		{
			return "Additional/Images/icon_item_base";
		}

		/// <summary>
		/// Returns 0 for any item that is not in the SOUL category.
		/// </summary>
		public static int GetCharacterId( Item _item )
		{
			int characterId = 0;
			if ( _item.category == ItemConst.Category.SOUL )
			{
				characterId = _item.id % SOUL_ID_RULE;
			}
			return characterId;
		}

		/// <summary>
		/// Plain mutable fields holding an item's server values.
		/// </summary>
		public class Core
		{
			public int id;
			public ItemConst.Category category;
			public int sellPrice;
			public int convertTokenAmount;
			public int amount;
			public int grade;
			public int maxAmount;
			public int craftableAmount;
			public int combineCost;
			public int sort;

			public Core()
			{}
		}

		/// <summary>
		/// DISABLE is the zero value and marks an item whose status has never been requested.
		/// </summary>
		public enum MakeStatus
		{
			DISABLE,
			NONE,
			CRAFTABLE,
			HAVE,
		}
	}
}
