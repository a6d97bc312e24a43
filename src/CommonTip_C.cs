/*
 * Two-button confirmation dialog. ShowUI opens the panel on the tip layer only when it is not
 * already showing, attaches the controller if the prefab lacks it, and passes in the title, body,
 * callbacks and button labels. A call made while a dialog is open is dropped, callbacks included.
 * Either button runs its callback, if one was given, and then closes the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CommonTip_C : BaseUI_C
{
    public static string prefabPath = "CommonTip";
    public static void ShowUI(string title, string content, Action sureAction = null, Action cancelAction = null, string surename = "", string cancelname = "")
    {
        if (!UIManager.Instance.isShowUI(prefabPath))
        {
            var obj = UIManager.Instance.ShowCommonUI(prefabPath, uiLayer.tip, "loading/commontip");
            CommonTip_C t = obj.GetComponent<CommonTip_C>();
            if (t == null)
                t = obj.AddComponent<CommonTip_C>();
            t.OnInit(title, content, sureAction, cancelAction, surename, cancelname);
        }
    }

    /// <summary>
    /// UpdateInfo writes into the Text references found in Awake and reads the stored button
    /// labels, so Awake must have run and the labels must be stored before it is called.
    /// </summary>
    public void OnInit(string title, string content, Action sureAction = null, Action cancelAction = null, string surename = "", string cancelname = "")
    {
        _SureAction = sureAction;
        _CancelAction = cancelAction;
        _surename = surename;
        _cancelname = cancelname;
        UpdateInfo(title, content);
    }

    private Action _SureAction;
    private Action _CancelAction;
    private Text titleText;
    private Text contentText;
    private Button sureButton;
    private Button cancelButton;
    private Text suretext;
    private Text canceltext;
    private string _surename = "";
    private string _cancelname = "";
    private void Awake()
    {
        base.Awake();
        titleText = this.transform.Find("Title").GetComponent<Text>();
        contentText = this.transform.Find("content").GetComponent<Text>();
        sureButton = this.transform.Find("SureButton").GetComponent<Button>();
        cancelButton = this.transform.Find("CancelButton").GetComponent<Button>();
        suretext = this.transform.Find("SureButton/Text (Legacy)").GetComponent<Text>();
        canceltext = this.transform.Find("CancelButton/Text (Legacy)").GetComponent<Text>();
        // The callbacks are read from the fields at click time, so a later OnInit on the same
        // component changes what the open dialog's buttons do.
        sureButton.onClick.AddListener(new UnityAction(() =>
        {
            _SureAction?.Invoke();
            UIManager.Instance.CloseUI(prefabPath, false);
        }));
        cancelButton.onClick.AddListener(new UnityAction(() =>
        {
            _CancelAction?.Invoke();
            UIManager.Instance.CloseUI(prefabPath, false);
        }));
    }
    private void UpdateInfo(string title, string content)
    {
        titleText.text = title;
        contentText.text = content;
        suretext.text = _surename;
        canceltext.text = _cancelname;
        // Null or empty labels fall back to fixed words: a surename of "" shows "sure" and a
        // cancelname of "" shows "cancel".
        if (string.IsNullOrEmpty(_surename))
        {
            suretext.text = "sure";
        }
        if (string.IsNullOrEmpty(_cancelname))
        {
            canceltext.text = "cancel";
        }
    }
}
