/*
 * Instantiates effect prefabs on top of the UI root and destroys each one after fxLifeTime
 * seconds. Tip effects also get their child text set from a fixed TipsType table.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 特效管理器：在 UI 根节点下生成特效，一段时间后销毁
/// </summary>
public class FxManager : Singleton<FxManager>
{
    /// <summary>
    /// 特效存在时长（秒）
    /// </summary>
    private float fxLifeTime = 1.5f;

    public void SpawnFx(GameObject fx)
    {
        Spawn(fx);
    }

    public void SpawnFx(GameObject fx, TipsType type)
    {
        GameObject go = Spawn(fx);
        if (go == null)
            return;
        // The text is set only when the effect has a direct child named text with a Text
        // component; otherwise the effect shows unchanged.
        Transform text = go.transform.Find("text");
        if (text != null && text.GetComponent<Text>() != null)
        {
            text.GetComponent<Text>().text = GetTipsText(type);
        }
    }

    private GameObject Spawn(GameObject fx)
    {
        if (fx == null)
        {
            Debug.LogError("FxManager: fx is null");
            return null;
        }
        GameObject go = Object.Instantiate(fx, UIManager.Get().Root);
        // As the last sibling, the effect draws above every open view.
        go.transform.SetAsLastSibling();
        Object.Destroy(go, fxLifeTime);
        return go;
    }

    private string GetTipsText(TipsType type)
    {
        switch (type)
        {
            case TipsType.TipsType_DiamondIsNotEnough:
                return "钻石不足";
            case TipsType.TipsType_PurchaseSuccess:
                return "购买成功";
            case TipsType.TipsType_TodayIsNotSignInDay:
                return "今日不是签到日";
            case TipsType.TipsType_BestSlot:
                return "已为最佳槽位";
            // Unlisted tip types show an empty string.
            default:
                return "";
        }
    }
}
