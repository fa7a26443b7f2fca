/*
 * Routes the guide notification to the card inventory panel. The typed view is cached on first
 * use, and any event that arrives while the panel is not showing or not active in the hierarchy is
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;
public class CardInventoryViewAction : BaseViewAction
{
    //  当前对应的View层
    CardInventoryView cardInventoryView;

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
        if (cardInventoryView == null)
        {
            // The cast runs only while the cached field is null; a ViewComponent of another type
            // would throw InvalidCastException here.
            cardInventoryView = (CardInventoryView)ViewComponent;
        }

        if (cardInventoryView == null || !cardInventoryView.isShowing || !cardInventoryView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            case UIEvent.OnGuideNotifycation:
                cardInventoryView.OnGuideNotifycation();
                break;
        }
    }
}
