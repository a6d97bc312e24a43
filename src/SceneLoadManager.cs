/*
 * Loads the gamescene scene with its asset bundle and runs a callback once the scene has loaded.
 * LoadScene stores the callback and either loads the scene or, if it is already active, invokes
 * the callback directly. After a load, OnLoadEnd invokes the callback from Unity's sceneLoaded
 * event and unsubscribes itself, so it fires once per load. The bundle stays in one field until
 * Dispose unloads it.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoadManager
{
    static SceneLoadManager instance;
    public static SceneLoadManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SceneLoadManager();
            }
            return instance;
        }
    }

    AssetBundle assetBundle;

    Action loadAction;

    public async void LoadScene(Action loadAction)
    {
        this.loadAction = loadAction;
        if (SceneManager.GetActiveScene().name != "gamescene")
        {
            await DefaultLoadScene("gamescene", "gamescene");
        }
        else
        {
            this.loadAction?.Invoke();
        }
    }


    void OnLoadEnd(Scene s, LoadSceneMode lm)
    {
        Debug.Log("场景加载完成  ");
        SceneManager.sceneLoaded -= OnLoadEnd;
        loadAction?.Invoke();
    }

    public async Task DefaultLoadScene(string SceneName, string uiname)
    {
        // The bundle file is the lowercased scene name plus .unity3d. It is taken from the hotfix
        // folder when present there, otherwise from the app resource folder. A bundle already held
        // is reused and neither path is read.
        string BundleName = (SceneName + ".unity3d").ToLower();
        string path = System.IO.Path.Combine(PathHelper.AppHotfixResPath, BundleName);
        if (System.IO.File.Exists(path))
        {
            if (assetBundle == null)
            {
                assetBundle = AssetBundle.LoadFromFile(path);
            }
        }
        else
        {
            if (assetBundle == null)
            {
                path = System.IO.Path.Combine(PathHelper.AppResPath, BundleName);
                assetBundle = AssetBundle.LoadFromFile(path);
            }
        }
        AsyncOperation operation = SceneManager.LoadSceneAsync(uiname);
        SceneManager.sceneLoaded += OnLoadEnd;
        // Activation is held back and released once progress reaches 0.9, where Unity pauses while
        // activation is disallowed. The loop then polls every 10 ms until the load is done.
        operation.allowSceneActivation = false;
        while (!operation.isDone)
        {
            if (operation.progress >= 0.9f)
                operation.allowSceneActivation = true;
            await Task.Delay(10);
        }
        await Task.CompletedTask;
    }


    public void DefaultLoadSceneInWeb(string SceneName, string uiname)
    {
        string BundleName = (SceneName + ".unity3d").ToLower();
        string bundlePath = System.IO.Path.Combine(PathHelper.AppResPath, BundleName);
        WebRequestManager.Instance.GetBundleAssets(bundlePath, assetebundle =>
        {
            // A missing bundle shows an error dialog whose buttons do nothing, and the scene is
            // not loaded.
            if (assetebundle == null)
            {
                CommonTip_C.ShowUI("Scene Load Error", "assets bundle not found: " + BundleName, () =>
                {
                    return;

                }, () =>
                {
                    return;
                }, "sure", "cancel");
                return;
            }
            assetBundle = assetebundle;
            Debug.Log("开始场景加载");

            AsyncOperation operation = SceneManager.LoadSceneAsync(uiname);
            SceneManager.sceneLoaded += OnLoadEnd;
            // Unlike DefaultLoadScene, activation is allowed immediately here, and OnLoadEnd still
            // delivers the stored callback.
            operation.allowSceneActivation = true;
        });
    }

    public void Dispose()
    {
        if (assetBundle != null)
        {
            // Unload(true) also unloads objects loaded from the bundle. Clearing the field makes
            // the next load read the bundle again.
            assetBundle.Unload(true);
            assetBundle = null;
        }
    }

}
