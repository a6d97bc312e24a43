/*
 * Fills one store panel offering a single draw, a ten draw and a free ad draw for either treasure
 * chests or ship boxes. SetInfo picks store entries by type and shows on each button either a key
 * the player owns or the currency price. It then wires click handlers that spend the key, pay
 * through Buy or play an ad. Each successful path ends in GetItem, which turns the entry's output
 * ids into rewards and opens the reward window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LotteryDraw : MonoBehaviour
{
    #region 绑定组件
    Text nodeTitle;
    Text nodeDetail;
    Button btnOne;
    Button btnTen;
    Image iconOne;
    Image iconTen;
    Text numOneText;
    Text numTenText;
    Text oneContent;
    Text tenContent;
    Text adText;
    Button btnAd;
    #endregion
    //普通船一次的钻石数
    private int oneSum = 200;
    //普通船十次的钻石数
    private int tenSum = 1800;

    void Awake()
    {
        nodeTitle = transform.Find("name").GetComponent<Text>();
        nodeDetail = transform.Find("title").GetComponent<Text>();
        btnOne = transform.Find("OpenOne").GetComponent<Button>();
        btnTen = transform.Find("OpenTen").GetComponent<Button>();
        iconOne = transform.Find("OpenOne/Icon").GetComponent<Image>();
        iconTen = transform.Find("OpenTen/Icon").GetComponent<Image>();

        numOneText = transform.Find("OpenOne/num").GetComponent<Text>();
        numTenText = transform.Find("OpenTen/num").GetComponent<Text>();
        oneContent = transform.Find("OpenOne/open").GetComponent<Text>();
        tenContent = transform.Find("OpenTen/open").GetComponent<Text>();

        btnAd = transform.Find("AdOpen").GetComponent<Button>();
        adText = transform.Find("AdOpen/open").GetComponent<Text>();
    }
    /// <summary>
    /// 设置信息
    /// </summary>
    public void SetInfo(LotteryDrawType lotteryDrawType, StoreUI_C storeUI_C)
    {
        // Listeners are removed first so that a repeated SetInfo call does not stack handlers and
        // make one click draw several times.
        btnOne.onClick.RemoveAllListeners();
        btnTen.onClick.RemoveAllListeners();
        btnAd.onClick.RemoveAllListeners();
        //红点
        GameObject Redpoint = transform.Find("Redpoint").gameObject;
        // The red dot starts hidden and is shown again below only while ad draws remain; the main
        // screen's red point event is raised with 0 in every case.
        Redpoint.SetActive(false);
        EventManager.Instance.CallAction(EventEnum.MainRedPoint, 0);


        if (lotteryDrawType == LotteryDrawType.TREASURE)
        {
            Redpoint.SetActive(PlayerManager.Instance.ADBuyTreasure() > 0);
            //打开藏宝箱的商店id
            int oneStoreID = 3, tenStoreID = 4;
            nodeTitle.text = TextConfig.Instance.GetText("text_1300");
            nodeDetail.text = "";
            StoreInfo oneInfo = StoreConfig.Instance.GetInfo(oneStoreID);
            StoreInfo tenInfo = StoreConfig.Instance.GetInfo(tenStoreID);

            //单抽配置
            int itemIdOne = PlayerManager.Instance.GetCanOpenTheKey(oneStoreID);
            if (itemIdOne != 0)
            {
                ItemInfo itemInfo = ItemConfig.Instance.GetInfo(itemIdOne);
                UIManager.Instance.LoadSpriteInIcon(iconOne, itemInfo.icon);
                numOneText.text = "x" + 1;
                // Key icons are forced to 55 by 55, while currency icons take their sprite's
                // native size.
                iconOne.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(55f, 55f);
                btnOne.gameObject.SetActive(true);
                // A key hides the ad button, so the ad draw is offered only when the single draw
                // would cost currency.
                btnAd.gameObject.SetActive(false);
            }
            else
            {
                UIManager.Instance.LoadSpriteInIcon(iconOne, GetIconPath(oneInfo.currencyType));
                iconOne.SetNativeSize();
                numOneText.text = "x" + oneInfo.money;
                // With ad draws left, the ad button replaces the paid single-draw button; a count
                // of 2 shows the ad button labelled (2) and hides the paid one.
                bool isShowAd = (PlayerManager.Instance.ADBuyTreasure() > 0);
                btnOne.gameObject.SetActive(!isShowAd);
                btnAd.gameObject.SetActive(isShowAd);
            }
            oneContent.text = TextConfig.Instance.GetText("text_1278", 1);

            //十连抽配置
            int itemIdTen = PlayerManager.Instance.GetCanOpenTheKey(tenStoreID);
            if (itemIdTen != 0)
            {
                ItemInfo itemInfo = ItemConfig.Instance.GetInfo(itemIdTen);
                UIManager.Instance.LoadSpriteInIcon(iconTen, itemInfo.icon);
                numTenText.text = "x" + 1;
                iconTen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(55f, 55f);
            }
            else
            {
                UIManager.Instance.LoadSpriteInIcon(iconTen, GetIconPath(tenInfo.currencyType));
                iconTen.SetNativeSize();
                numTenText.text = "x" + tenInfo.money;
            }
            tenContent.text = TextConfig.Instance.GetText("text_1278", 10);

            // The handlers capture itemIdOne and the store entries as they were when SetInfo ran,
            // so the choice between key and payment stays fixed until SetInfo runs again.
            btnOne.onClick.AddListener(delegate
            {
                if (itemIdOne != 0)
                {
                    // One key is consumed and the store view is refreshed through UpdateChouJiang.
                    PlayerManager.Instance.ChangeItemNum(itemIdOne, -1);
                    GetItem(oneInfo.out_id, 1);
                    storeUI_C.UpdateChouJiang();
                    return;
                }
                // Paying with currency grants the reward without calling UpdateChouJiang, and a
                // failed payment only shows a tip and changes nothing.
                if (Buy(oneInfo.currencyType, (int)oneInfo.money))
                {
                    GetItem(oneInfo.out_id, 1);
                    return;
                }
                else
                {
                    CommonTips_C.ShowUI(TextConfig.Instance.GetText("text_1299"));
                }
            });
            // The ten draw has no ad alternative. Its boxType is still 1, because GetItem's second
            // argument marks the box kind, not the number of draws.
            btnTen.onClick.AddListener(delegate
            {
                if (itemIdTen != 0)
                {
                    PlayerManager.Instance.ChangeItemNum(itemIdTen, -1);
                    GetItem(tenInfo.out_id, 1);
                    storeUI_C.UpdateChouJiang();
                    return;
                }
                if (Buy(tenInfo.currencyType, (int)tenInfo.money))
                {
                    GetItem(tenInfo.out_id, 1);
                    return;
                }
                else
                {
                    CommonTips_C.ShowUI(TextConfig.Instance.GetText("text_1299"));
                }
            });
            adText.text = string.Format("({0})", PlayerManager.Instance.ADBuyTreasure());
            btnAd.onClick.AddListener(delegate
            {
                // The reward is granted only inside the ad callback when it reports success, and
                // it always uses the single-draw entry's outputs.
                SDKManager.Instance.PlayAdIron(XPlugin.AdLabel.advertising_treasure_box, (bool suc) =>
                {
                    if (suc)
                    {
                        GetItem(oneInfo.out_id, 1);
                        storeUI_C.UpdateChouJiang();
                    }
                }, "soldier");
            });
            // This return keeps the ship branch from also running. For any type other than these
            // two, SetInfo only clears listeners, hides the red dot and raises the event.
            return;
        }
        // Same layout as the treasure branch, but with the ship ad count, store entries 1 and 2, a
        // detail line, and boxType 2 in every GetItem call.
        if (lotteryDrawType == LotteryDrawType.SHIP)
        {
            Redpoint.SetActive(PlayerManager.Instance.ADBuyShip() > 0);
            int oneStoreID = 1, tenStoreID = 2;
            nodeTitle.text = TextConfig.Instance.GetText("text_1302");
            nodeDetail.text = TextConfig.Instance.GetText("text_1303");
            StoreInfo oneInfo = StoreConfig.Instance.GetInfo(oneStoreID);
            StoreInfo tenInfo = StoreConfig.Instance.GetInfo(tenStoreID);

            int itemIdOne = PlayerManager.Instance.GetCanOpenTheKey(oneStoreID);
            if (itemIdOne != 0)
            {
                ItemInfo itemInfo = ItemConfig.Instance.GetInfo(itemIdOne);
                UIManager.Instance.LoadSpriteInIcon(iconOne, itemInfo.icon);
                iconOne.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(55f, 55f);
                numOneText.text = "x" + 1;
                btnOne.gameObject.SetActive(true);
                btnAd.gameObject.SetActive(false);
            }
            else
            {
                UIManager.Instance.LoadSpriteInIcon(iconOne, GetIconPath(oneInfo.currencyType));
                iconOne.SetNativeSize();
                numOneText.text = "x" + oneInfo.money;
                bool isShowAd = (PlayerManager.Instance.ADBuyShip() > 0);
                btnOne.gameObject.SetActive(!isShowAd);
                btnAd.gameObject.SetActive(isShowAd);
            }
            oneContent.text = TextConfig.Instance.GetText("text_1278", 1);

            //十连抽配置
            int itemIdTen = PlayerManager.Instance.GetCanOpenTheKey(tenStoreID);
            if (itemIdTen != 0)
            {
                ItemInfo itemInfo = ItemConfig.Instance.GetInfo(itemIdTen);
                UIManager.Instance.LoadSpriteInIcon(iconTen, itemInfo.icon);
                iconTen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(55f, 55f);
                numTenText.text = "x" + 1;
            }
            else
            {
                UIManager.Instance.LoadSpriteInIcon(iconTen, GetIconPath(tenInfo.currencyType));
                iconTen.SetNativeSize();
                numTenText.text = "x" + tenInfo.money;
            }
            tenContent.text = TextConfig.Instance.GetText("text_1278", 10);

            btnOne.onClick.AddListener(delegate
            {
                if (itemIdOne != 0)
                {
                    PlayerManager.Instance.ChangeItemNum(itemIdOne, -1);
                    GetItem(oneInfo.out_id, 2);
                    storeUI_C.UpdateChouJiang();
                    return;
                }
                if (Buy(oneInfo.currencyType, (int)oneInfo.money))
                {
                    GetItem(oneInfo.out_id, 2);
                    return;
                }
                else
                {
                    CommonTips_C.ShowUI(TextConfig.Instance.GetText("text_1299"));
                }
            });
            btnTen.onClick.AddListener(delegate
            {
                if (itemIdTen != 0)
                {
                    PlayerManager.Instance.ChangeItemNum(itemIdTen, -1);
                    GetItem(tenInfo.out_id, 2);
                    storeUI_C.UpdateChouJiang();
                    return;
                }
                if (Buy(tenInfo.currencyType, (int)tenInfo.money))
                {
                    GetItem(tenInfo.out_id, 2);
                    return;
                }
                else
                {
                    CommonTips_C.ShowUI(TextConfig.Instance.GetText("text_1299"));
                }
            });
            adText.text = string.Format("({0})", PlayerManager.Instance.ADBuyShip());
            btnAd.onClick.AddListener(delegate
            {
                // The ad label is the same as the treasure one; only the last argument differs.
                SDKManager.Instance.PlayAdIron(XPlugin.AdLabel.advertising_treasure_box, (bool suc) =>
                {
                    if (suc)
                    {
                        GetItem(oneInfo.out_id, 2);
                        storeUI_C.UpdateChouJiang();
                    }
                }, "ship");
            });
        }
    }
    /// <summary>
    /// Gold maps to the gold icon, and diamonds and every other currency fall back to the diamond
    /// icon.
    /// </summary>
    private string GetIconPath(CurrencyType currencyType)
    {
        if (currencyType == CurrencyType.dimond)
        {
            return "icon-DIMON";
        }
        else if (currencyType == CurrencyType.gold)
        {
            return "icon-gold";
        }
        return "icon-DIMON";
    }

    /// <summary>
    /// The price is deducted only when the balance covers it. With 250 diamonds, a price of 200
    /// leaves 50 and returns true; with 150 it returns false and nothing changes. Currencies other
    /// than diamond and gold always fail.
    /// </summary>
    private bool Buy(CurrencyType type, int num)
    {
        if (type == CurrencyType.dimond)
        {
            if (PlayerManager.Instance.Dimond >= num)
            {
                PlayerManager.Instance.Dimond -= num;
                return true;
            }
        }
        else if (type == CurrencyType.gold)
        {
            if (PlayerManager.Instance.Gold >= num)
            {
                PlayerManager.Instance.Gold -= num;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 获得奖励
    /// </summary>
    /// <param name="boxType">1 = 宝箱，2 = 船箱</param>
    void GetItem(List<int> ids, int boxType)
    {
        // Rewards come from the entry's output id list. The reward window opens in mode 1, and the
        // callback handed to it calls MainUI_C.DoUnlock when PlayerManager reports temporary
        // unlocks waiting.
        List<AwardItem> awardItems = StoreOutputConfig.Instance.GetAwardItems(ids);
        OpenRewardUI_C.ShowUI(1, awardItems, boxType, () =>
        {
            if (PlayerManager.Instance.TempUnlockCount() > 0)
            {
                MainUI_C.DoUnlock();
            }
        });
    }
}
