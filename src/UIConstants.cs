using UnityEngine;

/// <summary>
/// UI 常量
/// </summary>
public static class UIConstants
{
    /// <summary>
    /// 属性高于当前卡牌
    /// </summary>
    public static readonly Color Color_Power_Greater = new Color(0.2f, 0.85f, 0.2f, 1f);
    /// <summary>
    /// 属性低于当前卡牌
    /// </summary>
    public static readonly Color Color_Power_Lower = new Color(0.9f, 0.2f, 0.2f, 1f);
    /// <summary>
    /// 已通过的关卡
    /// </summary>
    public static readonly Color Color_Map_Pass = new Color(1f, 1f, 1f, 1f);
    /// <summary>
    /// 当前关卡
    /// </summary>
    public static readonly Color Color_Map_Current = new Color(1f, 0.85f, 0.2f, 1f);
    /// <summary>
    /// 未解锁的关卡
    /// </summary>
    public static readonly Color Color_Map_Lock = new Color(0.5f, 0.5f, 0.5f, 1f);
}
