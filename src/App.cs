/*
 * On Awake registers the persistent singleton, hands the Inspector load type to ResourcesLoader,
 * then runs the Nova initialisers.
 */
using UnityEngine;

/// <summary>
/// 应用入口：资源加载方式（Inspector 设置）和基础初始化
/// </summary>
public class App : SingletonMonoBehaviour<App>
{
    public AssetsLoadType AssetsLoadType;

    protected override void Awake()
    {
        base.Awake();
        ResourcesLoader.AssetsLoadType = AssetsLoadType;
        Nova.SysDef.OnInit();
        Nova.AppPath.OnInit();
    }
}
