using System.Collections.Generic;

/// <summary>
/// 界面广播响应基类，由 BaseView.RegisterAction 创建
/// </summary>
public abstract class BaseViewAction
{
    //  当前对应的View层
    public BaseView ViewComponent;

    //  响应UIEvent列表
    public abstract List<UIEvent> RegisterNotifications();

    //  广播响应函数
    public abstract void HandleNotification(NotificationData data);
}
