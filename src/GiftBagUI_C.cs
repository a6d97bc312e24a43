/*
 * Shows a purchasable gift bag. OnInit reads the bag's store config and fills in the name,
 * description, price and a list of award items, and asks for a preview video for each card entry.
 * Awake wires the close, play and buy buttons; on a successful purchase, buy unlocks soldier 1002,
 * shows the awards and grants each entry by its type. OnEnable plays a pop-in scale and hides the
 * video. OnDisable destroys the award items that OnInit created, so each show rebuilds them.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
public class GiftBagUI_C : BaseUI_C
{
    public static string prefabPath = "GiftBagUI";
    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }
    /// <summary>
    /// The bag id is passed to OnInit on every show.
    /// </summary>
    public static void ShowUI(int gift_bag_id)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            GiftBagUI_C chanUI = ui.GetComponent<GiftBagUI_C>();
            if (chanUI == null)
            {
                chanUI = ui.AddComponent<GiftBagUI_C>();
            }
            chanUI.OnInit(gift_bag_id);
        }, uiLayer.ui, "uiprefob");
    }
    VideoPlayer videoPlayer;
    GameObject playObject;
    Transform content;
    /// <summary>
    /// Each entry holds an item id in x, a type in y and an amount in z. OnInit sets it, and the
    /// purchase callback reads it.
    /// </summary>
    List<Vector3Int> infos;
    Transform baseitem;
    RectTransform listcontent;
    GameObject getbtn;
    List<AwardItemUI> awardItemUIs;
    Text nametxt;
    Text desctxt;
    Text pricetxt;
    void Awake()
    {
        base.Awake();
        content = transform.Find("content");
        videoPlayer = content.Find("moviekuang/mask/movie").GetComponent<VideoPlayer>();
        Button playButton = content.Find("moviekuang/PlayButton").GetComponent<Button>();
        // Hides the play button and starts the loaded clip.
        playButton.onClick.AddListener(()=>
        {
            playObject.SetActive(false);
            videoPlayer.Play();
        });
        playObject = playButton.gameObject;
        playObject.SetActive(false);
        Transform close = content.Find("close");
        close.GetComponent<Button>().onClick.AddListener(()=>
        {
            SoundManager.Instance.PlaySound((int)SoundEnum.buttonclick);
            CloseUI();
        });

        listcontent = content.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
        baseitem = listcontent.GetChild(0);
        baseitem.gameObject.SetActive(false);

        Button getButton = content.Find("get").GetComponent<Button>();
        getButton.onClick.AddListener(() =>
        {
                SoundManager.Instance.PlaySound((int)SoundEnum.buttonclick);
                // The product id is also used in OnInit to look up the price, so both must stay
                // the same.
                SDKManager.Instance.Purchase("iap.laser_hero", "激光英雄", (bool isSuc, string orderid) =>
                {
                    if (isSuc)
                    {
                        PlayerManager.Instance.AddUnlockSolider(1002);
                        SDKManager.Instance.ReportEvent("Shop", "shop_recharge_action", "laser_hero");
                        AwardShowUI_C.ShowUI(infos);

                        // Type 1 entries change item counts, and type 10 entries add cards and
                        // then save the card data; other types are only shown. For example, (5, 1,
                        // 100) adds 100 to item 5.
                        for (int i = infos.Count - 1; i >= 0; i--)
                        {
                            switch (infos[i].y)
                            {
                                case 1:
                                    PlayerManager.Instance.ChangeItemNum(infos[i].x, infos[i].z);
                                    break;
                                case 10:
                                    PlayerManager.Instance.AddCard(infos[i].x, infos[i].z);
                                    PlayerManager.Instance.SaveCardData();
                                    break;
                            }
                        }
                    }
                });
        });
        getbtn = getButton.gameObject;
        pricetxt = getButton.transform.Find("price").GetComponent<Text>();
        awardItemUIs = new List<AwardItemUI>();
        nametxt = content.Find("title").GetComponent<Text>();
        desctxt = content.Find("desc").GetComponent<Text>();
    }
    void OnInit(int gift_bag_id)
    {
        StoreOutputInfo info = StoreOutputConfig.Instance.GetInfo(gift_bag_id);
        // The buy button is hidden when the bag has no config entry.
        getbtn.SetActive(info != null);
        if (info != null)
        {
            nametxt.text = info.name;
            XGame.ProductInfo pro = SDKManager.Instance.GetProductInfo("iap.laser_hero");
            // A fixed price string stands in when product info is unavailable. The same text fills
            // the description's format slot and the price label.
            string price = (pro != null ? pro.price : "$0.99");
            desctxt.text = string.Format(info.desc, price);
            pricetxt.text = price;
            infos = info.out_content;
            // The loop runs in reverse, so items are added in reverse config order. Each card
            // entry also asks for a video named after its id.
            for (int i = infos.Count - 1; i >= 0; i--)
            {
                if (infos[i].y == 10)
                {
                    LoadVideo(infos[i].x.ToString());
                }
                var item = GameObject.Instantiate<Transform>(baseitem);
                item.SetParent(baseitem.parent);
                item.localPosition = Vector3.zero;
                item.localScale = Vector3.one;
                item.gameObject.SetActive(true);
                AwardItemUI aui = item.gameObject.AddComponent<AwardItemUI>();
                AwardItem awia = new AwardItem();
                awia.itemId = infos[i].x;
                awia.itemNum = infos[i].z;
                Debug.Log("数量：" +infos[i].z);
                awia.type = infos[i].y;
                aui.SetInfo(awia);
                awardItemUIs.Add(aui);
            }
        }
        else
        {
            nametxt.text = "";
            desctxt.text = "";
        }
    }
    void OnEnable()
    {
        base.OnEnable();
        videoPlayer.gameObject.SetActive(false);
        // The panel starts at 0.2 scale and grows to full size in 0.2 seconds.
        content.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        content.DOScale(new Vector3(1, 1, 1), 0.2f);
    }
    void OnDisable()
    {
        base.OnDisable();
        DOTween.Kill(content);

        // Only the clones are destroyed; the template baseitem stays for the next OnInit.
        for (int i = awardItemUIs.Count - 1; i >= 0; i--)
        {
            DestroyImmediate(awardItemUIs[i].gameObject);
        }
        awardItemUIs.Clear();
    }
    /// <summary>
    /// Skips empty names. When a clip loads, any current playback stops, and the player is shown
    /// and set to loop the new clip.
    /// </summary>
    void LoadVideo(string videoname)
    {
        if (!string.IsNullOrEmpty(videoname))
        {
            BundleManager.Instance.LoadVideoInBundle(videoname, (clip) =>
            {
                if (clip != null)
                {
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
