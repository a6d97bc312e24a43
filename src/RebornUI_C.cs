/*
 * Offers a single ad-paid revive with a five-second countdown. ShowUI checks the
 * WarManager.Instance.Reborned flag and sets it, so the offer appears at most once while that flag
 * stays set. Later calls answer false at once. The stored callback gets true only after a
 * successful ad, and false on mask tap or timeout. OnDisable clears the callback so a closed panel
 * cannot fire it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RebornUI_C : BaseUI_C
{
    
    public static string prefabPath = "RebornUI";

    private Action<bool> CloseCall = null;

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public static void ShowUI(Action<bool> closeCall)
    {
        if (WarManager.Instance.Reborned == true)
        {
            closeCall?.Invoke(false);
            return;
        }
        // The flag is set before the panel opens, so a second call that arrives while this one is
        // still loading is refused too.
        WarManager.Instance.Reborned = true;
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            RebornUI_C panel = ui.GetComponent<RebornUI_C>();
            if (panel == null)
            {
                panel = ui.AddComponent<RebornUI_C>();
            }
            panel.CloseCall = closeCall;
            panel.OnInit();
        }, uiLayer.topui);
    }

    private Button mask;
    private Button ad;
    private Text rbTxt;
    private Image bar;
    private Text barTxt;
    //倒计时协程
    private IEnumerator countDown = null;
    private int left_time; //剩余时间
    private void Awake()
    {
        base.Awake();

        mask = transform.Find("mask").GetComponent<Button>();
        mask.onClick.AddListener(() =>
        {
            CloseCall?.Invoke(false);
            CloseUI();
        });

        ad = transform.Find("content/ad").GetComponent<Button>();
        ad.onClick.AddListener(() =>
        {
            // The countdown pauses while the ad plays. On failure the same enumerator object is
            // started again, so it carries on from where it stopped rather than starting over at
            // 5.
            StopCoroutine(countDown);
            SDKManager.Instance.PlayAdIron("resurrection", (suc) =>
            {
                if(suc == true)
                {
                    CloseCall?.Invoke(true);
                    CloseUI();
                }else
                {
                    StartCoroutine(countDown);
                }
            });
        });

        rbTxt = ad.transform.Find("numText").GetComponent<Text>();
        bar = transform.Find("content/timebox/bar").GetComponent<Image>();
        barTxt = transform.Find("content/timebox/time").GetComponent<Text>();
    }

    private void OnEnable()
    {
        base.OnEnable();
        left_time = 5;
        bar.fillAmount = 1;
        countDown = CountDownTime();
        StartCoroutine(countDown);
        // Shows the value returned by PlayerManager.Instance.RebornCount() in brackets on the ad
        // button.
        rbTxt.text = string.Format("({0})",PlayerManager.Instance.RebornCount());
    }

    /// <summary>
    /// Runs for left_time 5, 4, 3, 2, 1, 0, so six one-second ticks. Each tick tweens the bar
    /// toward left_time / 5 (5→1.0, 4→0.8 … 0→0.0). After the 0 tick, left_time becomes -1, the
    /// loop exits, and the callback receives false.
    /// </summary>
    IEnumerator CountDownTime()
    {
        while (left_time >= 0)
        {
            float value = left_time / 5f;
            //注意这里传入的值是动画开或者结束时的时的值
            bar.DOComplete();
            bar.DOFillAmount(value, 1f);
            barTxt.text = string.Format("{0}", left_time);
            yield return new WaitForSeconds(1);
            left_time--;
        }
        CloseCall?.Invoke(false);
        CloseUI();
    }

    private void OnDisable()
    {
        base.OnDisable();
        bar.DOKill();
        countDown = null;
        StopAllCoroutines();
        CloseCall = null;
    }
}
