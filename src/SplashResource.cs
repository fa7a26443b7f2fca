/// <summary>
/// Gathers project-wide enums, string constants, delegates and interfaces in the global namespace,
/// with no executable logic. The strings in Datas, Scenes and Tags are const, so their text is
/// copied into calling assemblies at compile time, and changing one needs those callers rebuilt.
/// Enums without explicit values number from zero in declaration order, so inserting or reordering
/// a member shifts every member after it. Enums with explicit numbers keep them wherever they sit.
/// </summary>
public enum AnchorPresets
{
    TopLeft,
    TopCenter,
    TopRight,

    MiddleLeft,
    MiddleCenter,
    MiddleRight,

    BottomLeft,
    BottonCenter,
    BottomRight,
    BottomStretch,

    VertStretchLeft,
    VertStretchRight,
    VertStretchCenter,

    HorStretchTop,
    HorStretchMiddle,
    HorStretchBottom,

    StretchAll
}

/// <summary>
/// These nine members form a 3x3 grid read row by row from the top, numbered 0 (TopLeft) to 8
/// (BottomRight).
/// </summary>
public enum PivotPresets
{
    TopLeft,
    TopCenter,
    TopRight,

    MiddleLeft,
    MiddleCenter,
    MiddleRight,

    BottomLeft,
    BottomCenter,
    BottomRight,
}

/// <summary>
/// The single member staticdb is 0, and its ToString text is "staticdb".
/// </summary>
public enum DataBaseName{
    staticdb
}
/// <summary>
/// Each value's text equals its member name, so the name and the key string read the same.
/// </summary>
public static class Datas
{
    public const string DataInit                          = "DataInit";
    public const string Agreement                         = "Agreement";
    public const string Head                              = "Head";
    public const string Coin                              = "Coin";
    public const string QuitTime                          = "QuitTime";
    public const string StoreRefreshTime                  = "StoreRefreshTime";
    public const string StoreCardId                       = "StoreCardId";
    public const string StoreCardSoldOut                  = "StoreCardSoldOut";
    public const string LotteryTime                       = "LotteryTime";
    public const string LotteryTimes                      = "LotteryTimes";
    public const string FreeLottery                       = "FreeLottery";
    public const string TimeLimitedGiftTime               = "TimeLimitedGiftTime";
    public const string TimeLimitedPackageTime            = "TimeLimitedPackageTime";
    public const string TimeLimitedPackageTimes           = "TimeLimitedPackageTimes";
    public const string TimeLimitedPackageIsGained        = "TimeLimitedPackageIsGained";
    public const string OnlineTotalTime                   = "OnlineTotalTime";
    public const string DailyRewardTime                   = "DailyRewardTime";
    public const string DailyRewardTimes                  = "DailyRewardTimes";
    public const string SignInRewardTime                  = "SignInRewardTime";
    public const string SignInRewardTimes                 = "SignInRewardTimes";
    public const string GuideIndex                        = "GuideIndex";
    public const string DinosaurCardCount                 = "DinosaurCardCount";
    public const string DinosaurCardSlot                  = "DinosaurCardSlot";
    public const string DinosaurCardUnlockReward          = "DinosaurCardUnlockReward";
    public const string MapIndex                          = "MapIndex";
    public const string BattleRewardProgress              = "BattleRewardProgress";
    public const string FirstBattle                       = "FirstBattle";
    public const string BattleEnemyState                  = "BattleEnemyState";
    public const string BattleEnemyDifficulty             = "BattleEnemyDifficulty";
    public const string BattleEnemyHead                   = "BattleEnemyHead";
    public const string BattleEnemyReward                 = "BattleEnemyReward";
    public const string BattleEnemyPower                  = "BattleEnemyPower";
    public const string BattleEnemyCardId                 = "BattleEnemyCardId";
    public const string BattleEnemyCardCount              = "BattleEnemyCardCount";
}
/// <summary>
/// Values carry a lowercase scene_ prefix and differ from the member names, so the string, not the
/// identifier, is what must match elsewhere.
/// </summary>
public static class Scenes
{
    public const string HotUpdate           = "scene_hotupdate";
    public const string Splash              = "scene_splash";
    public const string Loading             = "scene_loading";
    public const string Menu                = "scene_menu";
    public const string Game                = "scene_game";
}
/// <summary>
/// Numbered Json 0, JsonEncrypted 1, Binary 2, BinaryEncrypted 3.
/// </summary>
public enum SaveLoadManagerMethods {Json, JsonEncrypted, Binary, BinaryEncrypted}
/// <summary>
/// Both methods work on a FileStream the caller supplies. Load receives the expected Type but
/// returns object, which a caller must cast to use as that type.
/// </summary>
public interface ISaveLoadManagerMethod
{
    void Save(object objectToSave, System.IO.FileStream saveFile);
    object Load(System.Type objectType, System.IO.FileStream saveFile);
}
public enum webServiceType{
    Get,
    Post
}
/// <summary>
/// Failure passes only an error string. Success is generic, so each caller receives its result
/// typed as T.
/// </summary>
public delegate void webServiceFailed(string error);
public delegate void webServiceSuccess<T>(T backObj);

