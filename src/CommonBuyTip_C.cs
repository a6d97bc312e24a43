/*
 * Popup that lets the player buy health either with diamonds or by watching an ad, using the cost
 * and amount values in the game init info. ShowUI opens the prefab on the top layer, attaches this
 * component if needed and calls OnInit, which refreshes the labels through SetInfo. Awake wires
 * the close, diamond and ad buttons and caches the label references that SetInfo writes to. Both
 * purchase paths add health, show an award popup for item 1006 and call SetInfo again so the
 * labels stay current.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class CommonBuyTip_C : BaseUI_C
{
    private int stype = 0;
    private Text Title;
    private Image iconA;
    private Text nameA;
    private Image moneyiconA;
    private Text moneyA;
    private Text numA;
    private Image iconB;
    private Text nameB;
    private Text moneyB;
    private Text numB;
    private Text showAdnum;
    private Text tobuytext;
    public static string prefabPath = "CommonBuyTip"; //预置体路径
    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }
    /// <summary>
    /// The callback may receive an object that already carries this component from an earlier
    /// opening, so that component is reused rather than added twice; OnInit then overwrites stype
    /// and refreshes the labels.
    /// </summary>
    public static void ShowUI(int stype)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            CommonBuyTip_C comp = ui.GetComponent<CommonBuyTip_C>();
            if (comp == null)
            {
                comp = ui.AddComponent<CommonBuyTip_C>();
            }
            comp.OnInit(stype);
        }, uiLayer.topui);
    }

    private void OnInit(int stype)
    {
        this.stype = stype;
        SetInfo();
    }
    protected override void Awake()
    {
        base.Awake();

        // Children are looked up by fixed names, so renaming them in the prefab makes these Find
        // calls return null and the GetComponent call on that null throw.
        Button close = transform.Find("close").GetComponent<Button>();
        close.onClick.AddListener(delegate
        {
            SoundManager.Instance.PlaySound(1);
            CloseUI();
        });
        //diamond
        Button tobuy = transform.Find("ToBuy").GetComponent<Button>();
        tobuy.onClick.AddListener(delegate
        {
            SoundManager.Instance.PlaySound(1);
            DiamondBuyHealth();
        });
        tobuytext = tobuy.transform.Find("value").GetComponent<Text>();
        //ad
        Button adbutton = transform.Find("adbutton").GetComponent<Button>();
        adbutton.onClick.AddListener(delegate
        {
            SoundManager.Instance.PlaySound(1);
            AdBuyHealth();
        });
        //show 
        Title = transform.Find("title").GetComponent<Text>();
        iconA = transform.Find("ItemA/icon").GetComponent<Image>();
        nameA = transform.Find("ItemA/name").GetComponent<Text>();
        moneyiconA = transform.Find("ItemA/content/lvicon").GetComponent<Image>();
        moneyA = transform.Find("ItemA/content/money").GetComponent<Text>();
        numA = transform.Find("ItemA/num").GetComponent<Text>();

        iconB = transform.Find("ItemB/icon").GetComponent<Image>();
        nameB = transform.Find("ItemB/name").GetComponent<Text>();
        moneyB = transform.Find("ItemB/money").GetComponent<Text>();
        numB = transform.Find("ItemB/num").GetComponent<Text>();
        showAdnum = transform.Find("adbutton/content/value").GetComponent<Text>();
    }
    private void SetInfo()
    {
        // In dimond_buy_health, y is the diamond price and z the health granted, as
        // DiamondBuyHealth spends them; with y = 20 and z = 5 the button reads "20" and the item
        // reads "x5".
        Vector3Int diamondinfo = PlayerManager.Instance.gameInitInfo.dimond_buy_health;
        tobuytext.text = string.Format("{0}", diamondinfo.y);
        numA.text = string.Format("x{0}", diamondinfo.z);
        nameA.text = TextConfig.Instance.GetText("text_1214", PlayerManager.Instance.DimondBuyHealth());

        Vector3Int aditem = PlayerManager.Instance.gameInitInfo.ad_buy_health;
        numB.text = string.Format("x{0}", aditem.z);
        nameB.text = TextConfig.Instance.GetText("text_1214", PlayerManager.Instance.ADBuyHealth());
    }
    private void DiamondBuyHealth()
    {
        PlayerManager playerdata = PlayerManager.Instance;
        // Checks run in order: enough diamonds first (else text_1101), then the allowance checked
        // under the key dimond_physical_strength (else text_1215); nothing is spent unless both
        // pass.
        if (playerdata.Dimond >= playerdata.gameInitInfo.dimond_buy_health.y)
        {//钻石足够
            if (PlayerManager.Instance.CanPlayAd("dimond_physical_strength"))
            {
                var healthnum = playerdata.gameInitInfo.dimond_buy_health.z;
                playerdata.Dimond -= playerdata.gameInitInfo.dimond_buy_health.y;
                playerdata.Health += playerdata.gameInitInfo.dimond_buy_health.z;
                List<AwardItem> itemlist = new List<AwardItem>();
                itemlist.Add(new AwardItem() { itemId = 1006, itemNum = healthnum, type = 1 });
                AwardShowUI_C.ShowUI(itemlist);
                // Reports the purchase under the same key that CanPlayAd checked before the
                // diamonds were spent.
                playerdata.OnAdEnd("dimond_physical_strength");
                SetInfo();
            }
            else
            {
                CommonTips_C.ShowUI("text_1215");
            }
        }
        else
        {
            CommonTips_C.ShowUI("text_1101");
        }
    }
    private void AdBuyHealth()
    {
        // Health is granted only inside the callback when suc is true; a failed ad changes nothing
        // and shows no message.
        SDKManager.Instance.PlayAdIron("purchase_physical_strength", delegate (bool suc)
        {
            if (suc)
            {
                int g = PlayerManager.Instance.gameInitInfo.ad_buy_health.z;
                List<AwardItem> itemlist = new List<AwardItem>();
                itemlist.Add(new AwardItem() { itemId = 1006, itemNum = g, type = 1 });
                AwardShowUI_C.ShowUI(itemlist);

                PlayerManager.Instance.Health += g;
                SetInfo();
            }


        });


    }
}
