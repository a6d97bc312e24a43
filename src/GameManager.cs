/*
 * Runs the game's startup chain and keeps its shared session state. StartGame sets the frame rate,
 * registers the JSON bindings and loads the scene, then LoadInitManager hooks the app focus
 * events, binds the UI canvas and shows the loading screen. InitGame starts the services and then
 * LoginGame, which loads the configs, logs in, preloads bundles and reaches LoadEnd, where the UI
 * prefabs and player data load and the main UI opens. The EnterWarMap event then builds or reuses
 * the war map. Dispose and RestartAll tear the managers down and clear the singleton, so the next
 * access builds a fresh manager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

public class LocalStorage
{
    /// <summary>
    /// Serializes data with JsonUtility and writes it under key; Save then flushes PlayerPrefs to
    /// disk so the value survives a sudden exit.
    /// </summary>
    public static void saveItem(string key, object data)
    {
        string js = JsonUtility.ToJson(data);
        PlayerPrefs.SetString(key, js);
        PlayerPrefs.Save();
    }

    public static string getItem(string key)
    {
        // Passing null as the default makes an absent key come back as null.
        return PlayerPrefs.GetString(key, null);
    }
}

public class GameManager
    {
    /// <summary>
    /// Filled through AddConfig and cleared at the start of each LoadConfig, so a login retry that
    /// reloads configs does not pile up duplicate entries.
    /// </summary>
    private List<IConfigLoad> configArray = new List<IConfigLoad>();
    private static GameManager instance;
    private Canvas curCanvas;
    public static GameManager Instance
    {
        get
        {
            // Created on first access; after Dispose or RestartAll nulls it, the next access
            // builds a new manager with no canvas and an empty config list.
            if (instance == null)
            {
                instance = new GameManager();
            }
            return instance;
        }
    }
    /// <summary>
    /// Screen size captured once in InitAction and reapplied when the macOS player regains focus.
    /// </summary>
    private int width;
    private int height;
    /// <summary>
    /// 当前游戏语言环境
    /// </summary>
    public Language CurrentLanguage
    {
        get
        {
            // The setter stores the enum's integer as text, and the switch maps "0" to "4" back;
            // an absent key or any other text falls to default and follows the system language.
            string langTag = PlayerPrefs.GetString("saveLanguage");
            Language languageTag = Language.Chinese;
            //如果是空的 就是使用模式语言
            switch (langTag)
            {
                case "0":
                    languageTag = Language.Chinese;
                    break;
                case "1":
                    languageTag = Language.English;
                    break;
                case "2":
                    languageTag = Language.ChineseTraditional;//繁体 
                    break;
                case "3":
                    languageTag = Language.Spanish;//西班牙 
                    break;
                case "4":
                    languageTag = Language.Portuguese;//葡萄牙
                    break;
                // The detected language is not written back, so this check runs again on every
                // read until the setter stores a choice. For example, a Portuguese system with no
                // saved value yields Portuguese, and a German one yields English.
                default:
                    string languageName = "";
                    SystemLanguage language = Application.systemLanguage;
                    languageName = language.ToString();
                    if (languageName.CompareTo("ChineseSimplified") == 0 || languageName.CompareTo("Chinese") == 0)
                    {//简体
                        languageTag = Language.Chinese;
                    }
                    else if (languageName.CompareTo("ChineseTraditional") == 0)
                    {
                        languageTag = Language.ChineseTraditional;//繁体
                    }
                    else
                    {
                        switch (Application.systemLanguage)
                        {
                            case SystemLanguage.Spanish://西班牙
                                languageTag = Language.Spanish;
                                break;
                            case SystemLanguage.Portuguese://葡萄牙
                                languageTag = Language.Portuguese;
                                break;
                            default:
                                languageTag = Language.English;
                                break;
                        }
                    }
                    break;
            }
            return languageTag;
        }
        set
        {
            // Stores the enum's integer as a string, such as "3" for a value whose integer is 3,
            // which the getter's switch reads back.
            PlayerPrefs.SetString("saveLanguage", ((int)value).ToString());
        }
    }

    public static void StartGame() {
        Application.targetFrameRate = 60;

        //不是挂载在Mono上去的脚本需要手动注册
        LitJson.UnityTypeBindings.Register();

        Debug.Log("CODE加载完成,进入资源检测======");
        // LoadInitManager runs only once the scene has finished loading, and reaching Instance
        // here creates the singleton if needed.
        SceneLoadManager.Instance.LoadScene(() => {
            Instance.LoadInitManager();
        });
    }

    public void InitGame()
    {
        RemoteManager.Instance.InitInfo();
        SDKManager.Instance.InitManager(null);
        // InitManager and LoginGame wait for the bundle system's init callback, since both depend
        // on loaded bundles.
        BundleManager.Instance.Init(() =>
        {
            InitManager();
            LoginGame();
        });
    }

    void LoginGame()
    {
        // Login starts only after every config has loaded. On failure, the dialog's confirm calls
        // LoginGame again, which reloads all configs; cancel quits the app.
        LoadConfig(() =>
        {
            WebRequestManager.Instance.Login((bool isLoginSuc) =>
            {
                if (isLoginSuc)
                {
                    List<string> array = new List<string>() { "shader.unity3d","tietu.unity3d","uieffect.unity3d", "uiimage.unity3d","materials.unity3d",
                    "effect.unity3d","animation.unity3d","spine.unity3d", "model.unity3d","war/ui.unity3d", "icon.unity3d","video.unity3d" ,"sound.unity3d"};

                    // With no loading UI present, the bundle preload is skipped and LoadEnd runs
                    // at once.
                    if (LoadingUI_C.instance != null)
                    {
                        LoadingUI_C.instance.LoadPreAsset(array, () =>
                        {
                            LoadEnd();
                        });
                    }
                    else
                    {
                        LoadEnd();
                    }
                }
                else
                {
                    SDKManager.Instance.ReportEvent("break", "scene", "Login Fail");
                    CommonTip_C.ShowUI("Login Fail", "Login fail,\n Is login again?", ()=> {
                        LoginGame();
                    },()=> {
                        Application.Quit();
                    });
                }
            });
        });
    }

    private void LoadEnd()
    {
        Debug.Log("开始卸载字体");
        // Each step nests in the previous one's callback: the font swap, then the UI prefab
        // bundle, then the player data, and only then the event hookup and the main UI.
        UnLoadFont(() =>
        {
            Debug.Log("加载所有页面文件");
            BundleManager.Instance.LoadAssets("uiprefob.unity3d", (bool suc) =>
            {
                if (suc)
                {
                    PlayerManager.Instance.SetData(null, () =>
                    {
                        EventManager.Instance.AddAction(EventEnum.EnterWarMap, GetCall);

                        loadMaterials();

                        SDKManager.Instance.RequestProductInfo();
                        LoadWarAssets();

                        MainUI_C.ShowUI(2, 0, true);
                    });
                }
                else
                {
                    // A failed UI prefab load offers the same choice as a failed login: retry from
                    // LoginGame or quit.
                    SDKManager.Instance.ReportEvent("break", "scene", "uiprefob Load Fail");
                    CommonTip_C.ShowUI("uiprefob Load Fail", "Load fail,\n Is login again?", () => {
                        LoginGame();
                    }, () => {
                        Application.Quit();
                    });
                }
            });
        });
    }

    /// <summary>
    /// Handles only EnterWarMap, and its args are ignored.
    /// </summary>
    void GetCall(EventEnum _type, params object[] args)
    {
        switch (_type)
        {
            case EventEnum.EnterWarMap:
                EnterGame();
                break;
        }
    }

    void SetLanguage(){
    }

    void InitManager() 
    {
        WebRequestManager.Instance.InitManager();
        PlayerManager.Instance.InitManager();
        SoundManager.Instance.InitSound();
        TimeManager.Instance.OnInit();
    }

    int waitmilltime = 10;

    void EnterGame()
    {
        showWarMap();
    }

    public void LoadAssets(string abName)
    {
        // Builds the bundle name from abName, for example "War/UI" becomes "war/ui.unity3d". It
        // loads the bundle only if it is not already loaded, so repeat calls do not load it twice.
        string sceneName = abName + ".unity3d";
        sceneName = sceneName.ToLower();
        if (AssetsBundleHelper.GetAssetBundle(sceneName) == null)
        {
            AssetsBundleHelper.LoadBundle(sceneName);
        }
    }

    public void showWarMap() {
        Debug.Log("加载地图");
        string assetPath = "war/warmap".ToLower();
        // Needs a GameObject named "Main" in the scene, which becomes the map's parent.
        Transform mainTrans = GameObject.Find("Main").transform;
        //恢复场景
        if (mainTrans.Find("warmap") != null)
        {
            WarManager.Instance.enterGame();
        }
        else
        {
            // The new instance is named "warmap" so the Find check above reuses it next time
            // instead of creating a second map.
            BundleManager.Instance.GetGameObjectInBundle(assetPath, "warmap", (g) =>
            {
                GameObject warmap = GameObject.Instantiate(g, mainTrans);
                if (warmap != null)
                {
                    warmap.name = "warmap";
                    WarManager wMnager = warmap.AddComponent<WarManager>();
                    wMnager.enterGame();
                }
            });
        }
    }

    void LoadInitManager()
    {
        InitAction();

        // The canvas is looked up once and kept across scene loads, so later calls reuse it; a
        // GameObject named "Canvas" must exist.
        if (curCanvas == null)
        {
            curCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
            GameObject.DontDestroyOnLoad(curCanvas);
        }
        UIManager.Instance.Init(curCanvas.transform);
        ShowLoading();
    }

    private void ShowLoading(){
        // Loads the font, then the atlas, then shows the loading UI, each waiting for the one
        // before.
        UIManager.Instance.LoadFont(() =>
        {
            UIManager.Instance.LoadAltas(() =>
            {
                UIManager.Instance.ShowLoading();
            });
        });
    }

    public void LoadConfig(System.Action loadconfig) {
        // Clears the list, runs each config's Init, then hands the list and the callback to
        // WebRequestManager. The list holds whatever AddConfig has added by then.
        configArray.Clear();

        UpgradeConfig.Instance.Init();
        SoldierConfig.Instance.Init();
        EnemyConfig.Instance.Init();
        SkillConfig.Instance.Init();
        RogueSkillConfig.Instance.Init();
        ItemConfig.Instance.Init();
        StoreConfig.Instance.Init();
        ChapterConfig.Instance.Init();
        ChapterFightConfig.Instance.Init();
        ChapterRewardConfig.Instance.Init();
        TextConfig.Instance.Init();
        SoundConfig.Instance.Init();
        GuildConfig.Instance.Init();
        BuffConfig.Instance.Init();
        SkillBuffConfig.Instance.Init();
        TalentConfig.Instance.Init();
        EquipConfig.Instance.Init();
        FlyShipConfig.Instance.Init();
        TermConfig.Instance.Init();
        TaskConfig.Instance.Init();
        GameInitConfig.Instance.Init();
        StoreOutputConfig.Instance.Init();

        WebRequestManager.Instance.SetLoadConfig(configArray, loadconfig);
    }

    public void AddConfig(IConfigLoad config) {
        configArray.Add(config);
    }

    void LoadWarAssets() {
    }

    void UnLoadFont(System.Action SucAction) {
        // Removes the loading font bundle and the common tip bundle and closes that tip's UI, then
        // reloads the font bundle through the web path; SucAction runs only after that load, and a
        // null action is skipped.
        string assetPath = "loading/font.unity3d".ToLower();
        AssetsBundleHelper.RemoveAssetBundle(assetPath);
        UIManager.Instance.CloseUI(CommonTip_C.prefabPath, true);
        AssetsBundleHelper.RemoveAssetBundle("loading/CommonTip.unity3d");
        BundleManager.Instance.LoadBundleOnWeb(assetPath, ()=> {
            SucAction?.Invoke();
        });
    }

    //游戏退出需要资源释放
    public void Dispose()
    {
        // Releases the server config, the UI and the scene loader, then clears the singleton.
        ServerConfig.Instance.Dispose();
        UIManager.Instance.Dispose();
        SceneLoadManager.Instance.Dispose();
        instance = null;
    }

    //释放所有的资源 重新加载资源
    public void RestartAll(){
        // Unlike Dispose, also releases events and bundles and then runs GC, but leaves the server
        // config alone.
        UIManager.Instance.Dispose();
        SceneLoadManager.Instance.Dispose();
        EventManager.Instance.Dispose();
        BundleManager.Instance.Dispose();
        instance = null;
        GameSystemManager.Instance.GC();
        Debug.Log("资源释放完毕，重新加载场景");
    }

    void InitAction()
    {
        // Captures the startup resolution for the focus handler below.
        width = Screen.width;
        height = Screen.height;
        Init.Instance.OnApplicationFocusAction = (bool isfocus)=>{
            Debug.Log("OnApplicationFocus===========  "+isfocus);
            // Only a macOS player regaining focus resets to full screen at the captured size;
            // other platforms just log.
            if (Application.platform == RuntimePlatform.OSXPlayer & isfocus) {
                Screen.SetResolution(width, height, true);
            }
        };

        Init.Instance.OnApplicationPauseAction = (bool ispause)=>{
            Debug.Log("OnApplicationPause===========  "+ispause);
        };

        Init.Instance.OnApplicationQuitAction = ()=>{
            Debug.Log("OnApplicationQuit  ===========");
        };

    }

    void loadMaterials()
    {
        // Runs only in the Windows editor; every other platform returns here.
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            return;
        }
        BundleManager.Instance.GetAssetsBundleDic("materials", (dic) =>
        {
            foreach (KeyValuePair<string, UnityEngine.Object> kv in dic)
            {
                Material m = kv.Value as Material;
                // Reassigns each material's shader to the one found by the same name in the
                // running editor, replacing the shader object that came with the bundle.
                m.shader = Shader.Find(m.shader.name);
            }

            List<string> effectlist2 = new List<string>
        {
            "Flare3cgadd", "glow_07blend"
        };
            foreach(string mName in effectlist2)
            {
                // Two named materials in the uieffect bundle get the same rebinding, each in its
                // own async callback.
                BundleManager.Instance.GetMaterialInBundle("uieffect", mName, (Material ma) =>
                {
                    ma.shader = Shader.Find(ma.shader.name);
                });
            }

            List<string> effectlist3 = new List<string>
        {
            "moguglow_Material"
        };
            foreach (string mName in effectlist3)
            {
                // The same rebinding for a material in the spine bundle.
                BundleManager.Instance.GetMaterialInBundle("spine", mName, (Material ma) =>
                {
                   ma.shader = Shader.Find(ma.shader.name);
                });
            }
        });
    }
}