/// <summary>
/// Audio_Type_None is 0, which is also the default value of an unassigned field of this type.
/// </summary>
public enum Audio_Type_Enum
{
    Audio_Type_None,     //无
    Audio_Type_Overlap,  //叠加
    Audio_Type_Reward,   //奖励
    Audio_Type_Click,    //点击
    Audio_Type_DragonCry,//恐龙叫声
}

/// <summary>
/// E_None is 0, and the other 18 members count up from 1, ending with E_Loading at 18.
/// </summary>
public enum UI_Type_Enum
{
    E_None,            //无
    E_Menu,            //菜单
    E_Store,           //商店
    E_CardPackage,     //卡包
    E_Lottery,         //转盘
    E_TimeLimitedGift, //限时礼包
    E_TimeLimitedPackage,//定时礼包
    E_DailyReward,     //每日奖励
    E_SignIn,          //每日签到
    E_OpenPackage,     //开包
    E_Map,             //地图
    E_MapItem,         //地图节点
    E_Prepare,         //准备
    E_CardItem,        //卡牌
    E_Game,            //游戏
    E_CardInventory,   //卡牌背包
    E_Battle,          //对战
    E_Guide,           //引导
    E_Loading,         //加载
}

/// <summary>
/// The numbers are explicit and 0 names no member, so default(ChannelType) is the unnamed value 0,
/// not ChannelType_Nothing (-1).
/// </summary>
public enum ChannelType{
    ChannelType_Nothing = -1,//什么也不设置
    ChannelType_Oppo = 1,    //oppo渠道
    ChannelType_Vivo = 2,    // Vivo渠道
    ChannelType_Mi = 3,    //小米
    ChannelType_Meta = 4, //酷派meta profile ads渠道
    ChannelType_Pangle = 5, //头条 穿山甲
    ChannelType_HuaWei = 6, //华为
};

/// <summary>
/// Its only member is 1, so the default value 0 names no member.
/// </summary>
public enum GlobalEvents
{
     ChangeHp = 1,            //改变血量
}

/// <summary>
/// Explicit values run 0 to 4, with TipsType_Nothing as the default.
/// </summary>
public enum TipsType{
    TipsType_Nothing = 0,              //无
    TipsType_DiamondIsNotEnough = 1,   //钻石不足
    TipsType_PurchaseSuccess = 2,      //购买成功
    TipsType_TodayIsNotSignInDay = 3, //今日不是签到日
    TipsType_BestSlot = 4, //已为最佳槽位
}

public enum GameMode
{
    GameMode_Nothing = 0,        //什么都不是
    GameMode_Map = 1,        //大世界
    GameMode_Battle = 2,        //对战
}

