/*
 * Connects the game panel to two broadcast events, the guide notification and OnReflect. Each is
 * forwarded to the matching view method, but only while the panel is showing and active.
 */
using System.Collections.Generic;
using UnityEngine;
public class GameViewAction : BaseViewAction
{
    //  当前对应的View层
    GameView gameView;

    //  响应UIEvent列表
    public override List<UIEvent> RegisterNotifications()
    {
        var  interests = new List<UIEvent>();
        
        interests.Add(UIEvent.OnGuideNotifycation);
        // Every event added here needs a matching case in HandleNotification, or it is received
        // and then silently ignored.
        interests.Add(UIEvent.OnReflect);
        
        return interests;
    }

    //  广播响应函数
    public override void HandleNotification(NotificationData data)
    {
        //  拿到视图对象
        if (gameView == null)
        {
            gameView = (GameView)ViewComponent;
        }

        if (gameView == null || !gameView.isShowing || !gameView.gameObject.activeInHierarchy)
        {
            return;
        }

        // Names outside the two registered events fall through the switch and do nothing.
        switch (data.Name)
        {
            case UIEvent.OnGuideNotifycation:
                gameView.OnGuideNotifycation();
                break;
            case UIEvent.OnReflect:
                gameView.OnReflect();
                break;
        }
    }
}
