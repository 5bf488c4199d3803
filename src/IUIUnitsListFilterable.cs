namespace Saga
{
	/// <summary>
	/// A unit list that the party screen's role buttons filter.
	/// </summary>
	public interface IUIUnitsListFilterable
	{
		void ShowAllUnits();
		void ShowFrontUnits();
		void ShowMagicUnits();
		void ShowRearUnits();
		void ShowMercenaryArea();
	}
}
