/*
 * Shows the end-of-battle result: a win or lose tag and sound, a list of rewarded cards, items and
 * equipment, and one exit button. ShowUI runs OnInit and then setData. setData chooses between the
 * receive and cancel buttons, fills the list as icon sprites load, and grants temporary unlocks by
 * level and chapter. Every exit path ends in OnClickCancel. It returns rows to the pool, fires
 * LeaveWarMap, closes, and opens the main UI. Rows are pooled under "gameOverUI_list_item" from
 * the baseItem template loaded in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class GameOverUI_C : BaseUI_C
{
    public static string prefabPath = "GameOverUI";
    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public static void ShowUI(ReceiveUserSpecailTempData reward, bool win)
    {
        UIManager.Instance.ShowUI(prefabPath, delegate(GameObject ui)
        {
            GameOverUI_C script = ui.GetComponent<GameOverUI_C>();
            if (script == null)
            {
                script = ui.AddComponent<GameOverUI_C>();
            }
            script.OnInit();
            script.setData(reward, win);
        }, uiLayer.topui);
    }

    #region 组件
    protected Button watchAd;
    protected Button getReward;
    protected Button cancel;
    protected ScrollRect listRect;

    /// <summary>
    /// Loaded asynchronously in Awake and null until that load completes. addItemToView passes it
    /// to the pool as the row template.
    /// </summary>
    protected GameObject baseItem;

    protected List<GameObject> winObjs;
    protected List<GameObject> loseObjs;
    #endregion

    #region 声明周期函数
    private void Awake()
    {
        base.Awake();
        Transform btnTras=transform.Find("btn_group");
        watchAd = btnTras.Find("watchAd").GetComponent<Button>();
        watchAd.onClick.AddListener(delegate
        {
            SoundManager.Instance.PlaySound(1);
            OnClickWatchAd();
        });

        getReward = btnTras.Find("getReward").GetComponent<Button>();
        getReward.onClick.AddListener(delegate
        {
            SoundManager.Instance.PlaySound(1);
            WarManager.Instance.DoReport("receive_btn");
            OnClickGetReward();
        });

        cancel = btnTras.Find("cancel").GetComponent<Button>();
        cancel.onClick.AddListener(delegate
        {
            SoundManager.Instance.PlaySound(1);
            OnClickCancel();
        });

        // All three buttons start hidden. OnGetRewardData later shows either getReward or cancel.
        getReward.gameObject.SetActive(false);
        watchAd.gameObject.SetActive(false);
        cancel.gameObject.SetActive(false);
        listRect = transform.Find("bg/list/view").GetComponent<ScrollRect>();
        getBaseItem();

        // Each list holds one tag object here. The loops let an outcome toggle several.
        winObjs = new List<GameObject>();
        winObjs.Add(transform.Find("tag/win").gameObject);

        loseObjs = new List<GameObject>();
        loseObjs.Add(transform.Find("tag/lose").gameObject);

        for (int i = winObjs.Count - 1; i >= 0; i--)
        {
            winObjs[i].SetActive(false);
        }

        for (int i = loseObjs.Count - 1; i >= 0; i--)
        {
            loseObjs[i].SetActive(false);
        }
    }

    private void getBaseItem()
    {
        BundleManager.Instance.GetGameObjectInBundle("uiprefob", "GameOverReward", delegate (GameObject g)
        {
            baseItem = g;
        });
    }

    #endregion

    #region 方法
    protected void OnClickWatchAd()
    {
        // The panel leaves only when the double reward reports success; otherwise it stays open.
        PlayerManager.Instance.GetDoubleReward(delegate(bool get)
        {
            if (get)
            {
                OnClickCancel();
            }
        });
    }

    protected void OnClickGetReward()
    {
        OnClickCancel();
    }

    protected void OnClickCancel()
    {
        // Rows go back to the pool before the panel closes, then the war map is left and the main
        // UI opens.
        clearRender();
        EventManager.Instance.CallAction(EventEnum.LeaveWarMap);
        CloseUI();
        MainUI_C.ShowUI(UI_ShowLayer.Left, UI_ShowLayer.Left);
    }

    protected void OnGetRewardData(bool haveReward)
    {
        // Exactly one of the two buttons is visible: receive when there is a reward, cancel when
        // there is none.
        getReward.gameObject.SetActive(haveReward);
        cancel.gameObject.SetActive(!haveReward);
    }

    protected void SetWinOrLoseShow(bool win)
    {
        if(win)
        {
            SoundManager.Instance.PlaySound(30);
        }else
        {
            SoundManager.Instance.PlaySound(31);
        }
        for (int i = winObjs.Count - 1; i >= 0; i--)
        {
            winObjs[i].SetActive(win);
        }

        for (int i = loseObjs.Count - 1; i >= 0; i--)
        {
            loseObjs[i].SetActive(!win);
        }
        // The interstitial placement name is chosen by outcome.
        SDKManager.Instance.PlayInsert(win ? "win_panel" : "lose_panel");
    }

    private void OnDisable()
    {
        base.OnDisable();
        StopAllCoroutines();
    }
    private void setData(ReceiveUserSpecailTempData reward, bool win)
    {
        WarManager.Instance.DoReport(win?"end_win":"end_lose");
        // With a null reward, the buttons and tag are still set, but the method returns before
        // filling the list and checking unlocks.
        OnGetRewardData(reward != null);
        SetWinOrLoseShow(win);
        if (reward == null)
        {
            return;
        }

        if(reward.cardList!=null)
        {
            foreach (var i in reward.cardList)
            {
                SoldierDataStruct soldierData = SoldierConfig.Instance.GetItem(i.id);
                // An unknown card id gets a row with no icon, a name built from the id, and a
                // count fixed at 1. Known cards are added only once their icon load calls back.
                if(soldierData==null)
                {
                    addItemToView(string.Format("卡牌{0}", i.id), 1, null, i.quality);
                }else
                {
                    BundleManager.Instance.LoadSpriteInBundle("icon", soldierData.icon ?? "", delegate (Sprite s)
                    {
                        addItemToView(soldierData.name ?? "", i.number, s, i.quality);
                    });
                }
            }
        }

        if(reward.itemList!=null)
        {
            foreach(var i in reward.itemList)
            {
                ItemInfo itemInfo=ItemConfig.Instance.GetInfo(i.id);
                if(itemInfo==null)
                {
                    addItemToView(string.Format("道具{0}", i.id), i.number, null, i.quality);
                }else
                {
                    BundleManager.Instance.LoadSpriteInBundle("icon", itemInfo.icon, delegate (Sprite s)
                    {
                        addItemToView(itemInfo.name ?? "", i.number, s, i.quality);
                    });
                }
            }

            // Grants temporary unlocks: feature 5 with item rewards at level above 1, feature 2
            // with equipment at level above 3, and feature 4 for any reward at level above 2.
            // Example: level 3 with items and no equipment unlocks 5 and 4 but not 2.
            if (PlayerManager.Instance.isLock(5)
                && PlayerManager.Instance.Level>1)
            {
                PlayerManager.Instance.AddLockTemp(5);
            }
        }

        if(reward.equipList!=null)
        {
            foreach(var i in reward.equipList)
            {
                EquipInfo eqInfo=EquipConfig.Instance.GetInfo(i.id);
                if(eqInfo==null)
                {
                    addItemToView(string.Format("装备{0}", i.id), i.number, null, i.quality);
                }else
                {
                    BundleManager.Instance.LoadSpriteInBundle("icon", eqInfo.icon, delegate (Sprite s)
                    {
                        addItemToView(eqInfo.name ?? "", i.number, s, i.quality);
                    });
                }
            }
            if (PlayerManager.Instance.isLock(2)
                && PlayerManager.Instance.Level > 3)
            {
                PlayerManager.Instance.AddLockTemp(2);
            }
        }

        if (PlayerManager.Instance.isLock(4)
       && PlayerManager.Instance.Level > 2)
        {
            PlayerManager.Instance.AddLockTemp(4);
        }

        // Once chapter 1001 has passed, features 1279 and 1280 are also unlocked if still locked.
        ChapterData chapterData= PlayerManager.Instance.GetChapterData(1001);
        if(chapterData!=null)
        {
            if(PlayerManager.Instance.isLock(1279)
                && chapterData.GetChapterState()==ChapterState.Pass)
            {
                PlayerManager.Instance.AddLockTemp(1279);
            }

            if (PlayerManager.Instance.isLock(1280)
                && chapterData.GetChapterState() == ChapterState.Pass)
            {
                PlayerManager.Instance.AddLockTemp(1280);
            }
        }
    }


    private void addItemToView(string name,int num,Sprite s,int quality)
    {
        // Takes a row from the pool, parented under the list content. Its z and scale are reset on
        // every fetch.
        GameObject obj=MYPool.Instance.getItem("gameOverUI_list_item", baseItem, listRect.content.transform, false);
        if(obj!=null)
        {
            obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, 0f);
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
            RewardItem_C rw = obj.GetComponent<RewardItem_C>();
            if(rw==null)
            {
                rw = obj.AddComponent<RewardItem_C>();
            }
            rw.setData(name, num, s, quality);
        }
    }

    private void clearRender()
    {
        getReward.gameObject.SetActive(false);
        watchAd.gameObject.SetActive(false);
        cancel.gameObject.SetActive(false);

        // Walks the children from last to first, returning each to the pool under the same key
        // addItemToView uses.
        for (int i = listRect.content.transform.childCount - 1; i >= 0; i--)
        {
            GameObject obj = listRect.content.transform.GetChild(i).gameObject;
            if(obj!=null)
            {
                MYPool.Instance.recover("gameOverUI_list_item", obj);
            }
        }

        // Tags are hidden so the next showing starts with neither outcome visible.
        for (int i = winObjs.Count - 1; i >= 0; i--)
        {
            winObjs[i].SetActive(false);
        }

        for (int i = loseObjs.Count - 1; i >= 0; i--)
        {
            loseObjs[i].SetActive(false);
        }
    }
    #endregion

}
