/*
 * Map screen that fills its scroll content with MapItemView stage items the first time it is
 * shown. Closing caches the view, so later openings reuse the same items and call UpdateUI on them
 * only when DataManager's RefreshMapView flag is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 地图界面: 150 stage items under the scroll content, built on the first open of this view.
/// </summary>
public class MapView : BaseView
{
    private Transform content;
    private Button closebtn;

    private List<MapItemView> items = new List<MapItemView>();

    private void Awake()
    {
        content = GetChild("root/scrollview/viewport/content", false).transform;
        closebtn = this.GetChildComponent<Button>("root/closebtn", false);
        closebtn.onClick.AddListener(() =>
        {
            // Closing caches the view rather than destroying it, then asks other views to refresh
            // red points.
            Destroy(true);
            UINotify.Get().SendNotification(UIEvent.UpdateRedPoint);
        });
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(typeof(MapViewAction).Name);
    }

    protected override void OnInit()
    {
        if (items.Count == 0)
        {
            for (int i = 0; i < 150; i++)
            {
                MapItemView item = UIManager.Get().CreateView<MapItemView>(UI_Type_Enum.E_MapItem);
                item.transform.AddChild_ClearAll(content);
                item.InitUI(i);
                items.Add(item);
            }
        }
        else if (DataManager.Get().RefreshMapView)
        {
            // The flag is cleared before refreshing, so one request causes one refresh.
            DataManager.Get().RefreshMapView = false;
            for (int i = 0; i < items.Count; i++)
            {
                items[i].UpdateUI();
            }
        }
    }

    /// <summary>
    /// Guide step 15 selects the current stage.
    /// </summary>
    public void OnGuideNotifycation()
    {
        switch (DataManager.Get().GuideIndex)
        {
            case 15:
                // MapIndex is used directly as an index into items, so it must lie within 0 to
                // 149.
                items[DataManager.Get().MapIndex].Select();
                break;
        }
    }
}
