namespace Saga
{
	public class GuildConst
	{
		/// <summary>応援で得られるスタミナ</summary>
		public const int CHEER_STAMINA = 10;

		/// <summary>応援回数の最大値</summary>
		public const int CHEER_NUM_MAX = 5;

		/// <summary>サブマスターの最大人数</summary>
		public const int ROLE_MAX_SUB_MASTER = 3;

		/// <summary>ギルドに登録できる人数</summary>
		public const int ENROLL_MAX = 29;

		/// <summary>マスター交代までの日数</summary>
		public const int CHANGE_MASTER_DAY = 14;

		/// <summary>マスター交代ポップアップのフラグキー</summary>
		public const string CHANGE_MASTER_POPUP_FLAG = "change_master_popup_flag";

		/// <summary>ギルド名の文字数最大値</summary>
		public static readonly int GUILD_NAME_MAX = 16;

		/// <summary>自己紹介の文字数最大値</summary>
		public static readonly int INTRODUCTION_MAX = 100;

		/// <summary>ギルドの基本方針の文字数最大値</summary>
		public static readonly int STRATEGY_MAX = 100;

		/// <summary>活動頻度</summary>
		public enum ACTIVITY
		{
			/// <summary>自由</summary>
			FREE		= 0,
			/// <summary>いつも</summary>
			ALWAYS		= 1,
			/// <summary>そこそこ</summary>
			SOSO		= 2,
			/// <summary>たまに</summary>
			RARE		= 3,
			/// <summary>初心者</summary>
			ROOKIE		= 4,
		}

		/// <summary>チャット</summary>
		public enum CHAT
		{
			/// <summary>自由</summary>
			FREE		= 0,
			/// <summary>活発</summary>
			ACTIVE		= 1,
			/// <summary>控えめ</summary>
			INACTIVE	= 2,
			/// <summary>無言</summary>
			SILENT		= 3,
		}

		/// <summary>加入条件</summary>
		public enum JOIN_RULE
		{
			/// <summary>自動承認</summary>
			AUTO		= 0,
			/// <summary>承認制</summary>
			APPROVE		= 1,
			/// <summary>招待のみ</summary>
			INVITE		= 2,
		}

		/// <summary>プレイ時間帯</summary>
		public enum PLAY_PEAK
		{
			/// <summary>自由</summary>
			FREE		= 0,
			/// <summary>朝</summary>
			MORNING		= 1,
			/// <summary>昼</summary>
			AFTERNOON	= 2,
			/// <summary>夜</summary>
			NIGHT		= 3,
			/// <summary>深夜</summary>
			MIDNIGHT	= 4,
		}

		/// <summary>Reply state codes that the guild screens check.</summary>
		public enum STATE
		{
			/// <summary>成功</summary>
			SUCCESS								= 1,
			/// <summary>No cheer left today</summary>
			ERROR_GUILD_ALREADY_CHEERED			= 1913,
			/// <summary>The member has already been cheered</summary>
			ERROR_GUILD_CHEER_ALREADY_CHEERED	= 1914,
		}

		/// <summary>役職</summary>
		public enum ROLE
		{
			/// <summary>なし</summary>
			NONE			= 0,
			/// <summary>メンバー</summary>
			MEMBER			= 1,
			/// <summary>マスター</summary>
			MASTER			= 2,
			/// <summary>サブマスター</summary>
			SUB_MASTER		= 3,
			/// <summary>ハイグラディエーター</summary>
			HIGH_GLADIATOR	= 4,
			/// <summary>ハイエクスプローラー</summary>
			HIGH_EXPLORER	= 5,
			/// <summary>グラディエーター</summary>
			GLADIATOR		= 6,
			/// <summary>エクスプローラー</summary>
			EXPLORER		= 7,
		}
	}
}
