/*
 * Holds one gem shop product's data as settable properties, with TotalGem derived from three of
 * them.
 */
namespace Saga
{
	public class GemShopItem
	{
		public GemShopItem() {}

		public string ProductId {set; get;}
		public int SortNo {set; get;}
		public int Gem {set; get;}
		public int Bonus {set; get;}
		public int MonthlyCardPeriodDay {set; get;}
		public long MonthlyCardRemainSecond {set; get;}
		public uint PurchasableMonthlyCardSecond {set; get;}
		public int BuyState {set; get;}
		public int DailyRewardGem {set; get;}
		public int FirstBonus {set; get;}

		public int TotalGem
		{
			get
			{
				// Example: Gem 100, Bonus 20 and FirstBonus 100 give 220.
				return (Gem + Bonus + FirstBonus);
			}
		}
	}
}
