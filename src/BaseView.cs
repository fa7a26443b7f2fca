/*
 * Base for UI views that finds children by path or by name, creates notification observers from
 * type names, and ends a view by caching or destroying it. UIManager calls Bind once after
 * instantiating, which runs ViewBind (where subclasses register actions) and stores the loader id.
 * It then calls Init each time the view is shown. Destroy(true) hides the object and hands it to
 * UIManager.CacheView with its observers still subscribed. Destroy(false) unsubscribes them,
 * releases the bundle loader and destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 界面基类：查找子节点、注册广播响应、关闭与销毁（或回收到 UIManager 的缓存）
/// </summary>
public class BaseView : MonoBehaviour
{
    public bool isShowing;
    public Action OnCloseAction;
    public UI_Type_Enum viewType;

    private int loaderId;
    /// <summary>
    /// Observers created by RegisterAction are unsubscribed only when the view is destroyed for
    /// good, so a cached view keeps receiving notifications.
    /// </summary>
    private List<BaseViewAction> actions = new List<BaseViewAction>();

    /// <summary>
    /// deep 为 true 时按名字在所有子孙节点中深度优先查找，否则按路径在本界面下查找
    /// </summary>
    public GameObject GetChild(string path, bool deep = false)
    {
        return GetChild(path, gameObject, deep);
    }

    public GameObject GetChild(string path, GameObject parent, bool deep = false)
    {
        // A missing parent is logged and yields null. A missing child also yields null, which
        // GetChildComponent turns into default(T).
        if (parent == null)
        {
            Debug.LogError(name + " GetChild " + path + ": parent is null");
            return null;
        }
        Transform child = deep ? FindDeep(parent.transform, path) : parent.transform.Find(path);
        return child != null ? child.gameObject : null;
    }

    public T GetChildComponent<T>(string path, bool deep = false)
    {
        return GetChildComponent<T>(path, gameObject, deep);
    }

    public T GetChildComponent<T>(string path, GameObject parent, bool deep = false)
    {
        GameObject child = GetChild(path, parent, deep);
        if (child == null)
            return default(T);
        return child.GetComponent<T>();
    }

    private static Transform FindDeep(Transform parent, string childName)
    {
        // Depth-first pre-order search tests each child before its own subtree, so the first match
        // in hierarchy order wins; the parent itself is never tested.
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == childName)
                return child;
            Transform found = FindDeep(child, childName);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// 按类型名创建广播响应并订阅
    /// </summary>
    protected void RegisterAction(string actionTypeName)
    {
        // Assembly.GetType needs the full type name, so the callers' typeof(X).Name only resolves
        // types declared outside any namespace. A missing type or one that is not a BaseViewAction
        // is logged and skipped.
        Type type = typeof(BaseView).Assembly.GetType(actionTypeName);
        if (type == null || !typeof(BaseViewAction).IsAssignableFrom(type))
        {
            Debug.LogError("RegisterAction: no action named " + actionTypeName);
            return;
        }
        BaseViewAction action = (BaseViewAction)Activator.CreateInstance(type);
        action.ViewComponent = this;
        actions.Add(action);
        UINotify.Get().AddObserver(action);
    }

    private void RemoveActions()
    {
        for (int i = 0; i < actions.Count; i++)
        {
            UINotify.Get().RemoveObserver(actions[i]);
        }
        actions.Clear();
    }

    /// <summary>
    /// UIManager 创建界面后调用：绑定广播并记录加载器
    /// </summary>
    internal void Bind(int loaderId)
    {
        ViewBind();
        OnPreCreateView(loaderId);
    }

    /// <summary>
    /// UIManager 显示界面时调用
    /// </summary>
    internal void Init()
    {
        isShowing = true;
        OnInit();
    }

    protected virtual void ViewBind()
    {
    }

    public virtual void OnPreCreateView(int loaderId)
    {
        // Overrides must call the base to keep loaderId, which Destroy later passes to
        // ReleaseLoader.
        this.loaderId = loaderId;
    }

    protected virtual void OnInit()
    {
    }

    public virtual void OnClose()
    {
    }

    public virtual void ShowView()
    {
    }

    public virtual void HideView()
    {
    }

    public virtual void CloseView()
    {
        isShowing = false;
        OnClose();
        if (OnCloseAction != null)
        {
            OnCloseAction();
        }
    }

    /// <summary>
    /// cache 为 true 时隐藏并放回 UIManager 的缓存，否则真正销毁
    /// </summary>
    public void Destroy(bool cache = false, bool close = true)
    {
        // Passing close false skips CloseView, so neither OnClose nor OnCloseAction fires.
        if (close)
        {
            CloseView();
        }
        if (cache)
        {
            gameObject.SetActive(false);
            UIManager.Get().CacheView(this);
        }
        else
        {
            RemoveActions();
            Nova.BundleLoadManager.Get().ReleaseLoader(loaderId);
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Unsubscribes this view's observers and destroys the given object; it does not cache and does
    /// not release the loader.
    /// </summary>
    public void Destroy(GameObject go, bool close)
    {
        if (close)
        {
            CloseView();
        }
        RemoveActions();
        UnityEngine.Object.Destroy(go);
    }
}
