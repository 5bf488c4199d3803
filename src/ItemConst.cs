/*
 * Holds item resource names, icon path formats filled with an item id, the id range of redeem
 * items, item and orb category codes, and icon content type codes that reuse the CommonConst
 * values.
 */
namespace Saga
{
	public class ItemConst
	{
		/// <summary>Itemテキスト用リソース名</summary>
		public const string RESOURCE_TEXT   = "item";

		/// <summary>Itemアイコン規定（ {0}：アイテムID ）</summary>
		public const string RESOURCE_IMAGE  = "Additional/Images/icon_item_{0}";
		/// <summary>
		/// The D4 format pads the id to at least four digits, so id 7 gives icon_item_0007, while
		/// RESOURCE_IMAGE gives icon_item_7.
		/// </summary>
		public const string RESOURCE_ORB_IMAGE  = "Additional/Images/icon_item_{0:D4}";
		
		/// <summary>お引き換えアイテム：開始ID</summary>
		public const int REDEEM_MIN = 10001;
		/// <summary>お引き換えアイテム：終了ID</summary>
		public const int REDEEM_MAX = 10999;

		/// <summary>アイコンのフレームリソース</summary>
		public const string BASE_FRAME_PATH = "Additional/Images/icon_item_base";

		/// <summary>カテゴリ</summary>
		public enum Category
		{
			/// <summary>すべて</summary>
			ALL			= -1,
			/// <summary>なし</summary>
			NONE		= 0,
			/// <summary>消費アイテム</summary>
			CONSUMPTION	= 1,
			/// <summary>ソウルアイテム</summary>
			SOUL		= 4,
			/// <summary>オーブ・コア系</summary>
			ORB_AND_CORE	= 6,
			/// <summary>フラグメント系</summary>
			ORB_AND_CORE_FRAGMENT	= 7,
			/// <summary>敵トークン</summary>
			ENEMY_TOKEN	= 8
		}

		/// <summary>
		/// Content types of icons, as ItemHelper.CreateIcon takes them.
		/// </summary>
		public class TYPE
		{
			/// <summary>
			/// Each code is copied from CommonConst, so MANA is 1, GEM 2, TOKEN 5 and STAMINA 6.
			/// Content types 3, 4, 7 and 8 have no name in this class.
			/// </summary>
			public const int MANA		= CommonConst.CONTENT_TYPE_MANA;
			public const int GEM		= CommonConst.CONTENT_TYPE_GEM;
			public const int TOKEN		= CommonConst.CONTENT_TYPE_TOKEN;
			public const int STAMINA	= CommonConst.CONTENT_TYPE_STAMINA;
		}

		/// <summary>オーブ・コア系</summary>
		public enum OrbCategory
		{
			/// <summary>なし</summary>
			NONE = 0,
			/// <summary>オーブ</summary>
			ORB = 1,
			/// <summary>オーブコア</summary>
			ORB_CORE = 2,
			/// <summary>オーブフラグメント</summary>
			ORB_FRAGMENT = 3,
			/// <summary>オーブフラグメントコア</summary>
			ORB_CORE_FRAGMENT = 4,

			/// <summary>その他</summary>
			OTHER = 99
		}
	}
}
