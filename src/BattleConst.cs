using Saga;

namespace Saga
{
	/// <summary>
	/// Battle wide constants, plus helpers that test flags in a combined Bonus value.
	/// </summary>
	public static class BattleConst
	{
		// アイコン
		public const string			AILMENT_ICON_PATH			= "Additional/Images/bufdebuf";				// 状態異常
		public const string			ULTIMATE_ICON_PATH			= "Additional/Images/Ultimate/icon_burst";	// 必殺技

		// 戦闘種類
		public const int 			BATTLE_ID_TEST				= -1;
		/// <summary>
		/// Quest, crusade and arena reuse the numbers of the matching CommonConst party ids; the
		/// value 3 is unassigned.
		/// </summary>
		public const int 			BATTLE_ID_DEBUG				= -2;
		public const int 			BATTLE_ID_NONE				= 0;		// none
		public const int 			BATTLE_ID_QUEST				= 1;		// クエスト
		public const int 			BATTLE_ID_BOSS				= 2;		// ボス
		public const int 			BATTLE_ID_CRUSADE			= 4;		// 十字軍
		public const int 			BATTLE_ID_ARENA				= 5;		// アリーナ
		public const int 			BATTLE_ID_CONNECT			= 6;		// 共闘

		// 距離
		public const float			RANGE_FRONT					= 1.4f;		// 前衛
		public const float			RANGE_MAGIC					= 3.5f;		// 魔導
		public const float			RANGE_REAR					= 5.5f;		// 後衛

		public const int			WAVE_MAX					= 3;		// WAVE最大数
		/// <summary>
		/// Base time per wave; across all WAVE_MAX waves this gives 3 × 90 = 270.
		/// </summary>
		public const int			WAVE_TIME					= 90;		// WAVE毎の基本時間

		public const float			PARTY_GAME_START_MARGIN		= 5.5f;		// パーティバトルの開始位置
		public const float			PARTY_WAVE_START_MARGIN		= 1.5f;		// パーティバトルのWave開始位置

		// カメラ座標
		public const int			CAMERA_LEFT_MAX				= -20;		// 左最大座標
		public const int			CAMERA_RIGHT_MAX			=  25;		// 右最大座標
		public const int			CAMERA_TOP					=  30;		// 上最大座標
		public const int			CAMERA_BOTTOM				=   5;		// 下最大座標
		public const float			CAMERA_Y_DEFUALT			=   5;		// 基準とする座標
		public const float			CAMERA_X_DEFUALT			=  25;		// 基準とする座標
		/// <summary>
		/// Scale factor applied to drag movement when rotating the camera.
		/// </summary>
		public const int			CAMERA_ROT_ANGLE			= 150;		// ドラッグで回転する時の補正値

		// ズーム
		public const float			CAMERA_ZOOM_DEFUALT			=  9.5f;	// ズーム位置の基準値
		public const float			CAMERA_ZOOM_MIN				=  6.5f;	// 最小ズーム値
		public const int			CAMERA_ZOOM_MAX				= 11;		// 最大ズーム値

		// カメラターゲット
		public const float			CAMERA_TARGET_Y_TOP			= 0.08f;	// ターゲットの上側位置
		public const float			CAMERA_TARGET_Y_BOTTOM		= 0.9f;		// ターゲットの下側位置

		// ダメージ
		public const string			TEXT_PLUS					= ";";
		public const string			TEXT_MINUS					= ":";
		public const string			TEXT_PYSICAL				= "<";
		public const string			TEXT_MAGIC					= "=";

		// 基礎ステバフ
		public const int			MAX_PASSIVE_BUFF			=  50;		// バフ
		public const int			MAX_BUFF					=  50;		// バフ
		public const int			MAX_DEBUFF					= -50;		// デバフ
		public const int			MAX_REVISION					= 100;		// 耐性の補正

		// チュートリアル
		public const string			TUTORIAL_HEL_ACTOR_ID	= "99999";

		/// <summary>
		/// Step codes exchanged in a connect battle when an ultimate burst is started and when it
		/// is fired.
		/// </summary>
		public const int			CONNECT_ULTIMATEBURST_START		= 1;		// 開始
		public const int			CONNECT_ULTIMATEBURST_EXECUTE	= 2;		// 必殺技発動

