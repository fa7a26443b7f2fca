/*
 * Closes the time-limited package panel on the shared CloseView event. The view is cast once from
 * ViewComponent and cached, and the usual showing and active check runs before the close.
 */
using System.Collections.Generic;
using UnityEngine;
public class TimeLimitedPackageViewAction : BaseViewAction
{
    //  当前对应的View层
    TimeLimitedPackageView timeLimitedPackageView;

    //  响应UIEvent列表
    public override List<UIEvent> RegisterNotifications()
    {
        var  interests = new List<UIEvent>();
        
        // Because CloseView is shared, one broadcast also closes the lottery, map and sign-in
        // panels if they are open.
        interests.Add(UIEvent.CloseView);
        
        return interests;
    }

    //  广播响应函数
    public override void HandleNotification(NotificationData data)
    {
        //  拿到视图对象
        if (timeLimitedPackageView == null)
        {
            timeLimitedPackageView = (TimeLimitedPackageView)ViewComponent;
        }

        if (timeLimitedPackageView == null || !timeLimitedPackageView.isShowing || !timeLimitedPackageView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            case UIEvent.CloseView:
                // Teardown uses Destroy(true, true), matching the other panels.
                timeLimitedPackageView.Destroy(true, true);
                break;
        }
    }
}
