/*
 * Collects the game's shared fixed settings in one static class: backup file name, screen and
 * frame targets, server paths, tutorial page paths with their titles, chat and realtime IDs,
 * gameplay limits, medal list layout sizes, and the enums used for battle, items, chat and
 * rendering. Several string arrays are lookup tables indexed directly by an enum's integer value,
 * so their order and leading empty entries must stay in step with the matching enum.
 * RANK_UP_REQUIRE_GOLD_TABLE is filled at runtime per its comment, and OS_TYPE is a mutable static
 * rather than a constant.
 */
using UnityEngine;
using System.Collections;

public static class ConstData
{
    public const string BACKUP_FILE_NAME = "LostChild.dat";

    // 共通設定
    public static int OS_TYPE = (int)OSType.Android; // Compile Option

    // 基本スクリーンサイズ
    public const int BASE_SCREEN_WIDTH = 854;
    public const int BASE_SCREEN_HEIGHT = 1280;

    // フレームレート
    public const int TARGET_FRAME_RATE = 30;

    // URL
    public const string INIT_API_URL_PROD = "https://app.game-service.example";
    public const string INIT_API_URL_STG = "http://stg.app.game-service.example";
    public const string MOVIE_ASSET_URL_PROD = "http://movie-prod.game-service.example";
    public const string MOVIE_ASSET_URL_STG = "http://movie-stg.game-service.example";
    public const string ASSET_DOWNLODING_URL = "/htmlview/page/asset_downloading";
    public const string INFORMATION_URL = "/informations";
    public const string COMMUNITY_URL = "https://web.lobi.co/game/lostchild";
    public const string ASCT_URL = "/htmlview/list/tokushoho";
    public const string HINT_URL = "/htmlview/category";
    public const string TERMS_OF_USE_URL = "/htmlview/list/agreement";
    public const string INQUIRY_URL = "/inquiries";
    public const string GACHA_PROBABILITY_URL = "/htmlview/gacharatio";

    // チュートリアルURL
    public const string TUTORIAL_WORLD_MAP = "/htmlview/page/turorialwarldmap";
    public const string TUTORIAL_WORLD_MAP_TITLE = "ワールドマップについて";
    public const string TUTORIAL_AREA = "/htmlview/page/turorialerea";
    public const string TUTORIAL_AREA_TITLE = "エリアについて";
    public const string TUTORIAL_BATTLE_READY = "/htmlview/page/turorialbattleready";
    public const string TUTORIAL_BATTLE_READY_TITLE = "陣形について";
    public const string TUTORIAL_RESULT_MEDAL_DETAIL = "/htmlview/page/turorialresultmedaldetail";
    public const string TUTORIAL_RESULT_MEDAL_DETAIL_TITLE = "メダル獲得・陣形獲得について";
    public const string TUTORIAL_RESULT_UNITE = "/htmlview/page/turorialresulunite";
    public const string TUTORIAL_RESULT_UNITE_TITLE = "UNITEについて";
    public const string TUTORIAL_MEDAL_LIST = "/htmlview/page/turorialmedallist";
    public const string TUTORIAL_MEDAL_LIST_TITLE = "メダルについて";
    public const string TUTORIAL_MEDAL_DETAIL = "/htmlview/page/turorialmedaldetail";
    public const string TUTORIAL_MEDAL_DETAIL_TITLE = "メダル詳細について";
    public const string TUTORIAL_ABILITY = "/htmlview/page/turorialability";
    public const string TUTORIAL_ABILITY_TITLE = "アビリティについて";
    public const string TUTORIAL_RANKUP = "/htmlview/page/turorialrankup";
    public const string TUTORIAL_RANKUP_TITLE = "ランクアップについて";

    // Photon
    public const string PHOTON_REALTIME_APP_ID = "YOUR_PHOTON_REALTIME_APP_ID";
    public const string PHOTON_REALTIME_GAME_VERSION = "0.13";
    public const string PHOTON_CHAT_APP_ID = "YOUR_PHOTON_CHAT_APP_ID";
    /// <summary>
    /// readonly fixes only the array reference; the elements can still be changed.
    /// </summary>
    public static readonly string[] PHOTON_CHAT_CHANNEL_TO_JOIN = {"channel1"};
    /// <summary>
    /// Number of past chat messages to fetch; zero fetches none.
    /// </summary>
    public const int PHOTON_CHAT_HISTORY_LENGTH_TO_FETCH = 0;

