namespace Saga
{
	/// <summary>
	/// Item kinds as ItemHelper.CreateIcon(int, ...) takes them.
	/// </summary>
	public class ItemDetailInfoManager
	{
		public enum ITEM_TYPE
		{
			MANA = 1,
			GEM = 2,
			TOKEN = 5,
			STAMINA = 6,
		}
	}
}
