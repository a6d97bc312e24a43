/*
 * Shows the screen for a newly obtained card. The static ShowUI opens the prefab through
 * UIManager, adds this component if it is missing, and calls OnInit. OnInit stores the card id and
 * fills the name, frame, icon, description, chapter tip and a looping video. If the player already
 * owns the card, a tip appears, and cards 1006 and 1014 may swap into a lineup position. The
 * continue button closes this screen and opens the main UI.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Video;

public class CardRewardUI_C : BaseUI_C
{
    int cardid;
    public static string prefabPath = "CardRewardUI";
    Image icon;
    Image iconback;
    Text tiptext;
    Text nametext;
    Text destext;
    //视频播放器
    VideoPlayer videoPlayer;


    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath, false);
    }

    public static void ShowUI(int cardid, int chapterid)
    {
        UIManager.Instance.ShowUI(prefabPath, (GameObject ui) =>
        {
            CardRewardUI_C xxui = ui.GetComponent<CardRewardUI_C>();
            if (xxui == null)
            {
                xxui = ui.AddComponent<CardRewardUI_C>();
            }
            xxui.OnInit(cardid, chapterid);
        }, uiLayer.ui);
    }

    public void OnInit(int cardid, int chapterid)
    {
        this.cardid = cardid;
        UpdateInfo(chapterid);
    }

    private void Awake()
    {
        base.Awake();
        // The listener is added once in Awake, while OnInit can run again on the same instance.
        transform.Find("continuebutton").GetComponent<Button>().onClick.AddListener(() =>
        {
            CloseUI();
            MainUI_C.ShowUI(2, 0, true);
        });
        icon = transform.Find("Item/icon").GetComponent<Image>();
        iconback = transform.Find("Item").GetComponent<Image>();
        nametext = transform.Find("name").GetComponent<Text>();
        destext = transform.Find("Des").GetComponent<Text>();
        tiptext = transform.Find("named").GetComponent<Text>();
        videoPlayer = transform.Find("movie").GetComponent<VideoPlayer>();
    }

    void UpdateInfo(int chapterid)
    {
        // The video object stays hidden until LoadVideo's callback receives a clip, so a missing
        // or failed clip leaves no player visible.
        videoPlayer.gameObject.SetActive(false);
        SoldierDataStruct cardinfo = SoldierConfig.Instance.GetItem(cardid);

        if (cardinfo != null)
        {
            nametext.text = cardinfo.name;
            UIManager.Instance.LoadSpriteInQuality(iconback, cardinfo.quality);
            UIManager.Instance.LoadSpriteInIcon(icon, cardinfo.icon);
            icon.SetNativeSize();
            destext.text = cardinfo.desc;
            LoadVideo(cardinfo.icon);
            ChapterInfo ci = ChapterConfig.Instance.GetValue(chapterid);
            if (ci != null)
            {
                tiptext.text = TextConfig.Instance.GetText("text_1231", ci.chapterid);
            }
            // Ownership is checked after the chapter tip is set, so for an owned card the tip at
            // the end of this block replaces it.
            if (PlayerManager.Instance.GetCardData(cardid) != null)
            {
                CommonTips_C.ShowUI("text_1229", cardinfo.name);
                int exchangeid = 0;
                // Each listed card id names the position whose current card it swaps with; any
                // other id keeps exchangeid at 0 and skips the exchange.
                switch (cardid)
                {
                    case 1006:
                        exchangeid = PlayerManager.Instance.GetPosCard(0);
                        break;
                    case 1014:
                        exchangeid = PlayerManager.Instance.GetPosCard(1);
                        break;
                }
                if (exchangeid != 0)
                {
                    // The second tip appears only when the callback reports success.
                    PlayerManager.Instance.ExchangeFightPos(cardid, exchangeid, (bool issuc) =>
                    {
                        if (issuc)
                        {
                            CommonTips_C.ShowUI("text_1230", cardinfo.name);
                        }
                    });
                }
                tiptext.text = TextConfig.Instance.GetText("text_1232");
            }
        }
    }

    void LoadVideo(string videoname)
    {
        if (!string.IsNullOrEmpty(videoname))
        {
            BundleManager.Instance.LoadVideoInBundle(videoname, (clip) =>
            {
                if (clip != null)
                {
                    // A playing clip is stopped before switching, and the target texture is
                    // released so the new clip draws into a freshly created texture.
                    if (videoPlayer.isPlaying)
                    {
                        videoPlayer.Stop();
                    }
                    videoPlayer.gameObject.SetActive(true);
                    videoPlayer.clip = clip;
                    videoPlayer.isLooping = true;
                    videoPlayer.targetTexture.Release();
                    videoPlayer.Play();
                }
            });
        }
    }
}
