/*
 * Shows a panel of randomly rolled rogue skills and reports the player's pick through a callback.
 * ShowUI opens the prefab and hands the callback to SetCall. OnEnable subscribes to
 * OnClickRogueSkillUI and rolls skills, and OnDisable undoes the subscription. Skill clicks arrive
 * through EventManager into GetCall, which broadcasts OnChooseRogueSkill, calls back and closes.
 * The reroll button spends free rerolls, then ads, then 20 diamonds. chooseCall and
 * emptyRollPending are shared between OnEnable and SetCall, so an empty roll is reported whichever
 * of the two runs first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class ChooseRogueUI_C : BaseUI_C
{
    /// <summary>
    /// The same key is used by ShowUI and CloseUI, so both address one panel instance.
    /// </summary>
    public static string prefabPath = "ChooseRogueUI";
    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    /// <summary>
    /// The callback is set after the UI object exists, and OnEnable may already have rolled skills
    /// by then, so an empty roll there is reported once the callback arrives.
    /// </summary>
    public static void ShowUI(System.Action<bool, RogueSkillDataStruct> call)
    {
        UIManager.Instance.ShowUI(prefabPath, delegate (GameObject ui)
        {
            ChooseRogueUI_C script = ui.GetComponent<ChooseRogueUI_C>();
            if (script == null)
            {
                script = ui.AddComponent<ChooseRogueUI_C>();
            }
            script.SetCall(call);

        }, uiLayer.topui);
    }

    #region 组件
    protected ScrollRect scrollRect;
    protected System.Action<bool, RogueSkillDataStruct> chooseCall;
    /// <summary>
    /// True only between an empty roll made while chooseCall was null and the next SetCall.
    /// OnEnable clears it so a flag left from an earlier showing cannot fire.
    /// </summary>
    private bool emptyRollPending;

    protected Button reChoose;
    protected Text tips;
    protected Image icon;
    protected Transform content;
    /// <summary>
    /// Holds one entry per child of the scroll content, in child order. Each entry holds that
    /// child's tag1 and tag2 objects, and UpdateTagShow indexes it by tag index.
    /// </summary>
    protected List<List<GameObject>> tagList;

    #endregion
    #region 生命周期函数
    private void Awake()
    {
        base.Awake();
        reChoose = transform.Find("content/reChoose").GetComponent<Button>();
        // The listener is added in Awake, so it is registered once and not again on each enable.
        reChoose.onClick.AddListener(delegate
        {
            SoundManager.Instance.PlaySound(1);
            WarManager.Instance.DoReport("reset_btn_skill");
            OnClickReChoose();
        });

        tips = reChoose.transform.Find("numText").GetComponent<Text>();
        icon = reChoose.transform.Find("icon").GetComponent<Image>();
        scrollRect = transform.Find("content/list").GetComponent<ScrollRect>();

        int cCount = scrollRect.content.childCount;
        tagList = new List<List<GameObject>>();
        // Every child starts hidden, and RandomRogueSkill shows only those that get a skill. Each
        // child must contain tag1 and tag2, or Find returns null and .gameObject throws.
        for (int i = 0; i < cCount; i++)
        {
            GameObject child = scrollRect.content.GetChild(i).gameObject;
            child.SetActive(false);
            Debug.Log(child);
            List<GameObject> objs = new List<GameObject>();
            for (int j = 1; j <= 2; j++)
            {
                GameObject tag = child.transform.Find(string.Format("tag{0}", j)).gameObject;
                tag.SetActive(false);
                objs.Add(tag);
            }
            tagList.Add(objs);
        }
        content = transform.Find("content");
    }

    private void OnEnable()
    {
        // Paired with RemoveAction in OnDisable, so a hidden panel ignores skill clicks.
        EventManager.Instance.AddAction(EventEnum.OnClickRogueSkillUI, GetCall);
        WarManager.Instance.DoReport("skill_panel_show");
        emptyRollPending = false;
        RandomRogueSkill();
        // Either an interstitial or a bottom banner is shown. OnDisable hides the banner.
        if (RemoteManager.Instance.CanPlayInsert("skill_panel"))
        {
            SDKManager.Instance.PlayInsert("skill_panel");
        }
        else
        {
            SDKManager.Instance.PlayBanner(XGame.BannerType.BANNER_BOTTOM);
        }

    }

    private void OnDisable()
    {
        // After this a later showing uses only the callback passed to its own ShowUI. An empty
        // roll in the next OnEnable will therefore set emptyRollPending.
        chooseCall = null;
        SDKManager.Instance.HideBanner();
        EventManager.Instance.RemoveAction(EventEnum.OnClickRogueSkillUI, GetCall);
        StopAllCoroutines();
    }

    #endregion

    #region 方法
    private void SetCall(System.Action<bool, RogueSkillDataStruct> call)
    {
        // When the roll was empty, the callback gets (true, null) at once and is not stored, since
        // the panel is already being closed.
        if (emptyRollPending)
        {
            emptyRollPending = false;
            call?.Invoke(true, null);
            return;
        }
        chooseCall = call;
    }

    private void GetCall(EventEnum _type, params object[] args)
    {
        // Other event types are ignored. args[0] must be a RogueSkillDataStruct or the cast
        // throws.
        switch (_type)
        {
            case EventEnum.OnClickRogueSkillUI:
                OnClickRogueSkillUI((RogueSkillDataStruct)args[0]);
                break;
        }
    }

    //更新重置按钮显示
    private void UpdateBtnShow()
    {
        string showNum;
        string nextIcon;
        // Resources are checked in the same order OnClickReChoose spends them, so the label shows
        // what the next click costs. Example: FreeBuySkill 0 and ADBuySkill 2 show text_1341 with
        // the ad icon.
        if (WarManager.Instance.FreeBuySkill > 0)
        {
            showNum = TextConfig.Instance.GetText("text_1310");
            nextIcon = "";
        }
        else if (WarManager.Instance.ADBuySkill > 0)
        {
            showNum = TextConfig.Instance.GetText("text_1341");
            nextIcon = "ad";
        }
        else
        {
            showNum = "20";
            nextIcon = "icon-DIMON";
        }
        tips.text = showNum;
        // An empty icon name hides the icon instead of loading a sprite.
        if (string.IsNullOrEmpty(nextIcon))
        {
            icon.gameObject.SetActive(false);
        }
        else
        {
            UIManager.Instance.LoadSpriteInIcon(icon, nextIcon);
            icon.gameObject.SetActive(true);
        }
    }

    private void UpdateTagShow(int tagIndex)
    {
        // Shows both tags of the child at tagIndex and hides every other tag. An index outside
        // 0..Count-1 hides them all.
        for (int i = tagList.Count - 1; i >= 0; i--)
        {
            for (int j = tagList[i].Count - 1; j >= 0; j--)
            {
                tagList[i][j].SetActive(tagIndex == i);
            }
        }
    }

    protected void RandomRogueSkill()
    {
        // The button refreshes before the roll, so after a paid reroll it reflects the resource
        // just spent.
        UpdateBtnShow();
        List<RogueSkillDataStruct> lst = RogueMaker.Instance.getRandomGogueSkill();
        int tagIndex = RogueMaker.Instance.GetTagIndex(lst);
        UpdateTagShow(tagIndex);

        // Pops the panel in from 0.2 to full scale over 0.2 seconds. The guides run only once the
        // tween completes, so they see the final layout.
        content.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        content.DOScale(new Vector3(1f, 1f, 1f), 0.2f).OnComplete(delegate
        {
            RectTransform rec = scrollRect.transform.GetComponent<RectTransform>();
            Vector3 offSet = Vector3.zero;
            // Places guides half the list height down. Example: a list 600 high gives y = -300.
            offSet.y -= rec.sizeDelta.y / 2f;
            // Each guide id is shown only while the player lacks it. Guide 120 anchors to star1 of
            // the tagged child and guide 117 to the reroll button. GetChild needs tagIndex to be a
            // valid child index.
            if (!PlayerManager.Instance.isHaveGuild(116))
            {
                GameObject target = scrollRect.content.GetChild(tagIndex).gameObject;
                PlayerManager.Instance.ShowGuidInID(116, null, offSet, Vector3.zero, null);
            }

            if (!PlayerManager.Instance.isHaveGuild(120))
            {
                GameObject target = scrollRect.content.GetChild(tagIndex).gameObject;
                RectTransform tReT = target.GetComponent<RectTransform>();
                PlayerManager.Instance.ShowGuidInID(120, tReT, offSet,
                    Vector3.zero, null, true, target.transform.Find("star/star1").position);
            }

            if (!PlayerManager.Instance.isHaveGuild(117))
            {
                rec = reChoose.transform.GetComponent<RectTransform>();
                PlayerManager.Instance.ShowGuidInID(117, rec, offSet,
                    Vector3.zero, null);
            }
        });

        // On an empty roll the tween has already started. The callback gets (true, null) if one is
        // set; otherwise the roll is flagged for SetCall. The panel then closes.
        if (lst == null || lst.Count == 0)
        {
            emptyRollPending = chooseCall == null;
            chooseCall?.Invoke(true, null);
            CloseUI();
            return;
        }
        int contChlidCount = scrollRect.content.childCount;
        // Child i shows lst[i]. Children past the end of the list, or with a null entry, are
        // hidden. Example: 3 children and 2 skills leave child 2 hidden.
        for (int i = 0; i < contChlidCount; i++)
        {
            Transform child = scrollRect.content.GetChild(i);
            GameObject obj = child.gameObject;

            if (lst != null && lst.Count != 0 &&
                i < lst.Count && lst[i] != null)
            {
                obj.SetActive(true);
                SkillTips_C sk = obj.GetComponent<SkillTips_C>();
                if (sk == null)
                {
                    // SkillTips_C is added on the first fill and reused afterwards.
                    sk = obj.AddComponent<SkillTips_C>();
                }
                sk.setData(lst[i]);
            }
            else
            {
                obj.SetActive(false);
            }
        }
    }

    //点击重置技能列表
    protected void OnClickReChoose()
    {
        // GM mode rerolls without spending anything.
        if (Init.Instance.isGM)
        {
            RandomRogueSkill();
        }
        else
        {
            if (WarManager.Instance.FreeBuySkill > 0)
            {
                WarManager.Instance.FreeBuySkill -= 1;
                RandomRogueSkill();
            }
            else if (WarManager.Instance.ADBuySkill > 0)
            {
                // The ad counter drops only when the ad reports success. A failed ad leaves both
                // the list and the counter unchanged.
                SDKManager.Instance.PlayAdIron("choose_skill", delegate (bool suc)
                {
                    if (suc)
                    {
                        WarManager.Instance.ADBuySkill -= 1;
                        RandomRogueSkill();
                    }
                }, "");
            }
            else
            {
                // This 20 matches the label in UpdateBtnShow. When diamonds are short, the
                // text_1101 tip is shown and nothing is spent.
                if (PlayerManager.Instance.Dimond >= 20)
                {
                    PlayerManager.Instance.Dimond -= 20;
                    RandomRogueSkill();
                }
                else
                {
                    CommonTips_C.ShowUI("text_1101");
                }
            }
        }
    }

    //选择后关闭自己
    protected void OnClickRogueSkillUI(RogueSkillDataStruct data)
    {
        // A null pick is ignored and the panel stays open.
        if (data == null)
        {
            return;
        }
        // Listeners hear the choice first, then the callback runs, then the panel closes.
        EventManager.Instance.CallAction(EventEnum.OnChooseRogueSkill, data);
        chooseCall?.Invoke(true, data);
        CloseUI();
    }
    #endregion

}
