/*
 * Slides a skill banner (level, name, description) down from y 920 to y 700 and back. ShowUI fills
 * it through setData. upRender places the banner off-position and starts showAni, which runs
 * moveAni and calls closeAni after four seconds. closeAni slides the banner back up and closes the
 * panel. Awake stores the live panel in a static field so other code can end the banner early
 * through Instance.closeAni().
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RogueTipsUI_C : BaseUI_C
{
    public static string prefabPath = "RogueTipsUI";

    private static RogueTipsUI_C _instance = null;

    public static RogueTipsUI_C Instance
    {
        get {
            return _instance;
        }
    }

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public static void ShowUI(RogueSkillDataStruct skill)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            RogueTipsUI_C panel = ui.GetComponent<RogueTipsUI_C>();
            if (panel == null)
            {
                panel = ui.AddComponent<RogueTipsUI_C>();
            }
            panel.setData(skill);
        }, uiLayer.topui);
    }

    protected Text level;
    protected Text desc;
    protected Text nameText;
    protected Transform top;

    private void Awake()
    {
        base.Awake();

        top = transform.Find("top");

        level = top.Find("level").GetComponent<Text>();
        desc = top.Find("desc").GetComponent<Text>();
        nameText = top.Find("name").GetComponent<Text>();

        _instance = this;
    }

    private void OnDisable()
    {
        base.OnDisable();
        StopAllCoroutines();
        clearRender();
    }

    public void setData(RogueSkillDataStruct skill)
    {
        if (skill != null)
        {
            upRender(skill);
        }
        else
        {
            clearRender();
        }
    }

    private void upRender(RogueSkillDataStruct skill)
    {
        Vector3 pos = top.transform.localPosition;
        // The banner is snapped to the hidden height before the texts change, so the slide always
        // starts from the same place.
        pos.y = 920;
        top.transform.localPosition = pos;
        level.text = string.Format("Lv.{0}", skill.level);
        desc.text = skill.tempDesc;
        nameText.text = skill.tempName;

        pos.y = 700;
        StartCoroutine(showAni(pos));
    }

    IEnumerator showAni(Vector3 pos)
    {
        // The slide runs as its own coroutine while this one counts four seconds from the start of
        // the slide.
        StartCoroutine(moveAni(pos));
        yield return new WaitForSeconds(4);
        closeAni();
    }

    /// <summary>
    /// Each frame it lerps from the current position toward the target with a growing factor, so
    /// the motion eases out and ends at the target after about one second. The final assignment
    /// removes any leftover gap.
    /// </summary>
    IEnumerator moveAni(Vector3 pos, System.Action call = null)
    {
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime;
            top.transform.localPosition = Vector3.Lerp(top.transform.localPosition, pos, t / 1);
            yield return 0;
        }
        top.transform.localPosition = pos;
        call?.Invoke();
    }

    public void closeAni()
    {
        // Stops the pending four-second timer as well, so an early call does not lead to a second
        // close.
        StopAllCoroutines();
        if (gameObject.activeInHierarchy == false)
        {
            return;
        }
        Vector3 pos = top.transform.localPosition;
        pos.y = 920;
        StartCoroutine(moveAni(pos, () =>
        {
            CloseUI();
        }));
    }

    private void clearRender(){
        level.text = "";
        desc.text = "";
        nameText.text = "";
    }
}
