using UnityEngine;

/// <summary>
/// 恐龙卡牌数据
/// </summary>
[System.Serializable]
public class DinosaurData
{
    /// <summary>
    /// 名称
    /// </summary>
    public string Name;
    /// <summary>
    /// 品质名称
    /// </summary>
    public string Quality;
    /// <summary>
    /// 品质等级（1-8）
    /// </summary>
    public int QualityNumber;
    /// <summary>
    /// 攻击
    /// </summary>
    public int Attack;
    /// <summary>
    /// 防御
    /// </summary>
    public int Defence;
    /// <summary>
    /// 速度
    /// </summary>
    public int Speed;
    /// <summary>
    /// 生命
    /// </summary>
    public int Hp;
    /// <summary>
    /// 技能动画类型
    /// </summary>
    public int SkillType;
    /// <summary>
    /// 技能名称图片下标
    /// </summary>
    public int[] SkillImage;
    /// <summary>
    /// 卡面
    /// </summary>
    public Sprite Card;
}
