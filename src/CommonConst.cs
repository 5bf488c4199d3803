namespace Saga {
	public class CommonConst
	{
		/// <summary>
		/// Content type ids shared with the server; the numbers are fixed wire values, so
		/// reordering or renumbering breaks decoding of rewards and costs.
		/// </summary>
		public const int CONTENT_TYPE_NONE			= 0;	// なし
		public const int CONTENT_TYPE_MANA			= 1;	// マナ
		public const int CONTENT_TYPE_GEM			= 2;	// スキルジェム
		public const int CONTENT_TYPE_ITEM			= 3;	// アイテム
		public const int CONTENT_TYPE_CHARACTER		= 4;	// キャラクター
		public const int CONTENT_TYPE_TOKEN			= 5;	// トークン
		public const int CONTENT_TYPE_STAMINA		= 6;	// スタミナ
		public const int CONTENT_TYPE_PLAYER_EXP	= 7;	// プレイヤーの経験値
		public const int CONTENT_TYPE_EQUIPMENT		= 8;	// 装備
		/// <summary>
		/// Deliberately reuses 0, the same value as CONTENT_TYPE_NONE, so a switch on content type
		/// cannot hold both labels as separate cases.
		/// </summary>
		public const int CONTENT_TYPE_MANA_GEM		= 0;	// 欲しい報酬の値のスキルジェムのとき

		// パーティID
		public const int PARTY_ID_NONE				= 0;	// パーティID：なし
		/// <summary>
		/// Ids 2 and 3 are unassigned here; the values 1, 4 and 5 line up with
		/// BattleConst.BATTLE_ID_QUEST, BATTLE_ID_CRUSADE and BATTLE_ID_ARENA.
		/// </summary>
		public const int PARTY_ID_QUEST				= 1;	// パーティID：クエスト
		public const int PARTY_ID_CRUSADE			= 4;	// パーティID：十字軍
		public const int PARTY_ID_ARENA				= 5;	// パーティID：アリーナ
		public const int PARTY_ID_ARENA_DEFENCE		= 6;	// パーティID：アリーナ+ 防衛

		/// <summary>
		/// Ids from 10000 up to 20000 form the connect party range, while PARTY_ID_MAX caps the
		/// whole id space at 100000.
		/// </summary>
		public const int PARTY_ID_RANGE_MIN			= 10000;		// パーティIDの最小値
		public const int PARTY_ID_RANGE_CONNECT_MAX	= 20000;		// コネクトパーティIDの最大値
		public const int PARTY_ID_MAX				= 100000;		// パーティIDの最大値

		// ショップID
		public const int SHOP_ID_NONE				= 0;	// なし
		public const int SHOP_ID_MERCHANT			= 1;	// 商人
		public const int SHOP_ID_TRAVELING_MERCHANT	= 2;	// 旅商人
		public const int SHOP_ID_FROEND				= 3;	// フレンドショップ
		public const int SHOP_ID_BLACKSMITH			= 4;	// 鍛冶屋
		public const int SHOP_ID_SOUL				= 5;	// ソウルショップ
		public const int SHOP_ID_ARENA				= 6;	// アリーナショップ
		public const int SHOP_ID_GUILD				= 7;	// ギルドホール
		public const int SHOP_ID_CONNECT			= 8;	// コネクト
		public const int SHOP_ID_EXPEDITION			= 9;	// 遠征

		// キャラクター所持状態マスク
		public const int CHAR_STATE_MASK_RENTAL		= 1;	// レンタル
		public const int CHAR_STATE_MASK_TEMP		= 2;	// 一時キャラクター

		// 性別
		public const int CHARACTER_GENER			= 0;	// 性別
		public const int CHARACTER_GENER_MALE		= 1;	// 性別_男
		public const int CHARACTER_GENER_FEMALE		= 2;	// 性別_女

		// 戦闘タイプ
		public const int CHARACTER_TYPE				= 0;	// 戦闘タイプ
		public const int CHARACTER_TYPE_MELEE		= 1;	// 戦闘タイプ_近接
		public const int CHARACTER_TYPE_MAGIC		= 2;	// 戦闘タイプ_魔法
		public const int CHARACTER_TYPE_RANGED		= 3;	// 戦闘タイプ_遠距離

		// 種族
		public const int CHARACTER_RACE				= 0;	// 種族
		public const int CHARACTER_RACE_GOD			= 1;	// 種族_神
		public const int CHARACTER_RACE_HUMAN		= 2;	// 種族_人間
		public const int CHARACTER_RACE_ELF			= 3;	// 種族_エルフ
		public const int CHARACTER_RACE_DWARF		= 4;	// 種族_ドワーフ
		public const int CHARACTER_RACE_THERIANTHROPY	= 5;	// 種族_獣人
		public const int CHARACTER_RACE_GIANT		= 6;	// 種族_巨人
		public const int CHARACTER_RACE_MONSTER		= 7;	// 種族_魔物

		// 装備の種類
		public const int EQUIPMENT					= 0;	// 装備
		public const int EQUIPMENT_TYPE_GEAR		= 1;	// 装備_武器
		public const int EQUIPMENT_TYPE_ACCESSORY	= 2;	// 装備_装飾品

		/// <summary>
		/// Equipment types by the kind of skill they carry: gear carries an auto skill and
		/// accessories a passive skill.
		/// </summary>
		public enum EQUIPMENT_TYPE
		{
			AUTO_SKILL		= EQUIPMENT_TYPE_GEAR,
			PASSIVE_SKILL	= EQUIPMENT_TYPE_ACCESSORY,
		}

		// 出現コンテンツ
		public const int CONTENT_CATEGORY_NONE			= 0;	// なし
		/// <summary>
		/// Values 2 and 3 are skipped; 1, 4, 6 and 7 equal the matching ItemConst.Category values,
		/// so both tables must change together.
		/// </summary>
		public const int CONTENT_CATEGORY_CONSUME		= 1;	// 強化素材
		public const int CONTENT_CATEGORY_SOUL			= 4;	// 契約素材
		public const int CONTENT_CATEGORY_EQUIPMENT		= 5;	// 装備強化報酬
		public const int CONTENT_CATEGORY_ORB_AND_CORE	= 6;	// オーブ・コア強化報酬
		public const int CONTENT_CATEGORY_ORB_AND_CORE_FRAGMENT = 7;	// オーブ・コアかけら強化報酬

		// 強化素材のタイプ
		public const int MATERIAL_TYPE_NONE			= 0;	// なし
		public const int MATERIAL_TYPE_ENHANCE		= 1;	// 経験値素材
		public const int MATERIAL_TYPE_EVOLUTION	= 2;	// 進化用アイテム
		public const int MATERIAL_TYPE_SKILL		= 3;	// スキルブック

		// お知らせ
		public const int NOTICE_RENTAL_TOKEN_REWARD_AMOUNT = 120;	// レンタル貸出トークン報酬数
		public const int NOTICE_ARENA_TOKEN_REWARD_AMOUNT = 100;	// アリーナ報酬数

		// ランキングイベント
		public const int RAID_TICKET	= 19001;				// 思い出のかけら

		// ソート順
		public const int SORT_ASC  = 0;
		public const int SORT_DESC = 1;

		/// <summary>
		/// Hour of local time at which daily counters roll over, for example 05:00 rather than
		/// midnight.
		/// </summary>
		public const int LOCAL_RESET_HOUR	= 5;	// ローカル時間のリセット時間

		public const int SUPPORT_PLAYER_ID	= 777;	// サポートプレイヤーID
	}
}
