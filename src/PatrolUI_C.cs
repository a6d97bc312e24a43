/*
 * Drives the patrol reward panel: it reads the player's patrol record, lists the accumulated
 * reward items, shows gold and experience rates, and lets the player claim the rewards or take an
 * ad-gated quick reward. OnEnable loads the record and draws the list. After that, Update polls
 * the elapsed time every frame and redraws only when its integer value changes. Both claim paths
 * grant items through PlayerManager, redraw the panel, then open the award popup, whose close
 * callback applies pending unlocks. Tapping a listed item opens a tooltip placed beside it, and
 * tapping the same item again closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class PatrolUI_C : BaseUI_C
{
    public static PatrolUI_C instance;
    public static string prefabPath = "PatrolUI";
    /// <summary>
    /// 领取倒计时
    /// </summary>
    private Text getAwardTime;
    /// <summary>
    /// 出征时间
    /// </summary>
    private Text patrolTimeText;
    /// <summary>
    /// 速率文字
    /// </summary>
    private Text rateText1, rateText2;
    /// <summary>
    /// 物品UI
    /// </summary>
    private Transform baseItem;
    /// <summary>
    /// 物品容器
    /// </summary>
    private Transform content;
    /// <summary>
    /// 缓存正在显示的UI
    /// </summary>
    private List<AwardItemUI> awardItemUIs = new List<AwardItemUI>();
    /// <summary>
    /// 世界摄像机
    /// </summary>
    private Camera camera;
    /// <summary>
    /// 屏幕
    /// </summary>
    private Vector2 screen;
    /// <summary>
    /// 物品大小
    /// </summary>
    private Vector2 itemWH;

    private int passchapter = 1;
    /// <summary>
    /// 提示框
    /// </summary>
    private RectTransform tips;
    private Transform tipLeftRec, tipRightRec;
    private Button getbutton, getQuikButton;
    private PatrolInfo patrolInfo;
    private Text quikBtnText, tipName, tipContent;
    /// <summary>
    /// Id of the item whose tooltip is open, or -1 when none is; ShowTips compares against it to
    /// decide between opening and closing.
    /// </summary>
    private Int32 curItemId = -1;
    private Transform quikRedpoint;
    public static void CloseUI()
    {
        SDKManager.Instance.ReportEvent("patrol_panel_fight", "p_action", "close_btn");
        SoundManager.Instance.PlaySound(1, false);
        UIManager.Instance.CloseUI(prefabPath);
    }
    public static void ShowUI()
    {
        // The callback attaches this component if the prefab lacks it, so the panel works either
        // way; OnInit is then called, and it has an empty body.
        UIManager.Instance.ShowUI(prefabPath,
            delegate (GameObject ui)
            {
                PatrolUI_C component = ui.GetComponent<PatrolUI_C>();
                if (component == null)
                {
                    component = ui.AddComponent<PatrolUI_C>();
                }
                component.OnInit();
            },
            uiLayer.ui);
    }
    public void OnInit()
    {

    }
    protected override void Awake()
    {
        base.Awake();
        transform.GetComponent<Canvas>().sortingLayerName = "UI";
        // The close button and a Button added to the panel root both hide the tooltip before
        // closing, so it cannot still be open on the next show; the Bg button only hides the
        // tooltip and leaves the panel open.
        transform.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(delegate () { tips.gameObject.SetActive(false); CloseUI(); });
        transform.gameObject.AddComponent<Button>().onClick.AddListener(delegate () { tips.gameObject.SetActive(false); CloseUI(); });
        transform.Find("Bg").GetComponent<Button>().onClick.AddListener(delegate () { tips.gameObject.SetActive(false); });
        getAwardTime = transform.Find("GetAward/Text").GetComponent<Text>();
        patrolTimeText = transform.Find("Detail_Text2").GetComponent<Text>();
        rateText1 = transform.Find("Income/Item1/content").GetComponent<Text>();
        rateText2 = transform.Find("Income/Item2/content").GetComponent<Text>();
        content = transform.Find("Mask/Rect/Content");
        baseItem = transform.Find("Mask/Rect/Content/Item");
        // The grid cell size is kept so ShowTips can offset the tooltip by half an item.
        itemWH = content.GetComponent<GridLayoutGroup>().cellSize;
        // The first row is a template: it is hidden here and cloned by UpdateShow.
        baseItem.gameObject.SetActive(false);
        // Requires the panel to sit two levels below a Canvas; that canvas's world camera projects
        // item positions to screen pixels.
        camera = transform.parent.parent.GetComponent<Canvas>().worldCamera;
        // Screen size is read once here, so ShowTips keeps using the size from load time.
        screen = new Vector2(Screen.width, Screen.height);
        tips = transform.Find("Tips").GetComponent<RectTransform>();
        tipName = transform.Find("Tips/TextName").GetComponent<Text>();
        tipContent = transform.Find("Tips/Bg/TextContent").GetComponent<Text>();
        tips.gameObject.SetActive(false);
        tipLeftRec = tips.transform.Find("LeftRect");
        tipRightRec = tips.transform.Find("RightRect");

        getbutton = transform.Find("GetAward").GetComponent<Button>();
        getbutton.onClick.AddListener(GetAwardOnclick);
        getQuikButton = transform.Find("GetQuikAward").GetComponent<Button>();
        getQuikButton.onClick.AddListener(GetQuikAward);
        quikBtnText = transform.Find("GetQuikAward/Text").GetComponent<Text>();

        quikRedpoint = transform.Find("Redpoint");
        quikRedpoint.gameObject.SetActive(false);
        SetLocalText();
    }

    private void SetLocalText()
    {
        transform.Find("Top_text").GetComponent<Text>().text = TextConfig.Instance.GetText("text_1281");
        transform.Find("Detail_Text1").GetComponent<Text>().text = TextConfig.Instance.GetText("text_1282");
        transform.Find("Detail_Text3").GetComponent<Text>().text = TextConfig.Instance.GetText("text_1284");
    }

    private void UpdateData()
    {
        patrolInfo = PlayerManager.Instance.GetPatrolInfo();
    }

    /// <summary>
    /// Reuses a pool of cloned rows: all cached rows are hidden first, clones are made only when
    /// the reward list is longer than the pool, and rows are filled in order. For example, with 3
    /// cached rows and 5 items, rows 0 to 2 are reused and two clones are added; with 2 items, the
    /// third row stays hidden.
    /// </summary>
    private void UpdateShow()
    {
        for (int j = 0; j < awardItemUIs.Count; j++)
        {
            awardItemUIs[j].gameObject.SetActive(false);
        }
        var items = patrolInfo.awardItems;
        for (int i = 0; i < items.Count; i++)
        {
            if (awardItemUIs.Count < i + 1)
            {
                Transform t = GameObject.Instantiate(baseItem);
                t.SetParent(content);
                t.localScale = Vector3.one;
                t.localPosition = Vector3.zero;
                AwardItemUI awardItemUI = t.gameObject.AddComponent<AwardItemUI>();
                awardItemUIs.Add(awardItemUI);
            }
            AwardItemUI tempAwardItem = awardItemUIs[i];
            tempAwardItem.gameObject.SetActive(true);
            // Copy of the loop variable for the closure; a closure over i would see its final
            // value, items.Count, and index past the list when tapped.
            int index = i;
            tempAwardItem.SetInfo(items[i], delegate ()
            {
                ShowTips(tempAwardItem.transform, items[index].itemId);
            },110);

        }
    }

    /// <summary>
    /// Picks the quick-button caption with the same test GetQuikAward uses for its double reward:
    /// more than 1800 of elapsed time and a double count above zero. Otherwise it shows the
    /// fast-patrol count.
    /// </summary>
    private void UpdateQuiBtn()
    {
        PlayerManager playerManager = PlayerManager.Instance;
        if (HaveTime() > 1800 && playerManager.DoubleGetPatrol() > 0)
        {
            quikBtnText.text = TextConfig.Instance.GetText("text_1311", playerManager.DoubleGetPatrol());
        }
        else
        {
            quikBtnText.text = TextConfig.Instance.GetText("text_1285", playerManager.FastPatrol());
        }
    }

    void ShowTips(Transform item, Int32 itemId)
    {
        // A second tap on the same item closes the tooltip and clears the open id.
        if (curItemId == itemId)
        {
            tips.gameObject.SetActive(false);
            curItemId = -1;
        }
        else
        {
            ItemInfo itemInfo = ItemConfig.Instance.GetInfo(itemId);
            tipName.text = itemInfo.name;
            tipContent.text = itemInfo.desc;
            Vector2 pos = camera.WorldToScreenPoint(item.position);
            // Anchoring both corners at the bottom-left makes anchoredPosition an offset from the
            // bottom-left, the same origin as screen coordinates.
            tips.anchorMin = Vector2.zero;
            tips.anchorMax = Vector2.zero;

            Debug.Log(pos);
            // Items in the left half get a tooltip growing rightward from the item's lower-left
            // corner (top-left pivot, left arrow). Items in the right half get one growing
            // leftward from the lower-right corner (top-right pivot, right arrow).
            if (pos.x <= screen.x / 2)
            {
                pos = pos - itemWH / 2;
                tips.pivot = new Vector2(0, 1);
                tipLeftRec.gameObject.SetActive(true);
                tipRightRec.gameObject.SetActive(false);
            }
            else
            {
                pos = new Vector2(pos.x + itemWH.x / 2, pos.y - itemWH.y / 2);
                tips.pivot = new Vector2(1, 1);
                tipLeftRec.gameObject.SetActive(false);
                tipRightRec.gameObject.SetActive(true);
            }

            // Scales screen pixels to a 720 by 1600 span: on a 1080 by 2400 screen, pixel point
            // (540, 1200) becomes (360, 800).
            tips.anchoredPosition = new Vector3(pos.x * 720 / screen.x, pos.y * 1600 / screen.y, 0);
            curItemId = itemId;
            tips.gameObject.SetActive(true);

            // Rebuilds the background layout now so its size fits the new text in this frame
            // instead of after the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(tips.Find("Bg").gameObject.GetComponent<RectTransform>());
        }
    }

    private double GetCoinVelocity()
    {
        return PlayerManager.Instance.GetPartrolAward(ItemType.gold, 1);
    }
    private double GetExpVelocity()
    {
        return PlayerManager.Instance.GetPartrolAward(ItemType.exp, 1);
    }
    /// <summary>
    /// Both rates come from PlayerManager's patrol award for one unit of gold or experience and
    /// share one text template.
    /// </summary>
    private void ShowRate()
    {
        rateText1.text = TextConfig.Instance.GetText("text_1292", GetCoinVelocity());
        rateText2.text = TextConfig.Instance.GetText("text_1292", GetExpVelocity());
    }
    /// <summary>
    /// Each time the panel becomes visible, it reports the view, calls the SDK's PlayInsert,
    /// reloads the patrol record, redraws the list and the quick button, and refreshes the rates.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        SDKManager.Instance.ReportEvent("patrol_panel_fight", "p_action", "show");
        SDKManager.Instance.PlayInsert("patrol_panel_fight");
        UpdateShowData();
        ShowRate();
        
    }

    private void UpdateShowData()
    {
        UpdateData();
        UpdateShow();
        UpdateQuiBtn();
    }
    /// <summary>
    /// Hiding the panel raises the red-point update event and saves the patrol record.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        EventManager.Instance.CallAction(EventEnum.UpdateRedPoint);
        PlayerManager.Instance.SavePatrolInfo();
    }

    /// <summary>
    /// Saves again on destruction; for an enabled panel this follows the save in OnDisable.
    /// </summary>
    void OnDestroy()
    {
        PlayerManager.Instance.SavePatrolInfo();
    }

    private void Update()
    {
        UpdatePatrolTime();
    }

    /// <summary>
    /// The double decision is fixed before the ad plays, so a change in elapsed time during the ad
    /// cannot switch paths. The double path grants the current rewards twice and then collects
    /// them, while the normal path asks PlayerManager for a fresh list. Either way, the use is
    /// counted, the panel redrawn, the items granted and the award popup shown.
    /// </summary>
    private void GetQuikAward()
    {
        SDKManager.Instance.ReportEvent("patrol_panel_fight", "p_action", "quick_patrol_btn");
        SoundManager.Instance.PlaySound(1, false);

        bool isDouble = HaveTime() > 1800 && PlayerManager.Instance.DoubleGetPatrol() > 0;
        SDKManager.Instance.PlayAdIron(isDouble? "double_offline_revenue" : "quick_patrol", delegate (bool suc)
        {
            // A false result returns before any state changes.
            if (!suc)
            {
                return;
            }
            List<AwardItem> items = null;
            if (isDouble)
            {
                // Each current reward entry is added twice, in two passes, before GetPatrolAward
                // is called; for example, entries [gold, exp] become [gold, exp, gold, exp].
                items = new List<AwardItem>();
                for (int i = 0; i < patrolInfo.awardItems.Count; i++)
                {
                    items.Add(patrolInfo.awardItems[i]);
                }
                for (int i = 0; i < patrolInfo.awardItems.Count; i++)
                {
                    items.Add(patrolInfo.awardItems[i]);
                }
                PlayerManager.Instance.GetPatrolAward();
            }
            else
            {
                items = PlayerManager.Instance.GetPatrolAwardItems(480, 1);
            }
            PlayerManager.Instance.SetUseQuikCount(isDouble);
            UpdateShowData();
            PlayerManager.Instance.AddItem(items);
            PlayerManager.Instance.TaskTargetAdd(TaskEnum.GETPATROLAWARD);
            AwardShowUI_C.ShowUI(items,
                    delegate ()
                    {
                        // Close callback shared in form by both claim paths: feature 2 gets a
                        // temporary unlock when still locked and level exceeds 3, and feature 4
                        // when still locked and level exceeds 2. BeginShow then runs with
                        // MainUI_C.DoUnlock as its follow-up.
                        if (PlayerManager.Instance.isLock(2) && PlayerManager.Instance.Level > 3)
                        {
                            PlayerManager.Instance.AddLockTemp(2);
                        }
                        if (PlayerManager.Instance.isLock(4) && PlayerManager.Instance.Level > 2)
                        {
                            PlayerManager.Instance.AddLockTemp(4);
                        }
                        PlayerManager.Instance.BeginShow(delegate () {
                            MainUI_C.DoUnlock();
                        });
                    });
        }, "");
    }

    /// <summary>
    /// The claim goes through only after more than 600 of elapsed time; below that, a tip is shown
    /// instead. The reward list reference is read before GetPatrolAward and UpdateShowData run, and
    /// the tooltip is closed and its id cleared.
    /// </summary>
    private void GetAwardOnclick()
    {
        SDKManager.Instance.ReportEvent("patrol_panel_fight", "p_action", "receive_btn");
        if (HaveTime() > 600)
        {
            SoundManager.Instance.PlaySound(1, false);
            List<AwardItem> items = patrolInfo.awardItems;
            PlayerManager.Instance.GetPatrolAward();
            UpdateShowData();
            PlayerManager.Instance.AddItem(items);
            PlayerManager.Instance.TaskTargetAdd(TaskEnum.GETPATROLAWARD);
            tips.gameObject.SetActive(false);
            curItemId = -1;
            AwardShowUI_C.ShowUI(items,
                delegate ()
                {
                    if (PlayerManager.Instance.isLock(2) && PlayerManager.Instance.Level > 3)
                    {
                        PlayerManager.Instance.AddLockTemp(2);
                    }
                    if (PlayerManager.Instance.isLock(4) && PlayerManager.Instance.Level > 2)
                    {
                        PlayerManager.Instance.AddLockTemp(4);
                    }
                    PlayerManager.Instance.BeginShow(delegate () {
                        MainUI_C.DoUnlock();
                    });
                });


        }
        else
        {
            CommonTips_C.ShowUI(TextConfig.Instance.GetText("text_1294"));
        }
    }

    /// <summary>
    /// Last elapsed value drawn, so UpdatePatrolTime skips frames where it has not changed.
    /// </summary>
    int recordTime = 0;
    /// <summary>
    /// Last 600-step bucket that triggered a list refresh; starts at 0.
    /// </summary>
    int recordTen = 0;
    /// <summary>
    /// 更新出征倒计时
    /// </summary>
    private void UpdatePatrolTime()
    {
        // Nothing is drawn until OnEnable has loaded the record.
        if (patrolInfo == null)
        {
            return;
        }
        int havetime = HaveTime();
        if (recordTime != havetime)
        {
            // Up to 12 hours (43200), the elapsed time is shown. Under 600, the claim button shows
            // the remaining wait and is disabled; for example, 250 elapsed shows 350 remaining as
            // minutes and seconds. Past 12 hours, a fixed text replaces the elapsed time and
            // claiming is enabled.
            if (havetime <= 12 * 60 * 60)
            {
                patrolTimeText.text = TextConfig.Instance.GetText("text_1295", GetTimeStr(havetime, 2));
                if (havetime < 600)
                {
                    getAwardTime.text = GetTimeStr(600 - havetime, 1);
                    getbutton.interactable = false;
                }
                else
                {
                    getAwardTime.text = TextConfig.Instance.GetText("text_1286");
                    getbutton.interactable = true;
                }
            }
            else
            {
                getAwardTime.text = TextConfig.Instance.GetText("text_1286");
                getbutton.interactable = true;
                patrolTimeText.text = TextConfig.Instance.GetText("text_1283");
            }

            // Integer division puts elapsed time in buckets of 600: going from 1199 to 1200 moves
            // from bucket 1 to 2 and reloads and redraws the reward list. Bucket 0 never triggers
            // a refresh.
            int pi = Mathf.FloorToInt(havetime / 600);
            if (pi != 0 && pi != recordTen)
            {
                UpdateData();
                UpdateShow();
                recordTen = pi;
            }

            recordTime = havetime;

            // Past 1800, the quick caption depends on the double count, so it is refreshed on
            // every change.
            if (havetime > 1800)
            {
                UpdateQuiBtn();
            }
        }
    }

    /// <summary>
    /// Elapsed time since the patrol started; TimeManager's value is truncated to int before
    /// subtracting. Requires patrolInfo to be loaded.
    /// </summary>
    int HaveTime()
    {
        return (int)TimeManager.Instance.Time() - patrolInfo.startTime;
    }

    /// <summary>
    /// Formats a duration with localised unit suffixes. Type 1 gives hours, minutes and seconds,
    /// dropping leading units that are not needed: 3725 gives 1 hour, leaves 125 for 2 minutes,
    /// then 5 seconds. Type 2 shows whole hours only above 3600, otherwise minutes and seconds. Any
    /// other type returns an empty string.
    /// </summary>
    private string GetTimeStr(long time, Int32 type = 1)
    {
        string result = "";
        if (type == 1)
        {
            if (time > 60 * 60)
            {
                result += Mathf.Floor(time / (60 * 60)) + TextConfig.Instance.GetText("text_1291");
                time %= 60 * 60;
            }
            if (time > 60)
            {
                result += Mathf.Floor(time / 60) + TextConfig.Instance.GetText("text_1296");
                time %= 60;
            }
            result += Mathf.Floor(time) + TextConfig.Instance.GetText("text_1297");
        }
        else if (type == 2)
        {
            if (time > 60 * 60)
            {
                result += Mathf.Floor(time / (60 * 60)) + TextConfig.Instance.GetText("text_1291");
            }
            else
            {
                if (time > 60)
                {
                    result += Mathf.Floor(time / 60) + TextConfig.Instance.GetText("text_1296");
                    time %= 60;
                }
                result += Mathf.Floor(time) + TextConfig.Instance.GetText("text_1297");
            }
        }
        return result;
    }

}
