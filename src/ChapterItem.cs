/*
 * Drives one reward box in a scrolling strip of chapter levels. FightUI_C must be given through
 * SetChapter before clicks do anything. SetInfo then reads PlayerManager to decide whether the box
 * is claimed, claimable or the player's current position, and shows the matching open, closed,
 * marker and red-dot visuals. A click either asks FightUI_C to open the reward, with SucAction
 * refreshing the box a second later, or only previews it. SetMove slides the box one step left and
 * recycles it to the right end with new data once it passes the left edge.
 */
using DG.Tweening;
using Spine.Unity;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class ChapterItem : MonoBehaviour
{
    private Text nametext;
    private GameObject open;
    private Image notopen;

    public ChapterRewardInfo chaprewardinfo;

    private FightUI_C fui;
    /// <summary>
    /// Set while the slide tween runs; clicks are ignored during that time.
    /// </summary>
    private bool isMove;

    private Slider slider;

    private GameObject redpoint;
    private GameObject cur;

    private void Awake()
    {
        isMove = false;

        nametext = transform.Find("Label").GetComponent<Text>();

        // 点击领取
        Button btn = transform.Find("clickitem").GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            if (chaprewardinfo != null)
            {
                if (fui && isMove == false)
                {
                    // 上报战斗宝箱按钮
                    int num = ChapterRewardConfig.Instance.GetRewardIndexInAll(chaprewardinfo.id, chaprewardinfo.level);
                    // The config index is zero-based and the reported box name is one-based, so
                    // index 0 is reported as box1_btn; a negative index skips the report.
                    if (num >= 0)
                    {
                        SDKManager.Instance.ReportEvent("fight_panel", "p_action", string.Format("box{0}_btn", num + 1));
                    }
                    if (PlayerManager.Instance.isCanGetReward(chaprewardinfo.id, chaprewardinfo.level))
                    {
                        fui.OpenChapter(chaprewardinfo, SucAction);
                    }
                    else
                    {
                        fui.UpdateShowReward(chaprewardinfo);
                    }
                }
            }
        });


        open = transform.Find("open").gameObject;
        notopen = btn.GetComponent<Image>();

        redpoint = notopen.transform.Find("redpoint").gameObject;
        redpoint.SetActive(false);

        slider = transform.Find("Slider").GetComponent<Slider>();
        slider.gameObject.SetActive(false);

        cur = transform.Find("cur").gameObject;
        cur.SetActive(false);
    }

    public void SetChapter(FightUI_C fui)
    {
        this.fui = fui;
    }

    public void SetInfo(ChapterRewardInfo chaprewardinfo,bool isFrist)
    {
        // The first box in the strip has no progress bar in front of it.
        slider.gameObject.SetActive(!isFrist);

        this.chaprewardinfo = chaprewardinfo;
        if (chaprewardinfo != null)
        {
            ChapterInfo temp = ChapterConfig.Instance.GetValue(chaprewardinfo.id);
            if (temp != null)
            {
                nametext.text = temp.chapterid.ToString() + "-" + chaprewardinfo.level.ToString();
            }

            bool isGet = PlayerManager.Instance.isGetReward(chaprewardinfo.id, chaprewardinfo.level);
            bool isCanget = PlayerManager.Instance.isCanGetReward(chaprewardinfo.id, chaprewardinfo.level);

            int curid = PlayerManager.Instance.curChapterID;
            ChapterData chapdata = PlayerManager.Instance.GetChapterData(curid);

            // The marker goes to the first box of the player's current chapter at or beyond its
            // MaxIndex level, and only while currewardindex is still empty. That box then writes
            // its "id-level" key there, so later boxes in the same pass don't also take the
            // marker.
            cur.SetActive(temp != null && temp.chapterid == chapdata.curChapterInfo.chapterid && chaprewardinfo.level >= chapdata.MaxIndex && PlayerManager.Instance.currewardindex == "");
            if (cur.activeSelf)
            {
                PlayerManager.Instance.currewardindex = string.Format("{0}-{1}", chaprewardinfo.id, chaprewardinfo.level);
            }

            // The bar before a box is full for any earlier chapter or for the marked box, and
            // empty otherwise.
            if ((temp != null && temp.chapterid < chapdata.curChapterInfo.chapterid) || cur.activeSelf)
            {
                slider.value = 1;
            }
            else
            {
                slider.value = 0;
            }
            
            // 领取未翻开
            open.SetActive(isGet || (!isCanget && !cur.activeSelf));
            // 领取未领取
            notopen.gameObject.SetActive(!open.activeSelf || cur.activeSelf);

            // The red dot appears only on a visible closed box that can be claimed now.
            redpoint.SetActive(notopen.gameObject.activeSelf && isCanget);
        }
        else
        {
            open.SetActive(false);
            notopen.gameObject.SetActive(true);
            notopen.color = Color.white;
            nametext.text = "";
        }
    }

    public void SetMove(ChapterRewardInfo chaprewardinfo)
    {
        float beginpos = transform.localPosition.x;

        isMove = true;
        // Moves the box 167 units left over one second. A box that ends at or left of x = 0 jumps
        // to x = 796.5 and takes the data passed in.
        transform.DOLocalMoveX(beginpos - 167, 1).OnComplete(() =>
        {
            isMove = false;

            if (transform.localPosition.x <= 0)
            {
                transform.localPosition = new Vector3(796.5f, transform.localPosition.y, transform.localPosition.z);
                // SetInfo shows the bar for !isFrist, so passing the inverse of the bar's current
                // visibility leaves it unchanged.
                SetInfo(chaprewardinfo,!slider.gameObject.activeSelf);
            }
        });
    }

    public void SucAction()
    {
        WaitShow();
    }

    private async void WaitShow()
    {
        // Waits one second, then re-reads the claim state for the same reward, keeping the bar
        // visibility the same way SetMove does.
        await Task.Delay(1000);
        SetInfo(chaprewardinfo, !slider.gameObject.activeSelf);
    }

}
