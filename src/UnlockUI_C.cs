using System;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// "Feature unlocked" popup. The feature's name is text "text_" + feature id (1-5 the main menu
/// pages, 1279 patrol, 1280 seven-day login); the close callback runs once, after the popup is
/// hidden, so it may open the popup again for the next feature.
/// </summary>
public class UnlockUI_C : BaseUI_C
{
    public static string prefabPath = "UnlockUI";
    private Text nameText;
    private Action closeCall;

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public static void ShowUI(int unlockId, Action onClose)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            UnlockUI_C comp = ui.GetComponent<UnlockUI_C>();
            if (comp == null)
            {
                comp = ui.AddComponent<UnlockUI_C>();
            }
            comp.OnInit(unlockId, onClose);
        }, uiLayer.topui);
    }

    private void OnInit(int unlockId, Action onClose)
    {
        closeCall = onClose;
        nameText.text = TextConfig.Instance.GetText("text_" + unlockId);
    }

    protected override void Awake()
    {
        base.Awake();
        nameText = transform.Find("name").GetComponent<Text>();
        transform.Find("closebutton").GetComponent<Button>().onClick.AddListener(delegate
        {
            SoundManager.Instance.PlaySound(1);
            CloseUI();
            Action call = closeCall;
            closeCall = null;
            call?.Invoke();
        });
    }
}
