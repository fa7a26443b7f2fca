/*
 * Lets the battle panel react to broadcast UI events: it subscribes only to the guide notification
 * and passes it to the view, but only while that view exists, is marked as showing and is active
 * in the hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;
public class BattleViewAction : BaseViewAction
{
    //  当前对应的View层
    BattleView battleView;

    //  响应UIEvent列表
    public override List<UIEvent> RegisterNotifications()
    {
        // A fresh list is built on every call, so each caller gets its own subscription set.
        var  interests = new List<UIEvent>();
        
        interests.Add(UIEvent.OnGuideNotifycation);
        
        return interests;
    }

    //  广播响应函数
    public override void HandleNotification(NotificationData data)
    {
        //  拿到视图对象
        if (battleView == null)
        {
            battleView = (BattleView)ViewComponent;
        }

        // Notifications that reach a missing, hidden or inactive view are dropped, not queued.
        if (battleView == null || !battleView.isShowing || !battleView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            case UIEvent.OnGuideNotifycation:
                battleView.OnGuideNotifycation();
                break;
        }
    }
}
