/*
 * Keeps one live component per type: the first Awake registers itself and makes its object
 * persistent, and later duplicates destroy their own object. Get relies on AddComponent running
 * Awake at once. A destroyed instance compares equal to null, so Get builds a replacement.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviour 单例：场景中的对象在 Awake 时注册并跨场景保留；没有时 Get 会新建一个同名对象
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get { return Get(); }
    }

    public static T Get()
    {
        if (instance == null)
        {
            GameObject go = new GameObject(typeof(T).Name);
            T component = go.AddComponent<T>();
            // Awake 已经注册过时保留注册的实例
            if (instance == null)
            {
                instance = component;
            }
        }
        return instance;
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            // 已有实例时，后来的重复对象销毁
            Destroy(gameObject);
        }
    }
}
