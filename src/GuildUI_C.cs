/*
 * Shows a step-by-step tutorial overlay. The static ShowUI opens the prefab on the top UI layer
 * and passes its parameters to OnInit, which stores them and calls UpdateInfo. UpdateInfo looks
 * the step up in GuildConfig, places the description box, sizes a clickable highlight over a
 * target rect and places the hand marker. A click runs ClickNext, which may report the step as
 * finished, closes the overlay, runs the step's callback and then opens the oldest step queued by
 * AddGuid. The queue and the DoingGuild flag are static, so every caller shares them.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class GuildUI_C: BaseUI_C
{
    public static string prefabPath = "GuildUI";
    /// <summary>
    /// Set true by ShowUI and false in ClickNext after the closing step's callback has run; a
    /// queued step then sets it true again.
    /// </summary>
    public static bool DoingGuild;
    /// <summary>
    /// Set in Awake and never cleared here; until it is set, AddGuid queues nothing.
    /// </summary>
    private static GuildUI_C       _instance;
    private        Vector3         handpos;
    private        RectTransform   showRect;
    private        Vector3         contentpos;
    private        Vector3         offsetpos;
    private        bool            record;
    private        Action          ClickAction;
    private        RectTransform   clickTargRectransform;
    private        RectTransform   clickPosRectansform;
    private        Text            contentText;
    private        RectTransform   contentRectansform;
    private        GameObject      showtip;
    private        GameObject      BackObject;
    /// <summary>
    /// The first non-zero step id OnInit accepted; it is never changed afterwards.
    /// </summary>
    private        int             enterGuildID;
    private        int             curGuildID;
    /// <summary>
    /// Steps waiting for the current one to be clicked, served oldest first; AddGuid keeps ids
    /// unique within it.
    /// </summary>
    private static List<ShowGuildInfo> waitShow;
    private Transform hand;
    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath, false);
    }
    public static void CloseAll()
    {
        if (waitShow != null)
        {
            waitShow.Clear();
        }
        CloseUI();
    }
    public static void ShowUI(int guildid, RectTransform showRect, Vector3 contentpos, Vector3 offsetpos, Action clickAction = null, bool record = true,Vector3 handpos = new Vector3() )
    {
        DoingGuild = true;
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            var cpt = ui.GetComponent<GuildUI_C>();
            if (cpt == null) { cpt = ui.AddComponent<GuildUI_C>(); }
            cpt.OnInit(guildid, showRect,contentpos, offsetpos,clickAction, record,handpos);

        },uiLayer.topui, "uiprefob");
    }

    public void OnInit(int guildid, RectTransform showRect, Vector3 contentpos, Vector3 offsetpos,Action clickAction = null, bool record = true,Vector3 handpos = new Vector3())
    {
        // Only a call repeating that first id does nothing: if the first step is 5, then 7 and
        // later 8 both display, but 5 again is skipped. Parameters are stored only when a step is
        // displayed.
        if(enterGuildID != guildid)
        {
            if (enterGuildID == 0)
            {
                enterGuildID = guildid;
            }
            this.showRect = showRect;
            this.contentpos = contentpos;
            this.offsetpos = offsetpos;
            this.ClickAction = clickAction;
            this.record = record;
            this.handpos = handpos;
            UpdateInfo(guildid);
        }
    }

    void Awake()
    {
        base.Awake();
        Button maskBtn = transform.Find("Mask").GetComponent<Button>();
        maskBtn.onClick.AddListener(delegate
        {
            GuildInfo info = GuildConfig.Instance.GetInfo(curGuildID);
            // Backdrop taps advance only when showtype is not 1, so a type-1 step needs a tap on
            // the highlighted target itself.
            if(info != null && info.showtype != 1)
            {
                ClickNext(info);
            }
        });
        BackObject = maskBtn.gameObject;
        Button clickBtn = transform.Find("maskbutton").GetComponent<Button>();
        clickBtn.onClick.AddListener(delegate
        {
            GuildInfo info = GuildConfig.Instance.GetInfo(curGuildID);
            if (info != null)
            {
                ClickNext(info);
            }
        });
        clickTargRectransform = clickBtn.GetComponent<RectTransform>();
        clickPosRectansform = transform.Find("maskpos").GetComponent<RectTransform>();
        contentRectansform = transform.Find("content").GetComponent<RectTransform>();
        contentText = transform.Find("content/value").GetComponent<Text>();
        showtip = transform.Find("tip").gameObject;
        hand = transform.Find("maskbutton/box");
        _instance = this;
    }

    void UpdateInfo(int guildid)
    {
        // This is set before the null check, so an id missing from GuildConfig still becomes
        // current while the previous visuals stay on screen.
        curGuildID = guildid;
        GuildInfo ginfo = GuildConfig.Instance.GetInfo(guildid);
        if(ginfo == null) return;
        contentRectansform.localPosition = contentpos;
        contentText.text = ginfo.des;
        BackObject.gameObject.SetActive(true);
        clickTargRectransform.gameObject.SetActive(true);
        clickPosRectansform.gameObject.SetActive(true);
        contentRectansform.gameObject.SetActive(!string.IsNullOrEmpty(ginfo.des));
        if (showRect != null)
        {
            // The highlight copies the target's world position and size, then moves by -offsetpos
            // in its local space; an offsetpos of (10,0,0) moves it 10 local units toward negative
            // x. maskpos then follows the shifted spot.
            clickTargRectransform.position = showRect.position;
            clickTargRectransform.sizeDelta = showRect.sizeDelta;
            RectTransform clickT = clickTargRectransform;
            clickT.localPosition = clickT.localPosition - offsetpos;
            clickPosRectansform.position = clickTargRectransform.position;
            clickPosRectansform.sizeDelta = showRect.sizeDelta;
        }
        else
        {
            clickTargRectransform.gameObject.SetActive(false);
            clickPosRectansform.gameObject.SetActive(false);
        }

        // A zero handpos, the parameter default, means none was given, so the hand goes back to
        // its local origin inside the highlight rather than to a world point.
        if (handpos.Equals(Vector3.zero))
        {
            hand.localPosition = Vector3.zero;
        }
        else
        {
            hand.position = handpos;
        }
        // Showtype 1 hides the tip, and 3 shows it and hides the clickable highlight. Type 2 and
        // any other value leave the tip as the previous step left it.
        switch (ginfo.showtype) 
        {
            case 2:break;
            case 1:
                showtip.gameObject.SetActive(false);
                break;
            case 3:
                showtip.gameObject.SetActive(true);
                clickTargRectransform.gameObject.SetActive(false);
                break;
        }
    }

    public static void AddGuid(int guildid, RectTransform showRect, Vector3 contentpos, Vector3 offsetpos, Action clickAction, bool record, Vector3 handpos = new Vector3())
    {
        // Steps are only queued behind one already showing, so nothing is queued without an
        // instance or for the step currently on screen.
        if(_instance == null || guildid == _instance.curGuildID)
        {
            Debug.Log("ui实例从未创建或者重复引导");
            return;
        }
        if (waitShow == null)
        {
            waitShow = new List<ShowGuildInfo>();
        }
        for (int i = waitShow.Count - 1; i >= 0; i--)
        {
            if (waitShow[i].guildid == guildid)
            {
                Debug.Log(string.Format("已经存在{0}的引导内容",guildid));
                return;
            }
        }
        waitShow.Add(new ShowGuildInfo
        {
            guildid = guildid,
            showRect = showRect,
            contentpos = contentpos,
            offsetpos = offsetpos,
            clickAction = clickAction,
            record = record,
            handpos = handpos,
        });
    }

    void ClickNext(GuildInfo ginfo)
    {
        // Steps shown with record false are not reported to PlayerManager.
        if (record)
        {
            PlayerManager.Instance.GuildEnd(ginfo.id);
        }
        record = false;
        showRect = null;
        contentpos = Vector3.zero;
        // The overlay closes before the callback runs and before the next queued step opens; that
        // step goes through ShowUI again and is re-initialised by OnInit.
        CloseUI();
        ClickAction?.Invoke();
        DoingGuild = false;
        if (waitShow != null && waitShow.Count > 0)
        {
            ShowGuildInfo wininfo = waitShow[0];
            waitShow.RemoveAt(0);
            if(wininfo != null)
            {
                ShowUI(wininfo.guildid, wininfo.showRect, wininfo.contentpos, wininfo.offsetpos, wininfo.clickAction, wininfo.record, wininfo.handpos);
            }
        }
    }
}
