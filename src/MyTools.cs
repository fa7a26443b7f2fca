/*
 * Extension helpers for Transforms.
 */
using UnityEngine;

/// <summary>
/// 常用工具
/// </summary>
public static class MyTools
{
    /// <summary>
    /// 挂到父节点下并重置本地位置、旋转、缩放
    /// </summary>
    public static void AddChild_ClearAll(this Transform child, Transform parent, bool active = true)
    {
        // worldPositionStays is false and the local values are then reset anyway, so the child's
        // own offsets are discarded.
        child.SetParent(parent, false);
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        child.localScale = Vector3.one;
        child.gameObject.SetActive(active);
    }
}
