/*
 * Forwards the guide notification to the preparation panel. It uses the same lazy cast and the
 * same showing and active check as the other view actions.
 */
using System.Collections.Generic;
using UnityEngine;
public class PrepareViewAction : BaseViewAction
{
    //  当前对应的View层
    PrepareView prepareView;

    //  响应UIEvent列表
    public override List<UIEvent> RegisterNotifications()
    {
        var  interests = new List<UIEvent>();
        
        interests.Add(UIEvent.OnGuideNotifycation);
        
        return interests;
    }

    //  广播响应函数
    public override void HandleNotification(NotificationData data)
    {
        //  拿到视图对象
        if (prepareView == null)
        {
            prepareView = (PrepareView)ViewComponent;
        }

        // A view that has not been cast yet, or whose ViewComponent is null, makes this return
        // without doing anything.
        if (prepareView == null || !prepareView.isShowing || !prepareView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            case UIEvent.OnGuideNotifycation:
                prepareView.OnGuideNotifycation();
                break;
        }
    }
}
