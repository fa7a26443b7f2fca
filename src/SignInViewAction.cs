/*
 * Closes the sign-in panel when CloseView is broadcast. The typed view is cached after the first
 * cast, and the close only happens while the panel is showing and active.
 */
using System.Collections.Generic;
using UnityEngine;
public class SignInViewAction : BaseViewAction
{
    //  当前对应的View层
    SignInView signInView;

    //  响应UIEvent列表
    public override List<UIEvent> RegisterNotifications()
    {
        var  interests = new List<UIEvent>();
        
        // This is the only subscribed event, so any other broadcast never reaches
        // HandleNotification for this panel.
        interests.Add(UIEvent.CloseView);
        
        return interests;
    }

    //  广播响应函数
    public override void HandleNotification(NotificationData data)
    {
        //  拿到视图对象
        if (signInView == null)
        {
            signInView = (SignInView)ViewComponent;
        }

        if (signInView == null || !signInView.isShowing || !signInView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            case UIEvent.CloseView:
                // Destroy receives the same pair of true flags used by every other closable panel.
                signInView.Destroy(true, true);
                break;
        }
    }
}
