/*
 * Subscribes the card package panel to the guide notification and forwards it to the view. The
 * typed view is cast once from ViewComponent and then kept for later calls.
 */
using System.Collections.Generic;
using UnityEngine;
public class CardPackageViewAction : BaseViewAction
{
    //  当前对应的View层
    CardPackageView cardPackageView;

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
        if (cardPackageView == null)
        {
            cardPackageView = (CardPackageView)ViewComponent;
        }

        // All three conditions must pass, so an inactive GameObject blocks delivery even when
        // isShowing is true.
        if (cardPackageView == null || !cardPackageView.isShowing || !cardPackageView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            case UIEvent.OnGuideNotifycation:
                cardPackageView.OnGuideNotifycation();
                break;
        }
    }
}
