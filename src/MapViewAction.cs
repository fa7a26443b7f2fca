/*
 * Handles the map panel's two events: a guide notification goes to the view, and the shared
 * CloseView destroys the panel. Both pass the same showing and active check first.
 */
using System.Collections.Generic;
using UnityEngine;
public class MapViewAction : BaseViewAction
{
    //  当前对应的View层
    MapView mapView;

    //  响应UIEvent列表
    public override List<UIEvent> RegisterNotifications()
    {
        var  interests = new List<UIEvent>();
        
        interests.Add(UIEvent.OnGuideNotifycation);
        interests.Add(UIEvent.CloseView);
        
        return interests;
    }

    //  广播响应函数
    public override void HandleNotification(NotificationData data)
    {
        //  拿到视图对象
        if (mapView == null)
        {
            mapView = (MapView)ViewComponent;
        }

        if (mapView == null || !mapView.isShowing || !mapView.gameObject.activeInHierarchy)
        {
            return;
        }

        // The case order does not matter, because each event name leads to exactly one view call.
        switch (data.Name)
        {
            case UIEvent.CloseView:
                mapView.Destroy(true, true);
                break;
            case UIEvent.OnGuideNotifycation:
                mapView.OnGuideNotifycation();
                break;
        }
    }
}