/// <summary>
/// Numbering starts at 1, so default(WindowName) is an unnamed 0.
/// </summary>
public enum WindowName
{
    Tower = 1,//无尽塔
    Challenge = 2,//挑战
    Arena = 3,//竞技场
    ArenaReward = 4,//竞技场奖杯榜
    Dialog = 5,//抽签
}
public static class Tags
{
	public const string Player                     = "Player";
    public const string Enemy                      = "Enemy";
    public const string Destructible               = "Destructible";
    public const string Puppet                     = "Puppet";
    public const string EnemyBullet                = "EnemyBullet";
}
public enum UIAtlasType{
    UIAtlas_Nothing,//什么都不是
    UIAtlas_Building,// 建筑
};

/// <summary>
/// Nothing is -1 and MeshRenderer is 0, so default(RendererType) is MeshRenderer, not Nothing.
/// </summary>
public enum RendererType
{
    Nothing = -1,
    MeshRenderer = 0,
    SkinnedMeshRenderer = 1,
    ParticleSystemRenderer = 2
}
/// <summary>
/// Only these three values are named. Any other int cast to this type names no member.
/// </summary>
public enum InstanceIdentity
{
    TOWER                = 20001,
    SANCTUARY_BEGIN      = 40000,
    SANCTUARY_END        = 40010
}


/// <summary>
/// Nothing to Resource are 0 to 5. UI jumps to 10 and Popup follows as 11, then 一 is 12 and 二 is
/// 13, leaving 6 to 9 unnamed.
/// </summary>
public enum EntityType
{
    Nothing,
    Character,
    Enemy,
    Map,
    Fx,
    Resource,
    UI = 10,
    Popup,
    一 = 12,
    二 = 13,
}
/// <summary>
/// Numbered in listed order from INTEGER 0 to NULL 4.
/// </summary>
public enum ColumnType
{
    INTEGER,
    REAL,
    TEXT,
    BLOB,
    NULL
}

public enum TableName
{
    st_building_data_01,
    st_building_data_02,
    st_building_data_03,
};

/// <summary>
/// Nothing is 0. The other three members are named after Unity's Update, FixedUpdate and LateUpdate
/// callbacks and are numbered 1 to 3.
/// </summary>
public enum UpdateType{
  Nothing,
  Update,
  FixedUpdate,
  LateUpdate,
}

public enum UIEvent
{
    ShowView,
    HideView,
    CloseView,
    UpdateCoin,
    UpdateCard,
    UpdateButton,
    UpdateRedPoint,
    CloseMenu,
    OpenPackage,
    OnGuideNotifycation,
    ShowGuide,
    CloseGuide,
    OnReflect
}

/// <summary>
/// Here Oppo is 0 and Vivo is 1, while ChannelType gives them 1 and 2, so casting between the two
/// enums does not line up.
/// </summary>
public enum Channel
{
	Channel_Oppo,
	Channel_Vivo
}

/// <summary>
/// Fifteen members numbered from LevelStart 0 to Restart 14.
/// </summary>
public enum GameEventTypes
{
    LevelStart,
    LevelComplete,    
    LevelEnd,
    Pause,
    UnPause,
    Quit,
    PlayerDeath,
    RespawnStarted,
    RespawnComplete,
    StarPicked,
    GameOver,
    CharacterSwap,
    CharacterSwitch,
	Repaint,   
	Restart,    
}


/// <summary>
/// The byte base type limits values to 0–255. AnyClick starts at 1, so the rest run up to
/// StartGuide at 8, and the default 0 is unnamed.
/// </summary>
public enum SignalEvents : byte
{
	AnyClick = 1,       // 任何点击
	ButtonClick,        // 按钮被点击
	KillMonster,        // 主角击杀怪物
	ClickItem,          // 点击物品
	ArrivePos,          // 到达指定位置
	FinishDialog,       // 结束对话
	Sleep,              // 睡眠
	StartGuide,         // 开始引导
}
/// <summary>
/// Adds one typed callback, OnMMEvent, to EventListenerBase, so an implementer receives events of
/// type T.
/// </summary>
public interface EventListener<T> : EventListenerBase
{
    void OnMMEvent (T eventType);
}
