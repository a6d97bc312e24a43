/*
 * Loads Unity AssetBundles from local storage or through a web request, loads every asset in each
 * bundle at once, and serves those assets by bundle name and asset name through callbacks. Init
 * must run first: it creates both registries and reads the manifest bundle from disk, which
 * GetDependencies queries in async mode. The typed getters go through LoadObjectInBundle, which
 * builds a lowercase ".unity3d" bundle name and calls LoadAsyncBundle. That method requests each
 * dependency before the bundle itself and fetches unloaded bundles with LoadBundleOnWeb. Both
 * loading paths fill AssetBundleDic with the bundle and BundleDic with its assets, which GetAsset
 * then reads.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.Video;

//AB包管理类
public class BundleManager
{
    /// <summary>
    /// Created lazily by Instance on first access; the getter takes no lock.
    /// </summary>
    private static BundleManager instance;

    //缓存依赖包
    private readonly Dictionary<string, string[]> DependenciesCache = new Dictionary<string, string[]>();


    public static BundleManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BundleManager();
            }
            return instance;
        }
    }

    //加载的bundle包bundlename.ab : AssetBundle
    private Dictionary<string, AssetBundle> AssetBundleDic;

    //加载的资源对象pngName  ：  Object
    private Dictionary<string, Dictionary<string, Object>> BundleDic;

    private AssetBundleManifest AssetBundleManifestObject { get; set; }

    /// <summary>
    /// 加载依赖文件对象
    /// </summary>
    public void Init(System.Action LoadSuc)
    {
        // Each registry is created only if missing, so calling Init again keeps bundles that are
        // already loaded.
        if (BundleDic == null)
        {
            BundleDic = new Dictionary<string, Dictionary<string, Object>>();
        }
        //  先创建一个全局的容器，用来存所有加载的ab包
        if (AssetBundleDic == null)
        {
            AssetBundleDic = new Dictionary<string, AssetBundle>();
        }
        // The manifest bundle is read synchronously under its exact mixed-case name, and GetAsset
        // skips lowercasing for this one name so that the lookup finds the key LoadAssets stored.
        LoadAssets("StreamingAssets");
        AssetBundleManifestObject = (AssetBundleManifest)GetAsset("StreamingAssets", "AssetBundleManifest");
        // LoadSuc runs even if the manifest bundle was not found, in which case
        // AssetBundleManifestObject is null.
        if (LoadSuc != null)
        {
            LoadSuc();
        }
    }

    /// <summary>
    /// 外部接口
    /// </summary>
    /// <param name="bundlename"></param>
    /// <param name="name"></param>
    /// <param name="LoadAction"></param>
    public void GetConfigInBundle(string bundlename, string name, System.Action<TextAsset> LoadAction)
    {
        // The callback receives null when the asset is missing or is not a TextAsset.
        LoadObjectInBundle(bundlename, name, (Object o) =>
        {
            LoadAction(o as TextAsset);
        });
    }

    /// <summary>
    /// 外部接口
    /// </summary>
    /// <param name="_BundleName"></param>
    /// <param name="name"></param>
    /// <param name="LoadAction"></param>
    public void GetMaterialInBundle(string _BundleName, string name, System.Action<UnityEngine.Material> LoadAction)
    {
        // LoadAction is not called when the asset is missing.
        LoadObjectInBundle(_BundleName, name, (Object o) =>
        {
            if (o != null)
            {
                Material mat = (Material)o;
                LoadAction?.Invoke(mat);
            }
        });
    }

    public void GetGameObjectInBundle(string _BundleName, string name, System.Action<GameObject> LoadAction)
    {
        LoadObjectInBundle(_BundleName, name, (Object o) =>
        {
            LoadAction?.Invoke(o as GameObject);
        });
    }

    /// <summary>
    /// Shared path for the typed getters: "Icon" becomes "icon.unity3d", the bundle and its
    /// dependencies are requested, and the asset is then looked up by its exact, case-sensitive
    /// name. LoadAction gets null if the asset is absent.
    /// </summary>
    public void LoadObjectInBundle(string _BundleName, string name, System.Action<Object> LoadAction)
    {
        string BundleName = _BundleName + ".unity3d";
        BundleName = BundleName.ToLower();
        LoadAsyncBundle(BundleName, () =>
        {
            Object obj = GetAsset(BundleName, name);
            LoadAction?.Invoke(obj);
        });
    }

    public void LoadSpriteInBundle(string _BundleName, string name, System.Action<Sprite> LoadAction)
    {
        // A null or empty sprite name returns at once, without calling LoadAction.
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        // Unlike the material, sound and video loaders, this one passes null when the sprite is
        // missing, so the caller still gets a reply.
        LoadObjectInBundle(_BundleName, name, (Object o) =>
        {
            if (o != null)
            {
                Sprite sp = (Sprite)o;
                LoadAction?.Invoke(sp);
            }
            else
            {
                LoadAction?.Invoke(null);
            }
        });
    }
    /// <summary>
    /// name is the atlas asset in the bundle and spritename the sprite inside it; the callback is
    /// skipped only when the atlas itself is missing.
    /// </summary>
    public void LoadSpriteInAltasBundle(string _BundleName, string name, string spritename, System.Action<Sprite> LoadAction)
    {
        LoadObjectInBundle(_BundleName, name, (Object o) =>
        {
            if (o != null)
            {
                SpriteAtlas sp = (SpriteAtlas)o;
                LoadAction?.Invoke(sp.GetSprite(spritename));
            }
        });
    }
    /// <summary>
    /// Always reads from the fixed bundle "sound.unity3d".
    /// </summary>
    public void LoadSoundInBundle(string name, System.Action<AudioClip> LoadAction)
    {
        string bundlename = "sound";
        LoadObjectInBundle(bundlename, name, (Object o) =>
        {
            if (o != null)
            {
                AudioClip sp = (AudioClip)o;
                LoadAction?.Invoke(sp);
            }
        });
    }
    /// <summary>
    /// Always reads from the fixed bundle "video.unity3d".
    /// </summary>
    public void LoadVideoInBundle(string name, System.Action<VideoClip> LoadAction)
    {
        string bundlename = "video";
        LoadObjectInBundle(bundlename, name, (Object o) =>
        {
            if (o != null)
            {
                VideoClip sp = (VideoClip)o;
                LoadAction?.Invoke(sp);
            }
        });
    }

    /// <summary>
    /// Same as LoadObjectInBundle with an 'as' cast, so LoadAction gets null both for a missing
    /// asset and for an object of another type.
    /// </summary>
    public void LoadMaterialInBundle(string _BundleName, string name, System.Action<UnityEngine.Material> LoadAction)
    {
        string BundleName = _BundleName + ".unity3d";
        BundleName = BundleName.ToLower();
        LoadAsyncBundle(BundleName, () =>
        {
            Material mat = GetAsset(BundleName, name) as Material;
            LoadAction?.Invoke(mat);
        });
    }

    //加载ab包
    public void LoadAssets(string _BundleName, System.Action<bool> loadCall = null)
    {
        // The name is used exactly as given, with no lowercasing or extension. loadCall(false)
        // means either "already loaded" or "not found"; true means a new load.
        if (AssetBundleDic.ContainsKey(_BundleName))
        {
            if (loadCall != null)
            {
                loadCall(false);
            }
            //包已存在
            return;
        }
        //先去热更新路径找资源
        string fullname = Path.Combine(PathHelper.AppHotfixResPath, _BundleName);
        AssetBundle AssetBundleobj = null;
        // A copy in the hot-update folder takes priority over the copy shipped with the app.
        if (File.Exists(fullname))
        {
            AssetBundleobj = AssetBundle.LoadFromFile(fullname);
        }
        else
        {
            //热更新路径没有该资源 从包内找
            fullname = Path.Combine(PathHelper.AppResPath, _BundleName);
            AssetBundleobj = AssetBundle.LoadFromFile(fullname);
        }
        // A failed load leaves the name unregistered, so a later call tries again.
        if (AssetBundleobj == null)
        {
            Debug.Log("assets bundle not found: " + _BundleName);
            if (loadCall != null)
            {
                loadCall(false);
            }
            return;
        }
        // Assets of a streamed scene bundle cannot be loaded with LoadAllAssets, so such a bundle
        // is registered without entries in BundleDic.
        if (!AssetBundleobj.isStreamedSceneAssetBundle)
        {
            Object[] obs = AssetBundleobj.LoadAllAssets();
            foreach (var asset in obs)
            {
                AddResource(_BundleName, asset.name, asset);
            }
        }
        AssetBundleDic.Add(_BundleName, AssetBundleobj);
        if (loadCall != null)
        {
            loadCall(true);
        }
    }

    public void LoadBundleOnWeb(string assetBundleName, System.Action LoadEnd)
    {
        // Lowercasing keeps this key equal to the name LoadAsyncBundle checks in AssetBundleDic.
        assetBundleName = assetBundleName.ToLower();
        // This path builds the URL from the app resource path only; the hot-update folder is not
        // checked.
        string url = Path.Combine(PathHelper.AppResPath, assetBundleName);
        WebRequestManager.Instance.GetBundleAssets(url, (AssetBundle assetBundle) =>
        {
            // On failure nothing is registered, yet LoadEnd still runs, so the later GetAsset
            // lookup returns null.
            if (assetBundle == null)
            {
                Debug.LogWarning("assets bundle not found: " + assetBundleName);
                LoadEnd?.Invoke();
                return;
            }
            // If the same bundle was registered while this request was pending, the newly
            // delivered bundle is not stored and LoadEnd still runs.
            if (!AssetBundleDic.ContainsKey(assetBundleName))
            {
                if (!assetBundle.isStreamedSceneAssetBundle)
                {
                    Object[] obs = assetBundle.LoadAllAssets();
                    foreach (var asset in obs)
                    {
                        AddResource(assetBundleName, asset.name, asset);
                    }
                }
                AssetBundleDic.Add(assetBundleName, assetBundle);
            }
            LoadEnd?.Invoke();
        });
    }

    /// <summary>
    /// Within one bundle, a later asset with the same name replaces the earlier one.
    /// </summary>
    private void AddResource(string bundlename, string assetname, Object asset)
    {
        if (BundleDic.ContainsKey(bundlename))
        {
            if (BundleDic[bundlename].ContainsKey(assetname))
            {
                BundleDic[bundlename][assetname] = asset;
            }
            else
            {
                BundleDic[bundlename].Add(assetname, asset);
            }
        }
        else
        {
            Dictionary<string, Object> dic = new Dictionary<string, Object>();
            dic.Add(assetname, asset);
            BundleDic.Add(bundlename, dic);
        }
    }

    /// <summary>
    /// Bundle names other than "StreamingAssets" are lowercased; asset names must match exactly.
    /// Returns null with a warning when either name is unknown.
    /// </summary>
    public Object GetAsset(string bundleName, string prefab)
    {
        string name = bundleName;
        if (bundleName != "StreamingAssets")
        {
            name = bundleName.ToLower();
        }
        Dictionary<string, Object> DIC;
        if (!BundleDic.TryGetValue(name, out DIC))
        {
            Debug.LogWarning("not found asset: " + bundleName + " " + prefab);
            return null;
        }
        Object tar = null;
        if (!DIC.TryGetValue(prefab, out tar))
        {
            Debug.LogWarning("not found asset-----: " + bundleName + " " + prefab);
        }
        return tar;
    }

    /// <summary>
    /// Hands back the live inner dictionary, not a copy, so the caller's changes affect later
    /// GetAsset calls; it is null if the bundle did not load.
    /// </summary>
    public void GetAssetsBundleDic(string bundleName, System.Action<Dictionary<string, Object>> LoadAction)
    {
        string BundleName = bundleName + ".unity3d";
        BundleName = BundleName.ToLower();
        LoadAsyncBundle(BundleName, () =>
        {
            BundleDic.TryGetValue(BundleName, out Dictionary<string, Object> DIC);
            LoadAction?.Invoke(DIC);
        });
    }

    /// <summary>
    /// 获取依赖
    /// </summary>
    /// <param name="assetBundleName"></param>
    /// <returns></returns>
    private string[] GetDependencies(string assetBundleName)
    {
        string[] result = { };
        // Cached lists are returned directly, so the source below is consulted once per bundle
        // name.
        if (DependenciesCache.TryGetValue(assetBundleName, out result))
        {
            return result;
        }
        // Outside async mode the editor list comes from Define; in async mode the list comes from
        // the manifest loaded by Init.
        if (!Define.IsAsync)
        {
            if (Define.IsEditor)
            {
                result = Define.GetAssetBundleDependencies(assetBundleName, true);
            }
        }
        else
        {
            result = AssetBundleManifestObject.GetAllDependencies(assetBundleName);
        }
        DependenciesCache.Add(assetBundleName, result);
        return result;
    }

    /// <summary>
    /// Returns the bundle and everything it depends on, ordered so bundles with fewer dependencies
    /// beneath them come first. Example: A needs B and B needs C gives weights C=0, B=1, A=2, so
    /// the order is C, B, A.
    /// </summary>
    private string[] GetSortedDependencies(string assetBundleName)
    {
        Dictionary<string, int> info = new Dictionary<string, int>();
        List<string> parents = new List<string>();
        CollectDependencies(parents, assetBundleName, info);
        return info.OrderBy(x => x.Value).Select(x => x.Key).ToArray();
    }

    /// <summary>
    /// parents is the chain from the root to this bundle; every bundle on it, this one included,
    /// gets this bundle's direct dependency count added, so weights grow with the dependencies
    /// reached beneath a bundle and leaves stay at 0.
    /// </summary>
    private void CollectDependencies(List<string> parents, string assetBundleName, Dictionary<string, int> info)
    {
        parents.Add(assetBundleName);
        string[] deps = GetDependencies(assetBundleName);
        foreach (string parent in parents)
        {
            if (!info.ContainsKey(parent))
            {
                info[parent] = 0;
            }

            info[parent] += deps.Length;
        }

        foreach (string dep in deps)
        {
            // A dependency already on the current chain is a cycle, which would otherwise recurse
            // forever. A bundle reached through two separate paths is not a cycle and is visited
            // again.
            if (parents.Contains(dep))
            {
                throw new System.Exception($"包有循环依赖，请重新标记: {assetBundleName} {dep}");
            }
            CollectDependencies(parents, dep, info);
        }
        // Popping on the way out lets sibling branches reuse the same chain list.
        parents.RemoveAt(parents.Count - 1);
    }

    //加载单个bundle包
    public void LoadAsyncBundle(string bundlename, System.Action sucAction)
    {
        // Lowercasing matches the lowercase keys LoadBundleOnWeb stores; mixed-case names would
        // otherwise never be seen as loaded.
        bundlename = bundlename.ToLower();
        // The sorted list contains the bundle itself, which the loop skips.
        string[] dependencies = GetSortedDependencies(bundlename);
        foreach (string dependency in dependencies)
        {
            if (dependency == bundlename)
            {
                continue;
            }
            // Dependencies are requested leaves first and before the bundle itself. The empty
            // callback means nothing here waits for them.
            LoadAsyncBundle(dependency, () => { });
        }

        //下午测试发现部分包名字打成大写，判断包是否已加载时均用小写包名也是导致加载失败的原因，统一均为小写包名
        if (!AssetBundleDic.ContainsKey(bundlename))
        {
            // sucAction runs when LoadBundleOnWeb ends, whether or not the bundle arrived.
            LoadBundleOnWeb(bundlename, sucAction);
        }
        else
        {
            if (sucAction != null)
            {
                sucAction();
            }
        }
    }


    /// <summary>
    /// Exact key match, so callers must pass the lowercase ".unity3d" name that LoadAsyncBundle
    /// stores.
    /// </summary>
    public bool isHaveBundle(string bundlename)
    {
        return AssetBundleDic.ContainsKey(bundlename);
    }

    /// <summary>
    /// Unload(true) also unloads each asset already loaded from each bundle, then the registry is
    /// emptied.
    /// </summary>
    private void RemoveAllBundle()
    {
        foreach (var item in AssetBundleDic)
        {
            item.Value.Unload(true);
        }
        AssetBundleDic.Clear();
    }

    public void Dispose()
    {

    }
}
