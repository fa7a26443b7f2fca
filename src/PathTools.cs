/*
 * Maps each UI type to the Resources-relative path of its prefab. Every path sits under the "UI/"
 * folder and follows the prefab_ui_ naming, so the result can go directly to a Resources load by
 * whatever code opens the panel.
 */
using UnityEngine;

//  面板路径工具类
public class PathTools
{
    /// <summary>
    /// The switch is the only mapping, so adding a value to UI_Type_Enum also needs a case here to
    /// get a path.
    /// </summary>
    public static string GetPathByUIType(UI_Type_Enum uiType)
    {
        // Starts empty, so an enum value with no case returns this unchanged instead of throwing.
        string _path = "";
        switch (uiType)
        {
            case UI_Type_Enum.E_Menu:
                _path = "UI/prefab_ui_menupanel";
                break;
            case UI_Type_Enum.E_Store:
                _path = "UI/prefab_ui_storepanel";
                break;
            case UI_Type_Enum.E_CardPackage:
                _path = "UI/prefab_ui_cardpackagepanel";
                break;
            case UI_Type_Enum.E_Lottery:
                _path = "UI/prefab_ui_lotterypanel";
                break;
            case UI_Type_Enum.E_TimeLimitedGift:
                _path = "UI/prefab_ui_timelimitedgiftpanel";
                break;
            case UI_Type_Enum.E_TimeLimitedPackage:
                _path = "UI/prefab_ui_timelimitedpackagepanel";
                break;
            case UI_Type_Enum.E_DailyReward:
                _path = "UI/prefab_ui_dailyrewardpanel";
                break;
            case UI_Type_Enum.E_SignIn:
                _path = "UI/prefab_ui_signinpanel";
                break;
            case UI_Type_Enum.E_OpenPackage:
                _path = "UI/prefab_ui_openpackagepanel";
                break;
            case UI_Type_Enum.E_Map:
                _path = "UI/prefab_ui_mappanel";
                break;
            // Item prefabs drop the "panel" suffix: E_MapItem gives "UI/prefab_ui_map" and
            // E_CardItem gives "UI/prefab_ui_card", which tells reusable entries apart from full
            // panels.
            case UI_Type_Enum.E_MapItem:
                _path = "UI/prefab_ui_map";
                break;
            case UI_Type_Enum.E_Prepare:
                _path = "UI/prefab_ui_preparepanel";
                break;
            case UI_Type_Enum.E_CardItem:
                _path = "UI/prefab_ui_card";
                break;
            case UI_Type_Enum.E_Game:
                _path = "UI/prefab_ui_gamepanel";
                break;
            case UI_Type_Enum.E_CardInventory:
                _path = "UI/prefab_ui_cardinventorypanel";
                break;
            case UI_Type_Enum.E_Battle:
                _path = "UI/prefab_ui_battlepanel";
                break;
            case UI_Type_Enum.E_Guide:
                _path = "UI/prefab_ui_guidepanel";
                break;
            case UI_Type_Enum.E_Loading:
                _path = "UI/prefab_ui_loadingpanel";
                break;
        }
        // A single return after the switch means every case must break and assign _path, not
        // return early.
        return _path;
    }
}
