/*
 * Serves assets either from Resources or from asset bundles registered by key, as chosen by the
 * static AssetsLoadType field, which defaults to Resources.
 */
using UnityEngine;
using System.Collections.Generic;

public enum AssetsLoadType
{
    Resources,
    AssetBundle
}

public class ResourcesLoader
{
    static Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();

    public static AssetsLoadType AssetsLoadType;

    public static T LoadAsset<T>(string path) where T : UnityEngine.Object
    {
        if (AssetsLoadType == AssetsLoadType.Resources)
        {
            return Resources.Load<T>(path);
        }
        else
        {
            // In bundle mode the first path segment names the bundle and the last names the asset,
            // so "prefab/ui/hero" loads "hero" from bundle "prefab". Middle segments are ignored,
            // and an unregistered bundle throws KeyNotFoundException.
            var strs = path.Split('/');
            string name = strs[strs.Length - 1];
            var asset = assetBundles[strs[0]].LoadAsset<T>(name);
            if (asset)
            {
                return asset;
            }
            else
            {
                Debug.LogError("bundle中未找到" + name);
                return null;
            }
        }
    }

    public static T[] LoadAssets<T>(string path) where T : UnityEngine.Object
    {
        if (AssetsLoadType == AssetsLoadType.Resources)
        {
            return Resources.LoadAll<T>(path);
        }
        else
        {
            // Here the whole path is the bundle key, and every asset of type T in that bundle is
            // returned.
            var assets = assetBundles[path].LoadAllAssets<T>();
            if (assets != null)
            {
                return assets;
            }
            else
            {
                Debug.LogError("bundle中未找到" + path);
                return null;
            }
        }
    }


    public static void AddAssetBundles(string key, AssetBundle assetBundle)
    {
        // The first bundle added under a key is kept; later ones are ignored.
        if (!assetBundles.ContainsKey(key))
        {
            assetBundles.Add(key, assetBundle);
        }
    }
}
