/*
 * Runs a chapter picker with a five-card carousel that wraps around the configured chapter list.
 * Awake caches the slot cards and their starting x positions. OnInit selects a chapter and fills
 * the cards with the chapters from two before to two after it. Each horizontal drag shifts every
 * card one slot while the selection moves by one. SetInfo shows the selected chapter's title and
 * description, or a lock tip in place of the choose button while its prerequisite is unpassed.
 * Choosing a chapter stores its id in PlayerManager and returns to MainUI.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChapterUI_C : BaseUI_C
{
    public static string prefabPath = "ChapterUI";

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath, true);
    }

    public static void ShowUI(int chapterid)
    {
        UIManager.Instance.ShowUI(prefabPath, (GameObject ui) =>
        {
            ChapterUI_C chapterui_c = ui.GetComponent<ChapterUI_C>();
            if (chapterui_c == null)
            {
                chapterui_c = ui.AddComponent<ChapterUI_C>();
            }

            chapterui_c.OnInit(chapterid);

        }, uiLayer.ui);
    }


    private void OnInit(int chapterid)
    {
        isMove = false;
        curSelectChapter = chapterid;
        SetInfo();

        InitDragList();
    }
    private void Awake()
    {
        base.Awake();

        // Slot offset into ChapterPos used by MoveTarg; a value of 2 lines the five cards up with
        // their own starting positions.
        posindex = 2;

        if (ChapterItem == null)
        {
            ChapterItem = new List<ChapterShowItem>();
        }
        if (ChapterPos == null)
        {
            ChapterPos = new List<float>();
        }

        // 关闭按钮
        transform.Find("closebutton").GetComponent<Button>().onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            MainUI_C.ShowUI(2, 0, true);
            CloseUI();
        });

        title = transform.Find("title").GetComponent<Text>();
        des = transform.Find("contentdes/des").GetComponent<Text>();
        locktip = transform.Find("contentdes/LockTip").GetComponent<Text>();
        choosebutton = transform.Find("contentdes/Choose").GetComponent<Button>();


        choosebutton.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            SDKManager.Instance.ReportEvent("select_panel_fight", "p_action", "select_chapter_btn");
            PlayerManager.Instance.curSelectChapterID = curSelectChapter;
            MainUI_C.ShowUI(2, 0, true);
            CloseUI();
        });

        templist = ChapterConfig.Instance.GetChapterList();

        Transform chapterparent = transform.Find("chaptercontent");
        for (int i=0;i< chapterparent.childCount; i++)
        {
            Transform onechapter = chapterparent.GetChild(i);

            ChapterShowItem chapteritem = onechapter.gameObject.AddComponent<ChapterShowItem>();
            ChapterItem.Add(chapteritem);
            Vector3 postarg = onechapter.localPosition;
            // The starting x of each card, in child order, defines the slot positions the carousel
            // rotates through.
            ChapterPos.Add(postarg.x);
        }

        OnPointerClick ponitclick = transform.Find("dragmove").GetComponent<OnPointerClick>();
        ponitclick.OnDragAction = (eventData) =>
        {
            // A leftward drag (negative delta) moves to the next chapter and a rightward drag to
            // the previous one; zero deltas are ignored.
            if (eventData.delta.x != 0)
            {
                DragMove(eventData.delta.x < 0 ? true : false);
            }
        };
    }

    private void OnEnable()
    {
        base.OnEnable();

        SDKManager.Instance.ReportEvent("select_panel_fight", "p_action", "show");
        SDKManager.Instance.PlayInsert("select_panel_fight");
    }

    private Text title;
    private Text des;
    private Text locktip;
    private Button choosebutton;


    private int curSelectChapter;

    private List<int> templist;
    /// <summary>
    /// Position of curSelectChapter in templist, which is the centre of the visible window.
    /// </summary>
    private int index;
    private int posindex;

    private List<ChapterShowItem> ChapterItem;
    private List<float> ChapterPos;

    private bool isMove;

    private void SetInfo()
    {
        GetCurIndex(curSelectChapter);

        ChapterInfo curinfo = ChapterConfig.Instance.GetValue(curSelectChapter);
        if (curinfo != null)
        {
            title.text = curinfo.chapterid.ToString() + "-" + curinfo.name;
            des.text = curinfo.des;

            locktip.text = "";
            choosebutton.gameObject.SetActive(true);

            // A beforeid of 0 means the chapter has no prerequisite, so it is always selectable.
            if (curinfo.beforeid != 0)
            {
                ChapterData befordata = PlayerManager.Instance.GetChapterData(curinfo.beforeid);
                if (befordata != null)
                {
                    ChapterInfo cut = befordata.curChapterInfo;
                    bool ispass = befordata.isPassChapter();

                    if (ispass == false)
                    {
                        // The tip names the prerequisite chapter's current info, and the choose
                        // button stays hidden until that chapter is passed.
                        locktip.text = TextConfig.Instance.GetText("text_82", cut.name);
                        choosebutton.gameObject.SetActive(false);
                    }
                }
            }

            ChapterData curdadata = PlayerManager.Instance.GetChapterData(curSelectChapter);
        }
    }

    private void InitDragList()
    {
        // Card i shows the chapter at index - 2 + i, with the list wrapping at both ends.
        int beforetwoindex = GetPosChapterID(index - 2);
        int beforeoneindex = GetPosChapterID(index - 1);
        int curindex = GetPosChapterID(index);
        int afteroneindex = GetPosChapterID(index + 1);
        int aftertwoindex = GetPosChapterID(index + 2);


        List<int> idlist = new List<int>();
        idlist.Add(beforetwoindex);
        idlist.Add(beforeoneindex);
        idlist.Add(curindex);
        idlist.Add(afteroneindex);
        idlist.Add(aftertwoindex);

        for(int i=0;i<ChapterItem.Count;i++)
        {
            ChapterItem[i].SetInfo(idlist[i]);
        }
    }

    private int GetPosChapterID(int curindex)
    {
        // The C# % operator keeps the sign, so negative positions are shifted up: with 4 chapters,
        // -2 % 4 is -2, which becomes 2. A list of one chapter returns that chapter for every
        // slot.
        int num = curindex % templist.Count;
        if (templist.Count <= 1)
        {
            return templist[0];
        }

        if (num < 0)
        {
            num += templist.Count;
        }
        if (num >= templist.Count)
        {
            num -= templist.Count;
        }
        return templist[num];
    }

    /// <summary>
    /// 当前章节ID对应的index
    /// </summary>
    /// <param name="chapterid"></param>
    private void GetCurIndex(int chapterid)
    {
        if (templist != null)
        {
            // An id that is not in the list gives -1, which GetPosChapterID then wraps to the last
            // chapter.
            index = templist.IndexOf(chapterid);
        }
        else
        {
            index = 0;
        }
    }

    private void DragMove(bool isLeft)
    {
        // Drags made during a move are dropped, so each move finishes before the next one starts.
        if (isMove)
        {
            return;
        }
        SoundManager.Instance.PlaySound(9);
        isMove = true;
        List<float> movetarg = MoveTarg(isLeft);


        int newindex = index;
        if (isLeft)
        {
            // After a one-step move the window spans index - 1 to index + 3 (or index - 3 to index
            // + 1), so the card that wraps to the far side needs the chapter three places away.
            newindex += 3;
        }
        else
        {
            newindex -= 3;
        }
        int targid = GetPosChapterID(newindex);

        for (int i = 0; i < ChapterItem.Count; i++)
        {
            // Only the first callback still sees isMove set, so the selection advances once per
            // drag rather than once per card.
            ChapterItem[i].SetMove(movetarg[i], targid, () =>
            {
                if (isMove)
                {
                    SetChapter(isLeft);
                }
                isMove = false;
            });
        }
    }

    private List<float> MoveTarg(bool isLeft)
    {
        List<float> targ = new List<float>();

        if (isLeft)
        {
            // Dragging left rotates every card one slot left. For example, when posindex goes from
            // 2 to 1, card 0 goes to slot 4 and card 1 goes to slot 0.
            posindex -= 1;
        }
        else
        {
            posindex += 1;
        }

        if (posindex < 0)
        {
            posindex += ChapterPos.Count;
        }

        if (posindex >= ChapterPos.Count)
        {
            posindex -= ChapterPos.Count;
        }

        float poseone = GetMoveTargPos(posindex - 2);
        float postwo = GetMoveTargPos(posindex - 1);
        float posthree = GetMoveTargPos(posindex);
        float posfour = GetMoveTargPos(posindex + 1);
        float posfive = GetMoveTargPos(posindex + 2);


        targ.Add(poseone);
        targ.Add(postwo);
        targ.Add(posthree);
        targ.Add(posfour);
        targ.Add(posfive);

        return targ;
    }

    /// <summary>
    /// A single add or subtract is enough for the -2 to +2 offsets that MoveTarg passes.
    /// </summary>
    private float GetMoveTargPos(int posindex)
    {
        if (posindex < 0)
        {
            posindex += ChapterPos.Count;
        }

        if (posindex >= ChapterPos.Count)
        {
            posindex -= ChapterPos.Count;
        }

        return ChapterPos[posindex];
    }

    private void SetChapter(bool isLeft)
    {
        if (isLeft)
        {
            index += 1;
        }
        else
        {
            index -= 1;
        }

        // Wraps from the first chapter to the last and back again, matching the carousel.
        if (index < 0)
        {
            index = templist.Count - 1;
        }
        if (index >= templist.Count)
        {
            index = 0;
        }

        curSelectChapter = templist[index];

        SetInfo();
    }
}
