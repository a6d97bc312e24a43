/*
 * Drives one card slot in a card list. SetInfo fills the widgets cached in Awake from the player's
 * card data or the soldier config. It also stores the id, owner, fight flag and index that a later
 * click hands on. A click sends owned cards to the owning CardUI_C and other cards to the card
 * info screen. DoRota and DoStop start and stop a looping wobble.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
// 检测跳转卡片
public class CardItem : MonoBehaviour
{
    int cardid;
    CardUI_C cardui;
    /// <summary>
    /// True for a fight-lineup slot: it changes the frame sprite, hides the in-fight badge and
    /// turns a locked card into an empty slot.
    /// </summary>
    bool isFight;
    int curindex;
    Image icon; //卡片背景
    Text lvtext;
    Text exptext;
    GameObject isup;
    Image curexpslider;
    Image curexpslidereffect;
    Image targkuang; //卡片边框
    GameObject lvbackgameobject;
    GameObject islock;
    GameObject isInFight;

    private void Awake()
    {
        // The root Image is the frame, and the root Button is wired here once, so SetInfo can run
        // again on the same item without stacking listeners.
        targkuang = transform.GetComponent<Image>();
        icon = transform.Find("icon").GetComponent<Image>();   //卡片背景
        lvtext = transform.Find("lv").GetComponent<Text>();
        exptext = transform.Find("exp").GetComponent<Text>();
        isup = transform.Find("up").gameObject;
        lvbackgameobject = transform.Find("lvicon").gameObject;
        islock = transform.Find("lock").gameObject;
        isInFight = transform.Find("infight").gameObject;
        isInFight.SetActive(false);
        isup.SetActive(false);
        curexpslider = transform.Find("expslider").GetComponent<Image>();
        curexpslidereffect = transform.Find("expslider1").GetComponent<Image>();
        transform.GetComponent<Button>().onClick.AddListener(() => { OnCardLv(); });
    }

    public RectTransform GetIconRectTransform()
    {
        return targkuang.GetComponent<RectTransform>();
    }


    public void OnCardLv()
    {
        SoundManager.Instance.PlaySound(10, false);
        if (PlayerManager.Instance.GetCardData(cardid) != null)
        {
            //如果解锁跳转到卡片升级UI
            if (cardui != null)
            {
                cardui.SelectItem(cardid, transform, isFight, curindex);
            }
        }
        else
        {
            //如果没解锁跳转到： 卡片信息ui
            if (null != SoldierConfig.Instance.GetItem(cardid))
                CardInfoUI_C.ShowUI(cardid);
        }
    }

    //设置卡片信息
    public void SetInfo(int id, CardUI_C cardui, bool _isFight = false, int index = 0)
    {
        // These values are stored before any branch, so clicks and the getters report the last
        // call's values even for empty slots.
        cardid = id;
        this.cardui = cardui;
        isFight = _isFight;
        curindex = index;
        CardData data = PlayerManager.Instance.GetCardData(id);
        if (data != null) //如果解锁
        {
            //升级信息
            lvtext.text = "LV." + data.CardLv.ToString();
            int needexp1 = data.GetCurLevelMaxExp();
            int curlvexp = data.CardEXP;
            // Fill is current exp over this level's max; for example, 30 of 120 gives 0.25 on both
            // bars.
            curexpslider.fillAmount = (float)curlvexp / (float)needexp1;
            curexpslidereffect.fillAmount = (float)curlvexp / (float)needexp1;
            isup.SetActive(data.isCanUpgrade());
            exptext.text = curlvexp.ToString() + "/" + needexp1.ToString();
            string cardicon = data.CardInfo.icon;
            UIManager.Instance.LoadSpriteInIcon(icon, cardicon);
            UIManager.Instance.LoadSpriteInQuality(targkuang, data.CardInfo.quality, isFight);
            islock.SetActive(false);
            lvbackgameobject.SetActive(false);
            icon.gameObject.SetActive(true);
            // -1 means the card holds no lineup position; the badge appears only in the collection
            // view, never on fight slots.
            int pos = PlayerManager.Instance.isCardHavePos(id);
            if (pos != -1 && !isFight)
                isInFight.SetActive(true);
            else
                isInFight.SetActive(false);
        }
        else //没有解锁
        {
            if (!isFight)
            {
                SoldierDataStruct cardinfo = SoldierConfig.Instance.GetItem(id);
                if (cardinfo != null)
                {
                    // A locked card gets the gray frame and its icon name plus _gray; without a
                    // config entry the old sprites stay, but texts and bars still reset.
                    UIManager.Instance.LoadSpriteInUIAltas(targkuang, "gray");
                    string cardicon = cardinfo.icon + "_gray";
                    UIManager.Instance.LoadSpriteInIcon(icon, cardicon);
                }

                lvtext.text = "";
                curexpslider.fillAmount = 0;
                curexpslidereffect.fillAmount = 0;
                isup.SetActive(false);
                islock.SetActive(true);
                lvbackgameobject.SetActive(false);
                exptext.text = TextConfig.Instance.GetText("text_1225");
                icon.gameObject.SetActive(true);
            }
            else //没有解锁的空位
            {
                islock.SetActive(false);
                isup.SetActive(false);
                UIManager.Instance.LoadSpriteInQuality(targkuang, 0, isFight);
                exptext.text = "";
                lvtext.text = "";
                lvbackgameobject.SetActive(false);
                icon.gameObject.SetActive(false);
                // Both bars are reset so an empty slot shows no progress from an earlier call.
                curexpslider.fillAmount = 0;
                curexpslidereffect.fillAmount = 0;
            }
        }

        // Resets the icon to its sprite's own size, then forces width 82 and scales height by the
        // same ratio, so a 100x150 sprite becomes 82x123.
        icon.SetNativeSize();
        float x = icon.rectTransform.sizeDelta.x, y = icon.rectTransform.sizeDelta.y;
        icon.rectTransform.sizeDelta = new Vector3(82, 82 / x * y);
    }

    public bool isUpgrade()
    {
        // Reflects the badge set by the last SetInfo, not a fresh check of the card data.
        return isup.activeSelf;
    }

    public bool isCardID(int id)
    {
        return cardid == id;
    }

    public int GetCardID()
    {
        return cardid;
    }

    public int GetIndex()
    {
        return curindex;
    }

    public void DoRota()
    {
        // Starts at -2.5 degrees and eases to +2.5 over 0.25 s, yoyoing with infinite loops, so
        // the card rocks until DoStop.
        transform.localEulerAngles = new Vector3(0, 0, -2.5f);
        transform.DOLocalRotate(new Vector3(0, 0, 2.5f), 0.25f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
    }

    public void DoStop()
    {
        transform.localEulerAngles = Vector3.zero;
        transform.DOKill();
    }
}
