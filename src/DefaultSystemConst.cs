/*
 * Holds shared constants and lookup tables for skills, status ailments and app configuration.
 * SkillConst keys an AilmentParam table by StatusAliment id. Each entry gives a priority, an
 * effect anchor type, the id whose effect prefab is shown, and an Ignore mask of the actions that
 * ailment blocks. Grouping lists sort ids into shields, barriers, bad statuses and element
 * immunities, and ids without enum names are reached by casting ints to StatusAliment. SystemConst
 * holds compile-time platform, store, server URL and UI layout values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
    /// <summary>
    /// The dictionary and lists are built once by the static initializer, so a duplicate key in the
    /// dictionary initializer throws during type initialization and every later use of SkillConst
    /// fails with TypeInitializationException. Keys with no entry, such as BREAK or any tolerance
    /// id, make the Dictionary indexer throw KeyNotFoundException, so arbitrary ids need
    /// TryGetValue. Shield entries take priority 4, plain barriers 3, mirror barriers 2 and absorb
    /// barriers 1.
    /// </summary>
    public static class SkillConst
    {
        //アイコンのパス
        public const string SKILL_ICON_PATH = "Additional/Images/Skill/icon_skill_{0:D5}";
        //BADステータスのタイプ
        public const int BUFF = 2049;
        /// <summary>
        /// With BUFF above, this equals StatusAliment.ATK_UP and ATK_DOWN, and PASSIVE_BUFF equals
        /// StatusAliment.BUFF, so the ints and the enum members must change together.
        /// </summary>
        public const int DEBUFF = 2057;
        //パッシブBUFFのタイプ
        public const int PASSIVE_BUFF = 2076;
        //ステータス異常の優先
        public const int AILMENT_MAX_PRIORITY = 10;

        // 状態異常ごとのパラメータ
        public static Dictionary<StatusAliment, AilmentParam> statusAilmentParam = new Dictionary<StatusAliment, AilmentParam>
        {
            { StatusAliment.SLEEP, new AilmentParam(3, CharacterConst.EffectType.HEAD, StatusAliment.SLEEP, Ignore.MOVE | Ignore.ATTACK | Ignore.SKILL) },
            { StatusAliment.DOT_FIRE, new AilmentParam(3, CharacterConst.EffectType.ROOT, StatusAliment.DOT_FIRE, Ignore.NONE) },
            { StatusAliment.DOT_FROZEN, new AilmentParam(3, CharacterConst.EffectType.ROOT, StatusAliment.DOT_FROZEN, Ignore.MOVE | Ignore.ATTACK | Ignore.SKILL | Ignore.ANIMATION) },
            { StatusAliment.DOT_POISON, new AilmentParam(3, CharacterConst.EffectType.HEAD, StatusAliment.DOT_POISON, Ignore.NONE) },
            { StatusAliment.CHARM, new AilmentParam(1, CharacterConst.EffectType.HEAD, StatusAliment.CHARM, Ignore.SKILL) },
            { StatusAliment.CONFUSION, new AilmentParam(2, CharacterConst.EffectType.HEAD, StatusAliment.CONFUSION, Ignore.SKILL) },
            { StatusAliment.MUTE, new AilmentParam(4, CharacterConst.EffectType.HEAD, StatusAliment.MUTE, Ignore.SKILL) },
            { StatusAliment.BLIND, new AilmentParam(2, CharacterConst.EffectType.FACE, StatusAliment.BLIND, Ignore.NONE) },
            { StatusAliment.REGEN, new AilmentParam(1, CharacterConst.EffectType.ROOT, StatusAliment.REGEN, Ignore.NONE) },
            { StatusAliment.CURSE, new AilmentParam(2, CharacterConst.EffectType.ROOT_ROTATION, StatusAliment.CURSE, Ignore.BUFF | Ignore.HEAL) },
            { StatusAliment.PERTIFICATION, new AilmentParam(1, Ignore.SKILL_CHARGE | Ignore.MOVE | Ignore.ATTACK | Ignore.SKILL | Ignore.ANIMATION) },
            { StatusAliment.FEAR, new AilmentParam(5, CharacterConst.EffectType.ROOT, StatusAliment.FEAR, Ignore.SKILL_CHARGE) },
            { StatusAliment.DOT_DARKNESS, new AilmentParam(2, CharacterConst.EffectType.ROOT, StatusAliment.DOT_DARKNESS, Ignore.SKILL_CHARGE | Ignore.MOVE | Ignore.ATTACK | Ignore.SKILL | Ignore.ANIMATION | Ignore.BUFF | Ignore.HEAL | Ignore.DEBUFF) },
            { StatusAliment.PARALYZE, new AilmentParam(4, CharacterConst.EffectType.ROOT, StatusAliment.PARALYZE, Ignore.MOVE | Ignore.ATTACK | Ignore.SKILL) },
            { StatusAliment.DOT_IVY, new AilmentParam(2, CharacterConst.EffectType.ROOT, StatusAliment.DOT_IVY, Ignore.MOVE) },
            { StatusAliment.INVINCIBLE, new AilmentParam(1, CharacterConst.EffectType.ROOT, StatusAliment.INVINCIBLE, Ignore.INVINCIBLE) },
            { StatusAliment.SHIELDS, new AilmentParam(4, CharacterConst.EffectType.BODY, StatusAliment.SHIELDS, Ignore.NONE) },
            { (StatusAliment)2018, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2018, Ignore.NONE) },
            { (StatusAliment)2024, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2024, Ignore.NONE) },
            { (StatusAliment)2019, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2019, Ignore.NONE) },
            { (StatusAliment)2020, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2020, Ignore.NONE) },
            { (StatusAliment)2021, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2021, Ignore.NONE) },
            { (StatusAliment)2022, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2022, Ignore.NONE) },
            { (StatusAliment)2023, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2023, Ignore.NONE) },
            { StatusAliment.SHIELDS_COUNTER, new AilmentParam(4, CharacterConst.EffectType.BODY, StatusAliment.SHIELDS, Ignore.NONE) },
            { (StatusAliment)2069, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2018, Ignore.NONE) },
            { (StatusAliment)2075, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2024, Ignore.NONE) },
            { (StatusAliment)2070, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2019, Ignore.NONE) },
            { (StatusAliment)2071, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2020, Ignore.NONE) },
            { (StatusAliment)2072, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2021, Ignore.NONE) },
            { (StatusAliment)2073, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2022, Ignore.NONE) },
            { (StatusAliment)2074, new AilmentParam(4, CharacterConst.EffectType.BODY, (StatusAliment)2023, Ignore.NONE) },
            { StatusAliment.BARRIE_INVALID, new AilmentParam(3, CharacterConst.EffectType.BODY, StatusAliment.BARRIE_INVALID, Ignore.NONE) },
            { (StatusAliment)2026, new AilmentParam(3, CharacterConst.EffectType.BODY, (StatusAliment)2026, Ignore.NONE) },
            { (StatusAliment)2032, new AilmentParam(3, CharacterConst.EffectType.BODY, (StatusAliment)2032, Ignore.NONE) },
            { (StatusAliment)2027, new AilmentParam(3, CharacterConst.EffectType.BODY, (StatusAliment)2027, Ignore.NONE) },
            { (StatusAliment)2028, new AilmentParam(3, CharacterConst.EffectType.BODY, (StatusAliment)2028, Ignore.NONE) },
            { (StatusAliment)2029, new AilmentParam(3, CharacterConst.EffectType.BODY, (StatusAliment)2029, Ignore.NONE) },
            { (StatusAliment)2030, new AilmentParam(3, CharacterConst.EffectType.BODY, (StatusAliment)2030, Ignore.NONE) },
            { (StatusAliment)2031, new AilmentParam(3, CharacterConst.EffectType.BODY, (StatusAliment)2031, Ignore.NONE) },
            { StatusAliment.BARRIE_MIRROR, new AilmentParam(2, CharacterConst.EffectType.BODY, StatusAliment.BARRIE_INVALID, Ignore.NONE) },
            { (StatusAliment)2034, new AilmentParam(2, CharacterConst.EffectType.BODY, (StatusAliment)2026, Ignore.NONE) },
            { (StatusAliment)2040, new AilmentParam(2, CharacterConst.EffectType.BODY, (StatusAliment)2032, Ignore.NONE) },
            { (StatusAliment)2035, new AilmentParam(2, CharacterConst.EffectType.BODY, (StatusAliment)2027, Ignore.NONE) },
            { (StatusAliment)2036, new AilmentParam(2, CharacterConst.EffectType.BODY, (StatusAliment)2028, Ignore.NONE) },
            { (StatusAliment)2037, new AilmentParam(2, CharacterConst.EffectType.BODY, (StatusAliment)2029, Ignore.NONE) },
            { (StatusAliment)2038, new AilmentParam(2, CharacterConst.EffectType.BODY, (StatusAliment)2030, Ignore.NONE) },
            { (StatusAliment)2039, new AilmentParam(2, CharacterConst.EffectType.BODY, (StatusAliment)2031, Ignore.NONE) },
            { StatusAliment.BARRIE_ABSORB, new AilmentParam(1, CharacterConst.EffectType.BODY, StatusAliment.BARRIE_INVALID, Ignore.NONE) },
            { (StatusAliment)2042, new AilmentParam(1, CharacterConst.EffectType.BODY, (StatusAliment)2026, Ignore.NONE) },
            { (StatusAliment)2048, new AilmentParam(1, CharacterConst.EffectType.BODY, (StatusAliment)2032, Ignore.NONE) },
            { (StatusAliment)2043, new AilmentParam(1, CharacterConst.EffectType.BODY, (StatusAliment)2027, Ignore.NONE) },
            { (StatusAliment)2044, new AilmentParam(1, CharacterConst.EffectType.BODY, (StatusAliment)2028, Ignore.NONE) },
            { (StatusAliment)2045, new AilmentParam(1, CharacterConst.EffectType.BODY, (StatusAliment)2029, Ignore.NONE) },
            { (StatusAliment)2046, new AilmentParam(1, CharacterConst.EffectType.BODY, (StatusAliment)2030, Ignore.NONE) },
            { (StatusAliment)2047, new AilmentParam(1, CharacterConst.EffectType.BODY, (StatusAliment)2031, Ignore.NONE) },
        };

        // 状態異常名
        public enum StatusAliment
        {
            /// <summary>
            /// This is the default value of AilmentParam.ailmentId; the priority-only constructor
            /// leaves it there, which makes effectPath return an empty string.
            /// </summary>
            NONE = 0,
            DOT_FIRE = 2001,       // スリップダメージ
            SLEEP = 2002,          // 眠る
            DOT_FROZEN = 2003,
            DOT_POISON = 2004,
            CHARM = 2005,
            CONFUSION = 2006,
            MUTE = 2007,
            BLIND = 2008,
            CURSE = 2009,
            REGEN = 2010,
            FEAR = 2011,
            PERTIFICATION = 2012,
            PARALYZE = 2013,
            DOT_IVY = 2014,
            DOT_DARKNESS = 2015,
            BREAK = 2016, // ブレイク状態
            /// <summary>
            /// Ids come in blocks of eight: SHIELDS 2017 with 2018–2024, SHIELDS_COUNTER 2068 with
            /// 2069–2075, and each barrier below with the seven ids after it. Only the first id of
            /// each block is named; the rest are cast from ints in the table and group lists, which
            /// C# allows for any int.
            /// </summary>
            SHIELDS = 2017, //盾無防御
            /// <summary>
            /// This member is declared out of numeric order, which has no effect because only the
            /// values matter. Its table entry points at SHIELDS' id, so both use one effect prefab.
            /// </summary>
            SHIELDS_COUNTER = 2068, //盾無反撃防御
            BARRIE_INVALID = 2025,// バリア状態（完全ダメージ無効）
            BARRIE_MIRROR = 2033, // バリア状態（ダメージ反射）
            BARRIE_ABSORB = 2041, //バリア状態（ダメージ吸収）


            // 状態異常耐性タイプ
            INVALID_KNOCK_BACK = 2100, // ノックバック
            KILLER_GOD = 2084, // 種族キラー　神族特攻
            KILLER_HUMAN = 2085, // 種族キラー　人族特攻
            KILLER_ELF = 2086, // 種族キラー　エルフ族特攻
            KILLER_DWARF = 2087, // 種族キラー　ドワーフ族特攻
            KILLER_THERIANTHROPY = 2088, // 種族キラー　獣人族特攻
            KILLER_GIANT = 2089, // 種族キラー　巨人族特攻
            KILLER_MONSTER = 2090, // 種族キラー　魔族特攻
            INVALID_DEBUFF = 2065, // デバフ全般無効
            INVALID_POISON = 2091, // 毒無効
            INVALID_CHARM = 2092, // 魅了無効
            INVALID_PERTIFICATION = 2093,// 石化無効
            INVALID_FIRE = 2094, // 火属性無効
            INVALID_WATER = 2095, // 水属性無効
            INVALID_EARTH = 2096, // 土属性無効
            INVALID_LIGHT = 2097, // 光属性無効
            INVALID_DARK = 2098, // 闇属性無効
            REVIVE = 2099, //蘇生
            /// <summary>
            /// Tolerance ids are not in numeric order and skip 2110, and no fixed offset links them
            /// to the ailments they resist: for example, CONFUSION is 2006 but INVALID_CONFUSION is
            /// 2104.
            /// </summary>
            INVALID_DOT_FIRE = 2101, // スリップダメージ無効
            INVALID_SLEEP = 2102,          // 眠る無効
            INVALID_DOT_FROZEN = 2103,   //スリップダメージ無効
            INVALID_CONFUSION = 2104,    //混乱無効
            INVALID_MUTE = 2105,       //沈黙無効
            INVALID_BLIND = 2106,      //暗闇無効
            INVALID_CURSE = 2107,      //呪い無効
            INVALID_FEAR = 2108,      // 恐怖無効
            INVALID_PARALYZE = 2109,   // 麻痺無効
            INVALID_DOT_DARKNESS = 2111, // 闇スリップダメージ無効
            /// <summary>
            /// In the table, only the INVINCIBLE ailment sets Ignore.INVINCIBLE.
            /// </summary>
            INVINCIBLE = 2112, // 無敵
            COUNTER_ATTACK = 2113, // 反撃
            /// <summary>
            /// INVALID below shares this value 2114, so Enum.ToString and Enum.GetName on 2114 may
            /// return either name; compare these ids by value, not by name.
            /// </summary>
            INVALID_ALL = 2114, // 状態異常無効

            // ステータス変化アイコンの基準値
            INVALID = INVALID_ALL, // 属性耐性
            /// <summary>
            /// ATK_UP matches SkillConst.BUFF, not StatusAliment.BUFF. The const BUFF is 2049 while
            /// the member BUFF below is 2076, so the same name means different ids depending on
            /// qualification.
            /// </summary>
            ATK_UP = 2049, // 一時バフ（BUFF）
            ATK_DOWN = 2057, // 一時デバフ（DEBUFF）
            BUFF = 2076 // パッシブバフ（PASSIVE_BUFF）
        }
        //防御にかかわる状態異常
        public static List<StatusAliment> ShieldsGroup = new List<StatusAliment>
        {
            StatusAliment.SHIELDS,
            (StatusAliment)2018,
            (StatusAliment)2024,
            (StatusAliment)2019,
            (StatusAliment)2020,
            (StatusAliment)2021,
            (StatusAliment)2022,
            (StatusAliment)2023,
            StatusAliment.SHIELDS_COUNTER,
            (StatusAliment)2069,
            (StatusAliment)2075,
            (StatusAliment)2070,
            (StatusAliment)2071,
            (StatusAliment)2072,
            (StatusAliment)2073,
            (StatusAliment)2074
        };

        // バリア
        public static List<StatusAliment> BarrieGroup = new List<StatusAliment>
        {
            StatusAliment.BARRIE_ABSORB,
            (StatusAliment)2042,
            (StatusAliment)2048,
            (StatusAliment)2043,
            (StatusAliment)2044,
            (StatusAliment)2045,
            (StatusAliment)2046,
            (StatusAliment)2047,
            StatusAliment.BARRIE_INVALID,
            (StatusAliment)2026,
            (StatusAliment)2032,
            (StatusAliment)2027,
            (StatusAliment)2028,
            (StatusAliment)2029,
            (StatusAliment)2030,
            (StatusAliment)2031,
            StatusAliment.BARRIE_MIRROR,
            (StatusAliment)2034,
            (StatusAliment)2040,
            (StatusAliment)2035,
            (StatusAliment)2036,
            (StatusAliment)2037,
            (StatusAliment)2038,
            (StatusAliment)2039
        };

        // BADステータス
        public static List<StatusAliment> BusStatusGroup = new List<StatusAliment>
        {
            StatusAliment.DOT_POISON,
            StatusAliment.CHARM,
            StatusAliment.PERTIFICATION,
            StatusAliment.DOT_FIRE,
            StatusAliment.SLEEP,
            StatusAliment.DOT_FROZEN,
            StatusAliment.CONFUSION,
            StatusAliment.MUTE,
            StatusAliment.BLIND,
            StatusAliment.CURSE,
            StatusAliment.FEAR,
            StatusAliment.PARALYZE,
            StatusAliment.DOT_DARKNESS
        };


        // 状態異常のエフェクトタイプ
        public enum EffectType
        {
            /// <summary>
            /// Values run from 1 to 5 by implicit increment, and 0 has no name. This enum is
            /// separate from CharacterConst.EffectType, which AilmentParam uses and must name in
            /// full, because inside SkillConst the bare EffectType means this one.
            /// </summary>
            DAMAGE = 1,
            RECOVERY,
            BUFF,
            DEBUFF,
            AILMENTS,
        }

        // バフ、デバフ
        public static List<StatusAliment> BuffDebuffGroup = new List<StatusAliment>
        {
            StatusAliment.CURSE,
            StatusAliment.INVALID_DEBUFF,
        };

        // 魅了、混乱
        public static List<StatusAliment> CharmConfusionGroup = new List<StatusAliment>
        {
            StatusAliment.CONFUSION,
            StatusAliment.CHARM,
        };

        // 属性無効
        public static List<StatusAliment> RevisionGroup = new List<StatusAliment>
        {
            StatusAliment.INVALID_FIRE,
            StatusAliment.INVALID_WATER,
            StatusAliment.INVALID_EARTH,
            StatusAliment.INVALID_LIGHT,
            StatusAliment.INVALID_DARK
        };


        // 判定無視
        [Flags]
        public enum Ignore
        {
            NONE = 0,
            /// <summary>
            /// Each flag is one bit starting at bit 1, so bit 0 is unused and NONE is the only zero
            /// value. Masks combine with |: SLEEP's MOVE | ATTACK | SKILL is 4 + 8 + 16 = 28, and
            /// it is tested with &amp; or HasFlag.
            /// </summary>
            SKILL_CHARGE = 1 << 1, // スキルチャージ
            MOVE = 1 << 2, // 移動
            ATTACK = 1 << 3, // 通常攻撃
            SKILL = 1 << 4, // スキル
            ANIMATION = 1 << 5, // アニメーション
            BUFF = 1 << 6, // バフ
            HEAL = 1 << 7, // 回復
            INVINCIBLE = 1 << 8, // 無敵
            KNOCK_BACK = 1 << 9, // ノックバック
            /// <summary>
            /// DOT_DARKNESS sets every flag except INVINCIBLE and KNOCK_BACK, giving 2 + 4 + 8 + 16
            /// + 32 + 64 + 128 + 1024 = 1278.
            /// </summary>
            DEBUFF = 1 << 10, // デバフ
        }

        // スキルタイプ
        public enum Type
        {
            /// <summary>
            /// Numbering starts at 1, so default(Type) is 0, which names no member. Inside
            /// SkillConst this nested Type hides System.Type, which must be written in full there.
            /// </summary>
            TYPE_ACTION = 1,      // アクションスキル
            TYPE_AUTO,            // 連動（自動発動）スキル
            TYPE_PASSIVE,         // パッシブ
            TYPE_ULTIMATE,        // オーディナルアビリティ
        }

        // アニメーションタイプ
        public enum AnimType
        {
            /// <summary>
            /// NONE is -1 so that ACTION can be 0; as a result, default(AnimType) is ACTION, not
            /// NONE.
            /// </summary>
            NONE = -1,
            ACTION = 0,
            AUTO_01 = 1,
            AUTO_02 = 2,
        }

        // 種族判別
        public enum RaceOrAviationTarget
        {
            /// <summary>
            /// Members are single bits from bit 1, like a flags enum, but without the Flags
            /// attribute, so ToString on a combination prints the number. ALL is 2 + 4 + 8 + 16 +
            /// 32 + 64 + 128 + 256 + 512 = 1022.
            /// </summary>
            NONE = 0,
            GOD = 1 << 1,
            HUMAN = 1 << 2,
            ELF = 1 << 3,
            DWARF = 1 << 4,
            THERIANTHROPY = 1 << 5,
            GIANT = 1 << 6,
            MONSTER = 1 << 7,
            GROUND = 1 << 8,
            AVIATION = 1 << 9,
            ALL = GOD | HUMAN | ELF | DWARF | THERIANTHROPY | GIANT | MONSTER | GROUND | AVIATION
        }

        // 盾無種類
        public enum ShieldsType
        {
            /// <summary>
            /// These are sequential indices, not bits, so ALL is one more index and values are
            /// matched by equality.
            /// </summary>
            PYSICAL = 0,
            MAGIC = 1,
            FIRE = 2,
            WATER = 3,
            EARTH = 4,
            LIGHT = 5,
            DARK = 6,
            ALL = 7
        }

        // 状態異常の耐性
        public enum Tolerance
        {
            /// <summary>
            /// Here ALL does equal KNOCK_BACK | AILMENTS, since 1 | 2 = 3, so testing a bit with
            /// &amp; works for this enum.
            /// </summary>
            NONE = 0,
            KNOCK_BACK = 1,
            AILMENTS = 2,
            ALL = 3,
        }

        // 状態異常のパラメータ
        public class AilmentParam
        {
            public CharacterConst.EffectType effectType;
            public StatusAliment ailmentId;
            public Ignore ignore;
            /// <summary>
            /// The initializer 10 matches AILMENT_MAX_PRIORITY, but both constructors overwrite it;
            /// the table uses priorities from 1 to 5.
            /// </summary>
            public int priority = 10;

            /// <summary>
            /// ailmentId may differ from the table key. SHIELDS_COUNTER, 2069–2075 and the mirror
            /// and absorb barrier blocks pass the id of the matching shield or plain barrier, so
            /// effectPath yields that id's prefab.
            /// </summary>
            public AilmentParam(int _priority, CharacterConst.EffectType _effectType, StatusAliment _ailmentId, Ignore _ignore = Ignore.NONE)
            {
                ailmentId = _ailmentId;
                effectType = _effectType;
                priority = _priority;
                ignore = _ignore;
            }

            /// <summary>
            /// This constructor leaves ailmentId at NONE and effectType at the default of
            /// CharacterConst.EffectType. PERTIFICATION uses it, so its effectPath is empty.
            /// </summary>
            public AilmentParam(int _priority, Ignore _ignore = Ignore.NONE)
            {
                priority = _priority;
                ignore = _ignore;
            }

            // エフェクトのパス
            public string effectPath
            {
                get
                {
                    // Any id below 2000, including NONE, has no effect prefab; every id passed in
                    // the table other than the default NONE is 2001 or higher.
                    if (ailmentId.ToInt() < 2000)
                    {
                        return string.Empty;
                    }
                    // The 0000 format pads to at least four digits, so 2017 gives EF_Battle_2017.
                    // SHIELDS_COUNTER also gives EF_Battle_2017, because its ailmentId is SHIELDS.
                    return string.Format("Additional/Effects/Battle/State/Prefab/EF_Battle_{0:0000}", ailmentId.ToInt());
                }
            }
        }

    }

    /// <summary>
    /// All members are const, so their values are copied at compile time into every assembly that
    /// reads them; changing one needs a rebuild of those users.
    /// </summary>
    public class SystemConst
    {
        public const string URL_SCHEME = "comexamplegame";

        // プラットフォームタイプ
        public const int PLATFORM_UNKNOWN = 99; // 不明
        /// <summary>
        /// PLATFORM_UNKNOWN sits at 99, outside the real ids 0 to 2, so it cannot collide with
        /// them.
        /// </summary>
        public const int PLATFORM_SIMULATER = 0; // シミュレーター
        public const int PLATFORM_IOS = 1;
        public const int PLATFORM_ANDROID = 2;


        // ストアタイプ
        public const int STORE_TYPE_NONE = 0; // 指定なし
        public const int STORE_TYPE_GOOGLE_PLAY = 1; // google store
        public const int STORE_TYPE_APPLE_APPSTORE = 2; // apple app store
        public const int STORE_TYPE_AMAZON_APPSTORE = 3; // amazon appstore

        // アプリのプロパティ

        public const string SAGA_PLATFORM_NAME = "android";
        /// <summary>
        /// SAGA_PLATFORM_NAME, SAGA_PLATFORM_ID and SAGA_STORE_TYPE describe one build target and
        /// must change together; here they select platform id 2 and store type 1.
        /// </summary>
        public const int SAGA_PLATFORM_ID = PLATFORM_ANDROID;
        public const int SAGA_STORE_TYPE = STORE_TYPE_GOOGLE_PLAY; // google store
        public const string SAGA_STORE_URL = "https://play.google.com/store/apps/details?id=com.example.game";
        public const string APP_LOCALE = "JP"; // ISO3166-1alpha2準拠の国コード

        /// <summary>
        /// Because IS_PROD is const, if-branches on it are fixed at compile time.
        /// </summary>
        public const bool IS_PROD = true;

        public const string CLIENT_ID = "YOUR_CLIENT_ID";

        // リソース規格
        public const bool USE_RES_VERSION_CHECK = true;

        // Server接続情報
        private const string SERVER_HOST = "gw.game.example"; // 本番

        /// <summary>
        /// SERVER_HOST, GAME_HOST and CONNECT_HOST hold the same value, so the auth, game and
        /// battle URLs differ only by port.
        /// </summary>
        private const string GAME_HOST = "gw.game.example"; // 本番

        private const string CONNECT_HOST = "gw.game.example"; // 本番

        /// <summary>
        /// This host is used only in the two ATEAMID URLs below.
        /// </summary>
        private const string ATEAMID_HOST = "pf.auth.example";

        // server for auth
        public const string AUTH_URL = "ws://" + SERVER_HOST + ":9000";
        /// <summary>
        /// Each URL is built by concatenating constants, which C# folds into one string at compile
        /// time.
        /// </summary>
        public const string WWW_URL = "http://www.game.example/web/saga";
        public const string RES_URL = "";

        // server for game
        public const string GAME_URL = "ws://" + GAME_HOST + ":9004";
        public const string CONNECTBATTLE_URL = "ws://" + CONNECT_HOST + ":9006";
        /// <summary>
        /// ATEAMID_HOME_URL is the bare host; ATEAMID_URL adds the OAuth authorization path to it.
        /// </summary>
        public const string ATEAMID_URL = "http://" + ATEAMID_HOST + "/oauth/authorize";
        public const string ATEAMID_HOME_URL = "http://" + ATEAMID_HOST;


        // ゲームサーバー
        public const int GAME_SERVER = 1;

        // 接続バトルサーバー
        public const int CONNECTBATTLE_SERVER = 2;

        // 認証サーバー
        public const int AUTH_SERVER = 3;

        // 認証結果タイプ：成功
        public const int AUTH_RESULT_SUCCESS = 1;
        // 認証結果タイプ：失敗
        public const int AUTH_RESULT_FAILURE = 2;
        // 認証結果タイプ：リダイレクト対象
        public const int AUTH_RESULT_REDIRECT = 3;

        // UIを構成上の解像度
        public const short UI_SCREEN_WIDTH = 1280;
        /// <summary>
        /// 1280 by 720 is a 16:9 layout, since 1280 / 720 = 16 / 9.
        /// </summary>
        public const short UI_SCREEN_HEIGHT = 720;

        // UIのDepthなどに使用するキャンバスのレイヤー定義
        public enum ScreenLayer
        {
            /// <summary>
            /// Values rise from DEFAULT to INPUT_CANVAS, and gaps such as 91 to 94 between LOADING
            /// and MESSAGE_BOX stay free for layers placed between them.
            /// </summary>
            DEFAULT = 0,
            CHAT_WINDOW = 70,
            LOADING = 90,
            MESSAGE_BOX = 95,
            INPUT_CANVAS = 1000
        }
        // isBtnDownで判定される最大押下時間
        public const float LONG_PRESS_TRIGGER_TIME = 0.6f;

        // 開発者モードに入る為にバージョン表記を連打する回数
        public const int DEVELOPER_MODE_TOUCH_COUNT = 50;
    }
}
