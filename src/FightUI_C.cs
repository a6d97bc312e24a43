/*
 * Drives the chapter fight panel. It shows the selected chapter's fight cost, title, pass mark and
 * hero, and starts a fight by spending health. It also lists chapter rewards in a horizontal strip
 * that scrolls toward the first unclaimed one. Awake looks up the child objects by path and wires
 * the buttons, and OnInit uses those references, so it must run after Awake. OnEnable starts the
 * icon spin, shows the patrol and seven-day entries according to their lock state, and subscribes
 * to the hand and red-point events; OnDisable undoes this. Reward claims go through OpenChapter,
 * which scrolls the strip again and then shows the award popup.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using XGame;

public class FightUI_C : BaseUI_C
{
    /// <summary>
    /// UIManager uses this key both to show the panel and to close it.
    /// </summary>
    public static string prefabPath = "FightUI";
    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }
    public static void ShowUI()
    {
        // The component is added if the prefab lacks it, and OnInit runs on every show, so the
        // chapter info and rewards are refreshed each time the panel opens.
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            FightUI_C fightui = ui.GetComponent<FightUI_C>();
            if (fightui == null)
            {
                fightui = ui.AddComponent<FightUI_C>();
            }
            fightui.OnInit();
        }, uiLayer.back, "uiprefob");
    }

    /// <summary>
    /// UpdateInfo fills the chapter header and hero card; InitReward builds the reward strip.
    /// </summary>
    public void OnInit()
    {
        UpdateInfo();
        InitReward();
    }

    Text spendtext;
    GameObject rewardItem;
    /// <summary>
    /// These are the reward strip items. Index i matches chapterRewardInfos[i], and the items are
    /// reused across OnInit calls.
    /// </summary>
    List< ChapterItem > ChapterList;
    /// <summary>
    /// This list is fetched once in Awake. InitReward, UpdateMove and GetNotOpenRewardIndex all
    /// index into it.
    /// </summary>
    List<ChapterRewardInfo> chapterRewardInfos;
    GameObject isTG;
    Text title;
    Image icon;
    RectTransform contentrect;
    RectTransform scrollviewrect;
    private RectTransform rect;
    GameObject itemobj;
    Image itemicon;
    Image itembackicon;
    Text nametext;
    GameObject rewarditem;
    GameObject rewardshow;
    /// <summary>
    /// Pool of preview items for the reward popup. It grows on demand and never shrinks; unused
    /// entries are only hidden.
    /// </summary>
    List<FightRewardItem> rewardAraay;
    GameObject patrol;
    GameObject savenDay;
    /// <summary>
    /// Pointer image that PlayerHandAnimation shows over a target for two seconds.
    /// </summary>
    private GameObject handTs;
    private Animation patrolanimation;
    Button giftbag;

    void Awake()
    {
        base.Awake();

        // The lists have no initializer at their declaration, so they are created here.
        if (ChapterList == null)
        {
            ChapterList = new List<ChapterItem>();
        }
        if (rewardAraay == null)
        {
            rewardAraay = new List<FightRewardItem>();
        }
        Button fightbutton = transform.Find("fightbutton").GetComponent<Button>();
        fightbutton.onClick.AddListener(() =>
        {
            // Cancels a pending DelayCall guide so it cannot pop up after the fight has started.
            StopAllCoroutines();
            SDKManager.Instance.ReportEvent("fight_panel", "p_action", "fight_btn");
            SoundManager.Instance.PlaySound((int)SoundEnum.buttonclick);
            OnFightLogic();
        });
        spendtext = fightbutton.transform.Find("content/value").GetComponent<Text>();

        title = transform.Find("title").GetComponent<Text>();
        isTG = transform.Find("ishy").gameObject;
        Button chapterButton = transform.Find("mianicon").GetComponent<Button>();
        chapterButton.onClick.AddListener(() =>
        {
            SDKManager.Instance.ReportEvent("fight_panel", "p_action", "selectpanel_btn");
            SoundManager.Instance.PlaySound((int)SoundEnum.buttonclick);
            // This panel closes before chapter selection opens on the currently selected chapter.
            CloseUI();
            ChapterUI_C.ShowUI(PlayerManager.Instance.curSelectChapterID);
        });
        icon = chapterButton.GetComponent<Image>();

        Button itemButton = transform.Find("Item").GetComponent<Button>();
        itemButton.onClick.AddListener(() =>
        {
            int chapterid = PlayerManager.Instance.curSelectChapterID;
            ChapterInfo info = ChapterConfig.Instance.GetValue(chapterid);
            if (info != null)
            {
                // The card reward view opens only when the selected chapter has a config entry.
                CardRewardUI_C.ShowUI(info.charactorid, PlayerManager.Instance.curSelectChapterID);
            }
        });
        itemobj = itemButton.gameObject;
        itemicon = itemButton.transform.Find("icon").GetComponent<Image>();
        itembackicon = itemButton.GetComponent<Image>();
        nametext = itemButton.transform.Find("name").GetComponent<Text>();

        chapterRewardInfos = PlayerManager.Instance.GetNotHaveRewardList();
        rewardItem = transform.Find("Scroll View/Viewport/ChapterContent/item").gameObject;
        // This is the template; InitReward clones it into the same parent.
        rewardItem.SetActive(false);

        contentrect = transform.Find("Scroll View/Viewport/ChapterContent").GetComponent<RectTransform>();
        scrollviewrect = transform.Find("Scroll View").GetComponent<RectTransform>();

        rewardshow = transform.Find("Reward").gameObject;
        rewarditem = rewardshow.transform.Find("Scroll View/Viewport/Content/Item").gameObject;
        rewarditem.SetActive(false);
        rewardshow.SetActive(false);

        handTs = transform.Find("Direct").gameObject;
        rect = fightbutton.GetComponent<RectTransform>();
        Button clossrewardbutton = transform.Find("Reward/rewardclosebutton").GetComponent<Button>();
        clossrewardbutton.onClick.AddListener(() =>
        {
            rewardshow.SetActive(false);
        });
        patrol = transform.Find("Activity/Patrol").gameObject;
        Button patbutton = patrol.transform.Find("PatrolBtn").GetComponent<Button>();
        patbutton.onClick.AddListener(() =>
        {
            SDKManager.Instance.ReportEvent("fight_panel", "p_action", "patrol_btn");
            SoundManager.Instance.PlaySound((int)SoundEnum.openui);
            PatrolUI_C.ShowUI();
        });
        patrolanimation = transform.Find("Activity/Patrol").GetComponent<Animation>();
        savenDay = transform.Find("Activity/SevenDay").gameObject;

        // Both entries start hidden; OnEnable or UnlockFeature decides whether they show.
        patrol.SetActive(false);
        savenDay.SetActive(false);
        Button sbutton = savenDay.transform.Find("SavenDayBtn").GetComponent<Button>();
        sbutton.onClick.AddListener(() =>
        {
            SDKManager.Instance.ReportEvent("fight_panel", "p_action", "sign_in_btn");
            SoundManager.Instance.PlaySound((int)SoundEnum.openui);
            SevenDayLoginUI_C.ShowUI();
        });

        giftbag = transform.Find("GiftBag").GetComponent<Button>();
        giftbag.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound((int)SoundEnum.openui);
            GiftBagUI_C.ShowUI(PlayerManager.Instance.gameInitInfo.gift_bag);
        });
    }
    /// <summary>
    /// Ids other than 1279 and 1280 are ignored. Each id shows its entry and initializes the data
    /// behind it, as OnEnable does for unlocked entries.
    /// </summary>
    public void UnlockFeature(int id)
    {
        switch (id)
        {
            case 1279:
                patrol.SetActive(true);
                PlayerManager.Instance.InitPatrolInfo();
                break;
            case 1280:
                savenDay.SetActive(true);
                PlayerManager.Instance.InitTask();
                break;
        }
    }
    void OnEnable()
    {
        base.OnEnable();
        Vector3 angle = new Vector3(0,0,-360);
        // Rotates the icon through a full turn every 20 seconds, looping without end after a
        // one-second delay. The "DoIcon" id lets OnDisable kill it.
        icon.rectTransform.DOLocalRotate(angle, 20, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart).SetDelay(1).SetId("DoIcon");
        PlayerManager.Instance.GetChapterData(1001);
        bool patrolOpen = !PlayerManager.Instance.isLock(1279);
        bool sevenDayOpen = !PlayerManager.Instance.isLock(1280);
        patrol.SetActive(patrolOpen);
        savenDay.SetActive(sevenDayOpen);
        if (patrolOpen)
        {
            PlayerManager.Instance.InitPatrolInfo();
        }
        if (sevenDayOpen)
        {
            PlayerManager.Instance.InitTask();
        }

        SDKManager.Instance.ReportEvent("fight_panel", "p_action", "show");
        SDKManager.Instance.PlayInsert("fight_panel");
        // These subscriptions are paired with removals in OnDisable, so the handlers run only
        // while the panel is enabled.
        EventManager.Instance.AddAction(EventEnum.HandAnimation, PlayerHandAnimation);
        EventManager.Instance.AddAction(EventEnum.UpdateRedPoint, UpdateRedPoint);
        // Refreshes the red points at once instead of waiting for the next event.
        UpdateRedPoint(EventEnum.UpdateRedPoint);
        PatrolJump();
    }
    void PatrolJump()
    {
        patrolanimation.Play();
    }
    void OnDisable()
    {
        // Kills the spin and sets the icon rotation back, so the next OnEnable starts a fresh
        // tween.
        DOTween.Kill("DoIcon");
        icon.rectTransform.localRotation = new Quaternion(0,0,0,0);
        EventManager.Instance.RemoveAction(EventEnum.HandAnimation, PlayerHandAnimation);
        EventManager.Instance.RemoveAction(EventEnum.UpdateRedPoint, UpdateRedPoint);
        CloseHand();
        StopAllCoroutines();
    }
    /// <summary>
    /// Expects value[0] to be an int. A value of 1 moves the hand onto the patrol entry, 2 moves it
    /// onto the fight button, and any other value leaves it where it was. In every case the hand is
    /// shown and then hidden after two seconds through Invoke.
    /// </summary>
    private void PlayerHandAnimation(EventEnum eventtype,params object[] value)
    {
        handTs.SetActive(true);
        if ((int)value[0] == 1)
        {
            RectTransform rect = patrol.GetComponent<RectTransform>();
            handTs.GetComponent<RectTransform>().localPosition = rect.localPosition;
        }else if ((int)value[0] == 2)
        {
            // This rect is the field set in Awake to the fight button's RectTransform; the local
            // rect belongs only to the other branch.
            handTs.GetComponent<RectTransform>().localPosition = rect.localPosition;
        }
        Invoke("CloseHand", 2f);
    }
    void CloseHand()
    {
        handTs.SetActive(false);
    }

    /// <summary>
    /// The check that isMaxPosFight must pass comes first. Then health pays the chapter cost: with
    /// Health 10 and cost 6, Health drops to 4 and EnterWarMap is raised; with Health 5, a tip and
    /// buy prompt 3 are shown instead. A chapter with no config entry does nothing.
    /// </summary>
    public void OnFightLogic()
    {
        if (!PlayerManager.Instance.isMaxPosFight())
        {
            CommonTips_C.ShowUI("text_1206", PlayerManager.Instance.MAX_FIGHT_CARD);
            return;
        }
        int chapterid = PlayerManager.Instance.curSelectChapterID;
        ChapterInfo info = ChapterConfig.Instance.GetValue(chapterid);
        if (info != null)
        {
            if(PlayerManager.Instance.Health >= info.health)
            {
                PlayerManager.Instance.Health -= info.health;
                EventManager.Instance.CallAction(EventEnum.EnterWarMap);
            }
            else
            {
                CommonTips_C.ShowUI("text_1102");
                CommonBuyTip_C.ShowUI(3);
            }
        }
    }
    void UpdateInfo()
    {
        // The gift bag button is shown only while isLock(4) is false.
        giftbag?.gameObject.SetActive(!PlayerManager.Instance.isLock(4));
        int chapterid = PlayerManager.Instance.curSelectChapterID;
        ChapterInfo info = ChapterConfig.Instance.GetValue(chapterid);
        if (info != null)
        {
            // The cost reads, for example, "x6", and the title reads as the chapter id, a dash,
            // and the chapter name.
            spendtext.text = "x" + info.health.ToString();
            title.text = info.chapterid.ToString() + "-" + info.name;
            // The chapter's sprite name is its config icon with "_unlock" added.
            UIManager.Instance.LoadSpriteInIcon(icon, info.icon+"_unlock");
            icon.SetNativeSize();
            ChapterData cd = PlayerManager.Instance.GetChapterData(chapterid);
            // The pass mark shows only when chapter data exists and reports the chapter as passed.
            if (cd != null)
            {
                isTG.SetActive(cd.isPassChapter());
            }
            else
            {
                isTG.SetActive(false);
            }
            SoldierDataStruct ssds = SoldierConfig.Instance.GetItem(info.charactorid);
            if (ssds != null)
            {
                // This local string hides the Image field named icon inside this block.
                string icon = ssds.icon;
                UIManager.Instance.LoadSpriteInIcon(itemicon, icon);
                itemicon.SetNativeSize();
                UIManager.Instance.LoadSpriteInQuality(itembackicon, ssds.quality);
                nametext.text = ssds.name;
            }
        }
    }
    /// <summary>
    /// Asks PlayerManager to grant the reward for this id and level, and does nothing on failure.
    /// On success it scrolls the strip again and runs the caller's action. If reward info came
    /// back, it shows the award popup, and when that closes it starts MainUI_C.DoUnlock if unlocks
    /// are pending.
    /// </summary>
    public void OpenChapter(ChapterRewardInfo chaprewardinfo,Action sucAction)
    {
        PlayerManager.Instance.GetReward((isSuc, rewardinfo) =>
        {
            if (isSuc)
            {
                UpdateMove();
                sucAction?.Invoke();

                if (rewardinfo == null)
                    return;
                AwardShowUI_C.ShowUI(rewardinfo.rewarddic, () =>
                {
                    if (PlayerManager.Instance.TempUnlockCount() > 0)
                    {
                        MainUI_C.DoUnlock();
                    }
                });
            }
        }, chaprewardinfo.id, chaprewardinfo.level);
    }
    /// <summary>
    /// Reuses existing strip items by index and clones the template when the list has grown. Only
    /// item 0 gets true as its second SetInfo argument. Items beyond the current count are left
    /// untouched.
    /// </summary>
    void InitReward()
    {
        rewardshow.SetActive(false);
        // Clears the player's current reward index before the strip is rebuilt.
        PlayerManager.Instance.currewardindex = "";
        for (int i = 0; i < chapterRewardInfos.Count; i++)
        {
            if (ChapterList.Count > i)
            {
                ChapterList[i].SetInfo(chapterRewardInfos[i], i == 0);
            }
            else
            {
                GameObject obj = GameObject.Instantiate(rewardItem);
                if (obj != null)
                {
                    obj.SetActive(true);
                    obj.transform.SetParent(rewardItem.transform.parent);
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    ChapterItem item = obj.AddComponent<ChapterItem>();
                    if (item != null)
                    {
                        item.SetChapter(this);
                        item.SetInfo(chapterRewardInfos[i], i == 0);
                        ChapterList.Add(item);
                    }
                }
            }
        }
        // Rebuilds the layout at once so the new items have positions before UpdateMove reads
        // them.
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollviewrect);
        UpdateMove();


        // The guide runs only when the reward-button guide is not done, the fight-button guide is
        // done, and no unlocks are pending. The short delay lets the layout settle first.
        if (!PlayerManager.Instance.isHaveGuild((int)XGame.EnumGuide.rewardbutton) && PlayerManager.Instance.isHaveGuild((int)XGame.EnumGuide.fightbutton) && PlayerManager.Instance.TempUnlockCount() == 0)
        {
            StartCoroutine(DelayCall(()=> 
            {
                // Needs at least one reward entry, since it reads item 0.
                ChapterRewardInfo chapterRewardInfo = ChapterList[0].chaprewardinfo;
                bool cangeret = PlayerManager.Instance.isCanGetReward(chapterRewardInfo.id, chapterRewardInfo.level);
                bool isgetreqard = PlayerManager.Instance.isGetReward(chapterRewardInfo.id, chapterRewardInfo.level);
                if (cangeret && !isgetreqard)
                {
                    // The pointer goes to the first strip item only if that reward can be claimed
                    // and has not been; tapping it claims the reward through OpenChapter.
                    PlayerManager.Instance.ShowGuidInID((int)XGame.EnumGuide.rewardbutton, ChapterList[0].transform.GetComponent<RectTransform>(), Vector3.zero, Vector3.zero, () =>
                    {
                        OpenChapter(chapterRewardInfo, ChapterList[0].SucAction);
                    }, true);
                }
            }, 0.03f));
        }
    }
    /// <summary>
    /// Runs call after delay seconds. StopAllCoroutines in the fight button or OnDisable cancels
    /// it.
    /// </summary>
    IEnumerator DelayCall(Action call,float delay = 0.03f)
    {
        yield return new WaitForSeconds(delay);
        call?.Invoke();
    }
    //待领取奖励下标序列
    void UpdateMove()
    {
        // The target x is the negated item x minus orgin. With a 600-wide view and an item at x
        // 834, ty is -834 + 300 = -534. The first two indices pin to 0, and the last two pin to
        // maxscroll: with 6 entries, that is -5 * 167 = -835.
        float orgin = -(scrollviewrect.sizeDelta.x / 2f);
        float maxscroll = -(chapterRewardInfos.Count - 1) * 167;
        int index = GetNotOpenRewardIndex();
        // When every reward is claimed, the index equals the entry count, and with no extra items
        // nothing moves.
        if (ChapterList.Count > index)
        {
            float ty = -ChapterList[index].transform.localPosition.x - orgin;
            if (index < 2)
            {
                ty = 0;
            }
            if (index >= chapterRewardInfos.Count - 2)
            {
                ty = maxscroll;
            }
            if (ty != contentrect.localPosition.x)
            {
                // Tweens the content over one second, and only when the target differs from the
                // current x.
                contentrect.DOLocalMoveX(ty, 1f, false).OnComplete(() =>
                {
                });
            }
        }
    }
    /// <summary>
    /// Returns the first index whose reward is not yet claimed, or the entry count if all are
    /// claimed.
    /// </summary>
    int GetNotOpenRewardIndex()
    {
        for (int i = 0; i < chapterRewardInfos.Count; i++)
        {
            ChapterRewardInfo ci = chapterRewardInfos[i];
            if (!PlayerManager.Instance.isGetReward(ci.id, ci.level))
            {
                return i;
            }
        }
        return chapterRewardInfos.Count;
    }


    /// <summary>
    /// Hides every pooled item, then shows or clones one per reward entry, passing its x, y and z
    /// to SetInfo. Pooled items beyond the entry count stay hidden.
    /// </summary>
    public void UpdateShowReward(ChapterRewardInfo cinfo)
    {
        rewardshow.SetActive(true);
        for (int i = 0; i < rewardAraay.Count; i++)
        {
            rewardAraay[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < cinfo.rewarddic.Count; i++)
        {
            Vector3Int temp = cinfo.rewarddic[i];
            if (i < rewardAraay.Count)
            {
                rewardAraay[i].gameObject.SetActive(true);
                rewardAraay[i].SetInfo(temp.x, temp.y, temp.z);
            }
            else
            {
                GameObject obj = GameObject.Instantiate(rewarditem);
                if (obj != null)
                {
                    obj.transform.SetParent(rewarditem.transform.parent);
                    obj.SetActive(true);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    FightRewardItem frw = obj.AddComponent<FightRewardItem>();
                    if (frw)
                    {
                        frw.SetInfo(temp.x, temp.y, temp.z);
                    }
                    rewardAraay.Add(frw);
                }
            }
        }
    }

   /// <summary>
   /// Returns true while useQuikCount is below 3 or tenCount is positive. For example, useQuikCount
   /// 3 with tenCount 0 gives false.
   /// </summary>
   public  bool GetPatrolRedPoint()
    {
        PatrolInfo patrolinfo = PlayerManager.Instance.GetPatrolInfo();
        int patrolCount = patrolinfo.useQuikCount;
        if (patrolCount < 3)
        {
            return true;
        }
        if (patrolinfo.tenCount > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Groups tasks by day: MercenariesTask goes to day 0, TimeTask to its type2, and other types
    /// are dropped. Day 0 tasks are checked against Activetion, and days 1–7 up to the current day
    /// against GetTaskProcess. The first task with a status other than none and enough progress
    /// gives true.
    /// </summary>
    public bool GetSevenLoginRedPoint()
    {
        int activeNum = PlayerManager.Instance.Activetion;
        NewTaskInfo ntinfo = PlayerManager.Instance.GetTaskInfo();

        List<NewTask> newtask = ntinfo.tasks;
        Dictionary<int, List<TaskInfo>> showdic = new Dictionary<int, List<TaskInfo>>();
        showdic.Clear();
        for (int i = 0; i < newtask.Count; i++)
        {
            int id = newtask[i].sevenDayTaskId;
            TaskInfo info = TaskConfig.Instance.GetInfo(id);
            int day = -1;
            if (info.type == (int)ETask.MercenariesTask)
            {
                day = 0;
            }
            else if (info.type == (int)ETask.TimeTask)
            {
                day = info.type2;
            }
            if (day != -1)
            {
                if (!showdic.ContainsKey(day))
                {
                    showdic[day] = new List<TaskInfo>();
                }
                showdic[day].Add(info);
            }
        }
        List<TaskInfo> info1List = showdic[0];
        for (int k = 0; k < info1List.Count; k++)
        {
            TaskInfo nowinfo = info1List[k];
            NewTask tempnew = PlayerManager.Instance.GetTasInfoByDic(nowinfo.id);
            if (tempnew.status != (int)ETaskStatus.none && activeNum >= nowinfo.condition)
            {
                return true;
            }
        }

        // Counts elapsed days since the start time, rounded up. For example, 1.5 days gives 2, so
        // days 1 and 2 are checked, and 0 elapsed time gives 0, so only day 0 counts.
        int nowday = (int)Mathf.CeilToInt((TimeManager.Instance.Time() - ntinfo.startTime) / (float)XGameComHelper.oneday);
        for (int i = 1; i < 8; i++)
        {
            if (i <= nowday)
            {
                List<TaskInfo> infoList = showdic[i];
                for (int j = 0; j < infoList.Count; j++)
                {
                    TaskInfo nowinfo = infoList[j];
                    NewTask tempnew = PlayerManager.Instance.GetTasInfoByDic(nowinfo.id);
                    int processnum = PlayerManager.Instance.GetTaskProcess((TaskEnum)nowinfo.conditiontype);
                    if (tempnew.status != (int)ETaskStatus.none && processnum >= nowinfo.condition)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The default arguments let this be called directly as well as through EventManager. An
    /// entry's red point updates only while that entry is active in the hierarchy. MainRedPoint
    /// with 2 is always raised, and the patrol animation replays.
    /// </summary>
    public void UpdateRedPoint(EventEnum eventtype = EventEnum.UpdateRedPoint, params object[] value)
    {
        if (patrol.gameObject.activeInHierarchy)
        {
            patrol.transform.Find("Redpoint").gameObject.SetActive(GetPatrolRedPoint());
        }
        if (savenDay.gameObject.activeInHierarchy)
        {
            savenDay.transform.Find("Redpoint").gameObject.SetActive(GetSevenLoginRedPoint());
        }
        EventManager.Instance.CallAction(EventEnum.MainRedPoint, 2);
        PatrolJump();
    }

}
