/*
 * Fills one task row of the SevenDayLoginUI_C panel from a TaskInfo: description, progress bar and
 * count, an action value, one displayed reward, and one of three states (claimed, claimable or
 * go). Rewards are Vector3Int entries read as x type, y item id and z amount. Entries whose y is
 * 1016 supply the action value, and the first other entry is the one displayed. Buttons are wired
 * once in Awake to call delegates that SetInfo replaces on each call, so SetInfo must run before
 * the row is tapped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;




public class SevenDayItem : MonoBehaviour
{
    /// <summary>
    /// 奖励容器
    /// </summary>
    private Transform award;
    /// <summary>
    /// 任务内容
    /// </summary>
    private Text taskDetail;
    /// <summary>
    /// 进度条
    /// </summary>
    private Image process;
    /// <summary>
    /// 进度文字
    /// </summary>
    private Text processText;
    /// <summary>
    /// 已经领取
    /// </summary>
    private Transform got;
    /// <summary>
    /// 领取按钮
    /// </summary>
    private Transform get;
    /// <summary>
    /// 前往按钮
    /// </summary>
    private Transform go;
    /// <summary>
    /// 行动力图标
    /// </summary>
    private Image actionIcon;
    private Text actionText;
    private Action getCall, goCall;
    private SevenDayLoginUI_C mainUI;
    private void Awake()
    {
        award = transform.Find("Award");
        taskDetail = transform.Find("TaskDetail").GetComponent<Text>();
        process = transform.Find("Process").GetComponent<Image>();
        processText = transform.Find("ProcessText").GetComponent<Text>();
        actionIcon = transform.Find("ActionNum/Icon").GetComponent<Image>();
        actionText = transform.Find("ActionNum/Num").GetComponent<Text>();
        got = transform.Find("Got");
        get = transform.Find("GetBtn");
        get.Find("Text").GetComponent<Text>().text = TextConfig.Instance.GetText("text_1286");
        // Listeners call through the delegate fields, so rebinding in SetInfo swaps behaviour
        // without stacking listeners.
        get.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            getCall();
        });
        go = transform.Find("GoBtn");
        go.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            goCall();
        });
        go.Find("Text").GetComponent<Text>().text = TextConfig.Instance.GetText("text_1288");
    }
    public void SetInfo(TaskInfo dataInfo, SevenDayLoginUI_C sevenDayLoginUI_C)
    {        
        // Task record whose status 3 marks the task as claimed, the value set when claiming below.
        NewTask dic = PlayerManager.Instance.GetTasInfoByDic(dataInfo.id);
        mainUI = sevenDayLoginUI_C;
        taskDetail.text = dataInfo.desc;
        int maxProcess = dataInfo.condition;
        int process = PlayerManager.Instance.GetTaskProcess((TaskEnum)dataInfo.conditiontype);
        // Progress fill: 3 of 5 gives 0.6.
        this.process.fillAmount = (float)process / maxProcess;
        processText.text = string.Format("{0}/{1}", process, maxProcess);
        Int32 serverStatus = dic.status;
        Int32 activation = GetActionSum(dataInfo.reward);
        // The claimed state is checked before progress, so a completed task that was already
        // claimed shows only the claimed mark.
        if (serverStatus == 3)
        {
            go.gameObject.SetActive(false);
            get.gameObject.SetActive(false);
            got.gameObject.SetActive(true);
        }
        else if (process >= maxProcess)
        {
            go.gameObject.SetActive(false);
            get.gameObject.SetActive(true);
            got.gameObject.SetActive(false);
            // Claim order: add the action value to the ACTION target, mark the task claimed,
            // refresh the panel's day tasks, show and grant the full reward list (the 1016 entry
            // included), refresh the day view, then save.
            getCall = delegate ()
            {
                SDKManager.Instance.ReportEvent("sign_in_panel_fight", "p_action", "receive_btn");
                SoundManager.Instance.PlaySound(1, false);
                PlayerManager.Instance.TaskTargetAdd(TaskEnum.ACTION, activation);
                PlayerManager.Instance.SetTaskStatus(dataInfo.id, 3);
                mainUI.CallUpdateDayTask();
                List<AwardItem> awards = GetAwardList(dataInfo.reward);
                AwardShowUI_C.ShowUI(awards);
                PlayerManager.Instance.AddItem(awards);
                sevenDayLoginUI_C.UpdateDayShow();
                PlayerManager.Instance.SaveTaskInfo();
            };
        }
        else
        {
            go.gameObject.SetActive(true);
            get.gameObject.SetActive(false);
            got.gameObject.SetActive(false);
            goCall = delegate ()
            {
                SDKManager.Instance.ReportEvent("sign_in_panel_fight", "p_action", "go_btn");
                // Condition type 703 keeps the panel open while jumping; every other type closes
                // it first.
                if (dataInfo.conditiontype != 703)
                {
                    SevenDayLoginUI_C.CloseUI();
                }                
                PlayerManager.Instance.JumpUI((TaskEnum)dataInfo.conditiontype);
            };
        }
        actionText.text = activation.ToString();
        AwardItemUI awardItem = award.gameObject.GetComponent<AwardItemUI>();
        if (awardItem == null)
        {
            awardItem = award.gameObject.AddComponent<AwardItemUI>();
        }
        // Shows only the first reward whose y is not 1016; null is passed when there is none.
        awardItem.SetInfo(GetOtnerAward(dataInfo.reward), null, 90);
    }

    /// <summary>
    /// Returns z of the first entry whose y is 1016, or 0 when none matches; a second such entry is
    /// not added in. For example, [(1,1016,20),(2,3001,5)] gives 20.
    /// </summary>
    private int GetActionSum(List<Vector3Int> vector3s)
    {
        for (int i = 0; i < vector3s.Count; i++)
        {
            Vector3Int v = vector3s[i];
            if (v.y == 1016)
            {
                return v.z;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the first entry whose y is not 1016 as an AwardItem, or null for an empty list or
    /// one where every y is 1016. With the example above, it gives item 3001, amount 5, type 2.
    /// </summary>
    private AwardItem GetOtnerAward(List<Vector3Int> vector3s)
    {
        for (int i = 0; i < vector3s.Count; i++)
        {
            Vector3Int v = vector3s[i];
            if (v.y != 1016)
            {
                return new AwardItem { itemId = v.y, itemNum = v.z, type = v.x };
            }
        }
        return null;
    }

    /// <summary>
    /// Converts every entry, 1016 included, in order.
    /// </summary>
    private List<AwardItem> GetAwardList(List<Vector3Int> vector3s)
    {
        List<AwardItem> result = new List<AwardItem>();
        for (int i = 0; i < vector3s.Count; i++)
        {
            Vector3Int v = vector3s[i];
            AwardItem award = new AwardItem();
            award.itemId = v.y;
            award.itemNum = v.z;
            award.type = v.x;
            result.Add(award);
        }
        return result;
    }


}
