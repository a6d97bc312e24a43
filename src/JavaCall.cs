/*
 * Holds a native Android helper object and the current Unity activity so game code can ask the
 * device to vibrate; on other platforms both stay null and calls do nothing.
 */
using UnityEngine;

public class JavaCall
{
    private static JavaCall _instance;
    private AndroidJavaClass jc;
    private AndroidJavaObject curActivty;
    private AndroidJavaObject utils;

    public static JavaCall Instance
    {
        get
        {
            //判断实例是否存在
            if (_instance == null)
            {
                _instance = new JavaCall();
            }
            return _instance;
        }
    }

    private JavaCall()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            utils = new AndroidJavaObject("com.zaldarex.Utils", new object[] { });
            // The UnityPlayer class handle is disposed right after currentActivity is read; only
            // the activity reference is kept.
            using (jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                curActivty = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }
    }


    /// <summary>
    /// android震动方法
    /// </summary>
    /// <param name="shock"></param>
    /// <param name="index"></param>
    public void OnVibrator(long[] shock, int index)
    {
        if (Application.platform == RuntimePlatform.Android && utils != null && curActivty != null)
        {

            Debug.Log("call Android---->vibrator");
            // shock and index are passed unchanged to the helper's static StartVibrator, with the
            // activity as the first argument.
            utils.CallStatic("StartVibrator", curActivty, shock, index);
            return;
        }
    }
}
