using System;
using UnityEngine;

/// <summary>
/// Where config tables come from: the config bundle of the app, or json files on the config server.
/// </summary>
public enum ConfigLoadPath
{
    LocalLoad,
    ServerLoad,
}

/// <summary>
/// resload uses the bundles as they are; netload first fetches changed bundles from the resource server.
/// </summary>
public enum ResLoadPath
{
    resload,
    netload,
}

/// <summary>
/// Bootstrap component loaded with the first scene. Its fields are the scene's settings; it starts
/// the game and forwards the engine's per-frame and application messages to the game's actions.
/// </summary>
public class Init : MonoBehaviour
{
    public static Init Instance;

    public bool isGM = false;
    public ConfigLoadPath ConfigLoadPath = ConfigLoadPath.LocalLoad;
    public ResLoadPath ResLoadPath = ResLoadPath.resload;

    public Action OnUpdateAction;
    public Action<bool> OnApplicationFocusAction;
    public Action<bool> OnApplicationPauseAction;
    public Action OnApplicationQuitAction;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        GameManager.StartGame();
    }

    private void Update()
    {
        OnUpdateAction?.Invoke();
    }

    private void OnApplicationFocus(bool focus)
    {
        OnApplicationFocusAction?.Invoke(focus);
    }

    private void OnApplicationPause(bool pause)
    {
        OnApplicationPauseAction?.Invoke(pause);
    }

    private void OnApplicationQuit()
    {
        OnApplicationQuitAction?.Invoke();
    }
}
