/*
 * Asks the player to confirm a store purchase and shows what it costs. ShowUI opens the prefab on
 * the top layer and passes the store id to OnInit. By then Awake has cached the labels and wired
 * four buttons: the backdrop mask, close and cancel only close the panel, while confirm buys the
 * entry. UpdateInfo reads the store entry and its item config to draw the name, count, scaled icon
 * and price. For the price it picks a currency sprite or, for charged entries, a price string from
 * the SDK's product data. A successful purchase sends the entry's charge_report value as an
 * analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using XGame;

public class BuyTipUI_C : BaseUI_C
{
    private int storeid;

    private Text nametext;
    private Text numtext;
    private Text slidertext;
    private Image icon;
    private Image moneyicon;
    private Text spendtext;
    private Text rmb;

    public static string prefabPath = "BuyTipUI";

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }
    public static void ShowUI(int storeid)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            var uiCtrl = ui.GetComponent<BuyTipUI_C>();
            if (uiCtrl == null)
            {
                uiCtrl = ui.AddComponent<BuyTipUI_C>();
            }
            uiCtrl.OnInit(storeid);
        }, uiLayer.topui);
    }
    private void OnInit(int storeid)
    {
        this.storeid = storeid;
        UpdateInfo();
    }
    private void Awake()
    {
        base.Awake();
        Transform tempTrans = transform.Find("Mask");
        // A Button is added to the mask at runtime, so a tap on the backdrop closes the dialog.
        Button temBut = tempTrans.gameObject.AddComponent<Button>();
        temBut.onClick.AddListener(() => {
            SoundManager.Instance.PlaySound(1);
            CloseUI();
        });
        Transform closeTrans = transform.Find("closebutton");
        closeTrans.GetComponent<Button>().onClick.AddListener(() => {
            SoundManager.Instance.PlaySound(1);
            CloseUI();
        });
        Transform cancelTrans = transform.Find("ButtonContent/cancel");
        cancelTrans.GetComponent<Button>().onClick.AddListener(() => {
            SoundManager.Instance.PlaySound(1);
            CloseUI();
        });
        Transform sureTrans = transform.Find("ButtonContent/sure");
        Button sureBut = sureTrans.GetComponent<Button>();
        sureBut.onClick.AddListener(() => {
            SoundManager.Instance.PlaySound(1);
            // The entry is looked up again when confirm is clicked. If it is missing, the tap only
            // plays the sound and the dialog stays open.
            StoreInfo _sinfo = StoreConfig.Instance.GetInfo(storeid);
            if (_sinfo != null)
            {
                PlayerManager.Instance.BuyGoods(storeid, (isSuc) => {
                    // The dialog closes on both outcomes, and only a successful purchase is
                    // reported.
                    CloseUI();
                    if (isSuc)
                    {
                        SDKManager.Instance.ReportEvent("in_app_product", "pro_name",_sinfo.charge_report);
                    }
                });
            }

        });
        nametext = transform.Find("Item/name").GetComponent<Text>();
        numtext = transform.Find("Item/num").GetComponent<Text>();
        slidertext = transform.Find("Item/exp").GetComponent<Text>();
        icon = transform.Find("Item/icon").GetComponent<Image>();
        moneyicon = sureTrans.transform.Find("Grid/lvicon").GetComponent<Image>();
        spendtext = sureTrans.transform.Find("Grid/money").GetComponent<Text>();
        rmb = sureTrans.transform.Find("Rmb").GetComponent<Text>();
    }
    private void UpdateInfo()
    {
        StoreInfo sinfo = StoreConfig.Instance.GetInfo(storeid);
        if (sinfo != null)
        {
            nametext.text = sinfo.name;
            numtext.text = "x" + sinfo.itemnum;
            spendtext.text = sinfo.money.ToString();
            slidertext.text = "";
            var itemInfo = ItemConfig.Instance.GetInfo(sinfo.itemid);
            if (itemInfo != null)
            {
                if (!string.IsNullOrEmpty(itemInfo.icon))
                {
                    icon.gameObject.SetActive(true);
                    UIManager.Instance.LoadSpriteInIcon(icon, itemInfo.icon);
                    icon.SetNativeSize();
                    float _width = icon.rectTransform.sizeDelta.x;
                    float _height = icon.rectTransform.sizeDelta.y;
                    float _scale = 1f;
                    // Icons of 180 or more on either side are shrunk uniformly to fit 180. For
                    // example, a 240x120 sprite gets scale 0.75 and shows as 180x90. Smaller icons
                    // keep scale 1, which is set explicitly so that a reused dialog drops an
                    // earlier shrink.
                    if (_width >= 180 || _height >= 180)
                    {
                        _scale = 180 / Mathf.Max(_width, _height);
                    }
                    icon.rectTransform.localScale = new Vector3(_scale, _scale, _scale);
                }
                else
                {
                    icon.gameObject.SetActive(false);
                }
            }
            // Marks the item row for a layout pass, since the icon's size or visibility may have
            // just changed.
            LayoutRebuilder.MarkLayoutForRebuild(icon.transform.parent.GetComponent<RectTransform>());
            // The price group is shown and the rmb label hidden by default. Only the charge case
            // swaps them, so every reuse starts from the non-charge layout.
            spendtext.transform.parent.gameObject.SetActive(true);
            rmb.gameObject.SetActive(false);
            switch (sinfo.currencyType)
            {
                case CurrencyType.gold:
                    UIManager.Instance.LoadSpriteInUIAltas(moneyicon, "goldicon");
                    break;
                case CurrencyType.dimond:
                    UIManager.Instance.LoadSpriteInUIAltas(moneyicon, "dimond");
                    break;
                case CurrencyType.ad:
                    UIManager.Instance.LoadSpriteInUIAltas(moneyicon, "icon-play");
                    spendtext.text = TextConfig.Instance.GetText("text_28");
                    break;
                case CurrencyType.charge:
                    spendtext.transform.parent.gameObject.SetActive(false);
                    rmb.gameObject.SetActive(true);
                    // Charged entries prefer the price string from the SDK's product info. If
                    // there is no goods id, or no product info is found, the text is currencyName
                    // followed by money; for example, a currencyName of ¥ and money 6 give ¥6.
                    if (string.IsNullOrEmpty(sinfo.goodsid))
                    {
                        rmb.text = sinfo.currencyName + sinfo.money;
                    }
                    else
                    {
                        ProductInfo _info = SDKManager.Instance.GetProductInfo(sinfo.goodsid);
                        if (_info != null)
                        {
                            rmb.text = _info.price;
                        }
                        else
                        {
                            rmb.text = sinfo.currencyName + sinfo.money;
                        }
                    }
                    break;
            }
            moneyicon.SetNativeSize();
        }
    }
}
