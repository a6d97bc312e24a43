/*
 * Drives one tile in the store list. SetInfo draws a store entry's name, count, icon, price,
 * currency sprite and quality frame. A click either opens BuyTipUI_C, shows a tip or plays a
 * rewarded ad. The parent list passes a callback through SetInfo. After an ad reward, the tile
 * grants the goods through PlayerManager, calls that callback so the list refreshes, redraws
 * itself and opens the award panel. Entries 11 and 14 switch to an ad layout while their
 * PlayerManager counters are above zero. Ad-priced treasure entries run a countdown while
 * DayChestData is set. Awake must run before SetInfo, because it caches every child reference.
 */
using UnityEngine;
using UnityEngine.UI;
using XGame;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class StoreItem : MonoBehaviour
{
    /// <summary>
    /// Created on the first SetInfo that needs the chest countdown and reused by later calls.
    /// </summary>
    private TimeCalculationInfo updatetime;
    private Text nametext;
    private Image icon;
    private Text numtext;
    private Text moneytext;
    private Text slidertext;
    private Image sliderimage;
    private GameObject upgameobject;
    private Image goldicon;
    private Image expbackimage;
    private RectTransform contentRect;
    private RectTransform adContent;

    /// <summary>
    /// These hold the entry, list type and refresh callback from the last SetInfo. The click
    /// handler and AdBuyItem read them, so a click before any SetInfo does nothing.
    /// </summary>
    private StoreInfo _sinfo;
    private StoreType _storeType;
    private Action<StoreType> _updateCall;

    void Awake()
    {
        nametext = transform.Find("name").GetComponent<Text>();
        icon = transform.Find("icon").GetComponent<Image>();
        numtext = transform.Find("num").GetComponent<Text>();
        moneytext = transform.Find("content/money").GetComponent<Text>();
        slidertext = transform.Find("exp").GetComponent<Text>();
        sliderimage = transform.Find("expslider").GetComponent<Image>();
        upgameobject = transform.Find("up").gameObject;
        upgameobject.SetActive(false);
        expbackimage = transform.Find("expback").GetComponent<Image>();
        transform.GetComponent<Button>().onClick.AddListener(() => {
            if (_sinfo != null)
            {
                // Every click on a filled tile is reported first. The action name depends on
                // whether the entry's currency is charge.
                SDKManager.Instance.ReportEvent("Shop",_sinfo.currencyType == CurrencyType.charge ? "shop_recharge_action" : "shop_dia_action",_sinfo.shop_report);
                // Ad-priced treasure entries check DayChestData first. While it is set, a tip is
                // shown instead of the dialog.
                if (_sinfo.stype == StoreType.treasure && _sinfo.currencyType == CurrencyType.ad)
                {
                    if (PlayerManager.Instance.DayChestData)
                    {
                        CommonTips_C.ShowUI("text_1215");
                    }
                    else
                    {
                        SoundManager.Instance.PlaySound(191);
                        BuyTipUI_C.ShowUI(_sinfo.id);
                    }
                }
                else if(_sinfo.id == 11 && PlayerManager.Instance.ADBuyGold() > 0)
                {
                    // Entry 11 skips the confirmation dialog and plays the ad straight away while
                    // ADBuyGold() is above zero. Entry 14 does the same while ADBuyDiamond() is
                    // above zero.
                    AdBuyItem("daily_free_coins");
                }
                else if(_sinfo.id == 14 && PlayerManager.Instance.ADBuyDiamond() > 0)
                {
                    AdBuyItem("advertising_diamond");
                }
                else
                {
                    SoundManager.Instance.PlaySound(191);
                    BuyTipUI_C.ShowUI(_sinfo.id);
                }
                // Raised after every handled click, whichever branch ran.
                EventManager.Instance.CallAction(EventEnum.MainRedPoint, 0);
            }
        });
        goldicon = transform.Find("content/lvicon").GetComponent<Image>();
        contentRect = transform.Find("content").GetComponent<RectTransform>();
        adContent = transform.Find("ad_content").GetComponent<RectTransform>();
    }

    private void OnDisable()
    {
        // Clearing the callback means an ad result that arrives while the tile is disabled does
        // not call back into the list. The next SetInfo sets it again.
        _updateCall = null;
    }

    private void AdBuyItem(string adtype)
    {
        SDKManager.Instance.PlayAdIron(adtype,(bool suc)=>{
            // Goods are granted only when the ad reports success; otherwise nothing changes.
            if(suc)
            {
                List<AwardItem> _list = new List<AwardItem>();
                // Each case credits the player and adds one award entry of type 1. Gold and dimond
                // goods use the fixed item ids 1005 and 1004 in the award. Any other goods type
                // grants nothing and shows an empty award list.
                switch (_sinfo.gtype)
                {
                    case GoodsType.item:
                    case GoodsType.treasure:
                        PlayerManager.Instance.ChangeItemNum(_sinfo.itemid, _sinfo.itemnum);
                        AwardItem _item = new AwardItem();
                        _item.itemId = _sinfo.itemid;
                        _item.itemNum = _sinfo.itemnum;
                        _item.type = 1;
                        _list.Add(_item);
                        break;
                    case GoodsType.gold:
                        PlayerManager.Instance.Gold += _sinfo.itemnum;
                        _item = new AwardItem();
                        _item.itemId = 1005;
                        _item.itemNum = _sinfo.itemnum;
                        _item.type = 1;
                        _list.Add(_item);
                        break;
                    case GoodsType.dimond:
                        PlayerManager.Instance.Dimond += _sinfo.itemnum;
                        _item = new AwardItem();
                        _item.itemId = 1004;
                        _item.itemNum = _sinfo.itemnum;
                        _item.type = 1;
                        _list.Add(_item);
                        break;
                }
                // The list refresh runs first and this tile is redrawn after it, so its own entry
                // and layout reflect the counters after the reward.
                _updateCall?.Invoke(_storeType);
                SetInfo(_sinfo,_storeType,_updateCall);
                AwardShowUI_C.ShowUI(_list);
            }
        },"");
    }

    private string GetMoneyText(StoreInfo sinfo)
    {
        // Prefers the SDK's price string for the goods id. Without a goods id, or when no product
        // is found, it joins currencyName and money; for example, $ and 6 give $6.
        if(!string.IsNullOrEmpty(sinfo.goodsid))
        {
            ProductInfo _info = SDKManager.Instance.GetProductInfo(sinfo.goodsid);
            if(_info != null)
            {
                return _info.price;
            }
        }
        return sinfo.currencyName + sinfo.money;
    }

    public void SetInfo(StoreInfo sinfo,StoreType storeType, Action<StoreType> updateCall)
    {
        _sinfo = sinfo;
        _updateCall = updateCall;
        _storeType = storeType;
        if (sinfo != null)
        {
            nametext.text = sinfo.name;
            numtext.text = sinfo.itemnum.ToString();
            // Only the dimond list uses the formatted price; other lists show the bare amount.
            moneytext.text = storeType == StoreType.dimond ?  GetMoneyText(sinfo): sinfo.money.ToString();
            slidertext.text = "";
            var itemInfo = ItemConfig.Instance.GetInfo(sinfo.itemid);
            // An entry with no item config leaves the icon as the previous SetInfo drew it. This
            // matters because the list reuses tiles.
            if (itemInfo != null)
            {
                if (!string.IsNullOrEmpty(itemInfo.icon))
                {
                    icon.gameObject.SetActive(true);
                    UIManager.Instance.LoadSpriteInIcon(icon, itemInfo.icon);
                    icon.SetNativeSize();
                }
                else
                {
                    icon.gameObject.SetActive(false);
                }
            }
            // While their counter is above zero, entries 11 and 14 swap the price group for the ad
            // group and show the red point. The Redpoint child is optional, so a tile without it
            // is skipped safely by the null check.
            if(sinfo.id == 11 && PlayerManager.Instance.ADBuyGold() > 0)
            {
                adContent.gameObject.SetActive(true);
                contentRect.gameObject.SetActive(false);
                transform.Find("Redpoint")?.gameObject.SetActive(true);
            }
            else if(sinfo.id == 14 && PlayerManager.Instance.ADBuyDiamond() > 0)
            {
                adContent.gameObject.SetActive(true);
                contentRect.gameObject.SetActive(false);
                transform.Find("Redpoint")?.gameObject.SetActive(true);
            }
            else
            {
                contentRect.gameObject.SetActive(true);
                adContent.gameObject.SetActive(false);
                transform.Find("Redpoint")?.gameObject.SetActive(false);
            }
            switch(sinfo.currencyType)
            {
                case CurrencyType.gold:
                    UIManager.Instance.LoadSpriteInIcon(goldicon, "icon_gold");
                    break;
                case CurrencyType.dimond:
                    UIManager.Instance.LoadSpriteInIcon(goldicon, "icon-DIMON");
                    break;
                case CurrencyType.ad:
                    UIManager.Instance.LoadSpriteInUIAltas(goldicon, "icon-play");
                    moneytext.text = TextConfig.Instance.GetText("text_28");
                    break;
                case CurrencyType.charge:
                    break;
            }
            goldicon.SetNativeSize();
            // Only qualities 1 to 3 set a frame; any other value keeps the previous sprite.
            switch(sinfo.quality)
            {
                case 1:
                    UIManager.Instance.LoadSpriteInUIAltas(expbackimage, "frame-bue");
                    break;
                case 2:
                    UIManager.Instance.LoadSpriteInUIAltas(expbackimage, "frame-purple");
                    break;
                case 3:
                    UIManager.Instance.LoadSpriteInUIAltas(expbackimage, "frame-orange");
                    break;
            }

            if(sinfo.stype == StoreType.treasure && sinfo.currencyType == CurrencyType.ad)
            {
                if(PlayerManager.Instance.DayChestData)
                {
                    goldicon.gameObject.SetActive(false);
                }
                else{
                    goldicon.gameObject.SetActive(true);
                }
                
                if (PlayerManager.Instance.DayChestData)
                {
                    // The countdown is set up only while DayChestData is set. Each time the
                    // callback is invoked it recomputes the time left until ChestTimeData; for
                    // example, 2 h 5 min 3 s left shows 02:05:03.
                    if(updatetime==null)
                    {
                        updatetime = new TimeCalculationInfo();
                    }
                    updatetime.SetInfo(0, -1, null, (id, t) =>
                    {
                        var time = PlayerManager.Instance.ChestTimeData;
                        var nowTime = DateTime.Now;
                        TimeSpan _spanTime = time - nowTime;
                        
                        // TimeSpan hh format drops whole days and shows no sign, so only a
                        // positive span is shown as a countdown.
                        if (_spanTime.TotalSeconds <= 0)
                        {
                            // Once the time has passed, the flag is cleared and the ad price and
                            // icon return, so the next click opens the purchase dialog again.
                            PlayerManager.Instance.DayChestData = false;
                            goldicon.gameObject.SetActive(true);
                            moneytext.text = TextConfig.Instance.GetText("text_28");
                        }
                        else
                        {
                            moneytext.text = _spanTime.ToString("hh\\:mm\\:ss");
                        }
                    }, true);
                }
                else
                {
                    moneytext.text = TextConfig.Instance.GetText("text_28");
                }
            }

            // Marks the price row for a layout pass, since its text and icon may have changed.
            LayoutRebuilder.MarkLayoutForRebuild(contentRect);
        }
    }
}
