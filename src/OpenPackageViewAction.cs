/*
 * Feeds the package-opening panel. OpenPackage unpacks an int and an int array from the
 * notification payload and passes them to the view, and the guide notification is forwarded as is.
 */
using System.Collections.Generic;
using UnityEngine;
public class OpenPackageViewAction : BaseViewAction
{
    //  当前对应的View层
    OpenPackageView openPackageView;

    //  响应UIEvent列表
    public override List<UIEvent> RegisterNotifications()
    {
        var  interests = new List<UIEvent>();
        
        interests.Add(UIEvent.OpenPackage);
        interests.Add(UIEvent.OnGuideNotifycation);
        
        return interests;
    }

    //  广播响应函数
    public override void HandleNotification(NotificationData data)
    {
        //  拿到视图对象
        if (openPackageView == null)
        {
            openPackageView = (OpenPackageView)ViewComponent;
        }

        if (openPackageView == null || !openPackageView.isShowing || !openPackageView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            case UIEvent.OpenPackage:
                // data.Data must hold a boxed int at index 0 and an int[] at index 1. A shorter
                // array throws IndexOutOfRangeException, and a boxed long or short at index 0
                // throws InvalidCastException, because a boxed value unboxes only to its exact
                // type.
                openPackageView.OpenPackage((int)data.Data[0], (int[])data.Data[1]);
                break;
            case UIEvent.OnGuideNotifycation:
                openPackageView.OnGuideNotifycation();
                break;
        }
    }
}
