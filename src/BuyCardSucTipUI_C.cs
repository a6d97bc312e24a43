/*
 * Shows a confirmation panel for buying a card from the store. ShowUI opens the prefab on the top
 * layer, reuses or attaches this controller, and passes the store and card ids to OnInit. Awake
 * runs before that call: it caches the text and image references and wires the close and confirm
 * buttons, so OnInit and UpdateInfo can fill them in. UpdateInfo draws the card's level and
 * experience, taken from the player's data or from config defaults, and then the price and
 * currency icon from the store entry. Confirming calls BuyGoods for the stored id and closes the
 * panel when the purchase reports back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using XGame;

public class BuyCardSucTipUI_C : BaseUI_C
{
    /// <summary>
    /// Set by OnInit and read by the confirm handler only when the button is clicked, so a reused
    /// panel buys the entry from the latest ShowUI call.
    /// </summary>
    private int storeid;

    private Text nametext;
    private Text lvtext;
    private Text slidertext;
    private Image expslider;
    private Image icon;

    private Image moneyicon;
    private Text spendtext;

    /// <summary>
    /// The confirm button's object. UpdateInfo hides it when the store id has no config entry, so
    /// an unknown entry offers no purchase.
    /// </summary>
    private GameObject buygameobject;

    public static string prefabPath = "BuyCardSucTipUI";

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }
    public static void ShowUI(int storeid,int cardid)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            var uiCtrl = ui.GetComponent<BuyCardSucTipUI_C>();
            if (uiCtrl == null)
            {
                // AddComponent on an active object runs Awake before it returns, so the cached
                // references are set by the time OnInit runs.
                uiCtrl = ui.AddComponent<BuyCardSucTipUI_C>();
            }
            uiCtrl.OnInit(storeid, cardid);
        }, uiLayer.topui);
    }
    private void OnInit(int storeid, int cardid)
    {
        this.storeid = storeid;
        UpdateInfo(cardid);
    }
    private void Awake()
    {
        base.Awake();
        Transform closeTrans = transform.Find("closebutton");
        closeTrans.GetComponent<Button>().onClick.AddListener(() => {
            SoundManager.Instance.PlaySound(1);
            CloseUI();
        });
        Transform sureTrans = transform.Find("ButtonContent/sure");
        Button sureBut = sureTrans.GetComponent<Button>();
        sureBut.onClick.AddListener(() => {
            SoundManager.Instance.PlaySound(1);
            // The panel closes whether the purchase succeeded or not, because isSuc is not checked
            // here.
            PlayerManager.Instance.BuyGoods(storeid, (isSuc)=> {
                CloseUI();
            });
        });
        buygameobject = sureBut.gameObject;
        nametext = transform.Find("Item/name").GetComponent<Text>();
        lvtext = transform.Find("Item/lv").GetComponent<Text>();
        slidertext = transform.Find("Item/exp").GetComponent<Text>();
        icon = transform.Find("Item/icon").GetComponent<Image>();
        expslider = transform.Find("Item/expslider").GetComponent<Image>();
        moneyicon = sureTrans.transform.Find("content/lvicon").GetComponent<Image>();
        spendtext = sureTrans.transform.Find("content/money").GetComponent<Text>();
    }
    private void UpdateInfo(int cardid)
    {
        var cardInfo = SoldierConfig.Instance.GetItem(cardid);
        if (cardInfo != null)
        {
            var tempData = PlayerManager.Instance.GetCardData(cardid);
           
            // With saved card data, the fill is experience over the current level's cap. For
            // example, 30 experience with a 120 cap gives a fill of 0.25 and the label 30/120.
            if (tempData != null)
            {
                lvtext.text = tempData.CardLv.ToString();
                int maxexp = tempData.GetCurLevelMaxExp();
                int temp_EXP = tempData.CardEXP;
                expslider.fillAmount = (float)temp_EXP / (float)maxexp;
                slidertext.text = $"{temp_EXP}/{maxexp}";
            }
            else
            {
                // A card with no player data is shown at level 1 with empty experience. The cap is
                // read from the card's upgrade table through expid.
                int maxexp = UpgradeConfig.Instance.GetLevelValue(cardInfo.expid, 2);
                expslider.fillAmount = 0;
                slidertext.text = $"0/{maxexp}";
                lvtext.text = "1";
            }
            nametext.text = cardInfo.name;
            var iconName = cardInfo.icon;
            UIManager.Instance.LoadSpriteInIcon(icon, iconName);
            icon.SetNativeSize();
        }
        StoreInfo sinfo = StoreConfig.Instance.GetInfo(storeid);
        if (sinfo != null)
        {
            spendtext.text = sinfo.money.ToString();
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
                    // Ad-priced entries replace the numeric price, set just above, with a
                    // configured text.
                    spendtext.text = TextConfig.Instance.GetText("text_28");
                    break;
                case CurrencyType.charge:
                    UIManager.Instance.LoadSpriteInUIAltas(moneyicon, "dimond");
                    break;
            }
            moneyicon.SetNativeSize();
        }

        // This runs even when the card lookup failed, so the button's visibility depends only on
        // the store entry.
        buygameobject.SetActive(sinfo != null);
    }
}