    // コンテンツ関連
    public const int STAMINA_ONE_RECOVER_TIME = 120;
    public const int PRESENT_EXPIRE_DAYS = 30;
    public const int SINGLE_MEDAL_STATUS_MAX = 9999;

    // ランク関連
    public const int RANK_LIMIT_MIN = 1;
    public const int RANK_LIMIT_MAX = 6;
    /// <summary>
    /// Seven entries, so a rank can index the table directly: index 0 lies outside the 1 to 6 rank
    /// range, and rank 3, for example, reads 75 as its level cap.
    /// </summary>
    public static readonly int[] RANK_LEVEL_MAX_TABLE = { 0, 25, 50, 75, 100, 130, 160 };
    /// <summary>
    /// Sized by RANK_LIMIT_MAX, giving indices 0 to 5, and all zeros until written; the elements
    /// stay writable even though the field is readonly.
    /// </summary>
    public static readonly int[] RANK_UP_REQUIRE_GOLD_TABLE = new int[RANK_LIMIT_MAX]; // サーバから配信して初期化する

    // チャネル関連
    public const int AREA_CHANNEL_MAX = 10;

    // メダルボード
    public const int LIST_MEDAL_X_MAX_COUNT = 4;
    public const float LIST_MEDAL_SIZE = 175f;
    public const float LIST_MEDAL_SIZE_X = 172f;
    public const float LIST_MEDAL_SIZE_Y = 180f;
    public const float LIST_MEDAL_SCALE = 1.15f;

    // Icon
    public static readonly string[] ATTRIBUTE_ICON_NAMES = { string.Empty, "icon_property_fire", "icon_property_water", "icon_property_wind", string.Empty, "icon_property_light", "icon_property_dark", };
    public static readonly string[] ATTRIBUTE_TEXT_NAMES = { string.Empty, "火", "水", "風", "無", "光", "闇", };

    /// <summary>
    /// Indexed by Range (1 to 3); index 0 is empty because Range starts at 1.
    /// </summary>
    public static readonly string[] RANGE_ICON_NAMES = { string.Empty, "icon_range_short", "icon_range_middle", "icon_range_long" };
    public static readonly string[] RANGE_TEXT_NAMES = { string.Empty, "近距離", "中距離", "遠距離" };

    /// <summary>
    /// Indexed by CalcType, from Attack 1 to Agility 4, in the same order as that enum.
    /// </summary>
    public static readonly string[] CALE_TYPE_NAMES = { string.Empty, "攻撃力", "防御力", "魔力", "すばやさ" };

    // Others
    public const float VOLUME_BGM_MAX = 0.4f;
    public const float VOLUME_BGM_MIN = 0.0f;
    /// <summary>
    /// Indexed by SortType 0 to 9 in the same order; SortType.None (10) has no entry.
    /// </summary>
    public static readonly string[] SORT_NAME = { "レベル", "ランク", "属性", "残りAP", "Unite", "体力", "攻撃力", "魔力", "防御力", "すばやさ" };
    /// <summary>
    /// Indexed by UnitAnime, whose members follow this array's order.
    /// </summary>
    public static readonly string[] UNIT_ANIME_NAME = { "stand", "attack", "damage", "run", "skillattack", "skillsupport" }; // Prefabに設定されている名称に合わせておいてください。

    public enum EnvironmentType
    {
        Normal = 1, // 通常
        Apple  = 2, // Apple公開用
    }

    public enum OSType
    {
        /// <summary>
        /// Unknown is 0, so an integer zero casts to Unknown.
        /// </summary>
        Unknown = 0, // 不明
        Android = 1, // Android
        Ios = 2, // iOS
    }

