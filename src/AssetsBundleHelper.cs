using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Loads the bundles needed before BundleManager is ready (font, loading screen, tips) and keeps
/// their assets by name, per lower-case bundle key. Hot-updated bundles are found first.
/// </summary>
public static class AssetsBundleHelper
{
    private static Dictionary<string, AssetBundle> bundleDic = new Dictionary<string, AssetBundle>();
    private static Dictionary<string, Dictionary<string, Object>> assetDic = new Dictionary<string, Dictionary<string, Object>>();

    /// <summary>
    /// Assets of a loaded bundle by name, or null when it is not loaded.
    /// </summary>
    public static Dictionary<string, Object> GetAssetBundle(string key)
    {
        assetDic.TryGetValue(key.ToLower(), out Dictionary<string, Object> dic);
        return dic;
    }

    public static Dictionary<string, Object> LoadBundle(string key)
    {
        key = key.ToLower();
        return AddBundle(key, AssetBundle.LoadFromFile(GetBundlePath(key)));
    }

    /// <summary>
    /// Loads through a web request; LoadEnd gets null when the bundle could not be loaded.
    /// </summary>
    public static void LoadBundleOnWeb(string key, Action<Dictionary<string, Object>> LoadEnd)
    {
        key = key.ToLower();
        WebRequestManager.Instance.GetBundleAssets(GetBundlePath(key), (AssetBundle bundle) =>
        {
            LoadEnd?.Invoke(AddBundle(key, bundle));
        });
    }

    public static void RemoveAssetBundle(string key)
    {
        key = key.ToLower();
        if (bundleDic.TryGetValue(key, out AssetBundle bundle))
        {
            // Assets already in use stay alive; only the bundle is released.
            bundle.Unload(false);
            bundleDic.Remove(key);
        }
        assetDic.Remove(key);
    }

    private static string GetBundlePath(string key)
    {
        string path = Path.Combine(PathHelper.AppHotfixResPath, key);
        return File.Exists(path) ? path : Path.Combine(PathHelper.AppResPath, key);
    }

    private static Dictionary<string, Object> AddBundle(string key, AssetBundle bundle)
    {
        if (assetDic.TryGetValue(key, out Dictionary<string, Object> dic))
        {
            return dic;
        }
        if (bundle == null)
        {
            Debug.LogWarning("assets bundle not found: " + key);
            return null;
        }
        dic = new Dictionary<string, Object>();
        foreach (Object asset in bundle.LoadAllAssets())
        {
            dic[asset.name] = asset;
        }
        bundleDic[key] = bundle;
        assetDic[key] = dic;
        return dic;
    }
}