		public const int			CONNECT_BATTLE_RESERVE_NONE		= 0;		// 予約なし
		public const int			CONNECT_BATTLE_RESERVE_JOIN		= 1;		// 新規参加予約
		public const int			CONNECT_BATTLE_RESERVE_REJOIN		= 2;		// 再開予約
		/// <summary>
		/// Failure uses 99 so it stays apart from any reservation state added later after 2.
		/// </summary>
		public const int			CONNECT_BATTLE_RESERVE_FAILED		= 99;		// 予約失敗
		/// <summary>
		/// A fixed id placed above real player ids so it cannot be confused with a real
		/// participant.
		/// </summary>
		public const int			CONNECT_BATTLE_DUMMY_PLAYER_ID	= 70000;	// ダミープレイヤーのID(参戦者プレイヤーIDと重複しないID指定)
		public const int			CONNECT_BATTLE_MAX_DIFFICULTY		= 5;		// ホストの最大難易度
		/// <summary>
		/// A player marked offline in a connect battle is treated as unable to fight.
		/// </summary>
		public const int			CONNECT_BATTLE_OFFLINE			= 1;		// コネクトオフライン化＝戦闘不能状態
		/// <summary>
		/// Seconds the notice modal stays on screen before the participant limit is reached.
		/// </summary>
		public const int			CONNECT_BATTLE_NOTIFICATION_TIME = 60;		// 最大参戦者数の（$1分前）モーダル表示時間(sec)

		public const int SKILL_INVALID				= 0;		// 無効値
		public const int SKILL_BOSS					= 200000;	// ボス一覧のスキル

		// ストーリータイプ
		public const int STORY_TYPE_NONE				= 0;	// なし
		public const int STORY_TYPE_WAVE1_START			= 1;	// WAVE1が開始した時
		public const int STORY_TYPE_WAVE1_END			= 2;	// WAVE1が終了した時
		public const int STORY_TYPE_WAVE2_RUN			= 3;	// プレイヤーがWAVE2に行く時
		public const int STORY_TYPE_WAVE2_START			= 4;	// WAVE2が開始した時
		public const int STORY_TYPE_WAVE2_END			= 5;	// WAVE2が終了した時
		public const int STORY_TYPE_WAVE3_RUN			= 6;	// プレイヤーがWAVE3に行く時
		public const int STORY_TYPE_WAVE3_START			= 7;	// WAVE3が開始した時
		public const int STORY_TYPE_WAVE3_END			= 8;	// WAVE3が終了した時
		/// <summary>
		/// Boss triggers fire when health falls below each threshold, checked in falling order from
		/// 75 down to 0.
		/// </summary>
		public const int STORY_TYPE_BOSS_75				= 9;	// ボスが75%を切った時
		public const int STORY_TYPE_BOSS_50				= 10;	// ボスが50%を切った時
		public const int STORY_TYPE_BOSS_25				= 11;	// ボスが25%を切った時
		public const int STORY_TYPE_BOSS_0				= 12;	// ボスが0%を切った時
		public const int STORY_TYPE_SKILL_MAX			= 13;	// スキルMAX発動
		public const int STORY_TYPE_SKILL				= 14;	// スキル発動
		public const int STORY_TYPE_ULTIMATE_MAX		= 15;	// 必殺技発動
		public const int STORY_TYPE_DEFEAT_ENEMY		= 16;	// モブ倒した時
		public const int STORY_TYPE_HP_UNDER_25			= 17;	// 25以下
		public const int STORY_TYPE_HP_UNDER_0			= 18;	// 0以下
		public const int STORY_TYPE_HEAL				= 19;	// 回復
		public const int STORY_TYPE_TUTORIAL			= 90;	// チュートリアル

		/// <summary>
		/// Index of the first character action.
		/// </summary>
		public const int CHARA_ACTION_START = 0;

		// アリーナバトル結果
		public const int ARENA_BATTLE_RESULT_WIN	= 1;
		public const int ARENA_BATTLE_RESULT_LOSE	= 2;

		/// <summary> 属性有利？ </summary>
		public static bool IsBonusElementStrong(Bonus _bonus)
		{
			return ( (_bonus & Bonus.ELEMENT_STRONG) != 0 );
		}

		/// <summary> 属性不利？ </summary>
		public static bool IsBonusElementWeak(Bonus _bonus)
		{
			return ( (_bonus & Bonus.ELEMENT_WEAK) != 0 );
		}

