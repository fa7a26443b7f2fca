/*
 * Holds the card and map data loaded from resources, the fixed price and probability tables, and
 * every field of the player's save, which Start either writes to ES3 under fixed keys on first
 * launch or reads back later. Start loads data first, then the save, then recomputes team power
 * and the best card quality, builds the enemy list when the three slots are full on the first
 * battle, and rewinds the guide to a checkpoint. Card stats use one rule throughout: base + base ×
 * (copies − 1) × quality ratio. GetEnemySlot reads FightPower and CardHighestQuality, so
 * UpdateSlot or GetBestSlot must have set them before it runs. Methods that change state save it
 * again under the same keys that Start reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 数据管理器
/// </summary>
public class DataManager : Singleton<DataManager>
{
    /// <summary>
    /// 恐龙卡牌数据列表
    /// </summary>
    public DinosaurDataList dinosaurDataList;
    /// <summary>
    /// 地图数据列表
    /// </summary>
    public MapDataList mapDataList;
    /// <summary>
    /// 恐龙卡牌数据
    /// </summary>
    public DinosaurData[] DinosaurDatas;
    /// <summary>
    /// 地图数据
    /// </summary>
    public MapData[] MapDatas;
    /// <summary>
    /// 恐龙卡牌回收价格
    /// </summary>
    public readonly int[] DinosaurRecyclePrice = { 5, 10, 20, 30, 50, 80, 150, 300 };
    /// <summary>
    /// 卡包价格
    /// </summary>
    public readonly int[] CardPackagePrice = { 100, 200, 800, 2950 };
    /// <summary>
    /// 卡包名称
    /// </summary>
    public readonly string[] CardPackageName = { "经典卡包", "豪华卡包", "荣耀卡包", "黑钻卡包" };
    /// <summary>
    /// 卡包恐龙比例
    /// </summary>
    public readonly float[][] CardPackageDinosaurRatio = new float[][]
    {
        new float[] { 0.067f, 0.134f, 0.201f, 0.268f, 0.335f, 0.402f, 0.469f, 0.537f, 0.605f, 0.673f, 0.741f, 0.809f, 0.823f, 0.837f, 0.851f, 0.865f, 0.879f, 0.893f, 0.907f, 0.921f, 0.935f, 0.949f, 0.963f, 0.977f, 0.991f, 0.9925f, 0.994f, 0.9955f, 0.997f, 0.998f, 0.999f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f },
        new float[] { 0.054f, 0.108f, 0.162f, 0.216f, 0.27f, 0.325f, 0.38f, 0.435f, 0.49f, 0.545f, 0.6f, 0.655f, 0.67f, 0.685f, 0.7f, 0.715f, 0.73f, 0.745f, 0.76f, 0.775f, 0.79f, 0.805f, 0.82f, 0.835f, 0.85f, 0.862f, 0.874f, 0.886f, 0.898f, 0.91f, 0.922f, 0.934f, 0.938f, 0.942f, 0.946f, 0.95f, 0.954f, 0.958f, 0.962f, 0.966f, 0.968f, 0.97f, 0.972f, 0.974f, 0.976f, 0.978f, 0.98f, 0.982f, 0.984f, 0.986f, 0.988f, 0.99f, 0.992f, 0.993f, 0.994f, 0.995f, 0.996f, 0.997f, 0.998f, 0.999f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f },
        new float[] { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0.042f, 0.084f, 0.126f, 0.168f, 0.21f, 0.252f, 0.294f, 0.325f, 0.356f, 0.387f, 0.418f, 0.449f, 0.48f, 0.511f, 0.542f, 0.557f, 0.572f, 0.587f, 0.602f, 0.617f, 0.632f, 0.647f, 0.662f, 0.677f, 0.692f, 0.707f, 0.722f, 0.737f, 0.756f, 0.775f, 0.794f, 0.813f, 0.832f, 0.851f, 0.87f, 0.889f, 0.897f, 0.905f, 0.913f, 0.921f, 0.929f, 0.937f, 0.945f, 0.953f, 0.961f, 0.969f, 0.977f, 0.986f, 0.988f, 0.99f, 0.992f, 0.994f, 0.996f, 0.998f, 1f },
        new float[] { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0.038f, 0.076f, 0.114f, 0.152f, 0.19f, 0.228f, 0.266f, 0.304f, 0.323f, 0.342f, 0.361f, 0.38f, 0.399f, 0.418f, 0.437f, 0.456f, 0.475f, 0.494f, 0.513f, 0.532f, 0.551f, 0.576f, 0.601f, 0.626f, 0.651f, 0.676f, 0.701f, 0.726f, 0.751f, 0.763f, 0.775f, 0.787f, 0.799f, 0.811f, 0.823f, 0.835f, 0.847f, 0.859f, 0.871f, 0.883f, 0.895f, 0.91f, 0.925f, 0.94f, 0.955f, 0.97f, 0.985f, 1f }
    };
    /// <summary>
    /// 抽卡品质比例
    /// </summary>
    public readonly float[] LotteryRatio = { 0.005f, 0.01f, 0.16f, 0.41f, 0.64f, 0.79f, 0.795f, 0.89f, 0.9f, 1f };
    /// <summary>
    /// 定时礼包解锁时间
    /// </summary>
    public readonly int[] TimeLimitedPackageUnlockTime = { 60, 180, 300 };
    /// <summary>
    /// 定时礼包总次数
    /// </summary>
    public readonly int[] TimeLimitedPackageTotalTimes = { 1, 2, 4 };
    /// <summary>
    /// 各品质恐龙卡牌属性加成比例
    /// </summary>
    public readonly float[] DinosaurCardQualityRatio = { 0.05f, 0.05f, 0.05f, 0.05f, 0.05f, 0.05f, 0.05f, 0.05f };
    /// <summary>
    /// 各品质恐龙卡牌起始下标
    /// </summary>
    public readonly int[] DinosaurCardQualityIndex = { 12, 27, 34, 37, 53, 58, 74, 80 };
    /// <summary>
    /// 玩家头像
    /// </summary>
    public int Head;
    /// <summary>
    /// 持有金币
    /// </summary>
    public int Coin = 100;
    /// <summary>
    /// 商店刷新时间
    /// </summary>
    public int StoreRefreshTime;
    /// <summary>
    /// 刷新商店
    /// </summary>
    public bool StoreRefresh;
    /// <summary>
    /// 商店恐龙卡牌ID
    /// </summary>
    public int[] StoreCardId = new int[4];
    /// <summary>
    /// 商店恐龙卡牌是否已售罄
    /// </summary>
    public bool[] StoreCardSoldOut = new bool[4];
    /// <summary>
    /// 上次抽卡时间
    /// </summary>
    public int LotteryTime;
    /// <summary>
    /// 剩余抽卡次数
    /// </summary>
    public int LotteryTimes = 10;
    /// <summary>
    /// 是否免费购买
    /// </summary>
    public bool FreeLottery = true;
    /// <summary>
    /// 限时礼包时间
    /// </summary>
    public DateTime TimeLimitedGiftTime = DateTime.Now.AddDays(-1);
    /// <summary>
    /// 是否有限时礼包
    /// </summary>
    public bool TimeLimitedGift = true;
    /// <summary>
    /// 上次开始计时时间
    /// </summary>
    public int TimeLimitedPackageTime;
    /// <summary>
    /// 剩余定时礼包次数
    /// </summary>
    public int[] TimeLimitedPackageTimes = new int[3];
    /// <summary>
    /// 离线礼包是否已领取完毕
    /// </summary>
    public bool[] TimeLimitedPackageIsGained = new bool[3];
    /// <summary>
    /// 游戏在线时长
    /// </summary>
    public int OnlineTotalTime;
    /// <summary>
    /// 上次领取每日礼包时间
    /// </summary>
    public int DailyRewardTime;
    /// <summary>
    /// 剩余每日礼包次数
    /// </summary>
    public int DailyRewardTimes;
    /// <summary>
    /// 上次领取签到礼包时间
    /// </summary>
    public int SignInRewardTime;
    /// <summary>
    /// 签到礼包领取次数
    /// </summary>
    public int SignInRewardTimes;
    /// <summary>
    /// 新手指引下标
    /// </summary>
    public int GuideIndex;
    /// <summary>
    /// 恐龙卡牌持有量
    /// </summary>
    public int[] DinosaurCardCount = new int[80];
    /// <summary>
    /// 卡牌库恐龙下标
    /// </summary>
    public List<int> DinosaurCardSlot = new List<int> { -1, -1, -1 };
    /// <summary>
    /// 恐龙卡牌开卡奖励是否已领取
    /// </summary>
    public bool[] DinosaurCardUnlockReward = new bool[80];
    /// <summary>
    /// 地图下标
    /// </summary>
    public int MapIndex;
    /// <summary>
    /// 战斗进度奖励
    /// </summary>
    public int BattleRewardProgress;
    /// <summary>
    /// 是否是第一次打开战斗界面
    /// </summary>
    public bool FirstBattle = true;
    /// <summary>
    /// 敌人是否可战斗（可战斗状态为可见）
    /// </summary>
    public bool[] BattleEnemyState = new bool[5];
    /// <summary>
    /// 敌人难度记录
    /// </summary>
    public int[] BattleEnemyDifficulty = new int[5];
    /// <summary>
    /// 敌人对应头像
    /// </summary>
    public int[] BattleEnemyHead = new int[5];
    /// <summary>
    /// 敌人奖励
    /// </summary>
    public int[] BattleEnemyReward = new int[5];
    /// <summary>
    /// 敌人战力
    /// </summary>
    public int[] BattleEnemyPower = new int[5];
    /// <summary>
    /// 敌人恐龙牌下标记录
    /// </summary>
    public int[][] BattleEnemyCardId = { new int[3], new int[3], new int[3], new int[3], new int[3] };
    /// <summary>
    /// 敌人恐龙牌数量记录
    /// </summary>
    public int[][] BattleEnemyCardCount = { new int[3], new int[3], new int[3], new int[3], new int[3] };
    /// <summary>
    /// 刷新地图界面
    /// </summary>
    public bool RefreshMapView;
    /// <summary>
    /// 刷新准备界面恐龙平面
    /// </summary>
    public bool RefreshPrepareViewSwitchPopup = true;
    /// <summary>
    /// 刷新恐龙库界面恐龙平面
    /// </summary>
    public bool RefreshCardInventoryViewSwitchPopup = true;
    /// <summary>
    /// 刷新战斗界面
    /// </summary>
    public bool RefreshBattleView = true;
    /// <summary>
    /// 战斗力
    /// </summary>
    public int FightPower;
    /// <summary>
    /// 背包卡牌最高品质
    /// </summary>
    public int CardHighestQuality;

    /// <summary>
    /// Every stat helper indexes DinosaurDatas, which is only filled here, so this must run before
    /// any of them. The save branch is chosen by whether the DataInit key exists, and the steps
    /// after the branch always run on both paths.
    /// </summary>
    public void Start()
    {
        // 加载数据
        dinosaurDataList = ResourcesLoader.LoadAsset<DinosaurDataList>(Packager.DataPath + "data_dinosaur_all");
        // Card ids used everywhere in this class are positions in this array, so the order of the
        // loaded list defines what each id means.
        DinosaurDatas = dinosaurDataList.DinosaurDatas.ToArray();
        // Map data is copied into an array the same way, and MapIndex points into it.
        mapDataList = ResourcesLoader.LoadAsset<MapDataList>(Packager.DataPath + "data_map_all");
        MapDatas = mapDataList.MapDatas.ToArray();
        // 加载游戏存档
        if (!ES3.KeyExists("DataInit"))
        {
            // 初始化游戏内数据
            ES3.Save("DataInit", true);
            // 头像
            Head = UnityEngine.Random.Range(0, 50);
            // The integer overload of Random.Range excludes its upper bound, so heads are 0–49.
            // Enemy heads at 803 use the same range.
            ES3.Save("Head", Head);
            // 金币
            ES3.Save("Coin", Coin);
            // 刷新商店
            ES3.Save("StoreRefreshTime", StoreRefreshTime);
            // On first launch the store arrays are saved in their initial all-zero and all-false
            // state. StoreRefresh is only computed in the load branch, so it keeps its default of
            // false on this path.
            ES3.Save("StoreCardId", StoreCardId);
            // Sold-out flags line up with StoreCardId by position, four entries each.
            ES3.Save("StoreCardSoldOut", StoreCardSoldOut);
            // 上次抽卡时间
            ES3.Save("LotteryTime", LotteryTime);
            // 剩余抽卡次数
            ES3.Save("LotteryTimes", LotteryTimes);
            // 是否免费购买
            ES3.Save("FreeLottery", FreeLottery);
            // 限时礼包时间
            ES3.Save("TimeLimitedGiftTime", TimeLimitedGiftTime);
            // 上次开始计时时间
            ES3.Save("TimeLimitedPackageTime", TimeLimitedPackageTime);
            // 剩余定时礼包次数
            ES3.Save("TimeLimitedPackageTimes", TimeLimitedPackageTimes);
            // 离线礼包是否已领取完毕
            ES3.Save("TimeLimitedPackageIsGained", TimeLimitedPackageIsGained);
            // 游戏在线时长
            ES3.Save("OnlineTotalTime", OnlineTotalTime);
            // 上次领取每日礼包时间
            ES3.Save("DailyRewardTime", DailyRewardTime);
            // 剩余每日礼包次数
            ES3.Save("DailyRewardTimes", DailyRewardTimes);
            // 上次领取签到礼包时间
            ES3.Save("SignInRewardTime", SignInRewardTime);
            // 签到次数
            ES3.Save("SignInRewardTimes", SignInRewardTimes);
            // 新手指引
            ES3.Save("GuideIndex", GuideIndex);
            // 恐龙卡牌持有量
            ES3.Save("DinosaurCardCount", DinosaurCardCount);
            //卡牌库恐龙下标
            ES3.Save("DinosaurCardSlot", DinosaurCardSlot);
            // 恐龙卡牌开卡奖励是否已领取
            ES3.Save("DinosaurCardUnlockReward", DinosaurCardUnlockReward);
            // 当前地图下标
            ES3.Save("MapIndex", MapIndex);
            // 战斗进度奖励
            ES3.Save("BattleRewardProgress", BattleRewardProgress);
            // 是否是第一次打开战斗界面
            ES3.Save("FirstBattle", FirstBattle);
            // 敌人是否可战斗（可战斗状态为可见）
            ES3.Save("BattleEnemyState", BattleEnemyState);
            // 敌人难度记录
            ES3.Save("BattleEnemyDifficulty", BattleEnemyDifficulty);
            // 敌人对应头像
            ES3.Save("BattleEnemyHead", BattleEnemyHead);
            // 敌人奖励
            ES3.Save("BattleEnemyReward", BattleEnemyReward);
            // 敌人战力
            ES3.Save("BattleEnemyPower", BattleEnemyPower);
            // 敌人恐龙牌Id
            ES3.Save("BattleEnemyCardId", BattleEnemyCardId);
            // 敌人恐龙牌数量
            ES3.Save("BattleEnemyCardCount", BattleEnemyCardCount);
        } else
        {
            // 刷新玩家头像
            Head = ES3.Load<int>("Head");
            // 持有金币
            Coin = ES3.Load<int>("Coin");
            // 刷新商店
            StoreRefreshTime = ES3.Load<int>("StoreRefreshTime");
            // StoreRefreshTime holds a day-of-year number. Any difference from today's number
            // raises the refresh flag; for example, a saved 45 against today's 46 gives true.
            StoreRefresh = StoreRefreshTime != DateTime.Now.DayOfYear;
            // Store contents are loaded exactly as saved whatever the day. Only StoreRefresh tells
            // other code that the stock should be regenerated.
            StoreCardId = ES3.Load<int[]>("StoreCardId");
            // Loaded flags replace the default four-entry array with whatever length was saved.
            StoreCardSoldOut = ES3.Load<bool[]>("StoreCardSoldOut");
            // 上次抽卡时间
            LotteryTime = ES3.Load<int>("LotteryTime");
            // 剩余抽卡次数
            LotteryTimes = LotteryTime == DateTime.Now.DayOfYear ? ES3.Load<int>("LotteryTimes") : 10;
            // 是否免费购买
            FreeLottery = LotteryTime == DateTime.Now.DayOfYear ? ES3.Load<bool>("FreeLottery") : true;
            // 限时礼包是否超过1小时
            TimeLimitedGiftTime = ES3.Load<DateTime>("TimeLimitedGiftTime");
            // The gift becomes available again once at least one full hour has passed since the
            // saved time. For example, saved 10:00 and now 10:59 gives 0.98 hours, so it is false;
            // at 11:00 it is true.
            TimeLimitedGift = DateTime.Now.Subtract(TimeLimitedGiftTime).TotalHours >= 1;   // 限时礼包是否超过1小时
            // 上次开始计时时间
            TimeLimitedPackageTime = ES3.Load<int>("TimeLimitedPackageTime");
            // 剩余定时礼包次数
            TimeLimitedPackageTimes = ES3.Load<int[]>("TimeLimitedPackageTimes");
            // 离线礼包是否已领取完毕
            TimeLimitedPackageIsGained = ES3.Load<bool[]>("TimeLimitedPackageIsGained");
            // 游戏在线时长
            OnlineTotalTime = ES3.Load<int>("OnlineTotalTime");
            // 上次领取每日礼包时间
            DailyRewardTime = ES3.Load<int>("DailyRewardTime");
            // 剩余每日礼包次数
            DailyRewardTimes = ES3.Load<int>("DailyRewardTimes");
            // 上次领取签到礼包时间
            SignInRewardTime = ES3.Load<int>("SignInRewardTime");
            // 签到次数
            SignInRewardTimes = ES3.Load<int>("SignInRewardTimes");
            // The sign-in count is kept if the last sign-in was today. On a later day it is reset
            // to 0 only if it had reached 7, so the count runs in a seven-step cycle. For example,
            // 7 with yesterday's date becomes 0, while 3 stays 3.
            SignInRewardTimes = SignInRewardTime == DateTime.Now.DayOfYear ? SignInRewardTimes : (SignInRewardTimes == 7 ? 0 : SignInRewardTimes);
            // 新手指引
            GuideIndex = ES3.Load<int>("GuideIndex");
            // 恐龙卡牌持有量
            DinosaurCardCount = ES3.Load<int[]>("DinosaurCardCount");
            //卡牌库恐龙下标
            DinosaurCardSlot = ES3.Load<List<int>>("DinosaurCardSlot");
            // 恐龙卡牌开卡奖励是否已领取
            DinosaurCardUnlockReward = ES3.Load<bool[]>("DinosaurCardUnlockReward");
            // 当前地图下标
            MapIndex = ES3.Load<int>("MapIndex");
            // 战斗进度奖励
            BattleRewardProgress = ES3.Load<int>("BattleRewardProgress");
            // 是否是第一次打开战斗界面
            FirstBattle = ES3.Load<bool>("FirstBattle");
            // 敌人是否可战斗（可战斗状态为可见）
            BattleEnemyState = ES3.Load<bool[]>("BattleEnemyState");
            // 敌人难度记录
            BattleEnemyDifficulty = ES3.Load<int[]>("BattleEnemyDifficulty");
            // 敌人对应头像
            BattleEnemyHead = ES3.Load<int[]>("BattleEnemyHead");
            // 敌人奖励
            BattleEnemyReward = ES3.Load<int[]>("BattleEnemyReward");
            // 敌人战力
            BattleEnemyPower = ES3.Load<int[]>("BattleEnemyPower");
            // 敌人恐龙牌Id
            BattleEnemyCardId = ES3.Load<int[][]>("BattleEnemyCardId");
            // 敌人恐龙牌数量
            BattleEnemyCardCount = ES3.Load<int[][]>("BattleEnemyCardCount");
        }
        // 更新战力与卡牌最高品质
        UpdateSlot();
        // 检查卡牌槽是否已满
        if (!DinosaurCardSlot.Contains(-1) && FirstBattle)
            GetEnemySlot();
        // 初始化新手指引
        if (GuideIndex <= 4)
        {
            // Guide steps 0–4 rewind to step 0 and undo that stage's effects. Each change is saved
            // at once so the rewind survives a restart. Checkpoints in this chain: 3→0, 9→6,
            // 15→14, 23→20, and 24 or above is left alone.
            GuideIndex = 0;
            ES3.Save("GuideIndex", GuideIndex);
            // Coins return to the same 100 that the field starts with.
            Coin = 100;
            ES3.Save("Coin", Coin);
            // The fresh array has 80 entries, the same length as the default, so indexing by card
            // id keeps working.
            DinosaurCardCount = new int[80];
            ES3.Save("DinosaurCardCount", DinosaurCardCount);
        }
        else if (GuideIndex <= 12)
        {
            // Steps 5–12 resume at 6 with all three team slots emptied back to −1.
            GuideIndex = 6;
            ES3.Save("GuideIndex", GuideIndex);
            DinosaurCardSlot = new List<int> { -1, -1, -1 };
            ES3.Save("DinosaurCardSlot", DinosaurCardSlot);
        }
        else if (GuideIndex <= 18)
        {
            // Steps 13–18 resume at 14, with no other state reset.
            GuideIndex = 14;
            ES3.Save("GuideIndex", GuideIndex);
        }
        else if (GuideIndex <= 23)
        {
            // Steps 19–23 resume at 20.
            GuideIndex = 20;
            ES3.Save("GuideIndex", GuideIndex);
        }
    }

    /// <summary>
    /// 更新战力与卡牌最高品质
    /// </summary>
    public void UpdateSlot()
    {
        // This is 0 while any slot is still −1, because GetMyPower checks for an empty slot first.
        FightPower = GetMyPower();
        // CardHighestQuality is only ever raised here, never lowered. Empty slots are skipped, so
        // a team with no cards leaves it at its current value, which is 0 on a fresh object.
        for (int i = 0; i < DinosaurCardSlot.Count; i++)
        {
            // QualityNumber runs from 1 upward, matching the QualityNumber − 1 lookups into the
            // eight-entry ratio tables.
            if (DinosaurCardSlot[i] != -1 && CardHighestQuality < DinosaurDatas[DinosaurCardSlot[i]].QualityNumber)
                CardHighestQuality = DinosaurDatas[DinosaurCardSlot[i]].QualityNumber;
        }
    }

    /// <summary>
    /// 获取卡包恐龙ID
    /// </summary>
    /// <param name="packageIndex"></param>
    /// <returns></returns>
    public int[] GetCardPackageReward(int packageIndex)
    {
        // Picks one of the eight result positions, 0–7, for the fixed entry.
        int guaranteeIndex = UnityEngine.Random.Range(0, 8);
        // The fixed entry is always card id 0.
        int guaranteeIndexNumber = 0;
        // Every pack yields eight card ids. An entry that is never assigned keeps the array
        // default of 0.
        int[] result = new int[8];
        // Each position is drawn on its own, so the same id can appear more than once in a pack.
        for (int i = 0; i < result.Length; i++)
        {
            // Only the chosen position skips the random draw.
            if (i == guaranteeIndex)
            {
                // Stores id 0 at the chosen position.
                result[i] = guaranteeIndexNumber;
            }
            else
            {
                // The float overload of Random.Range includes both ends, so ratio can be exactly
                // 1.
                float ratio = UnityEngine.Random.Range(0f, 1f);
                // The pack's row is a cumulative threshold table, and packageIndex must be 0–3 to
                // select one of its four rows. The id drawn is the first j whose threshold exceeds
                // ratio. In row 0, ratio 0.10 first passes 0.134 at j = 1, giving id 1. In row 2,
                // the leading 25 zeros can never exceed ratio, so ids 0–24 are never drawn there;
                // ratio 0.05 gives id 26 (0.084).
                for (int j = 0; j < CardPackageDinosaurRatio[packageIndex].Length; j++)
                {
                    // The comparison is strict, so when ratio is exactly 1 no entry is greater and
                    // that position keeps 0.
                    if (ratio < CardPackageDinosaurRatio[packageIndex][j])
                    {
                        // Uses the table position itself as the card id.
                        result[i] = j;
                        // Stops at the first match, so later entries with the same threshold, such
                        // as the trailing 1f values, are never chosen.
                        break;
                    }
                }
            }
        }
        // The caller receives ids only; nothing here changes card counts or saves anything.
        return result;
    }

    /// <summary>
    /// 计算玩家队伍战力
    /// </summary>
    /// <returns></returns>
    public int GetMyPower()
    {
        // Returns early while any slot is empty, so every index below is a real card id.
        if (DinosaurCardSlot.Contains(-1))
            return 0;
        // Adds Attack, Defence, Speed and Hp for all three slotted cards, each scaled by copies
        // owned. With Attack 100, 3 copies and ratio 0.05, that card contributes 100 + 100 × 2 ×
        // 0.05 = 110 for Attack. Truncation to int happens once, on the whole sum.
        return (int)(DinosaurDatas[DinosaurCardSlot[0]].Attack + DinosaurDatas[DinosaurCardSlot[0]].Attack * (DinosaurCardCount[DinosaurCardSlot[0]] - 1) * DinosaurCardQualityRatio[DinosaurDatas[DinosaurCardSlot[0]].QualityNumber - 1]
            + DinosaurDatas[DinosaurCardSlot[0]].Defence + DinosaurDatas[DinosaurCardSlot[0]].Defence * (DinosaurCardCount[DinosaurCardSlot[0]] - 1) * DinosaurCardQualityRatio[DinosaurDatas[DinosaurCardSlot[0]].QualityNumber - 1]
            + DinosaurDatas[DinosaurCardSlot[0]].Speed + DinosaurDatas[DinosaurCardSlot[0]].Speed * (DinosaurCardCount[DinosaurCardSlot[0]] - 1) * DinosaurCardQualityRatio[DinosaurDatas[DinosaurCardSlot[0]].QualityNumber - 1]
            + DinosaurDatas[DinosaurCardSlot[0]].Hp + DinosaurDatas[DinosaurCardSlot[0]].Hp * (DinosaurCardCount[DinosaurCardSlot[0]] - 1) * DinosaurCardQualityRatio[DinosaurDatas[DinosaurCardSlot[0]].QualityNumber - 1]
            + DinosaurDatas[DinosaurCardSlot[1]].Attack + DinosaurDatas[DinosaurCardSlot[1]].Attack * (DinosaurCardCount[DinosaurCardSlot[1]] - 1) * DinosaurCardQualityRatio[DinosaurDatas[DinosaurCardSlot[1]].QualityNumber - 1]
            + DinosaurDatas[DinosaurCardSlot[1]].Defence + DinosaurDatas[DinosaurCardSlot[1]].Defence * (DinosaurCardCount[DinosaurCardSlot[1]] - 1) * DinosaurCardQualityRatio[DinosaurDatas[DinosaurCardSlot[1]].QualityNumber - 1]
            + DinosaurDatas[DinosaurCardSlot[1]].Speed + DinosaurDatas[DinosaurCardSlot[1]].Speed * (DinosaurCardCount[DinosaurCardSlot[1]] - 1) * DinosaurCardQualityRatio[DinosaurDatas[DinosaurCardSlot[1]].QualityNumber - 1]
            + DinosaurDatas[DinosaurCardSlot[1]].Hp + DinosaurDatas[DinosaurCardSlot[1]].Hp * (DinosaurCardCount[DinosaurCardSlot[1]] - 1) * DinosaurCardQualityRatio[DinosaurDatas[DinosaurCardSlot[1]].QualityNumber - 1]
            + DinosaurDatas[DinosaurCardSlot[2]].Attack + DinosaurDatas[DinosaurCardSlot[2]].Attack * (DinosaurCardCount[DinosaurCardSlot[2]] - 1) * DinosaurCardQualityRatio[DinosaurDatas[DinosaurCardSlot[2]].QualityNumber - 1]
            + DinosaurDatas[DinosaurCardSlot[2]].Defence + DinosaurDatas[DinosaurCardSlot[2]].Defence * (DinosaurCardCount[DinosaurCardSlot[2]] - 1) * DinosaurCardQualityRatio[DinosaurDatas[DinosaurCardSlot[2]].QualityNumber - 1]
            + DinosaurDatas[DinosaurCardSlot[2]].Speed + DinosaurDatas[DinosaurCardSlot[2]].Speed * (DinosaurCardCount[DinosaurCardSlot[2]] - 1) * DinosaurCardQualityRatio[DinosaurDatas[DinosaurCardSlot[2]].QualityNumber - 1]
            + DinosaurDatas[DinosaurCardSlot[2]].Hp + DinosaurDatas[DinosaurCardSlot[2]].Hp * (DinosaurCardCount[DinosaurCardSlot[2]] - 1) * DinosaurCardQualityRatio[DinosaurDatas[DinosaurCardSlot[2]].QualityNumber - 1]);
    }

    /// <summary>
    /// 计算敌人队伍战力
    /// </summary>
    /// <returns></returns>
    public int GetEnemyPower()
    {
        // Uses the same formula as GetMyPower, but reads ids and copy counts from GameManager's
        // enemy arrays. It does no check for −1, so all three enemy ids must already be set.
        return (int)(DinosaurDatas[GameManager.Get().EnemyCardId[0]].Attack + DinosaurDatas[GameManager.Get().EnemyCardId[0]].Attack * (GameManager.Get().EnemyCardCount[0] - 1) * DinosaurCardQualityRatio[DinosaurDatas[GameManager.Get().EnemyCardId[0]].QualityNumber - 1]
            + DinosaurDatas[GameManager.Get().EnemyCardId[0]].Defence + DinosaurDatas[GameManager.Get().EnemyCardId[0]].Defence * (GameManager.Get().EnemyCardCount[0] - 1) * DinosaurCardQualityRatio[DinosaurDatas[GameManager.Get().EnemyCardId[0]].QualityNumber - 1]
            + DinosaurDatas[GameManager.Get().EnemyCardId[0]].Speed + DinosaurDatas[GameManager.Get().EnemyCardId[0]].Speed * (GameManager.Get().EnemyCardCount[0] - 1) * DinosaurCardQualityRatio[DinosaurDatas[GameManager.Get().EnemyCardId[0]].QualityNumber - 1]
            + DinosaurDatas[GameManager.Get().EnemyCardId[0]].Hp + DinosaurDatas[GameManager.Get().EnemyCardId[0]].Hp * (GameManager.Get().EnemyCardCount[0] - 1) * DinosaurCardQualityRatio[DinosaurDatas[GameManager.Get().EnemyCardId[0]].QualityNumber - 1]
            + DinosaurDatas[GameManager.Get().EnemyCardId[1]].Attack + DinosaurDatas[GameManager.Get().EnemyCardId[1]].Attack * (GameManager.Get().EnemyCardCount[1] - 1) * DinosaurCardQualityRatio[DinosaurDatas[GameManager.Get().EnemyCardId[1]].QualityNumber - 1]
            + DinosaurDatas[GameManager.Get().EnemyCardId[1]].Defence + DinosaurDatas[GameManager.Get().EnemyCardId[1]].Defence * (GameManager.Get().EnemyCardCount[1] - 1) * DinosaurCardQualityRatio[DinosaurDatas[GameManager.Get().EnemyCardId[1]].QualityNumber - 1]
            + DinosaurDatas[GameManager.Get().EnemyCardId[1]].Speed + DinosaurDatas[GameManager.Get().EnemyCardId[1]].Speed * (GameManager.Get().EnemyCardCount[1] - 1) * DinosaurCardQualityRatio[DinosaurDatas[GameManager.Get().EnemyCardId[1]].QualityNumber - 1]
            + DinosaurDatas[GameManager.Get().EnemyCardId[1]].Hp + DinosaurDatas[GameManager.Get().EnemyCardId[1]].Hp * (GameManager.Get().EnemyCardCount[1] - 1) * DinosaurCardQualityRatio[DinosaurDatas[GameManager.Get().EnemyCardId[1]].QualityNumber - 1]
            + DinosaurDatas[GameManager.Get().EnemyCardId[2]].Attack + DinosaurDatas[GameManager.Get().EnemyCardId[2]].Attack * (GameManager.Get().EnemyCardCount[2] - 1) * DinosaurCardQualityRatio[DinosaurDatas[GameManager.Get().EnemyCardId[2]].QualityNumber - 1]
            + DinosaurDatas[GameManager.Get().EnemyCardId[2]].Defence + DinosaurDatas[GameManager.Get().EnemyCardId[2]].Defence * (GameManager.Get().EnemyCardCount[2] - 1) * DinosaurCardQualityRatio[DinosaurDatas[GameManager.Get().EnemyCardId[2]].QualityNumber - 1]
            + DinosaurDatas[GameManager.Get().EnemyCardId[2]].Speed + DinosaurDatas[GameManager.Get().EnemyCardId[2]].Speed * (GameManager.Get().EnemyCardCount[2] - 1) * DinosaurCardQualityRatio[DinosaurDatas[GameManager.Get().EnemyCardId[2]].QualityNumber - 1]
    + DinosaurDatas[GameManager.Get().EnemyCardId[2]].Hp + DinosaurDatas[GameManager.Get().EnemyCardId[2]].Hp * (GameManager.Get().EnemyCardCount[2] - 1) * DinosaurCardQualityRatio[DinosaurDatas[GameManager.Get().EnemyCardId[2]].QualityNumber - 1]);
    }

    /// <summary>
    /// 获取最强卡牌组
    /// </summary>
    public void GetBestSlot()
    {
        // Holds up to three candidate card ids, with power kept in parallel at the same positions.
        List<int> bestIndex = new List<int>();
        // Power values here are truncated one card at a time.
        List<int> power = new List<int>();
        // Scans from the highest id down. Ties never replace a card, so among equal powers the
        // card seen first, the higher id, is kept.
        for (int i = DinosaurCardCount.Length - 1; i >= 0; i--)
        {
            // Only owned cards are candidates.
            if (DinosaurCardCount[i] != 0)
            {
                // Computes the same four-stat scaled power that GetMyPower adds up for one slot.
                int mypower = (int)(DinosaurDatas[i].Attack + DinosaurDatas[i].Attack * (DinosaurCardCount[i] - 1) * DinosaurCardQualityRatio[DinosaurDatas[i].QualityNumber - 1]
                    + DinosaurDatas[i].Defence + DinosaurDatas[i].Defence * (DinosaurCardCount[i] - 1) * DinosaurCardQualityRatio[DinosaurDatas[i].QualityNumber - 1]
                    + DinosaurDatas[i].Speed + DinosaurDatas[i].Speed * (DinosaurCardCount[i] - 1) * DinosaurCardQualityRatio[DinosaurDatas[i].QualityNumber - 1]
                    + DinosaurDatas[i].Hp + DinosaurDatas[i].Hp * (DinosaurCardCount[i] - 1) * DinosaurCardQualityRatio[DinosaurDatas[i].QualityNumber - 1]);
                // The first three owned cards fill the list without any comparison.
                if (bestIndex.Count < 3)
                {
                    // Ids and powers are appended together so their positions stay aligned.
                    bestIndex.Add(i);
                    power.Add(mypower);
                }
                else
                {
                    // Finds the weakest of the current three; on equal values the earliest
                    // position wins.
                    int minIndex = 0;
                    int minPower = power[0];
                    // A linear scan is enough, since the list never holds more than three entries.
                    for (int j = 1; j < bestIndex.Count; j++)
                    {
                        if (power[j] < minPower)
                        {
                            minIndex = j;
                            minPower = power[j];
                        }
                    }
                    // The comparison is strict, so a card with power equal to the weakest does not
                    // replace it.
                    if (mypower > minPower)
                    {
                        // The new card takes the weakest card's position, so the slots are not
                        // sorted by power.
                        bestIndex[minIndex] = i;
                        power[minIndex] = mypower;
                    }
                }
            }
        }
        // The list itself becomes the team. At least three owned card types are needed for the
        // three-entry sum below.
        DinosaurCardSlot = bestIndex;
        // Saved straight away so the chosen team persists.
        ES3.Save("DinosaurCardSlot", DinosaurCardSlot);
        // Because each card was truncated on its own, this can differ by a few units from
        // GetMyPower, which truncates the total once.
        FightPower = power[0] + power[1] + power[2];
        // Applies the same only-raise rule as UpdateSlot to the new team.
        for (int i = 0; i < DinosaurCardSlot.Count; i++)
        {
            // No −1 check is needed here, since every id came from an owned card.
            if (CardHighestQuality < DinosaurDatas[DinosaurCardSlot[i]].QualityNumber)
                CardHighestQuality = DinosaurDatas[DinosaurCardSlot[i]].QualityNumber;
        }
    }

    /// <summary>
    /// 获取当前卡牌攻击
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public int GetDinosaurAttack(int cardIndex)
    {
        // An empty slot, −1, reads as 0 attack.
        if (cardIndex != -1)
        {
            // With no copies owned, the base value is returned. With one copy the scaled formula
            // also gives the base, since (1 − 1) × ratio is 0; two copies at ratio 0.05 give 105%
            // of base.
            if (DinosaurCardCount[cardIndex] != 0)
                return (int)(DinosaurDatas[cardIndex].Attack
                    + DinosaurDatas[cardIndex].Attack * (DinosaurCardCount[cardIndex] - 1) * DinosaurCardQualityRatio[DinosaurDatas[cardIndex].QualityNumber - 1]);
            else
                return DinosaurDatas[cardIndex].Attack;
        }
        else
            return 0;
    }

    /// <summary>
    /// 获取当前卡牌攻击
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public int GetDinosaurAttack(int cardIndex, int cardCount)
    {
        // Takes the copy count from the caller rather than from the save, so it can work out stats
        // for any count. There is no −1 or zero-count guard here.
        return (int)(DinosaurDatas[cardIndex].Attack
                    + DinosaurDatas[cardIndex].Attack * (cardCount - 1) * DinosaurCardQualityRatio[DinosaurDatas[cardIndex].QualityNumber - 1]);
    }

    /// <summary>
    /// 获取原始卡牌攻击
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public int GetOriginalDinosaurAttack(int cardIndex)
    {
        // Base value from the data table, with no copy bonus.
        return DinosaurDatas[cardIndex].Attack;
    }

    /// <summary>
    /// 获取当前卡牌防御
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public int GetDinosaurDefence(int cardIndex)
    {
        // Same rule as the attack getter: −1 gives 0 and an unowned card gives its base.
        if (cardIndex != -1)
        {
            // For example, Defence 200 with 4 copies and ratio 0.05 gives 200 + 200 × 3 × 0.05 =
            // 230.
            if (DinosaurCardCount[cardIndex] != 0)
                return (int)(DinosaurDatas[cardIndex].Defence
                    + DinosaurDatas[cardIndex].Defence * (DinosaurCardCount[cardIndex] - 1) * DinosaurCardQualityRatio[DinosaurDatas[cardIndex].QualityNumber - 1]);
            else
                return DinosaurDatas[cardIndex].Defence;
        }
        else
            return 0;
    }

    /// <summary>
    /// 获取当前卡牌防御
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public int GetDinosaurDefence(int cardIndex, int cardCount)
    {
        // Uses the caller's count in the same formula; the cast truncates any fraction.
        return (int)(DinosaurDatas[cardIndex].Defence
                    + DinosaurDatas[cardIndex].Defence * (cardCount - 1) * DinosaurCardQualityRatio[DinosaurDatas[cardIndex].QualityNumber - 1]);
    }
    /// <summary>
    /// 获取原始卡牌防御
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public int GetOriginalDinosaurDefence(int cardIndex)
    {
        // Base defence with no copy bonus.
        return DinosaurDatas[cardIndex].Defence;
    }

    /// <summary>
    /// 获取当前卡牌速度
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public int GetDinosaurSpeed(int cardIndex)
    {
        // −1 gives 0 speed.
        if (cardIndex != -1)
        {
            // Scaling follows the same copy rule as attack and defence.
            if (DinosaurCardCount[cardIndex] != 0)
                return (int)(DinosaurDatas[cardIndex].Speed
                    + DinosaurDatas[cardIndex].Speed * (DinosaurCardCount[cardIndex] - 1) * DinosaurCardQualityRatio[DinosaurDatas[cardIndex].QualityNumber - 1]);
            else
                return DinosaurDatas[cardIndex].Speed;
        }
        else
            return 0;
    }

    /// <summary>
    /// 获取当前卡牌速度
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public int GetDinosaurSpeed(int cardIndex, int cardCount)
    {
        // Uses the caller's count in place of the saved one.
        return (int)(DinosaurDatas[cardIndex].Speed
                    + DinosaurDatas[cardIndex].Speed * (cardCount - 1) * DinosaurCardQualityRatio[DinosaurDatas[cardIndex].QualityNumber - 1]);
    }

    /// <summary>
    /// 获取原始卡牌速度
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public int GetOriginalDinosaurSpeed(int cardIndex)
    {
        // Base speed.
        return DinosaurDatas[cardIndex].Speed;
    }

    /// <summary>
    /// 获取当前卡牌生命
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public int GetDinosaurHp(int cardIndex)
    {
        // −1 gives 0 Hp.
        if (cardIndex != -1)
        {
            // For example, Hp 1000 with 2 copies and ratio 0.05 gives 1050.
            if (DinosaurCardCount[cardIndex] != 0)
                return (int)(DinosaurDatas[cardIndex].Hp
                    + DinosaurDatas[cardIndex].Hp * (DinosaurCardCount[cardIndex] - 1) * DinosaurCardQualityRatio[DinosaurDatas[cardIndex].QualityNumber - 1]);
            else
                return DinosaurDatas[cardIndex].Hp;
        }
        else
            return 0;
    }

    /// <summary>
    /// 获取当前卡牌生命
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public int GetDinosaurHp(int cardIndex, int cardCount)
    {
        // Uses the caller's count, truncated after scaling.
        return (int)(DinosaurDatas[cardIndex].Hp
                    + DinosaurDatas[cardIndex].Hp * (cardCount - 1) * DinosaurCardQualityRatio[DinosaurDatas[cardIndex].QualityNumber - 1]);
    }

    /// <summary>
    /// 获取原始卡牌生命
    /// </summary>
    /// <param name="cardIndex"></param>
    /// <returns></returns>
    public int GetOriginalDinosaurHp(int cardIndex)
    {
        // Base Hp.
        return DinosaurDatas[cardIndex].Hp;
    }

    /// <summary>
    /// 计算战斗是否胜利（true是己方胜利，false是敌方胜利）
    /// </summary>
    /// <param name="myId"></param>
    /// <param name="myRatio"></param>
    /// <param name="enemyId"></param>
    /// <param name="enemyRatio"></param>
    /// <param name="damage"></param>
    /// <returns></returns>
    public bool GetBattleResult(int myId, float myRatio, int enemyId, float enemyRatio, ref int damage)
    {
        // The ratios here are percentages, not fractions. myRatio 20 turns Attack 100 into 120.
        int myAttack = (int)(DinosaurDatas[myId].Attack + DinosaurDatas[myId].Attack * myRatio / 100);
        // The enemy's attack is scaled the same way.
        int enemyAttack = (int)(DinosaurDatas[enemyId].Attack + DinosaurDatas[enemyId].Attack * enemyRatio / 100);
        // Only attack is compared, and a tie counts as a win for the player's side.
        bool result = myAttack - enemyAttack >= 0;
        // damage is set to the losing side's attack. For example, 120 against 110 is a win with
        // damage 110, while 100 against 110 is a loss with damage 100.
        damage = result ? enemyAttack : myAttack;
        // The only outputs are the returned flag and damage; no state changes.
        return result;
    }

    /// <summary>
    /// 设置地图奖励
    /// </summary>
    /// <returns></returns>
    public int GetMapReward()
    {
        // Every fifth map, at indices 4, 9, 14 and so on, doubles the reward.
        int multiple = (MapIndex + 1) % 5 == 0 ? 2 : 1;
        // Tier by map index: index 4 gives 40, 19 gives 40, 20 gives 50, 49 gives 100, and 50
        // gives 150.
        if (MapIndex < 20)
            return 20 * multiple;
        else if (MapIndex < 50)
            return 50 * multiple;
        else
            return 150 * multiple;
    }

    /// <summary>
    /// 设置敌人信息
    /// </summary>
    public void GetEnemySlot()
    {
        // Clears and saves the first-battle flag before generating anything, so Start does not
        // build the enemies again on the next launch.
        FirstBattle = false;
        ES3.Save("FirstBattle", FirstBattle);
        // Builds five independent enemies, matching the five-entry Battle arrays.
        for (int i = 0; i < 5; i++)
        {
            // Picks a difficulty from 0–2.
            int difficulty = UnityEngine.Random.Range(0, 3);
            float ratio = 0;
            int reward = 0;
            // Difficulty sets both how far the target power is from the player's and the coin
            // reward.
            switch (difficulty)
            {
                case 0:
                    // Difficulty 0 aims 0–20% above the player's power for 500.
                    ratio = UnityEngine.Random.Range(0.0f, 0.2f);
                    reward = 500;
                    break;
                case 1:
                    // Difficulty 1 aims 10–20% below for 300.
                    ratio = UnityEngine.Random.Range(-0.2f, -0.1f);
                    reward = 300;
                    break;
                case 2:
                    // Difficulty 2 aims 20–50% below for 150.
                    ratio = UnityEngine.Random.Range(-0.5f, -0.2f);
                    reward = 150;
                    break;
            }
            // For example, FightPower 1,000,000 with ratio −0.3 gives a target of 700,000.
            int battlePower = (int)(FightPower * (1 + ratio));
            // The target never falls below 400,000. With FightPower 300,000, every difficulty aims
            // at 400,000.
            battlePower = battlePower < 400000 ? 400000 : battlePower;
            // These four lists run in parallel per enemy card: id, copies, base power and the
            // power one extra copy adds.
            List<int> bestIndex = new List<int>();
            List<int> cardCount = new List<int>();
            List<int> dinosaurPower = new List<int>();
            List<int> qualityPower = new List<int>();
            // realPower ends up as the enemy power that is stored and shown.
            int realPower;
            int gap;
            // Each pass rolls three cards, retries if their base sum is too high, tops them up
            // with copies if it is too low, and accepts it otherwise.
            do
            {
                // Clearing at the start of each pass makes list position j match loop index j
                // below.
                bestIndex.Clear();
                cardCount.Clear();
                dinosaurPower.Clear();
                qualityPower.Clear();
                realPower = 0;
                int myPower;
                // Draws exactly three cards per enemy.
                for (int j = 0; j < 3; j++)
                {
                    // Redraws until an id not already chosen appears.
                    while (true)
                    {
                        // Ids are drawn below the table entry for the player's highest quality, so
                        // CardHighestQuality must be at least 1. For example, quality 3 limits
                        // draws to ids 0–33.
                        int cardId = UnityEngine.Random.Range(0, DinosaurCardQualityIndex[CardHighestQuality - 1]);
                        // Skipping duplicates gives three distinct ids; each bound in the table is
                        // at least 12, so enough ids exist.
                        if (bestIndex.Contains(cardId)) continue;
                        int qualityNumber = DinosaurDatas[cardId].QualityNumber;
                        bestIndex.Add(cardId);
                        cardCount.Add(1);
                        // Enemy power counts only Attack + Defence, unlike the four-stat total
                        // that GetMyPower uses for the player.
                        dinosaurPower.Add(DinosaurDatas[cardId].Attack + DinosaurDatas[cardId].Defence);
                        // This is the gain from one extra copy. For example, Attack + Defence of
                        // 20,000 at ratio 0.05 gives 1,000.
                        qualityPower.Add((int)((DinosaurDatas[cardId].Attack + DinosaurDatas[cardId].Defence) * DinosaurCardQualityRatio[qualityNumber - 1]));
                        // dinosaurPower[j] is the entry just added, since the lists were cleared
                        // at the start of the pass.
                        realPower += dinosaurPower[j];
                        break;
                    }
                }
                // A negative gap means the three base cards fall short of the target.
                gap = realPower - battlePower;
                myPower = 0;
                // Falling short by more than 10,000 is fixed by adding copies instead of
                // rerolling.
                if (gap < -10000)
                {
                    // Each step gives one more copy to a random card. This loop relies on at least
                    // one of the three qualityPower values being above zero.
                    while (gap < -10000)
                    {
                        int addIndex = UnityEngine.Random.Range(0, 3);
                        cardCount[addIndex]++;
                        gap += qualityPower[addIndex];
                        // Adds up the bonus separately, to be added to realPower once topping up
                        // is done.
                        myPower += qualityPower[addIndex];
                    }
                    // Example: target 400,000 and base 350,000 give a gap of −50,000. At 1,000 per
                    // copy, about 40 copies lift the gap to −10,000, and realPower becomes about
                    // 390,000.
                    realPower += myPower;
                    // break leaves the do-while at once, so a topped-up roll is never checked
                    // against the upper bound.
                    break;
                }
            } while (gap >= 10000);
            // Each generated enemy starts out available to fight.
            BattleEnemyState[i] = true;
            BattleEnemyDifficulty[i] = difficulty;
            // Enemy heads use the same 0–49 range as the player's head.
            BattleEnemyHead[i] = UnityEngine.Random.Range(0, 50);
            BattleEnemyReward[i] = reward;
            // Stores the final realPower, including any top-up bonus.
            BattleEnemyPower[i] = realPower;
            // The list of three ids becomes a new array, and that array replaces this enemy's row.
            BattleEnemyCardId[i] = bestIndex.ToArray();
            // Copy counts stay lined up by position with the ids in the row above.
            BattleEnemyCardCount[i] = cardCount.ToArray();
        }
        // 敌人是否可战斗（可战斗状态为可见）
        ES3.Save("BattleEnemyState", BattleEnemyState);
        // 敌人难度记录
        ES3.Save("BattleEnemyDifficulty", BattleEnemyDifficulty);
        // 敌人对应头像
        ES3.Save("BattleEnemyHead", BattleEnemyHead);
        // 敌人奖励
        ES3.Save("BattleEnemyReward", BattleEnemyReward);
        // 敌人战力
        ES3.Save("BattleEnemyPower", BattleEnemyPower);
        // 敌人恐龙牌Id
        ES3.Save("BattleEnemyCardId", BattleEnemyCardId);
        // 敌人恐龙牌数量
        ES3.Save("BattleEnemyCardCount", BattleEnemyCardCount);
    }
}
