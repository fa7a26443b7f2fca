/// <summary>
/// 界面广播数据
/// </summary>
public class NotificationData
{
    public UIEvent Name;
    public object[] Data;
}
