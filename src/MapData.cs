/// <summary>
/// 地图关卡数据
/// </summary>
[System.Serializable]
public class MapData
{
    /// <summary>
    /// 关卡名称
    /// </summary>
    public string Name;
    /// <summary>
    /// 通关奖励恐龙卡牌ID（从1开始，0为无奖励）
    /// </summary>
    public int RewardCardId;
    /// <summary>
    /// 敌人恐龙牌下标
    /// </summary>
    public int[] CardId;
    /// <summary>
    /// 敌人恐龙牌数量
    /// </summary>
    public int[] CardCount;
}
