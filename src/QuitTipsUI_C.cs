/*
 * Confirms leaving the battle from the pause panel. Quit raises QuitGame and Cancel raises
 * CancelQuit, and both close this panel and the pause panel together, so Cancel goes straight back
 * to the running battle rather than back to the pause menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitTipsUI_C : BaseUI_C
{
    public static string prefabPath = "QuitTipsUI";

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public static void ShowUI()
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            QuitTipsUI_C panel = ui.GetComponent<QuitTipsUI_C>();
            if (panel == null)
            {
                panel = ui.AddComponent<QuitTipsUI_C>();
            }
            panel.OnInit();
        }, uiLayer.topui);
    }

    protected Button quit;
    protected Button cancel;

    private void Awake()
    {
        base.Awake();

        var group = transform.Find("btn_group");

        quit = group.Find("quit").GetComponent<Button>();
        quit.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            WarManager.Instance.DoReport("exit_btn_home_pause");
            OnClickQuit();
        });

        cancel = group.Find("cancel").GetComponent<Button>();
        cancel.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            WarManager.Instance.DoReport("cancel_btn_home_pause");
            OnClickCancel();
        });
    }

    protected void OnClickQuit()
    {
        // The event is raised before the panels close so listeners still see the pause state when
        // they react.
        EventManager.Instance.CallAction(EventEnum.QuitGame);
        CloseUI();
        PauseUI_C.CloseUI();
    }

    protected void OnClickCancel()
    {
        // CancelQuit makes WarUI_C restore Time.timeScale to 1, which resumes the frozen battle.
        EventManager.Instance.CallAction(EventEnum.CancelQuit);
        CloseUI();
        PauseUI_C.CloseUI();
    }
}