		/// <summary> ダメージ補正(上)？ </summary>
		public static bool IsBonusDamageUp(Bonus _bonus)
		{
			return ( (_bonus & Bonus.DAMAGE_UP) != 0 );
		}

		/// <summary> ダメージ補正(下)？ </summary>
		public static bool IsBonusDamageDown(Bonus _bonus)
		{
			return ( (_bonus & Bonus.DAMAGE_DOWN) != 0 );
		}

		/// <summary> ミラー補正？ </summary>
		public static bool IsBonusMirror(Bonus _bonus)
		{
			return ( (_bonus & Bonus.MIRROR) != 0 );
		}

		/// <summary> クリティカル？ </summary>
		public static bool IsBonusCritical(Bonus _bonus)
		{
			return ( (_bonus & Bonus.CRITICAL) != 0 );
		}

		/// <summary>アクティブステップ</summary>
		public enum ActiveStep
		{
			/// <summary>オール</summary>
			ALL				= 0,
			/// <summary>STEP1</summary>
			STEP1			= 1,
			/// <summary>STEP2</summary>
			STEP2			= 2,
			/// <summary>STEP3</summary>
			STEP3			= 3,
			/// <summary>MAX</summary>
			STEP_MAX		= 4
		}


		/// <summary>アタックスキルタイプ</summary>
		public enum AttackSkillType
		{
			/// <summary>なし</summary>
			NONE	= 0,
			/// <summary>通常</summary>
			NORMAL	= NONE,
			/// <summary>奥義</summary>
			BURST	= 1
		}

		/// <summary>攻撃タイプ</summary>
		public enum AttackType
		{
			/// <summary>なし</summary>
			NONE			= 0,
			/// <summary>物理</summary>
			PHYSICAL		= 1,
			/// <summary>魔導</summary>
			MAGIC			= 2,
			/// <summary>すべて</summary>
			ALL				= 3,
			/// <summary>火</summary>
			FIRE			= 4,
			/// <summary>水</summary>
			WATER			= 5,
			/// <summary>地</summary>
			EARTH			= 6,
			/// <summary>光</summary>
			LIGHT			= 7,
			/// <summary>闇</summary>
			DARK			= 8,
			/// <summary>物理＞＞魔導</summary>
			PHYSICAL_MAGIC	= 9,
			/// <summary>物理＜＜魔導</summary>
			MAGIC_PHYSICAL	= 10,
			/// <summary>平均</summary>
			AVERAGE			= 11
		}

		/// <summary>ボーナス</summary>
		public enum Bonus
		{
			/// <summary>なし</summary>
			NORMAL				= 0x0000,
			/// <summary>属性有利</summary>
			ELEMENT_STRONG		= 0x0002,
			/// <summary>属性不利</summary>
			ELEMENT_WEAK		= 0x0004,
			/// <summary>ダメージ上昇</summary>
			DAMAGE_UP			= 0x0008,
			/// <summary>ダメージ低下</summary>
			DAMAGE_DOWN			= 0x0010,
			/// <summary>ミラー</summary>
			MIRROR				= 0x0020,
			/// <summary>クリティカル</summary>
			CRITICAL			= 0x0040
		}

		/// <summary>反撃タイプ</summary>
		public enum COUNTER
		{
			/// <summary>通常</summary>
			NORMAL	= 0,
			/// <summary>プレイヤー側</summary>
			PLAYER	= 1,
			/// <summary>敵側</summary>
			ENEMY	= 2,
			/// <summary>敵側ミラー</summary>
			ENEMY_MIRROR	= 3,
			/// <summary>味方側ミラー</summary>
			ALLY_MIRRLE	= 4
		}

		/// <summary>カメラタイプ</summary>
		public enum CameraType
		{
			/// <summary>なし</summary>
			NONE	= 0,
			/// <summary>通常</summary>
			ACTIVE	= 1,
			/// <summary>ターゲット</summary>
			ACTIVE2	= 2
		}

		/// <summary>キャラクター移動終了</summary>
		public enum CharacterMoveType
		{
			/// <summary>none</summary>
			NONE			= 0,
			/// <summary>移動中</summary>
			MOVE			= NONE,
			/// <summary>移動完了</summary>
			STOP_ARRIVED	= 1,
			/// <summary>衝突で停止</summary>
			STOP_COLLISION	= 2,
		}

