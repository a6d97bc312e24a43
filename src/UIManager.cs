/*
 * Tracks UI panels by name in one lazily created instance, and places them on layer transforms
 * found by name under a root. Init must run once before panels are shown, because it fills the
 * layer map that every placement reads. ShowUI builds panels through BundleManager callbacks,
 * while ShowCommonUI and ShowLoading load them at once through AssetsBundleHelper. In every case,
 * a name already in the map reuses its panel: the panel is reactivated and moved to the end of the
 * layer. The close methods either deactivate panels and keep them tracked, or destroy and forget
 * them.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UIManager
{
    /// <summary>
    /// Keys are the names passed to ShowUI and ShowCommonUI, plus LoadingUI_C.prefabPath; an entry
    /// survives deactivation and is dropped only when its panel is destroyed through this class.
    /// </summary>
    private Dictionary<string, GameObject> UIDic = new Dictionary<string, GameObject>();

    private Dictionary<uiLayer, Transform> UILayerDic = new Dictionary<uiLayer, Transform>();
    private static UIManager instance;
    public static UIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UIManager();
            }
            return instance;
        }
    }



    /// <summary>
    /// Dictionary.Add throws on an existing key, so a second Init on the same instance throws
    /// before reaching CloseAllUI. A child that Find cannot locate is stored as null, so GetUILayer
    /// later returns null for that layer.
    /// </summary>
    public void Init(Transform par)
    {
        Transform back = par.Find("Back");
        this.UILayerDic.Add(uiLayer.back, back);
        Transform topUI = par.Find("UI");
        this.UILayerDic.Add(uiLayer.ui, topUI);
        Transform  drag= par.Find("DragLayer");
        this.UILayerDic.Add(uiLayer.draglayer, drag);
        Transform tips = par.Find("Tip");
        this.UILayerDic.Add(uiLayer.tip, tips);
        Transform topui = par.Find("TopUI");
        this.UILayerDic.Add(uiLayer.topui, topui);
        CloseAllUI();
        if (nosoundui == null)nosoundui = new List<string>();
        nosoundui.Clear();
    }
    /// <summary>
    /// A null layer makes Instantiate or SetParent place the panel at the scene root instead of
    /// under the canvas layers.
    /// </summary>
    public Transform GetUILayer(uiLayer _uilayer)
    {
        if (UILayerDic.ContainsKey(_uilayer))
        {
            return UILayerDic[_uilayer];
        }
        return null;
    }
   List<string> nosoundui;

   public void ShowUI(string uiname,Action<GameObject> LoadAction,uiLayer _uilayer = uiLayer.ui, string uiPathName = "uiprefob")
    {
        Debug.Log("打开ui:"+uiname);
        if (UIDic.ContainsKey(uiname))
        {
            UIDic[uiname].gameObject.SetActive(true);

            GameObject go = UIDic[uiname].gameObject;
            // This moves a reused panel into the requested layer even if it was first opened on
            // another; SetAsLastSibling then draws it above its siblings there.
            go.transform.SetParent(GetUILayer(_uilayer));
            go.transform.SetAsLastSibling();
            LoadAction?.Invoke(go);
        }
        else
        {
            // The panel is registered only once the bundle callback fires, so a second ShowUI for
            // the same name before then creates a second instance, which is discarded when its
            // callback finds the name already registered.
            DefaultCreateUI(uiPathName, uiname, (ui) => {
                // The caller's action receives the registered panel rather than the discarded
                // copy, so both racing callers end up with the same object.
                if (UIDic.ContainsKey(uiname))
                {
                    UnityEngine.Object.Destroy(ui);
                    LoadAction?.Invoke(UIDic[uiname]);
                    return;
                }
                // The action runs before registration, so an exception thrown inside it leaves the
                // new panel in the scene but untracked.
                LoadAction?.Invoke(ui);
                UIDic.Add(uiname, ui);
            }, _uilayer);
        }
    }
    /// <summary>
    /// The argument is the panel name used as the key; an unknown name does nothing.
    /// </summary>
    public void CloseUI(string uiPathName,bool isDestroy = false)
    {
        if (UIDic.ContainsKey(uiPathName))
        {
            if (isDestroy)
            {
                UnityEngine.Object.Destroy(UIDic[uiPathName].gameObject);
                UIDic.Remove(uiPathName);
            }
            else
            {
                UIDic[uiPathName].gameObject.SetActive(false);
            }
        }

    }
    /// <summary>
    /// activeInHierarchy is also false when the layer parent is inactive, unlike the activeSelf
    /// checks in the two getters below.
    /// </summary>
    public bool isShowUI(string uiPathName)
    {
        if (UIDic.ContainsKey(uiPathName))
        {
         return   UIDic[uiPathName].activeInHierarchy;
        }
        return false;
    }
    public GameObject GetShowUI(string uiPathName)
    {
        if (UIDic.ContainsKey(uiPathName))
        {
             return UIDic[uiPathName];
        }
        return null;
    }
    public GameObject GetShowObjUI(string uiPathName)
    {
        if (UIDic.ContainsKey(uiPathName) && UIDic[uiPathName].activeSelf)
        {
            return UIDic[uiPathName];
        }
        return null;
    }
    public RectTransform GetTargetUIObjRect(string uiPathName, string targetpath)
    {
        if (UIDic.ContainsKey(uiPathName) && UIDic[uiPathName].activeSelf)
        {
            // The path is relative to the panel root; a missing child yields null rather than
            // throwing.
            return UIDic[uiPathName].transform.Find(targetpath)?.GetComponent<RectTransform>();
        }
        return null;
    }

   public void UpdateAllText()
    {
        EventManager.Instance.CallAction(EventEnum.UpdateText);
    }
    public void CloseAllUI(bool isDestroy =false)
    {
        // Destroyed panels are removed only after the loop, because changing a Dictionary while
        // enumerating it throws; when only hiding, entries stay tracked for reuse.
        foreach (var item in UIDic)
        {
            if (item.Value != null)
            {
                if (isDestroy)
                {
                    UnityEngine.Object.Destroy(item.Value.gameObject);
                }
                else
                {
                    item.Value.SetActive(false);
                }
            }
        }
        if (isDestroy) UIDic.Clear();
    }

    public void CloseAllUI(List<string> noClose, bool isDestroy = false)
    {
        // Keys are gathered first and removed after the loop for the same enumeration reason. For
        // example, with panels Main and Bag, noClose holding Main, and destroy set, Bag is
        // destroyed and removed while Main is left untouched.
        List<string> delKey = new List<string>();
        foreach (var item in UIDic)
        {
            if (item.Value != null  && !noClose.Contains(item.Key))
            {
                if (isDestroy)
                {
                    UnityEngine.Object.Destroy(item.Value.gameObject);
                    delKey.Add(item.Key);
                }
                else
                {
                    item.Value.SetActive(false);
                }
            }
        }

        for (int i = 0; i < delKey.Count; i++)
        {
            if (UIDic.ContainsKey(delKey[i]))
            UIDic.Remove(delKey[i]);
        }
    }




    public void LoadSpriteInUIAltas(Image image, string name, bool useNative = false)
    {
        BundleManager.Instance.LoadSpriteInBundle("uiimage", name, (s)=> {
            image.sprite = s;
            if (useNative)
            {
                // SetNativeSize resizes the Image rect to the sprite's pixel size.
                image.SetNativeSize();
            }
        });
    }

    public void LoadSpriteInWarItem(Image image, string name)
    {
        BundleManager.Instance.LoadSpriteInBundle("war/item", name, (s) => {
            image.sprite = s;
        });
    }
    public void LoadSpriteInIcon(Image image, string name)
    {
        BundleManager.Instance.LoadSpriteInBundle("icon", name, (s) => {
            // A null result keeps the current sprite, whereas the war item loader assigns whatever
            // it receives.
            if (s != null)
            {
                image.sprite = s;
            }
        });
    }
    /// <summary>
    /// Quality 1 to 3 pick distinct icon names; 4 to 6 and any other value fall back to the initial
    /// name.
    /// </summary>
    public void LoadSpriteInQuality(Image image,int quality,bool infight = false,bool isRect =false)
    {
        string qualityStr = "role_ok";
        switch (quality)
        {
            case 1:
                qualityStr =   isRect ? "role_gk": "role_gk";
                break;
            case 2:
                qualityStr =  isRect ? "role_bk":  "role_bk"; break;
            case 3:
                qualityStr =   isRect ? "role-pk":  "role-pk"; break;
            case 4:
                qualityStr = isRect ? "role_ok":"role_ok"; break;
            case 5:
                qualityStr = isRect ? "role_ok": "role_ok"; break;
            case 6:
                qualityStr = isRect ? "role_ok" :  "role_ok"; break;
            default: break;
        }

        LoadSpriteInIcon(image,   qualityStr);
    }

    public void ShowLoading()
    {
        // Turning the existing panel off and on fires OnDisable then OnEnable on its components,
        // restarting them.
        if (this.UIDic.ContainsKey(LoadingUI_C.prefabPath))
        {
            GameObject ss = this.UIDic[LoadingUI_C.prefabPath];
            ss.SetActive(false);
            ss.SetActive(true);
        }
        else
        {
            // The bundle key is the prefab path with ".unity3d" appended, lowercased; a cached
            // bundle is used, otherwise it is loaded synchronously.
            string path = (LoadingUI_C.prefabPath + ".unity3d").ToLower();
            Dictionary<string, UnityEngine.Object> objects = AssetsBundleHelper.GetAssetBundle(path);
            if (objects == null)
            {
                objects = AssetsBundleHelper.LoadBundle(path);
            }
            // The panel always goes on the back layer, and LoadingUI_C is attached only when it is
            // first created.
            GameObject go = GameObject.Instantiate((GameObject)objects["LoadingUI"], this.GetUILayer(uiLayer.back));
            go.AddComponent<LoadingUI_C>();
            this.UIDic.Add(LoadingUI_C.prefabPath, go);
        }
        
    }

   
    /// <summary>
    /// Instantiation happens inside the bundle callback, so the panel appears only when
    /// BundleManager delivers the prefab, and nothing here registers it in the map.
    /// </summary>
    public void DefaultCreateUI(string uiPathName,string uiname, Action<GameObject> LoadAction, uiLayer _uilayer = uiLayer.ui)
    {
        BundleManager.Instance.GetGameObjectInBundle(uiPathName, uiname, (bundleGameObject) => {
             GameObject ss = GameObject.Instantiate(bundleGameObject, GetUILayer(_uilayer));
            LoadAction?.Invoke(ss);
        });
    }
    public void LoadFont(Action LoadSuc)
    {
        // When the bundle is cached, LoadSuc runs at once; otherwise it runs after the web load
        // completes.
        string key = ("loading/font.unity3d").ToLower();
        Dictionary<string, UnityEngine.Object> value = AssetsBundleHelper.GetAssetBundle(key);
        if (value == null)
        {
            AssetsBundleHelper.LoadBundleOnWeb(key, (dic) => {
                value = dic;
                LoadSuc?.Invoke();
            });
        }
        else
        {
            UnityEngine.Object font = value["Font"];
            LoadSuc?.Invoke();
        }
    }

    /// <summary>
    /// When the bundle is already cached LoadSuc is called at once.
    /// </summary>
    public void LoadAltas(Action LoadSuc)
    {
        string key = ("loading/noloading.unity3d").ToLower();
        Dictionary<string, UnityEngine.Object> value = AssetsBundleHelper.GetAssetBundle(key);
        if (value == null)
        {
            AssetsBundleHelper.LoadBundleOnWeb(key, (dic) => {
                value = dic;
                LoadSuc?.Invoke();
            });
        }
        else
        {
            LoadSuc?.Invoke();
        }
    }


    /// <summary>
    /// This is the synchronous counterpart of ShowUI and returns the panel directly. A name missing
    /// from the bundle throws KeyNotFoundException, and the cast throws if the asset is not a
    /// GameObject.
    /// </summary>
    public GameObject ShowCommonUI(string uiname, uiLayer _uilayer = uiLayer.ui, string uiPathName = "uiprefob")
    {
        Debug.Log("打开ui:" + uiname);
        if (UIDic.ContainsKey(uiname))
        {
            UIDic[uiname].gameObject.SetActive(true);

            GameObject go = UIDic[uiname].gameObject;
            go.transform.SetParent(GetUILayer(_uilayer));
            go.transform.SetAsLastSibling();
            return go;
        }
        else
        {
            string path = (uiPathName + ".unity3d").ToLower();
            Dictionary<string, UnityEngine.Object> objects = AssetsBundleHelper.GetAssetBundle(path);
            if (objects == null)
            {
                objects = AssetsBundleHelper.LoadBundle(path);
            }
            GameObject go = GameObject.Instantiate((GameObject)objects[uiname], this.GetUILayer(_uilayer));
            UIDic.Add(uiname, go);
           return go;
        }
        
    }

    /// <summary>
    /// This destroys and forgets every tracked panel, but the layer map is kept, so calling Init
    /// again on this instance would hit a duplicate key.
    /// </summary>
    public void Dispose()
    {
        CloseAllUI(true);
    }
}
