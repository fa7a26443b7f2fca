using UnityEngine;

/// <summary>
/// 游戏管理器：启动流程和本局对手数据
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
    /// <summary>
    /// 当前游戏模式
    /// </summary>
    public GameMode GameMode;
    /// <summary>
    /// 对战敌人下标
    /// </summary>
    public int EnemyIndex;
    /// <summary>
    /// 敌人奖励
    /// </summary>
    public int EnemyReward;
    /// <summary>
    /// 敌人战力
    /// </summary>
    public int EnemyPower;
    /// <summary>
    /// 敌人恐龙牌下标
    /// </summary>
    public int[] EnemyCardId;
    /// <summary>
    /// 敌人恐龙牌数量
    /// </summary>
    public int[] EnemyCardCount;
    /// <summary>
    /// 是否正在新手指引
    /// </summary>
    public bool IsGuiding;

    private void Start()
    {
        DataManager.Get().Start();
        UIManager.Get().CreateView(UI_Type_Enum.E_Loading);
        LoadingManager.Get().LoadNextScene(Scenes.Loading);
    }

    private void OnApplicationQuit()
    {
        // 累计在线时长
        DataManager.Get().OnlineTotalTime += (int)Time.realtimeSinceStartup;
        ES3.Save("OnlineTotalTime", DataManager.Get().OnlineTotalTime);
    }
}