    /// <summary>
    /// Values 14 to 18 each resist one attribute, but Dark and Shine are ordered 17, 18 here while
    /// Attribute puts Shine 5 before Dark 6, so converting between the two needs an explicit
    /// mapping rather than a fixed offset.
    /// </summary>
    public enum AbilityType
    {
        LifeUp = 1,               // 体力増加
        AttackUp = 2,            // 攻撃力増加
        DefenseUp = 3,               // 防御力増加
        IntelligenceUp = 4,               // 魔力増加
        AgilityUp = 5,            // 素早さ増加
        LifeRateUp = 6,           // 体力増加（割合）
        AttackRateUp = 7,               // 攻撃力増加（割合）
        DefenseRateUp = 8,            // 防御力増加（割合）
        IntelligenceRateUp = 9,            // 魔力増加（割合）
        AgilityRateUp = 10,          // 素早さ増加（割合）
        AttackGuard = 11,         // 物理防御アップ
        IntelligenceGuard = 12,              // 魔法防御アップ
        RecoveryUp = 13,               // HP回復量アップ
        ResistFire = 14,               // 火属性半減
        ResistWater = 15,               // 水属性半減
        ResistWind = 16,               // 風属性半減
        ResistDark = 17,               // 闇属性半減
        ResistShine = 18,               // 光属性半減
        LifeGamble = 19,          // 体力ギャンブル
        AttackGamble = 20,               // 攻撃力ギャンブル
        DefenseGamble = 21,               // 防御力ギャンブル
        IntelligenceGamble = 22,               // 魔力ギャンブル
        AgilityGamble = 23,           // 素早さギャンブル
        AttackCounter = 24,               // 物理反撃
        IntelligenceCounter = 25,              // 魔法反撃
        Withstand = 26,              // 根性
        Revival = 27,              // 復活
        AutoRecovery = 28,         // 自動回復
        ResistSleep = 29,               // 睡眠耐性
        ResistPoison = 30,               // 毒耐性
        ResistParalyze = 31,               // 麻痺耐性
        ResistStone = 32,               // 石化耐性
        ResistConfuse = 33,               // 混乱耐性

        GoldUp = 34,
        ExpUp = 35,

        Skill = 36,
    };

    /// <summary>
    /// ソートタイプ
    /// </summary>
    public enum SortType
    {
        Level = 0,
        Rank = 1,
        Attribute = 2,
        Ability = 3,
        Unite = 4,
        Life = 5,
        Attack = 6,
        Intelligence = 7,
        Defense = 8,
        Agility = 9,
        /// <summary>
        /// Takes the implicit value 10, one past Agility.
        /// </summary>
        None,
    }

    /// <summary>
    /// チャットメッセージ種別
    /// </summary>
    public enum ChatMessageType
    {
        User = 0,
        System = 1,
        RaidBegan = 2,
    }

    /// <summary>
    /// ネットワークバトル初期化種別
    /// </summary>
    public enum NetworkBattleInitType
    {
        StandAlone = 0,
        RaidCreate = 1,
        RaidJoin = 2,
        PVPCreate = 3,
        PVPJoin = 4,
    }

    /// <summary>
    /// ユニットアニメーション種別
    /// </summary>
#pragma warning disable 1591
    public enum UnitAnime
    {
        Stand = 0,
        Attack = 1,
        Damage = 2,
        Run = 3,
        SkillAttack = 4,
        SkillSupport = 5,
    }
#pragma warning restore 1591

    /// <summary>
    /// 装備枠種別
    /// </summary>
    public enum EquipSlotType
    {
        /// <summary>
        /// Starts at 1: one adventure slot, then four raid slots numbered 2 to 5.
        /// </summary>
        Adventure = 1, // 冒険用
        Raid1 = 2, // レイド用1
        Raid2 = 3, // レイド用2
        Raid3 = 4, // レイド用3
        Raid4 = 5, // レイド用4
    }

    /// <summary>
    /// 予備品種別
    /// </summary>
    public enum ItemType
    {
        Material = 0,
        Recovery = 1,
    }

#pragma warning disable 1591
    public enum PresentType
    {
        Medal = 1,
        Item = 2,
        Gold = 3,
        Ring = 4,
        PresentedPaidPoint = 5, // 受け取り時は有料ポイントとして扱う
        PaidPoint = 6,
    }
#pragma warning restore 1591

    /// <summary>
    /// バトルスキル効果対象自身他種別
    /// </summary>
#pragma warning disable 1591
    public enum SkillOffsetType
    {
        Self = 0, // 自設定
        Field = 1, // 場設定
        SameNormalAttack = 2, // 技と同じ通常攻撃設定
        SelfAndSameNormalAttack = 3, // 自設定＋技と同じ通常攻撃設定
    }
#pragma warning restore 1591