		/// <summary> フレンドバトルパーティの状態 </summary>
		public enum ConnectBattlePartyState
		{
			NONE,		// none
			ON_RESERVE,	// 戦闘予約中(戦闘開始する前の状態)
			ON_BATTLE,	// 戦闘中
			DEFEAT,		// 敗北
			LEFT,		// 離脱
			DISCONNECT,	// 切断
			WIN,		// 勝利

			TIMEOUT,	// タイムオーバー待ち
			DELAY,		// 遅延
		}

		/// <summary> フレンドバトルプレイヤーの状態 </summary>
		public enum ConnectBattlePlayerState
		{
			NONE,		// none
			LOADING,	// ロード中
			LOADING_READY,	// ロード完了
			STANDBY,	// 開始待ち
			READY,		// 準備完了
			ON_BATTLE,	// 戦闘中
		}

		/// <summary> 共闘での報酬分類 </summary>
		public enum ConnectBattleRewardType
		{
			DAMAGE,	// ダメージ参加者報酬
			WIN,	// 勝利時報酬
			CREATOR,	// クリエイター報酬
			FIRST_MEET,	// 初対面報酬
		}

		/// <summary>ダメージテキストタイプ</summary>
		public enum DamageTextType
		{
			/// <summary>通常</summary>
			NORMAL	= 0,
			/// <summary>回復</summary>
			HEAL	= 1,
			/// <summary>回避</summary>
			DODGE	= 2,
			/// <summary>ミス</summary>
			MISS	= 3,
			/// <summary>無効</summary>
			INVALID	= 4
		}

		/// <summary>エフェクトパラメータ効果タイプ</summary>
		public enum EffectParamsType
		{
			/// <summary>パッシブ</summary>
			PASSIVE		= 1,
			/// <summary>効果時間あり</summary>
			TEMPORARY	= 2
		}

		/// <summary>タイプ</summary>
		public enum Element
		{
			/// <summary>なし</summary>
			NONE	= 0,
			/// <summary>火</summary>
			FIRE	= 1,
			/// <summary>水</summary>
			WATER	= 2,
			/// <summary>土</summary>
			EARTH	= 3,
			/// <summary>光</summary>
			LIGHT	= 4,
			/// <summary>闇</summary>
			DARK	= 5
		}

		/// <summary>ジャッジ</summary>
		public enum Judge
		{
			/// <summary>なし</summary>
			NONE	= 0,
			/// <summary>勝利</summary>
			WIN		= 1,
			/// <summary>敗北</summary>
			FAILED	= 2,
			/// <summary>リタイア</summary>
			RETIRE	= 3,
			/// <summary>時間切れ</summary>
			TIMEOUT	= 4
		}

		/// <summary>クエストボスカメラID</summary>
		public enum QuestBattleBossCameraId
		{
			/// <summary>なし</summary>
			NONE		= 0,
			/// <summary>モンスター(大)</summary>
			MONSTAR_BIG	= 1,
			/// <summary>通常</summary>
			NORMAL		= 2,
			/// <summary>フェンリル</summary>
			FENRIR		= 3
		}

		/// <summary>クエストフェイズ</summary>
		public enum QuestBattlePhase
		{
			/// <summary>なし</summary>
			NONE				= 0,
			/// <summary>初期値</summary>
			DEFAULT				= NONE,
			/// <summary> 戦闘WAVE中</summary>
			BATTLE_WAVE			= 1,
			/// <summary> 必殺技発動中</summary>
			ULTIMATE_BURST		= 2,
			/// <summary> アクションスキル発動中</summary>
			ACTION_SKILL		= 3,
			/// <summary> ポーズ</summary>
			PAUSE				= 4,
			/// <summary> ポーズから戻ってきた（一旦ここにきたらNONEになる）</summary>
			RESUME				= 5,
			/// <summary>勝利</summary>
			BATTLE_WIN			= 6,
			/// <summary>敗北</summary>
			BATTLE_LOSE			= 7,
			/// <summary>アリーナ戦闘開始</summary>
			ARENA_BATTLE_START	= 8,
			/// <summary> ストーリー中</summary>
			PLAY_STORY			= 9
		}

