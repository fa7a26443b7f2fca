/*
 * Keeps the main menu in step with game state. Coin, card, button and red-point events each
 * trigger the matching refresh on the view, and CloseMenu destroys it. All of these need the menu
 * to be showing and active.
 */
using System.Collections.Generic;
using UnityEngine;
public class MenuViewAction : BaseViewAction
{
    //  当前对应的View层
    MenuView menuView;

    //  响应UIEvent列表
    public override List<UIEvent> RegisterNotifications()
    {
        var  interests = new List<UIEvent>();
        
        // The menu listens to its own CloseMenu event instead of the shared CloseView, so a
        // CloseView broadcast leaves the menu open.
        interests.Add(UIEvent.UpdateCoin);
        interests.Add(UIEvent.UpdateCard);
        interests.Add(UIEvent.UpdateButton);
        interests.Add(UIEvent.UpdateRedPoint);
        interests.Add(UIEvent.CloseMenu);
        
        return interests;
    }

    //  广播响应函数
    public override void HandleNotification(NotificationData data)
    {
        //  拿到视图对象
        if (menuView == null)
        {
            menuView = (MenuView)ViewComponent;
        }

        if (menuView == null || !menuView.isShowing || !menuView.gameObject.activeInHierarchy)
        {
            return;
        }

        // None of the payload in data is passed on, so each refresh works only from state the view
        // can reach on its own.
        switch (data.Name)
        {
            case UIEvent.UpdateCoin:
                menuView.UpdateCoin();
                break;
            case UIEvent.UpdateCard:
                menuView.UpdateCard();
                break;
            case UIEvent.UpdateButton:
                menuView.UpdateButton();
                break;
            case UIEvent.UpdateRedPoint:
                menuView.UpdateRedPoint();
                break;
            case UIEvent.CloseMenu:
                // Closing destroys the panel with the same two true flags the other closable views
                // pass.
                menuView.Destroy(true, true);
                break;
        }
    }
}
