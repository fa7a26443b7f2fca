/*
 * Persistent UI root that builds views from bundle prefabs and recycles them. SpawnView loads a
 * prefab by its type path, instantiates it under Root, stamps its viewType and calls Bind.
 * CreateView prefers the newest cached instance, reparents it on top, activates it and calls Init.
 * Views come back through BaseView.Destroy(true), which calls CacheView.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 界面管理器：跨场景保留的 UI 根节点、UI 相机、UI 数据和界面缓存
/// </summary>
public class UIManager : SingletonMonoBehaviour<UIManager>
{
    public Camera UICamera;
    public UIData UIData;

    /// <summary>
    /// 界面根节点
    /// </summary>
    public Transform Root
    {
        get { return transform; }
    }

    /// <summary>
    /// 预创建或回收的界面，按类型存放
    /// </summary>
    private Dictionary<UI_Type_Enum, List<BaseView>> cacheViews = new Dictionary<UI_Type_Enum, List<BaseView>>();

    protected override void Awake()
    {
        base.Awake();
        gameObject.AddComponent<CanvasScaler>();
        GameObject cameraObject = new GameObject("UICamera");
        // The UI camera is a child of the root, so it persists across scenes along with it.
        cameraObject.transform.SetParent(transform, false);
        UICamera = cameraObject.AddComponent<Camera>();
        UIData = ResourcesLoader.LoadAsset<UIData>(Packager.DataPath + "data_ui");
    }

    /// <summary>
    /// 预创建界面：实例化后隐藏，cache 为 true 时放入缓存
    /// </summary>
    public BaseView PreCreateView(UI_Type_Enum type, bool cache)
    {
        // With cache false, the hidden view is returned without being stored, so the caller holds
        // the only reference.
        return SpawnView(type, cache, true);
    }

    public BaseView CreateView(UI_Type_Enum type)
    {
        return CreateView<BaseView>(type);
    }

    /// <summary>
    /// 打开界面：优先取缓存中的界面，没有时新建
    /// </summary>
    public T CreateView<T>(UI_Type_Enum type) where T : BaseView
    {
        BaseView view = TakeCachedView(type);
        if (view == null)
        {
            // 直接打开的界面不先隐藏，Awake 中启动的协程才能继续
            view = SpawnView(type, false, false);
        }
        if (view == null)
            return null;
        view.transform.SetParent(Root, false);
        view.transform.SetAsLastSibling();
        view.gameObject.SetActive(true);
        view.Init();
        // The cast returns null when the view's component is not a T, even though the view was
        // still shown and initialised.
        return view as T;
    }

    /// <summary>
    /// 把界面放回缓存（BaseView.Destroy(true) 调用）
    /// </summary>
    internal void CacheView(BaseView view)
    {
        List<BaseView> list;
        if (!cacheViews.TryGetValue(view.viewType, out list))
        {
            list = new List<BaseView>();
            cacheViews.Add(view.viewType, list);
        }
        // A view already in the list is not added twice, so repeated Destroy(true) calls leave one
        // entry.
        if (!list.Contains(view))
        {
            view.transform.SetParent(Root, false);
            list.Add(view);
        }
    }

    private BaseView TakeCachedView(UI_Type_Enum type)
    {
        List<BaseView> list;
        if (!cacheViews.TryGetValue(type, out list))
            return null;
        while (list.Count > 0)
        {
            // Taking from the end means the most recently cached view is reused first.
            BaseView view = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            // 跳过已被销毁的界面
            if (view != null)
                return view;
        }
        return null;
    }

    private BaseView SpawnView(UI_Type_Enum type, bool cache, bool hide)
    {
        string path = PathTools.GetPathByUIType(type);
        var data = Nova.BundleLoadManager.Get().Load(path);
        GameObject prefab = data.assets as GameObject;
        if (prefab == null)
        {
            Debug.LogError("UIManager: no prefab at " + path + " for " + type);
            return null;
        }
        GameObject go = Object.Instantiate(prefab, Root);
        BaseView view = go.GetComponent<BaseView>();
        if (view == null)
        {
            Debug.LogError("UIManager: prefab " + path + " has no view");
            Object.Destroy(go);
            return null;
        }
        if (hide)
        {
            go.SetActive(false);
        }
        // viewType is set before Bind so that CacheView, which keys on it, files the view under
        // the right type.
        view.viewType = type;
        view.Bind(data.loaderId);
        if (cache)
        {
            CacheView(view);
        }
        return view;
    }
}