    /// <summary>
    /// バトルスキル効果対象相手種別
    /// </summary>
#pragma warning disable 1591
    public enum TargetEnemyType
    {
        None = 0,   // 未設定
        SameNormalAttack = 1,   // 技と同じ通常攻撃設定
        RandomOne = 2,  // ランダム1体
        All = 3,    // 全体
        RandomMultiple = 4, // ランダム複数
    }
#pragma warning restore 1591

    /// <summary>
    /// バトルスキル効果対象味方種別
    /// </summary>
#pragma warning disable 1591
    public enum TargetMemberType
    {
        None = 0,  // 未設定
        Self = 1,  // 自分
        RandomOne = 2, // ランダム1体 (同じ列を優先とし、ターゲットがいない場合は別の列を選択)
        All = 3,   // 全体
    }
#pragma warning restore 1591

    /// <summary>
    /// バトルスキル効果自分状態異常種別
    /// </summary>
#pragma warning disable 1591
    public enum AbnomalState
    {
        None = 0,
        Poison = 1,
        Sleep = 2,
        Paralyze = 3,
        Stone = 4,
        Confuse = 5,
    }
#pragma warning restore 1591

    /// <summary>
    /// バトルスキル効果自分その他効果種別
    /// </summary>
#pragma warning disable 1591
    public enum SkillOtherEffect
    {
        None = 0,   // 未設定
    }
#pragma warning restore 1591

    /// <summary>
    /// バトルスキル効果対象種別
    /// </summary>
#pragma warning disable 1591
    public enum SkillSelfEffect
    {
        Enemy = 1,
        Self = 2,
        Field = 3,
        EnemyField = 4,
    }
#pragma warning restore 1591

    // 攻撃タイプ
    /// <summary>
    /// 計算タイプ（攻撃タイプ）
    /// </summary>
    public enum CalcType
    {
        /// <summary>
        /// These values index CALE_TYPE_NAMES.
        /// </summary>
        Attack = 1,
        Defense = 2,
        Intelligence = 3,
        Agility = 4
    }

    /// <summary>
    /// 攻撃範囲
    /// </summary>
    public enum Range
    {
        Short = 1,
        Middle = 2,
        Long = 3
    }

    /// <summary>
    /// 公開範囲
    /// </summary>
    public enum PublicLevel
    {
        EveryOne = 0,
        SameChannel = 1,
        FriendOnly = 2,
        SelfOnly = 3,
    }

    /// <summary>
    /// レンダリングソーティング順番
    /// アサインする際に Shader の Queue を指定している場合は、ソーティング順番が正しく機能しない事に注意
    /// </summary>
    /// <remarks>
    /// セットアップ時に確認すること！
    /// Project Settings - Tags＆Layers
    /// 
    /// UI/MskPluginSimple.shaderのQueueを適用するオブジェクトのみ例外扱いとしてOrderInLayerが無視される
    /// </remarks>
    public enum RenderSorting
    {
        /// <summary>
        /// Values are Unity sorting orders: within the same sorting layer, higher values draw in
        /// front of lower ones.
        /// </summary>
        Base = 0,   // 原則 決まった以上はこれ以下に配置しない
        /// <summary>
        /// Spine and Effect share 1100, so they draw at the same order, and Enum.ToString or
        /// Enum.GetName on 1100 may return either name.
        /// </summary>
        Spine = 1100,
        Effect = 1100,
        BattleUI = 1200,
        ChatSmall = 2000,
        MyMenu = 2100,
        ChatLarge = 2200,
        Popup1 = 3100,
        BattlePause = 3300,
        BattleContinue = 3500,
        BattleResult = 3800,
        BattleChatSmall = 4000,
        BattleChatLarge = 4100,
        BattleMedalIcon = 4200,
        Transition = 8000,
        TopMost = 9000,
        LetterBox = 10000,  // 原則 決まった以上はこれ以上に配置しない
    }

    /// <summary>
    /// 属性タイプ
    /// </summary>
#pragma warning disable 1591
    public enum Attribute
    {
        Fire = 1,
        Water = 2,
        Wind = 3,
        /// <summary>
        /// None sits between Wind and Shine at 4, which is why the attribute icon table has an
        /// empty string at index 4.
        /// </summary>
        None = 4,
        Shine = 5, // 光
        Dark = 6, // 闇
        /// <summary>
        /// Outside the 1 to 6 range of the other members, so it cannot index the attribute name
        /// tables.
        /// </summary>
        DependOnUnit = 99,
    }
#pragma warning restore 1591
}
