/// <summary>
/// 音效id定义，所有用到的音效id都在这里定义
/// </summary>
static public class SoundDefs
{
    /// <summary>
    /// These are static fields, not const, so they can be reassigned at run time and cannot be used
    /// as switch case labels, unlike the const values below.
    /// </summary>
    static public int ID_GET_SLAVE = 50003;
    static public int ID_BEAT_SLAVE = 50004;
    static public int ID_EQUIP_JEWEL_EMBED = 50007;
    static public int ID_EQUIP_STRONG = 50006;

    // 创建角色界面
    public const int ID_CREATE_ROLE_11 = 61001;
    public const int ID_CREATE_ROLE_12 = 64001;
    public const int ID_CREATE_ROLE_21 = 65001;
    public const int ID_CREATE_ROLE_22 = 62001;
    public const int ID_CREATE_ROLE_31 = 63001;
    public const int ID_CREATE_ROLE_32 = 66001;
    public const int ID_CREATE_ROLE_VOICE_11 = 43001;
    public const int ID_CREATE_ROLE_VOICE_12 = 43002;
    public const int ID_CREATE_ROLE_VOICE_21 = 43003;
    public const int ID_CREATE_ROLE_VOICE_22 = 43004;
    public const int ID_CREATE_ROLE_VOICE_31 = 43005;
    public const int ID_CREATE_ROLE_VOICE_32 = 43006;

    /// <summary>
    /// ID_ZADAN_ONE and ID_ZADAN_TEN hold the same value 50001, so both play the same sound;
    /// changing one leaves the other unchanged.
    /// </summary>
    static public int ID_ZADAN_ONE = 50001;
    static public int ID_ZADAN_TEN = 50001;
    static public int ID_ZADAN_FAGUAN = 50016;
    static public int ID_ZADAN_FLY = 50017;
    static public int ID_ZADAN_FLYEND = 50002;

    // 竞技场牌子
    public const int ID_ARENA_CARD = 50005;

    public const int ID_TOLLAGET_WIN = 50014;
    public const int ID_TOLLAGET_LOSE = 50015;
    public const int ID_START_GAME = 90008;
    public const int ID_BUTTON_1 = 50010;
    public const int ID_BUTTON_2 = 50011;
    /// <summary>
    /// Holds the same value as ID_ZADAN_FLY (50017).
    /// </summary>
    public const int ID_BUTTON_3 = 50017;
    public const int ID_LEVEL_UP = 50051;
    public const int ID_STONE_HIT = 50048;
    public const int ID_STONE_DIE = 50049;
    public const int ID_LARSE_TOWER = 50050;
    public const int ID_DIAN_HIT = 33001;
    public const int ID_HUO_HIT = 33002;
    public const int ID_BING_HIT = 33003;
    public const int ID_RUIQI_ROU_HIT = 31001;
    public const int ID_RUIQI_YING_HIT = 31002;
    public const int ID_RUIQI_GUGE_HIT = 31003;
    public const int ID_DUNQI_ROU_HIT = 32001;
    public const int ID_DUNQI_YING_HIT = 32002;
    public const int ID_BAOWU_MIXTURE = 50018;
    public const int ID_BAOWU_UPGRADE = 50059;
    public const int ID_EQUIP_ADD_DEL = 50024;

    /// <summary>
    /// These values rise by one with the suffix: CONTINE2 is 50031 through CONTINE5 at 50034, then
    /// KILL3 is 50035 through KILL8 at 50040.
    /// </summary>
    public const int ID_FIGHT_CONTINE2 = 50031;
    public const int ID_FIGHT_CONTINE3 = 50032;
    public const int ID_FIGHT_CONTINE4 = 50033;
    public const int ID_FIGHT_CONTINE5 = 50034;
    public const int ID_FIGHT_KILL3 = 50035;
    public const int ID_FIGHT_KILL4 = 50036;
    public const int ID_FIGHT_KILL5 = 50037;
    public const int ID_FIGHT_KILL6 = 50038;
    public const int ID_FIGHT_KILL7 = 50039;
    public const int ID_FIGHT_KILL8 = 50040;
    public const int ID_FIGHT_FIRST = 50041;
    public const int ID_FIGHT_SHA = 50027;

    // task music
    public const int ID_TASK_ACCEPT = 50052;
    public const int ID_TASK_DELIVER = 50053;

    // card
    public const int ID_GODDESS_TAOHAO = 50023;
    /// <summary>
    /// Holds the same value as ID_ARENA_CARD (50005).
    /// </summary>
    public const int ID_TASK_FANPAI = 50005;
    public const int ID_ZUOQI_WEISHI = 50055;
    public const int ID_ZUOQI_JINHUA = 50056;

    // coindozer
    public const int ID_COINDOZER_DROPNOMRAL = 50019;
    public const int ID_COINDOZER_DROPBOX = 50020;
    public const int ID_COINDOZER_GETNOMRAL = 50021;
    public const int ID_COINDOZER_GETBOX = 50022;
    public const int ID_TOLLGATE_FANPAI = 50054;

    // pet
    public const int ID_PET_HUANHUA = 50057;
    public const int ID_PET_EAT = 50058;
}
