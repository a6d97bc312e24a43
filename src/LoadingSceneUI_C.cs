/*
 * Scene-loading progress bar. While the panel exists it listens for the sceneload event and moves
 * its slider to the first event argument, and it unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingSceneUI_C : BaseUI_C
{
    public static string prefabPath = "LoadingSceneUI";
    public static void ShowUI(params object[] args)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            LoadingSceneUI_C controller = ui.GetComponent<LoadingSceneUI_C>();
            if (controller == null)
            {
                controller = ui.AddComponent<LoadingSceneUI_C>();
            }
            controller.OnInit(args);
        }, uiLayer.ui, "uiprefob");
    }

    //初始化数据
    public void OnInit(params object[] args)
    {

    }


    private Slider processslider;
    private Text processText;
    private void Awake()
    {
        base.Awake();
        processslider = this.transform.Find("Process").GetComponent<Slider>();
        processText = this.transform.Find("ShowText").GetComponent<Text>();
        EventManager.Instance.AddAction(EventEnum.sceneload, GetCall);
    }


    void GetCall(EventEnum _type, params object[] args)
    {
        switch (_type)
        {
            case EventEnum.sceneload:
                Debug.Log(args[0]);
                // The argument goes through ToString and float.Parse, so a float 0.75 becomes the
                // text "0.75" and then the slider value 0.75.
                float arg = float.Parse(args[0].ToString());
                UpdateProcess(arg);
                break;

        }
    }


    void UpdateProcess(float process)
    {
        processslider.value = process;
    }

    private void OnDestroy()
    {
        // The base call removes the UpdateText listener, and the sceneload listener added in Awake
        // is removed here.
        base.OnDestroy();
        EventManager.Instance.RemoveAction(EventEnum.sceneload, GetCall);
    }
}
