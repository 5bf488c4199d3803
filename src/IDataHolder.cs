using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// A model holder that gives its entries by id.
	/// </summary>
	public interface IDataHolder<TData, TKey>
	{
		TData Get(TKey _id);

		Dictionary<TKey, TData> Gets();
	}
}
