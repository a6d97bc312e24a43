using System.IO;
using UnityEngine;

/// <summary>
/// Folders of the bundles: the ones shipped with the app, and the hot-updated ones that are searched first.
/// </summary>
public static class PathHelper
{
    // Sub-folder of the downloaded bundles, both on the resource server and under persistentDataPath.
    public const string NetResUrl = "res/";

    public static string AppResPath { get { return Application.streamingAssetsPath; } }

    public static string persistentDataPath { get { return Application.persistentDataPath; } }

    public static string AppHotfixResPath { get { return persistentDataPath + "/" + NetResUrl; } }
}

/// <summary>
/// Build switches. Built players read bundle dependencies from the manifest.
/// </summary>
public static class Define
{
    public static readonly bool IsAsync = true;
    public static readonly bool IsEditor = false;

    /// <summary>
    /// Dependencies of a bundle from the loaded manifest, which lists them all.
    /// </summary>
    public static string[] GetAssetBundleDependencies(string assetBundleName, bool recursive)
    {
        AssetBundleManifest manifest = BundleManager.Instance.GetAsset("StreamingAssets", "AssetBundleManifest") as AssetBundleManifest;
        return manifest == null ? new string[0] : manifest.GetAllDependencies(assetBundleName);
    }
}
