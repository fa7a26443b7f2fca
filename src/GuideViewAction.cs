/*
 * Drives the guide panel from three broadcast events: a guide notification, a request to show, and
 * a request to close. Each event becomes one call on the cached view, after the same showing and
 * active check the other panels use.
 */
using System.Collections.Generic;
using UnityEngine;
public class GuideViewAction : BaseViewAction
{
    //  当前对应的View层
    GuideView guideView;

    //  响应UIEvent列表
    public override List<UIEvent> RegisterNotifications()
    {
        var  interests = new List<UIEvent>();
        
        interests.Add(UIEvent.OnGuideNotifycation);
        interests.Add(UIEvent.ShowGuide);
        interests.Add(UIEvent.CloseGuide);
        
        return interests;
    }

    //  广播响应函数
    public override void HandleNotification(NotificationData data)
    {
        //  拿到视图对象
        if (guideView == null)
        {
            guideView = (GuideView)ViewComponent;
        }

        // This check runs before the switch, so ShowGuide and CloseGuide are handled only while
        // the panel already passes it.
        if (guideView == null || !guideView.isShowing || !guideView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            case UIEvent.OnGuideNotifycation:
                guideView.OnGuideNotifycation();
                break;
            case UIEvent.ShowGuide:
                guideView.ShowView();
                break;
            // CloseGuide hides the panel through HideView, unlike the other close events, which
            // call Destroy.
            case UIEvent.CloseGuide:
                guideView.HideView();
                break;
        }
    }
}
