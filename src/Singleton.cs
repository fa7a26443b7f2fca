/// <summary>
/// 普通单例：第一次 Get 时创建实例
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T instance;

    public static T Get()
    {
        // The first Get call creates the instance, and every later call returns that same object.
        if (instance == null)
        {
            instance = new T();
        }
        return instance;
    }
}
