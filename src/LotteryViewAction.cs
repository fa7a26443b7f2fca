/*
 * Closes the lottery panel when the shared CloseView event is broadcast. The view reference is
 * kept in the field lottertView after the first cast from ViewComponent.
 */
using System.Collections.Generic;
using UnityEngine;
public class LotteryViewAction : BaseViewAction
{
    //  当前对应的View层
    LotteryView lottertView;

    //  响应UIEvent列表
    public override List<UIEvent> RegisterNotifications()
    {
        var  interests = new List<UIEvent>();
        
        // CloseView is shared by several panels, so one broadcast closes every subscribed panel
        // that is currently showing and active.
        interests.Add(UIEvent.CloseView);
        
        return interests;
    }

    //  广播响应函数
    public override void HandleNotification(NotificationData data)
    {
        //  拿到视图对象
        if (lottertView == null)
        {
            lottertView = (LotteryView)ViewComponent;
        }

        if (lottertView == null || !lottertView.isShowing || !lottertView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            case UIEvent.CloseView:
                // Teardown goes through Destroy(true, true), the same call the other closable
                // panels use.
                lottertView.Destroy(true, true);
                break;
        }
    }
}
