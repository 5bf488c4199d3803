namespace Saga
{
	/// <summary>
	/// Infinite scroll of the equipment lists. Its rows keep their icons across a rebuild (the
	/// generator resizes them first), and a rebuilt list always starts from the top.
	/// </summary>
	public class InfiniteScrollEquipment : InfiniteScroll
	{
		/// <summary>
		/// Clears the scroll's data before Initialize is called again with the new row count.
		/// </summary>
		public void ResetDataEquipment()
		{
			this.ResetData();
		}

		/// <summary>
		/// Shows the list from its first row.
		/// </summary>
		public void ShowLatestItem()
		{
			this.ShowLatestItem(0, 1);
		}
	}
}