		/// <summary>クエストウェーブフェイズ</summary>
		public enum QuestBattleWavePhase
		{
			/// <summary> なし</summary>
			NONE				= 0,
			/// <summary>初期値</summary>
			DEFAULT				= NONE,
			/// <summary> 戦闘WAVEの準備</summary>
			BATTLE_WAVE_INIT	= 1,
			/// <summary> 戦闘WAVE中</summary>
			BATTLE_WAVE_MAIN	= 2,
			/// <summary> 戦闘WAVEの終了</summary>
			BATTLE_WAVE_END		= 3
		}

		/// <summary> フレンドバトルルーム状態</summary>
		public enum RoomState
		{
			/// <summary> 無し</summary>
			NONE				= 0,
			/// <summary> 準備完了</summary>
			ON_READY			= 1,
			/// <summary> 戦闘中</summary>
			ON_BATTLE			= 2,
			/// <summary> 終了（勝利）</summary>
			ON_FINISH_WIN		= 3,
			/// <summary> 終了（敗北）</summary>
			ON_FINISH_DEFEAT	= 4,
			/// <summary> 終了（時間切れ）</summary>
			ON_FINISH_TIMEOUT	= 5,
			/// <summary> 終了（強制終了）</summary>
			ON_FINISH_FORCE		= 6,

			/// <summary>
			/// ON_FINISH is a catch-all for any ending, unlike the specific ON_FINISH_* values from
			/// 3 to 6.
			/// </summary>
			ON_FINISH			= 7,	// 終了全般
			ON_STANDBY			= 8,	// 再戦闘予約中
		}

		/// <summary>ターゲット</summary>
		public enum Target
		{
			/// <summary>自分</summary>
			ONESELF		= 0,
			/// <summary>味方</summary>
			PLAYER		= 1,
			/// <summary>敵</summary>
			ENEMY		= 2,
			/// <summary>1つ前のターゲット</summary>
			PREV_TARGET	= 3
		}

		/// <summary>ターゲット数</summary>
		public enum TargetCount
		{
			/// <summary>最大1体</summary>
			MAX_1			= 0,
			/// <summary>最大2体</summary>
			MAX_2			= 1,
			/// <summary>最大3体</summary>
			MAX_3			= 2,
			/// <summary>最大4体</summary>
			MAX_4			= 3,
			/// <summary>最大5体</summary>
			MAX_5			= 4,
			/// <summary>ランダム</summary>
			RANDOM			= 5,
			/// <summary>ターゲット不定で全員（コネクト時専用）</summary>
			CONNECT_ALL		= 6
		}

		/// <summary>ターゲットソート</summary>
		public enum TargetSort
		{
			/// <summary>ヘイト昇順</summary>
			SORT_ASC				= 1,
			/// <summary>ヘイト降順</summary>
			SORT_DESC				= 2,
			/// <summary>ランダム</summary>
			RANDOM					= 3,
			/// <summary>レンジ近距離</summary>
			RANGE_NEAR				= 4,
			/// <summary>レンジ遠距離</summary>
			RANGE_FAR				= 5,
			/// <summary>素早さ昇順</summary>
			AGILITY_ASC				= 6,
			/// <summary>素早さ降順</summary>
			AGILITY_DESC			= 7,
			/// <summary>回避昇順</summary>
			DODGE_ASC				= 8,
			/// <summary>回避降順</summary>
			DODGE_DESC				= 9,
			/// <summary>命中昇順</summary>
			HIT_ASC					= 10,
			/// <summary>命中降順</summary>
			HIT_DESC				= 11,
			/// <summary>HP昇順</summary>
			HP_ASC					= 12,
			/// <summary>HP降順</summary>
			HP_DESC					= 13,
			/// <summary>物理攻撃力昇順</summary>
			PHYSICAL_ATTACK_ASC		= 14,
			/// <summary>物理攻撃力降順</summary>
			PHYSICAL_ATTACK_DESC	= 15,
			/// <summary>物理防御力昇順</summary>
			PHYSICAL_DEFENSE_ASC	= 16,
			/// <summary>物理防御力降順</summary>
			PHYSICAL_DEFENSE_DESC	= 17,
			/// <summary>魔法攻撃力昇順</summary>
			MAGIC_ATTACK_ASC		= 18,
			/// <summary>魔法攻撃力降順</summary>
			MAGIC_ATTACK_DESC		= 19,
			/// <summary>魔法防御力昇順</summary>
			MAGIC_DEFENSE_ASC		= 20,
			/// <summary>魔法防御力降順</summary>
			MAGIC_DEFENSE_DESC		= 21
		}
	};
}
