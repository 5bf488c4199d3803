using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// One recipe of the combine master: the item made and the materials it uses up.
	/// </summary>
	public class CombineData
	{
		/// <summary>
		/// One material of a recipe and how many of it one combine uses.
		/// </summary>
		public class Material
		{
			public int itemId;
			public int amount;
		}

		public int itemId;
		public List<Material> materials = new List<Material>();
	}
}
