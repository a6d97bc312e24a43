/*
 * Keeps a static reference to itself and the screen size captured at startup. On Android it
 * reapplies that resolution, windowed, on every focus change.
 */
using UnityEngine;

public class Main_C : MonoBehaviour
{
    public static Main_C Instance;

    private int width;
    private int height;

    void Awake()
    {
        // Instance is set in Awake and cleared in OnDestroy, so it is only valid while this object
        // lives.
        Instance = this;
        width = Screen.width;
        height = Screen.height;
    }

    void Start()
    {

    }
    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// 进入后台调用
    /// </summary>
    /// <param name="pause"></param>
    private void OnApplicationPause(bool pause)
    {
        Debug.Log("OnApplicationPause===========  " + pause);
       
    }

    /// <summary>
    /// 悬浮窗(充值会调用) 弹构等会挂起，玩家取消不会调用Focus
    /// </summary>
    /// <param name="focus"></param>
    private void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationFocus===========  " + focus);
        if (Application.platform == RuntimePlatform.Android)
        {
            // Runs on both gaining and losing focus, and always passes fullscreen false together
            // with the size saved in Awake.
            Screen.SetResolution(width, height, false);
        }
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    private void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit  ===========");
    }

}
