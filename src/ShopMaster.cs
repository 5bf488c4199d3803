using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Medal (token) shops (bundle Additional/Masters/shop, see Master).
	/// </summary>
	public class ShopMaster
	{
		public ShopMaster()
		{
			this.Data = new MasterData();
		}

		public MasterData Data { get; private set; }

		public void Load(object _json)
		{
			MasterData data = new MasterData();
			foreach (Dictionary<string, object> row in Master.GetRows(_json, "medals"))
			{
				data.medalData.Add(new MedalData(row));
			}
			this.Data = data;
		}

		public class MasterData
		{
			public List<MedalData> medalData = new List<MedalData>();

			/// <summary>The medal with that constant name, or null.</summary>
			public MedalData GetMedalDataByName(string _name)
			{
				return this.medalData.Find(x => x.name == _name);
			}
		}
	}
}
