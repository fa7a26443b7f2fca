/// <summary>
/// 事件监听者的标记接口
/// </summary>
public interface EventListenerBase
{
}
