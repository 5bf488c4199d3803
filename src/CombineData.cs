/*
 * Builds one combine recipe from a master row: the item made and, in row order, each material's
 * item id and the amount it takes.
 */
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// One combine recipe: the item made and the materials it takes.
	/// </summary>
	public class CombineData
	{
		public CombineData(Dictionary<string, object> _row)
		{
			this.itemId = Master.GetInt(_row, "item_id");
			// Created before the loop, so a recipe with no materials has an empty list rather than
			// null.
			this.materials = new List<Material>();
			foreach (Dictionary<string, object> material in Master.GetRows(_row, "materials"))
			{
				this.materials.Add(new Material(Master.GetInt(material, "item_id"), Master.GetInt(material, "amount")));
			}
		}

		public int itemId { get; private set; }
		public List<Material> materials { get; private set; }

		public class Material
		{
			public Material(int _itemId, int _amount)
			{
				this.itemId = _itemId;
				this.amount = _amount;
			}
			public int itemId;
			public int amount;
		}
	}
}
