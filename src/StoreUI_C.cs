/*
 * Builds the store screen on the back layer. Awake caches the scroll content and the template
 * tiles. OnInit records which page to scroll to and then calls UpdateInfo, which fills the diamond
 * and gold lists and sets up the two lottery sections. Each list keeps a pool of StoreItem tiles
 * cloned from a hidden template and reused on later refreshes. The tiles get UpdateItemList as
 * their callback, so an ad reward in one tile rebuilds its whole list. Each time the screen is
 * enabled it also calls the SDK's PlayInsert.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System.Collections.Generic;
using XGame;
using System;

public class StoreUI_C : BaseUI_C
{
    public static string prefabPath = "StoreUI";
    /// <summary>
    /// A value of 0 leaves the scroll where it is. WaitMove moves the content to a fixed offset for
    /// 1 and 2.
    /// </summary>
    private int isShowPage = 0;

    private List<StoreItem> dailyItems;
    private List<StoreItem> truesItems;
    private List<StoreItem> goldItems;
    private List<StoreItem> dimondItems;

    private GameObject dailyitem;
    private GameObject truesitem;
    private GameObject golditem;
    private GameObject dimonditem;

    private RectTransform content;

    private Dictionary<StoreType, StoreItem> storeItemDic;
    private Transform backF;
    private Transform backE;
    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }
    public static void ShowUI(int show = 0)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            var uiCtrl = ui.GetComponent<StoreUI_C>();
            if (uiCtrl == null)
            {
                uiCtrl = ui.AddComponent<StoreUI_C>();
            }
            uiCtrl.OnInit(show);
        }, uiLayer.back);
    }
    public void OnInit(int show = 0)
    {
        isShowPage = show;
        UpdateInfo();
    }
    private void Awake()
    {
        base.Awake();
        if (dailyItems == null)
        {
            dailyItems = new List<StoreItem>();
        }
        if (truesItems == null)
        {
            truesItems = new List<StoreItem>();
        }
        if (goldItems == null)
        {
            goldItems = new List<StoreItem>();
        }
        if (dimondItems == null)
        {
            dimondItems = new List<StoreItem>();
        }
        if (storeItemDic == null)
        {
            storeItemDic = new Dictionary<StoreType, StoreItem>();
        }

        dailyitem = transform.Find("Scroll View/Viewport/Content/backA/Item").gameObject;
        golditem = transform.Find("Scroll View/Viewport/Content/backC/Item").gameObject;
        dimonditem = transform.Find("Scroll View/Viewport/Content/backD/Item").gameObject;
        content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
        backE = transform.Find("Scroll View/Viewport/Content/backE");
        backF = transform.Find("Scroll View/Viewport/Content/backF");
        // The templates are hidden so that only clones made by UpdateDaily appear in the lists.
        dailyitem.SetActive(false);
        golditem.SetActive(false);
        dimonditem.SetActive(false);
        var backBTrans = transform.Find("Scroll View/Viewport/Content/backB");
        for (int i = 0; i < backBTrans.childCount; i++)
        {
            var temptrans = backBTrans.GetChild(i);
            // Only children whose name contains Item get a StoreItem and join truesItems.
            if (temptrans.name.Contains("Item"))
            {
                var temtrueitem = temptrans.gameObject.AddComponent<StoreItem>();
                truesItems.Add(temtrueitem);
            }
        }

    }
    private void UpdateInfo()
    {
        UpdateDaily(StoreType.dimond, dimondItems, dimonditem);
        UpdateDaily(StoreType.gold, goldItems, golditem);
        UpdateChouJiang();
    }

    public void UpdateChouJiang()
    {
        // Each lottery section gets its LotteryDraw added on first use and reused afterwards. Both
        // receive this screen through SetInfo.
        var backe = backE.GetComponent<LotteryDraw>();
        if(backe==null)
        {
            backe = backE.gameObject.AddComponent<LotteryDraw>();
        }
        backe.SetInfo(LotteryDrawType.ROLE, this);
        var backf = backF.GetComponent<LotteryDraw>();
        if (backf == null)
        {
            backf = backF.gameObject.AddComponent<LotteryDraw>();
        }
        backf.SetInfo(LotteryDrawType.SHIP, this);
    }

    private void UpdateDaily(StoreType stype, List<StoreItem> templist, GameObject par)
    {
        // All pooled tiles are hidden first, so tiles beyond the new entry count stay hidden.
        for (int i = 0; i < templist.Count; i++)
        {
            templist[i].gameObject.SetActive(false);
        }
        var storelist = StoreConfig.Instance.GetTypeOfList(stype);
        // In the diamond list, entry 14 is removed from the fetched list unless ADBuyDiamond() is
        // above zero. The loop stops at the first id 14 either way.
        if(stype == StoreType.dimond)
        {
            for(int i=storelist.Count-1;i>=0;i--)
            {
                if(storelist[i].id ==14)
                {
                    if(PlayerManager.Instance.ADBuyDiamond()>0)
                    {
                        break;
                    }
                    storelist.RemoveAt(i);
                    break;
                }
            }
        }
        // Tiles are reused by index, and the pool grows only when needed. For example, with 2
        // tiles and 4 entries, the first 2 tiles are refilled and 2 clones are made under the
        // template's parent and added to the pool.
        for (int i = 0; i < storelist.Count; i++)
        {
            if (i < templist.Count)
            {
                templist[i].gameObject.SetActive(true);
                templist[i].SetInfo(storelist[i], stype, UpdateItemList);
            }
            else
            {
                GameObject gameobject = GameObject.Instantiate(par);
                if (gameobject != null)
                {
                    gameobject.SetActive(true);
                    gameobject.transform.SetParent(par.transform.parent);
                    gameobject.transform.localScale = Vector3.one;
                    var temtrueitem = gameobject.AddComponent<StoreItem>();
                    temtrueitem.SetInfo(storelist[i], stype, UpdateItemList);
                    templist.Add(temtrueitem);
                }

            }
        }
        // The layout is rebuilt immediately so the content size is final before WaitMove sets the
        // position. This also happens on an ad-driven refresh, so pages 1 and 2 jump back to their
        // offsets at that point.
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
        WaitMove();
    }
    private void UpdateItemList(StoreType stype)
    {
        // Only the diamond and gold lists are refreshed this way; other types are ignored.
        switch (stype)
        {
            case StoreType.dimond:
                UpdateDaily(StoreType.dimond, dimondItems, dimonditem);
                break;
            case StoreType.gold:
                UpdateDaily(StoreType.gold, goldItems, golditem);
                break;
        }
    }
    private void WaitMove()
    {
        switch (isShowPage)
        {
            case 1:
                content.localPosition = new Vector3(0, 1300, 0);
                break;
            case 2:
                content.localPosition = new Vector3(0, 1600, 0);
                break;
        }
    }

    private void OnEnable()
    {
        base.OnEnable();
        // Runs on every enable, so it happens each time the screen is shown.
        SDKManager.Instance.PlayInsert("shop_panel");
    }
}
