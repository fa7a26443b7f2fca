/*
 * Defines an asset that collects shared UI resources: a grey material, sprites for cards, heads,
 * sign-in, rewards, difficulty and packages, and three effect GameObjects. It is created from the
 * Assets menu entry "UIData" with the default file name data_ui and filled in the Inspector.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "data_ui", menuName = "UIData")]
public class UIData : ScriptableObject
{
    /// <summary>
    /// Each Header gives the Inspector label for the field below it.
    /// </summary>
    [Header("UI灰色材质")]
    public Material Mat_UI_DisableState;

    [Header("卡背")]
    public Sprite UI_CardBack;

    /// <summary>
    /// The array fields are filled in the Inspector, and their length is whatever was set on the
    /// asset.
    /// </summary>
    [Header("头像")]
    public Sprite[] UI_Head;

    [Header("签到领取")]
    public Sprite UI_SignIn_Text_Gain;

    [Header("签到广告领取")]
    public Sprite UI_SignIn_Text_Gain_Ad;

    [Header("签到已领取")]
    public Sprite UI_SignIn_Text_Gained;

    [Header("卡牌槽位")]
    public Sprite[] UI_Card_Slot;

    [Header("技能名称")]
    public Sprite[] UI_SkillName;

    [Header("5倍奖励")]
    public Sprite UI_Reward_5Times;

    [Header("10倍奖励")]
    public Sprite UI_Reward_10Times;

    [Header("对战对手难度")]
    public Sprite[] UI_Battle_Diffculty;

    [Header("卡包背景")]
    public Sprite[] UI_Package_Bg;

    [Header("卡包碎片")]
    public Sprite[] UI_Package_Piece;

    [Header("去看看")]
    public Sprite UI_Ad_Bg_01;

    [Header("查看广告")]
    public Sprite UI_Ad_Bg_02;

    /// <summary>
    /// Unlike the sprite fields above, these three fields reference GameObject assets.
    /// </summary>
    [Header("UITips")]
    public GameObject Fx_Tips;

    [Header("Reward")]
    public GameObject Fx_Reward;

    [Header("Tap")]
    public GameObject Fx_Tap;
}
