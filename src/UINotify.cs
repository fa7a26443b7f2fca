/*
 * Keeps, for each UIEvent, the BaseViewAction objects whose RegisterNotifications listed it.
 * SendNotification wraps the event and its arguments in one NotificationData and hands it to those
 * actions in the order they subscribed.
 */
using System.Collections.Generic;

/// <summary>
/// 界面广播：按 UIEvent 把通知发给订阅的 BaseViewAction
/// </summary>
public class UINotify : Singleton<UINotify>
{
    private Dictionary<UIEvent, List<BaseViewAction>> observers = new Dictionary<UIEvent, List<BaseViewAction>>();

    public void AddObserver(BaseViewAction action)
    {
        List<UIEvent> events = action.RegisterNotifications();
        if (events == null)
            return;
        foreach (var name in events)
        {
            List<BaseViewAction> list;
            if (!observers.TryGetValue(name, out list))
            {
                list = new List<BaseViewAction>();
                observers.Add(name, list);
            }
            // An action added twice still receives each event only once.
            if (!list.Contains(action))
            {
                list.Add(action);
            }
        }
    }

    public void RemoveObserver(BaseViewAction action)
    {
        // Every list is scanned because the action's event list is not asked for again. Lists left
        // empty stay in the map.
        foreach (var list in observers.Values)
        {
            list.Remove(action);
        }
    }

    /// <summary>
    /// With no arguments passed, Data is an empty array.
    /// </summary>
    public void SendNotification(UIEvent name, params object[] data)
    {
        List<BaseViewAction> list;
        if (!observers.TryGetValue(name, out list) || list.Count == 0)
            return;
        NotificationData notification = new NotificationData();
        notification.Name = name;
        notification.Data = data;
        // 响应中会打开或关闭界面，所以遍历副本
        List<BaseViewAction> copy = new List<BaseViewAction>(list);
        for (int i = 0; i < copy.Count; i++)
        {
            // 途中已取消订阅的不再响应
            if (!list.Contains(copy[i]))
                continue;
            // 界面已被销毁
            if (copy[i].ViewComponent == null)
            {
                RemoveObserver(copy[i]);
                continue;
            }
            copy[i].HandleNotification(notification);
        }
    }
}
