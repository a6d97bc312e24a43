/*
 * Runs a seven-day event panel with a daily task list, unlocked day by day, and a row of chests
 * paid out from an activity score. Awake finds the scene nodes and groups the player's tasks by
 * day into dicTask. Key 0 holds the chest tasks. Keys 1 to 7 hold each day's tasks. OnEnable
 * selects day 1, refreshes locks and red points, and subscribes the chest refresh to an event;
 * OnDisable unsubscribes it. Update drives a once-per-second countdown, measured from startTime,
 * that also re-evaluates which days are unlocked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SevenDayLoginUI_C : BaseUI_C
{
    public static string prefabPath = "SevenDayLoginUI";
    public static SevenDayLoginUI_C instance;
    /// <summary>
    /// Highest selectable day; it keeps this starting value until UpdateDayShow recalculates it
    /// from elapsed time.
    /// </summary>
    private int unLockDay = 4;
    /// <summary>
    /// Event start in Unix seconds, captured once in InitTaskData; later task reloads leave it
    /// unchanged.
    /// </summary>
    private long startTime = 0;
    private Text timeText;
    private Transform selectTran;
    private Transform taskItem;
    private Transform content;
    private int curDay = 0;
    /// <summary>
    /// Whole days remaining at the last countdown tick; UpdateDayShow runs again only when this
    /// value changes.
    /// </summary>
    private int shengyuDay;
    private Text expText;
    private NewTaskInfo newTaskInfo;
    /// <summary>
    /// Starts at 1 so the first Update repaints the countdown at once instead of after a full
    /// second.
    /// </summary>
    private float operateTime = 1;
    private List<Button> daybtns = new List<Button>();

    /// <summary>
    /// Tasks grouped by display key: 0 for chest tasks, 1 to 7 for the task lists of each day.
    /// </summary>
    private Dictionary<int, List<TaskInfo>> dicTask = new Dictionary<int, List<TaskInfo>>();
    /// <summary>
    /// Pool of task rows reused across days by GetItem; it only grows.
    /// </summary>
    private List<Transform> taskItemList = new List<Transform>();
    private List<Transform> boxList = new List<Transform>();
    private List<Transform> processList = new List<Transform>();

 
    private Transform tips;
    private Transform tipItem;
    private Transform tipGrid;
    /// <summary>
    /// Pool of award cells for the chest tip, grown in OpenTip to the largest award list seen.
    /// </summary>
    private List<AwardItemUI> tipsAward=new List<AwardItemUI>();
    /// <summary>
    /// Index of the chest whose tip is open; -1 means none, and clicking the same chest again
    /// closes it.
    /// </summary>
    private int curIndex = -1;
    public static void CloseUI()
    {
        SDKManager.Instance.ReportEvent("sign_in_panel_fight", "p_action", "close_btn");
        SoundManager.Instance.PlaySound(SoundEnum.TaskClose);
        UIManager.Instance.CloseUI(prefabPath);
    }

    /// <summary>
    /// The callback attaches the component if the prefab lacks it, which triggers Awake before
    /// OnInit is called.
    /// </summary>
    public static void ShowUI()
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) => { 
            SevenDayLoginUI_C uI = ui.GetComponent<SevenDayLoginUI_C>();
            if (uI == null)
            {
                uI=ui.AddComponent<SevenDayLoginUI_C>();
            }
            uI.OnInit();
        });
    }

    public void OnInit()
    {

    }

    /// <summary>
    /// Setup order matters: InitTaskData must fill dicTask before UpdateExpPorcess reads
    /// dicTask[0].
    /// </summary>
    public new void Awake()
    {
        base.Awake();
        transform.GetComponent<Canvas>().sortingLayerName = LayerName.UI;
        transform.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(CloseUI);
        transform.Find("Close").GetComponent<Button>().onClick.AddListener(CloseUI);
        timeText = transform.Find("TaskContent/TimeText").GetComponent<Text>();
        taskItem = transform.Find("TaskContent/Grid/Content/Item");
        taskItem.gameObject.SetActive(false);
        content = transform.Find("TaskContent/Grid/Content");
        expText = transform.Find("AwardProcess/Exp/Text").GetComponent<Text>();
        tips = transform.Find("AwardProcess/Awards/Tips");
        tips.gameObject.SetActive(false);
        tipGrid = tips.Find("Grid");
        tipItem = tips.Find("Grid/Content/Item");  
        tipItem.gameObject.SetActive(false);
        tips.Find("name").GetComponent<Text>().text= TextConfig.Instance.GetText("text_1298");
        transform.Find("Bg").GetComponent<Button>().onClick.AddListener(()=>
        {
            tips.gameObject.SetActive(false);
        });
        // Day buttons 1 to 7; index is copied per iteration because a lambda would otherwise
        // capture the shared loop variable and every button would report 8.
        for (int i = 1; i < 8; i++)
        {
            Button button = transform.Find("Days/Item" + i).GetComponent<Button>();
            int index = i;
            button.onClick.AddListener(() =>
            {
                DayOnclick(index);
            });
            daybtns.Add(button);
            Text text = transform.Find(string.Format("Days/Item{0}/Text", i)).GetComponent<Text>();
            text.text = i + TextConfig.Instance.GetText("text_1287");
            Text text1 = transform.Find(string.Format("Days/Item{0}/Select/Text", i)).GetComponent<Text>();
            text1.text = i + TextConfig.Instance.GetText("text_1287");
        }
        // All eight chest slots start hidden; UpdateExpPorcess shows one per chest task.
        for (int i = 1; i <= 8; i++)
        {
            Transform item = transform.Find("AwardProcess/Awards/Item" + i);
            item.gameObject.SetActive(false);
            boxList.Add(item);
        }
        for (int i = 1; i <= 8; i++)
        {
            Transform item = transform.Find("AwardProcess/Grid/Item" + i);
            processList.Add(item);
        }

        SetLocalText();

        InitTaskData();

        UpdateExpPorcess();
    }

    private void OnEnable()
    {
        SDKManager.Instance.ReportEvent("sign_in_panel_fight", "p_action", "show");
        SDKManager.Instance.PlayInsert("sign_in_panel_fight");
        DayOnclick(1);
        UpdateDayShow();
        EventManager.Instance.AddAction(EventEnum.SevenDayActionUpdate, UpdateExpPorcess);
    }

    private void SetLocalText()
    {
        transform.Find("Text").GetComponent<Text>().text = TextConfig.Instance.GetText("text_1289");
    }

    /// <summary>
    /// Loads tasks and fixes the event start time.
    /// </summary>
    private void InitTaskData()
    {
        UpdateTaskData();

        startTime = newTaskInfo.startTime;
    }

    /// <summary>
    /// Rebuilds dicTask from the player's saved task list. Type 4 tasks go under key 0 and type 3
    /// tasks under their type2 day; other types are dropped. It clears first, so repeated calls
    /// don't duplicate entries.
    /// </summary>
    private void UpdateTaskData()
    {
        newTaskInfo = PlayerManager.Instance.GetTaskInfo();
        List<NewTask> tasks = newTaskInfo.tasks;
        dicTask.Clear();
        for (int i = 0; i < tasks.Count; i++)
        {
            int id = tasks[i].sevenDayTaskId;
            TaskInfo info = TaskConfig.Instance.GetInfo(id);
            int day = -1;
            if (info.type == 4)
            {
                day = 0;
            }
            else if (info.type == 3)
            {
                day = info.type2;
            }

            if (day != -1)
            {
                if (!dicTask.ContainsKey(day))
                {
                    dicTask[day] = new List<TaskInfo>();
                }
                dicTask[day].Add(info);
            }
        }
    }
    /// <summary>
    /// Days beyond unLockDay are ignored. Otherwise it logs an analytics event, moves the Select
    /// highlight from the previous button to this one, and redraws that day's tasks. Example: index
    /// 3 reports "threeday_btn".
    /// </summary>
    private void DayOnclick(int index)
    {
        if (index > unLockDay)
        {
            return;
        }
        string[] daynames = new string[]
        {
            "one", "two", "three", "four", "five", "six", "seven"
        };
        if ((index - 1) >= 0&&(index - 1)<daynames.Length)
        {
            SDKManager.Instance.ReportEvent("sign_in_panel_fight", "p_action", daynames[index - 1] + "day_btn");
        }
        if (selectTran)
        {
            selectTran.Find("Select").gameObject.SetActive(false);
        }
        selectTran = daybtns[index - 1].transform;
        selectTran.Find("Select").gameObject.SetActive(true);
        UpdateDayTask(index);
    }

    /// <summary>
    /// Unlocked days equal elapsed time divided by Const.DAYTIME, rounded up and capped at 7.
    /// Example: 1.2 days elapsed gives 2. A locked day shows its Lock node and never a red point.
    /// </summary>
    public void UpdateDayShow()
    {
        float time = GetNowTime() - startTime;
        unLockDay = Mathf.CeilToInt(time / Const.DAYTIME);
        unLockDay=unLockDay>7?7:unLockDay;
        for (int i = 0; i < 7; i++)
        {
            daybtns[i].transform.Find("Lock").gameObject.SetActive(i>=unLockDay);
            daybtns[i].transform.Find("Redpoint").gameObject.SetActive(GetRedpoint(i + 1)&&i<unLockDay);
        }
    }

    /// <summary>
    /// True when any task for the given day is not yet rewarded and the player's progress counter
    /// for that task's condition type has reached its condition. The counter is shared per
    /// condition type, not kept per task.
    /// </summary>
    public bool GetRedpoint(int index)
    {
        List<TaskInfo> list = dicTask[index];

        for (int i = 0; i < list.Count; i++)
        {
            TaskInfo task = list[i];
            NewTask task1=PlayerManager.Instance.GetTasInfoByDic(task.id);
            
                int count = PlayerManager.Instance.GetTaskProcess((TaskEnum)task.conditiontype);

                if (task1.status != (int)TaskStatus.Rewarded && count>=task.condition)

                {
                    return true;
                }
            
        }

        return false;
    }

    /// <summary>
    /// Redraws the activity score and the chest row from dicTask[0], in list order. Each chest i
    /// fills its bar segment from the previous chest's condition up to its own. Example: conditions
    /// 20 and 40 with score 30 give (30-0)/20 = 1.5 for the first segment, which the Image clamps
    /// to full, and (30-20)/20 = 0.5 for the second. Listeners are cleared before new ones are
    /// added, so repeated refreshes don't stack handlers.
    /// </summary>
    public void UpdateExpPorcess(EventEnum eventtype = EventEnum.SevenDayActionUpdate, params object[] value)
    {
        int exp = PlayerManager.Instance.Activetion;
        expText.text = exp.ToString();

        List<TaskInfo> tasks = dicTask[0];
        for (int i = 0; i < tasks.Count; i++)
        {
            TaskInfo task = tasks[i];
            Transform item = boxList[i];
            NewTask task1 = PlayerManager.Instance.GetTasInfoByDic(task.id);
            item.gameObject.SetActive(true);
            item.Find("Num").GetComponent<Text>().text = task.condition.ToString();
            int lastCount = i == 0 ? 0 : tasks[i - 1].condition;
            float progress = (float)(exp - lastCount) / (float)(task.condition - lastCount);
            processList[i].Find("Full").GetComponent<Image>().fillAmount = progress;
            Button btn = item.GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            List<AwardItem> awardItems = GetAwardList(task.reward);
            btn.onClick.RemoveAllListeners();
            // Analytics label: type2 8 gives "box_end_btn"; otherwise the condition is used, e.g.
            // condition 40 gives "box40_btn".
            string boxtype = task.type2 == 8 ? "box_end_btn" : string.Format("box{0}_btn", task.condition);
            //前7个宝箱
            if (i < 7)
            {
                Transform iconClose = item.Find("IconClose");
                Transform iconOpen = item.Find("IconOpen");
                Animator animator = item.GetComponent<Animator>();
                //已经领取
                if (task1.status == (int)TaskStatus.Rewarded)
                {
                    iconClose.gameObject.SetActive(true);
                    iconOpen.gameObject.SetActive(false);
                    item.Find("Ligth").gameObject.SetActive(false);
                    item.Find("Effect").gameObject.SetActive(false);
                    animator.Play("box1");
                    animator.speed = 0;
                }
                else
                {
                    iconClose.gameObject.SetActive(false);
                    iconOpen.gameObject.SetActive(true);
                    //已经完成未领取
                    if (exp >= task.condition)
                    {
                        
                        item.Find("Ligth").gameObject.SetActive(true);
                        item.Find("Effect").gameObject.SetActive(true);
                        animator.Play("box1");
                        animator.speed = 1;
                        // Claim order: mark as rewarded, redraw the chests so this one turns to
                        // its claimed state, show the award popup, grant the items, refresh the
                        // day red points, then save.
                        btn.onClick.AddListener(() => {

                            SDKManager.Instance.ReportEvent("sign_in_panel_fight", "p_action", boxtype);
                            PlayerManager.Instance.SetTaskStatus(task.id, (int)TaskStatus.Rewarded);
                            UpdateExpPorcess();
                            AwardShowUI_C.ShowUI(awardItems, null);
                            PlayerManager.Instance.AddItem(awardItems);
                            UpdateDayShow();
                            PlayerManager.Instance.SaveTaskInfo();
                        });
                    }
                    //未完成
                    else
                    {
                        item.Find("Ligth").gameObject.SetActive(false);
                        item.Find("Effect").gameObject.SetActive(false);
                        animator.Play("box1");
                        animator.speed = 0;
                        // k holds this chest's index for the closure; OpenTip compares it with
                        // curIndex to toggle the tip.
                        int k = i;
                        btn.onClick.AddListener(() =>
                        {
                            SDKManager.Instance.ReportEvent("sign_in_panel_fight", "p_action", boxtype);
                            OpenTip(item, awardItems, k);
                        });
                    }
                }

            }
            //最后一个宝箱
            else
            {
                Text text = item.Find("TextQ").GetComponent<Text>();
                text.text = task.condition.ToString();
                if (awardItems!=null&&task1.status != (int)TaskStatus.Rewarded)
                {
                    // The eighth slot shows its first award through an AwardItemUI attached to the
                    // chest itself, and only while unclaimed.
                    item.gameObject.AddComponent<AwardItemUI>().SetInfo(awardItems[0]);
                    if (exp >= task.condition)
                    {
                        btn.onClick.AddListener(() => {
                            SDKManager.Instance.ReportEvent("sign_in_panel_fight", "p_action", boxtype);
                            PlayerManager.Instance.SetTaskStatus(task.id, (int)TaskStatus.Rewarded);
                            UpdateExpPorcess();
                            AwardShowUI_C.ShowUI(awardItems, null);
                            PlayerManager.Instance.AddItem(awardItems);
                            UpdateDayShow();
                            PlayerManager.Instance.SaveTaskInfo();
                        });     
                    }
                    else
                    {
                        int k = i;
                        btn.onClick.AddListener(() => {
                            SDKManager.Instance.ReportEvent("sign_in_panel_fight", "p_action", boxtype);
                            OpenTip(item, awardItems, k);
                        });
                    }
                }
            }
        }
    }


    /// <summary>
    /// Places the shared tip 40 units above the clicked chest. It grows the cell pool to the award
    /// count, hides every cell, then fills and shows only as many cells as there are awards. The
    /// layout is rebuilt at once so the grid sizes itself before it is drawn.
    /// </summary>
    private void OpenTip(Transform node, List<AwardItem> awardItems,int index)
    {
        if (curIndex == index)
        {
            tips.gameObject.SetActive(false);
            curIndex = -1;
            return;
        }
        curIndex = index;
        tips.gameObject.SetActive(true);
        tips.localPosition = new Vector2(node.localPosition.x, node.localPosition.y+40);
        int add=awardItems.Count- tipsAward.Count;
        for (int i = 0; i < add; i++)
        {
            Transform t=Instantiate(tipItem);
            t.gameObject.SetActive(true);
            t.parent=tipItem.parent;
            t.localScale = Vector3.one;
            t.localPosition = Vector3.zero;
            AwardItemUI awardItemUI=t.gameObject.AddComponent<AwardItemUI>();
            tipsAward.Add(awardItemUI);
        }
        for (int i = 0; i < tipsAward.Count; i++)
        {
            tipsAward[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < awardItems.Count; i++)
        {
            AwardItemUI item = tipsAward[i];
            item.gameObject.SetActive(true);
            item.SetInfo(awardItems[i],null,40);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(tipGrid.gameObject.GetComponent<RectTransform>());

    }


    /// <summary>
    /// Each Vector3Int is read as x = award type, y = item id, z = amount.
    /// </summary>
    private List<AwardItem> GetAwardList(List<Vector3Int> vector3s)
    {
        List<AwardItem> list = new List<AwardItem>();
        for (int i = 0; i < vector3s.Count; i++)
        {
            Vector3 v = vector3s[i];
            AwardItem info = new AwardItem();
            info.itemId = (int)v.y;
            info.itemNum= (int)v.z;
            info.type = (int)v.x;
            list.Add(info);
        }
        return list;
    }

    /// <summary>
    /// Current UTC time in whole seconds since the Unix epoch, the same scale as startTime.
    /// </summary>
    private long GetNowTime()
    {
        TimeSpan timeSpan =System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1));
        return (long)timeSpan.TotalSeconds;
    }

    private void Update()
    {
        UpdateSeveDayTime();
    }

    /// <summary>
    /// Runs only until one week (Const.WEEKTIME) after startTime. It accumulates frame time and
    /// repaints at most once per second.
    /// </summary>
    private void UpdateSeveDayTime()
    {
        long time=GetNowTime();
        if(time< startTime + Const.WEEKTIME)
        {
            operateTime += Time.deltaTime;
            if (operateTime >= 1)
            {
                // Seconds left in the week; the day check below uses it too, even in a tick where
                // the text isn't refreshed.
                float lastTime = startTime + Const.WEEKTIME-time;
                if (lastTime > 0)
                {
                    string str = GetTimeStr(lastTime);
                    timeText.text = TextConfig.Instance.GetText("text_1290",str);
                }
                
                operateTime = 0;

                // Whole days left, rounded down. When this count changes, unlock states are
                // recomputed.
                int day = Mathf.FloorToInt(lastTime / Const.DAYTIME);
                if(day!= shengyuDay)
                {
                    UpdateDayShow();
                    shengyuDay = day;
                }
            }
        }
    }

    /// <summary>
    /// 时间格式
    /// </summary>
    private string GetTimeStr(float time)
    {
        // Builds a string of whole days, then whole hours of the remainder. Each part appears only
        // when strictly above its unit. Example: 2.5 days gives 2 days and 12 hours; under one
        // hour gives an empty string.
        string res = "";
        if (time > Const.DAYTIME)
        {
            res += Mathf.Floor(time / Const.DAYTIME) + TextConfig.Instance.GetText("text_1287");
            time = time % Const.DAYTIME;
        }
        if (time > Const.HOURTIME)
        {
            res += Mathf.Floor(time / Const.HOURTIME) + TextConfig.Instance.GetText("text_1291");

        }
        return res;
    }

    /// <summary>
    /// 从池子里获取物品
    /// </summary>
    private List<Transform> GetItem(int count)
    {
        // Instantiates rows only for the shortfall, parents them under content and attaches
        // SevenDayItem.
        if(taskItemList.Count < count)
        {
            int add = count - taskItemList.Count;
            for (int i = 0; i < add; i++)
            {
                Transform go=Instantiate(taskItem);
                go.SetParent(content);
                go.localScale = Vector3.one;
                go.localPosition = Vector3.zero;
                go.gameObject.AddComponent<SevenDayItem>();
                taskItemList.Add(go);
            }
        }

        // Returns the whole pool, all hidden; it may hold more rows than requested, and the caller
        // activates only the first count.
        for (int i = 0; i < taskItemList.Count; i++)
        {
            taskItemList[i].gameObject.SetActive(false);
        }
        return taskItemList;
    }

    /// <summary>
    /// 刷新任务信息
    /// </summary>
    public void CallUpdateDayTask()
    {
        UpdateTaskData();
        UpdateDayTask(curDay);
    }

    /// <summary>
    /// 更新对应天的任务展示
    /// </summary>
    private void UpdateDayTask(int index)
    {
        // curDay is recorded so CallUpdateDayTask can redraw the same day later.
        curDay = index;
        List<TaskInfo> tasks = dicTask[index];
        List<Transform> items = GetItem(tasks.Count);

        // Sorts the shared list in dicTask, so the order persists between views. Tasks with a
        // lower status value come first; with equal status, finished tasks go ahead of unfinished
        // ones. The comparer returns 0 when status and finished state both match.
        tasks.Sort((TaskInfo a, TaskInfo b) =>
         {
             NewTask taska= PlayerManager.Instance.GetTasInfoByDic(a.id);
             NewTask taskb= PlayerManager.Instance.GetTasInfoByDic(b.id); 
             int counta= PlayerManager.Instance.GetTaskProcess((TaskEnum)a.conditiontype);
             int countb = PlayerManager.Instance.GetTaskProcess((TaskEnum)b.conditiontype);
             int ca = a.condition;
             int cb = b.condition;
             if (taska.status < taskb.status)
             {
                 return -1;
             }
             else if(taska.status == taskb.status&& counta>=ca&&countb<cb)
             {
                return -1;
             }
             else if (taska.status == taskb.status && (counta >= ca) == (countb >= cb))
             {
                return 0;
             }
             return 1;
         });

        // Rows after the sort follow its order; each row gets its task and this panel through
        // SevenDayItem.SetInfo.
        for (int i = 0; i < tasks.Count; i++)
        {
            TaskInfo task = tasks[i];
            Transform go=items[i];
            go.gameObject.SetActive(true);
            go.GetComponent<SevenDayItem>().SetInfo(task, this);
        }
    }

    /// <summary>
    /// Closes any open tip, signals other UI to refresh red points, and removes the handler added
    /// in OnEnable.
    /// </summary>
    private void OnDisable()
    {
        tips.gameObject.SetActive(false);
        EventManager.Instance.CallAction(EventEnum.UpdateRedPoint);
        EventManager.Instance.RemoveAction(EventEnum.SevenDayActionUpdate,UpdateExpPorcess);
    }

    /// <summary>
    /// Saves task state when the panel is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        PlayerManager.Instance.SaveTaskInfo();
    }
}
