using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Orb combine recipes (bundle Additional/Masters/combine, see Master). CombineTree reads them
	/// on a worker thread.
	/// </summary>
	public class CombineMaster
	{
		public CombineMaster()
		{
			this.Data = new MasterData();
		}

		public MasterData Data { get; private set; }

		public void Load(object _json)
		{
			MasterData data = new MasterData();
			foreach (Dictionary<string, object> row in Master.GetRows(_json, null))
			{
				data.combineDatas.Add(new CombineData(row));
			}
			this.Data = data;
		}

		public class MasterData
		{
			public List<CombineData> combineDatas = new List<CombineData>();
		}
	}
}
