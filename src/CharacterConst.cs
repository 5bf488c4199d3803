using System;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Character wide constants, colour tables and helpers for player and enemy sides.
	/// </summary>
	public static class CharacterConst
	{
		/// <summary>アイコン格納パス</summary>
		public const string ICON_BASE_PATH					= "Common/IconChara";
		/// <summary>レンタルをダイアログ格納パス</summary>
		public const string MERCENARY_BASE_PATH				= "Quests/MercenaryBase";
		/// <summary> オーブス最大装備数 </summary>
		public const int	ORBS_SLOT_NUM					= 6;
		/// <summary> レア度最大値 </summary>
		public const int	MAX_STAR						= 5;
		/// <summary> 表示レベルの最大数 </summary>
		public const int	MAX_DISPLAY_LEVEL				= 2;

		/// <summary>装備レアリティ　なし</summary>
		public static int EQUIP_INDEX_NONE					= -1;
		/// <summary>装備レアリティ　灰の色</summary>
		public static int EQUIP_INDEX_GRAY					= 0;
		/// <summary>装備レアリティ　緑の色</summary>
		public static int EQUIP_INDEX_GREEN					= 1;
		/// <summary>装備レアリティ　青の色</summary>
		public static int EQUIP_INDEX_BLUE					= 2;
		/// <summary>装備レアリティ　紫の色</summary>
		public static int EQUIP_INDEX_PURPLE				= 3;
		/// <summary>装備レアリティ　橙の色</summary>
		public static int EQUIP_INDEX_ORANGE				= 4;
		/// <summary>装備レアリティ　赤の色</summary>
		public static int EQUIP_INDEX_RED					= 5;

		/// <summary>グレードから枠の色への対応表</summary>
		public static readonly Dictionary<int, GradeBorderColor> GRADE_TO_BORDER_COLOR = new Dictionary<int, GradeBorderColor>()
		{
			{ 1,	GradeBorderColor.GRAY },
			{ 2,	GradeBorderColor.GREEN },
			{ 5,	GradeBorderColor.BLUE },
			{ 8,	GradeBorderColor.PURPLE },
			{ 13,	GradeBorderColor.ORANGE },
			{ 18,	GradeBorderColor.RED },
		};

		/// <summary>枠の色から表示色への対応表</summary>
		public static readonly Dictionary<GradeBorderColor, Color> GRADE_TO_COLOR = new Dictionary<GradeBorderColor, Color>()
		{
			{ GradeBorderColor.GRAY,	new Color( 167.0f / 255.0f, 169.0f / 255.0f, 203.0f / 255.0f ) },
			{ GradeBorderColor.GREEN,	new Color(  65.0f / 255.0f, 208.0f / 255.0f, 176.0f / 255.0f ) },
			{ GradeBorderColor.BLUE,	new Color( 100.0f / 255.0f, 193.0f / 255.0f, 255.0f / 255.0f ) },
			{ GradeBorderColor.PURPLE,	new Color( 203.0f / 255.0f, 116.0f / 255.0f, 244.0f / 255.0f ) },
			{ GradeBorderColor.ORANGE,	new Color( 255.0f / 255.0f, 187.0f / 255.0f, 109.0f / 255.0f ) },
			{ GradeBorderColor.RED,		new Color( 255.0f / 255.0f, 107.0f / 255.0f, 112.0f / 255.0f ) },
		};

		/// <summary> 相手側のパーティタイプを取得 </summary>
		public static PartyType GetTargetType(PartyType _type)
		{
			return ( _type == PartyType.ENEMY ? PartyType.PLAYER : PartyType.ENEMY );
		}

		/// <summary> プレイヤー側？ </summary>
		public static bool IsPartyTypePlayer(PartyType _type)
		{
			return ( _type == PartyType.PLAYER );
		}

		/// <summary>飛行タイプ</summary>
		public enum Aviation
		{
			/// <summary>地上</summary>
			GROUND				= 0,
			/// <summary>飛行</summary>
			AVIATION			= 1,
			/// <summary>飛行中(戻り値以外では使用しない)</summary>
			MOVE_AVIATION		= 2,
			/// <summary>オーディン(登場用)</summary>
			ODIN				= 3,
		}

		/// <summary>キャラクター状態</summary>
		public enum CharacterState
		{
			/// <summary>none</summary>
			NONE				= 0,
			/// <summary>待機</summary>
			IDLE				= 1,
			/// <summary>チャージ</summary>
			CHARGE				= 2,
			/// <summary>ダメージ</summary>
			DAMAGE				= 3,
			/// <summary>移動</summary>
			MOVE				= 4,
			/// <summary>攻撃</summary>
			ATTACK				= 5,
			/// <summary>AUTO 1</summary>
			AUTO_01				= 6,
			/// <summary>AUTO 2</summary>
			AUTO_02				= 7,
			/// <summary>スキル</summary>
			SKILL				= 9,
			/// <summary>大ダメージ</summary>
			DAMAGE_HEAVY		= 10,
			/// <summary>WAVE登場</summary>
			WAVE				= 11,
			/// <summary>バーストアタック</summary>
			BURST				= 12,
			/// <summary>敗北</summary>
			DEFEAT				= 13,
			/// <summary>勝利</summary>
			WIN					= 14,
			/// <summary>勝利後のループ</summary>
			WIN_END				= 15,
			/// <summary>ホーム待機</summary>
			HOME_WAIT			= 16,
		}

		/// <summary>エフェクト配置されたかの設置タイプ</summary>
		public enum EffectType
		{
			/// <summary>特に指定なし</summary>
			ROOT				= 0,
			/// <summary>エミッター</summary>
			EMITTER				= 1,
			/// <summary>骨付け</summary>
			BONE				= 2,
			/// <summary>腰</summary>
			HIPS				= 3,
			/// <summary>体</summary>
			BODY				= 5,
			/// <summary>頭</summary>
			HEAD				= 6,
			/// <summary>顔</summary>
			FACE				= 7,
			/// <summary>
			/// Combined anchors pair a placement with the hips, for example HEAD_HIPS.
			/// </summary>
			HEAD_HIPS			= 8,
			FACE_HIPS			= 9,
			ROOT_HIPS			= 10,
			EMITTER_HIPS		= 11,
			BODY_HIPS			= 12,
			ROOT_ROTATION		= 13
		}

		/// <summary>表情</summary>
		public enum Face
		{
			/// <summary>none</summary>
			NONE				= 0,
			/// <summary>ノーマル</summary>
			NORMAL				= 1,
			/// <summary>怒り</summary>
			ANGLY				= 2,
			/// <summary>悲しみ</summary>
			SAD					= 3,
			/// <summary>喜び</summary>
			GLAD				= 4
		}

		/// <summary>フォーメーションタイプ</summary>
		public enum FormationType
		{
			/// <summary>なし</summary>
			NONE				= 0,							// フォーメーションタイプなし
			/// <summary>前衛</summary>
			FRONT				= 1,							// 前衛
			/// <summary>魔導</summary>
			MAGIC				= 2,							// 魔導
			/// <summary>後衛</summary>
			REAR				= 3,							// 後衛
			/// <summary>全て</summary>
			ALL					= 99							// 全て
		}

		/// <summary>性別</summary>
		public enum GenderType
		{
			/// <summary>なし</summary>
			NONE				= 0,
			/// <summary>男</summary>
			MALE				= 1,
			/// <summary>女</summary>
			FEMALE				= 2
		}

		/// <summary>枠の色</summary>
		public enum GradeBorderColor
		{
			/// <summary>なし</summary>
			NONE				= 0,
			/// <summary>灰</summary>
			GRAY				= 1,
			/// <summary>緑</summary>
			GREEN				= 2,
			/// <summary>青</summary>
			BLUE				= 3,
			/// <summary>紫</summary>
			PURPLE				= 4,
			/// <summary>橙</summary>
			ORANGE				= 5,
			/// <summary>赤</summary>
			RED					= 6
		}

		/// <summary>キャラクターのレアリティの枠タイプ1</summary>
		public enum GradeFrameType
		{
			/// <summary>none</summary>
			NONE				= 0,
			/// <summary>グレー系の枠</summary>
			GRAY				= 1,
			/// <summary>グリーン系の枠</summary>
			GREEN				= 2,
			/// <summary>ブルー系の枠</summary>
			BLUE				= 3
		}

		/// <summary>レンタル確認ステータス</summary>
		public enum HasStatus
		{
			/// <summary>なし</summary>
			FALSE				= 0,
			/// <summary>あり</summary>
			TRUE				= 1,
			/// <summary>未所持</summary>
			NONE				= FALSE
		}

		/// <summary>キャラクターパラメーター名</summary>
		public enum Parameter
		{
			/// <summary>体力</summary>
			HP					= 0,		// 体力
			/// <summary>物攻</summary>
			PHYSICAL_ATK		= 1,		// 物理攻撃力
			/// <summary>物防</summary>
			PHYSICAL_DEF		= 2,		// 物理防御力
			/// <summary>魔攻</summary>
			MAGIC_ATK			= 3,		// 魔法攻撃力
			/// <summary>魔防</summary>
			MAGIC_DEF			= 4,		// 魔法防御力
			/// <summary>素早さ</summary>
			AGILITY				= 5,		// 素早さ
			/// <summary>回避率</summary>
			DODGE				= 6,		// 回避
			/// <summary>命中率</summary>
			HIT					= 7,		// 命中
			/// <summary>属性耐性 無</summary>
			REVISION_NONE		= 8,		// 属性修正値 無
			/// <summary>属性耐性 火</summary>
			REVISION_FIRE		= 9,		// 属性修正値 火
			/// <summary>属性耐性 水</summary>
			REVISION_WATER		= 10,		// 属性修正値 水
			/// <summary>属性耐性 土</summary>
			REVISION_EARTH		= 11,		// 属性修正値 土
			/// <summary>属性耐性 光</summary>
			REVISION_LIGHT		= 12,		// 属性修正値 光
			/// <summary>属性耐性 闇</summary>
			REVISION_DARK		= 13		// 属性修正値 闇
		}

		/// <summary>パーティータイプ</summary>
		public enum PartyType
		{
			/// <summary>プレイヤー側（自分側）</summary>
			PLAYER				= 0,		// プレイヤー
			/// <summary>敵（敵側）</summary>
			ENEMY				= 1			// 敵
		}

		/// <summary>種族</summary>
		public enum Race
		{
			/// <summary>神</summary>
			GOD					= 1,					// 種族_神
			/// <summary>人間</summary>
			HUMAN				= 2,					// 種族_人間
			/// <summary>エルフ</summary>
			ELF					= 3,					// 種族_エルフ
			/// <summary>ドワーフ</summary>
			DWARF				= 4,					// 種族_ドワーフ
			/// <summary>獣人</summary>
			THERIANTHROPY		= 5,					// 種族_獣人
			/// <summary>巨人</summary>
			GIANT				= 6,					// 種族_巨人
			/// <summary>魔物</summary>
			MONSTER				= 7						// 種族_魔物
		}

		/// <summary>レンジ</summary>
		public enum Range
		{
			/// <summary>なし</summary>
			NONE				= 0,
			/// <summary>前衛単体</summary>
			FRONT				= 1,
			/// <summary>前衛全体</summary>
			FRONTS				= 2,
			/// <summary>後衛単体</summary>
			REAR				= 16,
			/// <summary>後衛全体</summary>
			REARS				= 32,
			/// <summary>全体</summary>
			ALL					= 255
		}

		/// <summary>状態</summary>
		public enum State
		{
			/// <summary>レンタル中</summary>
			RENTAL				= 1							// 状態_レンタル中
		}

		/// <summary>ボイスタイプ</summary>
		public enum VoiceType
		{
			/// <summary>攻撃</summary>
			ATTACK				= 0,						// 通常攻撃
			/// <summary>アクションスキル</summary>
			ACTION_SKILL		= 1,						// アクションスキル
			/// <summary>バースト</summary>
			BURST				= 2,						// バースト
			/// <summary>勝利</summary>
			WIN					= 3,						// 勝利
			/// <summary>参戦</summary>
			CONNECT_JOIN		= 4,						// 共闘参加
			/// <summary>パーティ参加</summary>
			PARTY_JOIN			= 5,						// パーティ参加
			/// <summary>進化</summary>
			EVOLUSION			= 6,						// 進化
			/// <summary>ホーム</summary>
			HOME				= 7,						// ホーム
			/// <summary>
			/// The value 8 is skipped; CHARA is 9.
			/// </summary>
			CHARA				= 9,						// キャラクター紹介
			CHARA_GET			= 10,						// キャラクター獲得
			/// <summary>配置</summary>
			POSITION			= PARTY_JOIN,
			/// <summary>ホーム待機</summary>
			HOME_WAIT			= HOME
		}
	};
}
