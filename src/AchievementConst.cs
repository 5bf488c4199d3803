
/*
 * Defines the three achievement categories with fixed numeric values and maps each category to the
 * text key used for its tab label.
 */
namespace Saga
{
	public class AchievementConst
	{
		/// <summary>
		/// 達成項目カテゴリ
		/// </summary>
		public enum AchievementCategory
		{
			DAILY = 1,
			LIMITED = 2,
			TOTAL = 3,
		}

		public static System.Collections.Generic.Dictionary<AchievementCategory, string> achievementCategoryTabTextKey = new System.Collections.Generic.Dictionary<AchievementCategory, string>() {
			{ AchievementCategory.DAILY, "daily_achievement" },
			{ AchievementCategory.LIMITED, "limited_achievement" },
			{ AchievementCategory.TOTAL, "total_achievement" }
		};
	}
}
