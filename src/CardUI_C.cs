/*
 * Drives the soldier card panel: it builds and reuses item lists for the fight slots and the owned
 * cards, and, when the player owns no cards, a grayed list of every configured card. Clicking an
 * item calls SelectItem, which places a popup at that item offering upgrade, detail, deploy or
 * remove. Deploying while every fight slot is full enters a swap mode, marked by ChangeTip being
 * active, in which the next click on a fight item exchanges the two cards. After each successful
 * change UpdateInfo and UpdateFightArray redraw both lists, and UpdateInfo also sets the targets
 * that Update rolls the attack and life totals toward. Awake must run before OnInit, because all
 * UI references and button listeners are wired there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
//卡牌系统
public class CardUI_C : BaseUI_C
{
    /// <summary>
    /// Scrolled content of the MyCard view; ShowChangeItem shifts it sideways and UpdateFightArray
    /// rebuilds its layout.
    /// </summary>
    RectTransform Content;
    RectTransform myContent;
    GameObject FightItem;
    /// <summary>
    /// Pooled CardItem lists, each filled with clones of the hidden template beside it; this class
    /// only hides and reshows existing items and never removes them from the lists.
    /// </summary>
    List<CardItem> FightArray;
    GameObject MyItem;
    List<CardItem> MyArray;
    GameObject GrayItem;
    List<CardItem> GrayArray;
    RectTransform scrollrect;
    GameObject GrayGameobject;

    /// <summary>
    /// Popup with the action buttons for the clicked card, positioned by SelectItem and hidden by
    /// every button and the mask.
    /// </summary>
    RectTransform selectItem;
    Image selecticon;
    Text selectlevel;
    Image selectslider;
    Image selectslidereffect;
    Text selectexp;
    Image selectback;

    RectTransform buttoncontent;

    GameObject upgradegameobject;
    GameObject detailgameobject;
    GameObject fightgameobject; 
    GameObject removegameobject;

    Text AtkText;
    GameObject tipsShow;
    RectTransform AtkContent;
    GameObject AllTipShow;

    GameObject ChangeTip;
    Image changeiconback;
    Image changeicon;
    Text changelvtext;
    Text chengeexptext;
    Image changeexplisder;
    Image changeexpeffect;

    /// <summary>
    /// The last card chosen in SelectItem and whether it was clicked in a fight slot; the popup
    /// buttons, ShowChangeItem and the swap exchange all read these values.
    /// </summary>
    int selectid;
    bool isInFight;

    //数字增减，位置从上到下
    Animation atkAni;
    Animation hpAni;
    Transform atkDigital;
    Transform hpDigital;
    Text CurAtkText;
    Text CurHpText;
    /// <summary>
    /// Displayed values (temp) and target values (now) for the total attack and life; -1 until the
    /// first UpdateInfo call.
    /// </summary>
    int tempAtk = -1;
    int tempHp = -1;
    int nowAtk = -1;
    int nowHp = -1;
    /// <summary>
    /// Per-frame step of the roll and the signed difference that is shown as a "+n" bubble once the
    /// roll ends.
    /// </summary>
    int atkAddCount;
    int hpAddCount;
    int atkCha;
    int hpCha;
    /// <summary>
    /// True while Update is still moving the displayed values toward their targets.
    /// </summary>
    bool isChange = false;

    public static string prefabPath = "CardUI";
    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public static void ShowUI()
    {
        // The component is added on the first open only, but OnInit runs on every open so the
        // lists reflect current data.
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            CardUI_C c = ui.GetComponent<CardUI_C>();
            if(c == null)       //如果是第一次打开，则进行监听初始化
            {
                c = ui.AddComponent<CardUI_C>();
            }
            c.OnInit();
        }, uiLayer.back,"uiprefob");
    }

    public void OnInit()
    {
        // The true argument makes the totals jump straight to their current values instead of
        // rolling from -1.
        UpdateInfo(true);
        UpdateFightArray();
        selectItem.gameObject.SetActive(false);

        SDKManager.Instance.ReportEvent("soldiers_pannel", "p_action", "show");
    }

    private void Awake()
    {
        base.Awake();
        // The lists are created only if still null, so the pools survive if Awake runs on an
        // already filled instance.
        if (FightArray == null)
        {
            FightArray = new List<CardItem>();
        }
        if (MyArray == null)
        {
            MyArray = new List<CardItem>();
        }
        if (GrayArray == null)
        {
            GrayArray = new List<CardItem>();
        }
        // These paths must match the prefab hierarchy; a missing node makes GetComponent throw
        // here and leaves the panel unwired.
        Content = transform.Find("MyCard/Viewport/Content").GetComponent<RectTransform>();
        FightItem = transform.Find("MyCard/Viewport/Content/backA/Content/Item").gameObject;
        myContent = transform.Find("MyCard/Viewport/Content/backB/Content").GetComponent<RectTransform>();
        MyItem = transform.Find("MyCard/Viewport/Content/backB/Content/Item").gameObject;
        GrayItem = transform.Find("Lock/lock/Viewport/Content/Item").gameObject;
        scrollrect = transform.Find("MyCard").GetComponent<RectTransform>();
        GrayGameobject = transform.Find("Lock").gameObject;

        // The templates stay hidden; only their clones are shown.
        FightItem.SetActive(false);
        MyItem.SetActive(false);
        GrayItem.SetActive(false);

        selectItem = transform.Find("SelectItem").GetComponent<RectTransform>();
        selectItem.gameObject.SetActive(false);

        selecticon = selectItem.transform.Find("Item/icon").GetComponent<Image>();
        selectlevel = selectItem.transform.Find("Item/lv").GetComponent<Text>();
        selectslider = selectItem.transform.Find("Item/expslider").GetComponent<Image>();
        selectslidereffect = selectItem.transform.Find("Item/expslider1").GetComponent<Image>();
        selectexp = selectItem.transform.Find("Item/exp").GetComponent<Text>();
        selectback = selectItem.transform.Find("Item").GetComponent<Image>();

        buttoncontent = selectItem.transform.Find("content").GetComponent<RectTransform>();

        Button upgradebutton = selectItem.transform.Find("content/upgradebutton").GetComponent<Button>();
        // The upgrade and detail buttons open the same info panel with the same arguments; only
        // the detail button also reports the click.
        upgradebutton.onClick.AddListener(() => 
        { 
            SoundManager.Instance.PlaySound(191);
            selectItem.gameObject.SetActive(false);
            
            CardInfoUI_C.ShowUI(selectid, isInFight);
        });

        Button detailbutton = selectItem.transform.Find("content/detailbutton").GetComponent<Button>();
        detailbutton.onClick.AddListener(() => 
        {
            SoundManager.Instance.PlaySound(191);
            selectItem.gameObject.SetActive(false);

            CardInfoUI_C.ShowUI(selectid, isInFight);
            DoReport("detail_btn", selectid);
        });

        Button fightbutton = selectItem.transform.Find("content/fightbutton").GetComponent<Button>();
        fightbutton.onClick.AddListener(() => 
        {
            SoundManager.Instance.PlaySound(1);
            selectItem.gameObject.SetActive(false);

            DoReport("set_btn", selectid);
            // For an unlocked card, full slots lead to swap mode and otherwise the card is added
            // to a free slot, with both lists redrawn only on success. For a locked card, only id
            // 1002 opens the gift bag; any other locked card just closes the popup.
            if (PlayerManager.Instance.IsSoliderUnlock(selectid))
            {
                if (PlayerManager.Instance.isMaxPosFight())
                {
                    ShowChangeItem();
                }
                else
                {
                    PlayerManager.Instance.AddFightCard(
                        (isSuc) =>
                        {
                            if (isSuc)
                            {
                                UpdateInfo();
                                UpdateFightArray();
                            }
                        }, selectid);
                }
            }
            else
            {
                if (selectid == 1002)       //是卡申的情况
                {
                    GiftBagUI_C.ShowUI(PlayerManager.Instance.gameInitInfo.gift_bag);
                }
            }
        });

        Button removebutton = selectItem.transform.Find("content/removebutton").GetComponent<Button>();
        removebutton.onClick.AddListener(() => 
        {
            SoundManager.Instance.PlaySound(1);

            selectItem.gameObject.SetActive(false);

            DoReport("move_btn", selectid);

            // Both lists are redrawn after a successful removal, because the card leaves a fight
            // slot and the totals change.
            PlayerManager.Instance.RemoveCardInID(
                (isSuc) =>
                {
                    if (isSuc)
                    {
                        UpdateInfo();
                        UpdateFightArray();    //需要更新两个列表
                    }
                }, selectid);
        });

        // The mask behind the popup closes it without any action.
        Button selectButton = selectItem.transform.Find("mask").GetComponent<Button>();
        selectButton.onClick.AddListener(() =>
        {
            selectItem.gameObject.SetActive(false);
        });

        Button tipButton = transform.Find("MyCard/Viewport/Content/backA/titlecontent/Tip").GetComponent<Button>();
        // The lambda reads tipsShow at click time, so assigning it later in Awake is fine.
        // AllTipShow follows the tip's state and acts as a full-screen catcher whose click closes
        // both.
        tipButton.onClick.AddListener((() => 
        {
            SoundManager.Instance.PlaySound(1);
            tipsShow.SetActive(!tipsShow.activeSelf);
            AllTipShow.SetActive(tipsShow.activeSelf);
        }));

        AtkText = transform.Find("MyCard/Viewport/Content/backA/fightcontent/content/value").GetComponent<Text>();

        tipsShow = transform.Find("MyCard/Viewport/Content/backA/titlecontent/TipShow").gameObject;
        tipsShow.SetActive(false);
        AllTipShow = transform.Find("tipsshow").gameObject;
        AllTipShow.SetActive(false);
        AllTipShow.GetComponent<Button>().onClick.AddListener(() => 
        {
            tipsShow.SetActive(false);
            AllTipShow.SetActive(false);
        });
        AtkContent = transform.Find("MyCard/Viewport/Content/backA/fightcontent").GetComponent<RectTransform>();

        upgradegameobject = upgradebutton.gameObject;
        detailgameobject = detailbutton.gameObject;
        fightgameobject = fightbutton.gameObject;
        removegameobject = removebutton.gameObject;

        // Cancels swap mode: hides the pending-card tip and stops the fight items' rotation.
        Button changebutton = transform.Find("Change").GetComponent<Button>();
        changebutton.onClick.AddListener((() => 
        {
            ChangeTip.SetActive(false);
            SetFightListAni(true);
        }));

        // ChangeTip's active state is the swap-mode flag that SelectItem checks.
        ChangeTip = changebutton.gameObject;
        ChangeTip.SetActive(false);

        changeicon = ChangeTip.transform.Find("Item/icon").GetComponent<Image>();
        changelvtext = ChangeTip.transform.Find("Item/lv").GetComponent<Text>();
        chengeexptext = ChangeTip.transform.Find("Item/exp").GetComponent<Text>();
        changeexplisder = ChangeTip.transform.Find("Item/expslider").GetComponent<Image>();
        changeexpeffect = ChangeTip.transform.Find("Item/expslider1").GetComponent<Image>();
        changeiconback = ChangeTip.transform.Find("Item").GetComponent<Image>();

        Transform values = transform.Find("MyCard/Viewport/Content/backA/item");
        CurAtkText = values.Find("Atk/num").GetComponent<Text>();
        CurHpText = values.Find("Hp/num").GetComponent<Text>();
        atkAni = values.Find("Atk/icon").GetComponent<Animation>();
        hpAni = values.Find("Hp/icon").GetComponent<Animation>();
        atkDigital = values.Find("Atk/digital");
        hpDigital = values.Find("Hp/digital");
    }

  

    private void Update()
    {
        // Moves each displayed value one step per frame toward its target. Example: with temp 100
        // and now 260, UpdateInfo sets the step to ceil(160/50)=4, so the value climbs 104, 108 …
        // 256; at that point 260-256=4 is not below 4, so the next add reaches 260 exactly.
        if (isChange)
        {
            if (tempAtk != nowAtk)
            {
                if (tempAtk<nowAtk)
                {
                    tempAtk += atkAddCount;
                    // Snaps to the target once the remaining gap is smaller than a step, so the
                    // value never overshoots.
                    tempAtk = (nowAtk - tempAtk) < atkAddCount ? nowAtk : tempAtk;
                }
                else if (tempAtk > nowAtk)
                {
                    tempAtk -= atkAddCount;
                    tempAtk = (tempAtk - nowAtk) < atkAddCount ? nowAtk : tempAtk;
                }
                CurAtkText.text = MYFunc.Instance.GetLifeText(tempAtk);
            }
            if (tempHp!=nowHp)
            {
                if (tempHp < nowHp)
                {
                    tempHp += hpAddCount;
                    tempHp = (nowHp-tempHp) < hpAddCount ? nowHp:tempHp;
                }
                else if (tempHp>nowHp)
                {
                    tempHp -= hpAddCount;
                    tempHp = (tempHp - nowHp) < hpAddCount ? nowHp : tempHp;
                }
                CurHpText.text = MYFunc.Instance.GetLifeText(tempHp);
            }
            // When both values have arrived, rolling stops and a "+n" bubble appears for half a
            // second, only for a total that rose; drops show no bubble.
            if (tempAtk==nowAtk&&tempHp==nowHp)
            {
                isChange = false;
                if (atkCha>0)
                {
                    atkDigital.gameObject.SetActive(true);
                    atkDigital.Find("Text").GetComponent<Text>().text = "+"+atkCha;
                    StartCoroutine(DelayCall(() =>
                    {
                        atkDigital.gameObject.SetActive(false);
                    }, 0.5f));
                    atkCha = 0;
                }
                if (hpCha>0)
                {
                     hpDigital.gameObject.SetActive(true);
                    hpDigital.Find("Text").GetComponent<Text>().text = "+" + hpCha;
                    StartCoroutine(DelayCall(() =>
                    {
                        hpDigital.gameObject.SetActive(false);
                    }, 0.5f));
                    hpCha = 0;
                }
            }
        }
    }

    void UpdateInfo(bool isInit = false)        //更新士兵数据
    {
        // Every owned item is hidden first, so items beyond the current card count stay hidden
        // after the loop.
        for (int i = 0; i < MyArray.Count; i++)
        {
            MyArray[i].gameObject.SetActive(false);
        }

        //更新士兵数值
        TermManager.Instance.UpdateTermsInfo(PlayerManager.Instance.ShipID);

        // If a previous roll has not finished, the display jumps to its old target so the new step
        // is computed from a settled value.
        if (isChange)
        {
            tempAtk = nowAtk;
            tempHp = nowHp;
            isChange = false;
        }

        nowAtk = Mathf.FloorToInt(TermManager.Instance.GetCurAttack());
        nowHp = Mathf.FloorToInt(TermManager.Instance.GetCurLife());

        if (isInit)
        {
            tempAtk = nowAtk;
            tempHp = nowHp;

            CurAtkText.text = MYFunc.Instance.GetLifeText(Mathf.FloorToInt(TermManager.Instance.GetCurAttack()));
            CurHpText.text = MYFunc.Instance.GetLifeText(Mathf.FloorToInt(TermManager.Instance.GetCurLife()));
        }

        // The step is the gap divided by 50, rounded up, so a roll takes at most about 50 frames;
        // a gap of 30 gives a step of 1 and 30 frames. Only rises play the icon animation.
        if (tempAtk != nowAtk)
        {
            isChange = true;
            if (tempAtk > nowAtk)
            {
                atkAddCount = Mathf.CeilToInt((tempAtk - nowAtk)/50f);
            }
            if (tempAtk<nowAtk)
            {
                atkAni.Play();
                atkAddCount = Mathf.CeilToInt((nowAtk - tempAtk)/ 50f);
            }
            atkCha = nowAtk - tempAtk;
        }
        if (tempHp != nowHp)
        {
            isChange = true;
            if (tempHp > nowHp)
            {
                hpAddCount = Mathf.CeilToInt((tempHp - nowHp)/ 50f);
            }
            if (tempHp < nowHp)
            {
                hpAni.Play();
                hpAddCount = Mathf.CeilToInt((nowHp - tempHp) / 50f);
            }
            hpCha = nowHp - tempHp;
        }


        List<CardData> mycarddata = PlayerManager.Instance.GetCardDataList();

        // The grayed lock area is shown exactly when the player owns no cards.
        GrayGameobject.SetActive(mycarddata.Count <= 0);

        if (mycarddata.Count > 0)
        {
            for (int i = 0; i < mycarddata.Count; i++)
            {            
                var cardData = mycarddata[i].CardInfo;

                // Skipped cards leave their index unused: existing items are reused by data index
                // i, while new clones are appended to the end of the pool.
                if (cardData.isshow)
                    continue;

                if (i < MyArray.Count)
                {
                    MyArray[i].gameObject.SetActive(true);
                    MyArray[i].SetInfo(cardData.id, this);
                }
                else
                {
                    GameObject g = GameObject.Instantiate(MyItem);
                    if (g != null)
                    {
                        g.transform.SetParent(MyItem.transform.parent);
                        g.SetActive(true);
                        // The clone is reset under the template's parent so the layout group
                        // positions it.
                        g.transform.localPosition = Vector3.zero;
                        g.transform.localScale = Vector3.one;
                        CardItem cardItem = g.AddComponent<CardItem>();
                        cardItem.SetInfo(cardData.id, this);
                        g.AddComponent<ButtonHandler>();
                        MyArray.Add(cardItem);
                    }
                }
            }
        }
        else
        {
            // With no owned cards, every configured card is listed grayed instead.
            UpdateGrayArray();
        }
    }

    void UpdateFightArray()
    {
        // Redrawing the fight list also cancels any swap mode that is in progress.
        ChangeTip.SetActive(false);
        SetFightListAni(true);

        for (int i = 0; i < FightArray.Count; i++)
        {
            FightArray[i].gameObject.SetActive(false);
        }

        CardItem canupitem = null;

        // One item per fight slot, numbered from 1; GetPosCard supplies the card id for each slot.
        // canupitem ends as the last slot whose item reports it can upgrade.
        for (int i = 0; i < PlayerManager.Instance.MAX_FIGHT_CARD; i++)
        {
            int id = PlayerManager.Instance.GetPosCard(i);

            if (i < FightArray.Count)
            {
                FightArray[i].gameObject.SetActive(true);
                FightArray[i].SetInfo(id, this, true, i + 1);
                canupitem = (FightArray[i].isUpgrade()) ? FightArray[i] : canupitem;
                FightArray[i].DoStop();
            }
            else
            {
                GameObject g = GameObject.Instantiate(this.FightItem);
                if (g != null)
                {
                    g.transform.SetParent(this.FightItem.transform.parent);
                    g.SetActive(true);
                    g.transform.localScale = Vector3.one;
                    CardItem cardItem = g.AddComponent<CardItem>();
                    g.AddComponent<ButtonHandler>();
                    cardItem.SetInfo(id, this, true, i + 1);
                    canupitem = (cardItem.isUpgrade() ) ? cardItem : canupitem;
                    FightArray.Add(cardItem);
                }
            }
        }

        // The layouts are rebuilt at once so the guide below points at the items' final positions.
        LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
        AtkText.text = MYFunc.Instance.GetLifeText(PlayerManager.Instance.GetInFightCarAtk());
        LayoutRebuilder.ForceRebuildLayoutImmediate(AtkContent);

        // Guide 113 is shown once, after guide 112 is done and only when some fight card can
        // upgrade; its callback starts that card's level-up after the default 0.03 s delay.
        if (!PlayerManager.Instance.isHaveGuild(113) && canupitem!=null && PlayerManager.Instance.isHaveGuild(112))    //如果第一次引导
        {
            StartCoroutine(DelayCall(() =>
            {
                PlayerManager.Instance.ShowGuidInID(113, canupitem.transform.GetComponent<RectTransform>(), Vector3.zero, Vector3.zero, () =>
                  {
                      canupitem.OnCardLv();
                  }, true);
            }));
        }
    }

    public void SelectItem(int cardid,Transform t,bool isinfight, int selectindex)     //应该点击item
    {
        // In swap mode, clicking a fight item exchanges the pending card in selectid with the
        // clicked card; clicks on other items are ignored and do not change the selection.
        if (ChangeTip.activeSelf)
        {
            if (isinfight)
            {
                PlayerManager.Instance.ExchangeFightPos(selectid, cardid, (issuc) => 
                {
                    if (issuc)
                    {
                        UpdateInfo();
                        UpdateFightArray();
                    }
                });
                return;
            }
            return;
        }

        selectid = cardid;
        isInFight = isinfight;

        CardData cardData = PlayerManager.Instance.GetCardData(cardid);
        // Unknown card ids leave the popup closed but still update selectid and isInFight.
        if (cardData == null)
            return;

        string icon = cardData.CardInfo.icon;

        // Items at or above world y 0 get a pivot near the popup's top so most of it hangs below
        // the item; lower items get a pivot near its bottom so the popup extends upward.
        if (t.position.y >= 0)
        {
                selectItem.pivot = new Vector2(0.5f, 0.75f);
        }
        else
        {
                selectItem.pivot = new Vector2(0.5f, 0.25f);
        }

        selectItem.gameObject.SetActive(true);
        // Parenting to the item and zeroing the local position puts the popup on the item;
        // reparenting to the panel then keeps that world position while drawing the popup above
        // the lists.
        selectItem.transform.SetParent(t);
        selectItem.transform.localPosition = Vector3.zero;
        selectItem.transform.SetParent(this.transform);

        selectlevel.text = cardData.CardLv.ToString();
        int expMax = cardData.GetCurLevelMaxExp();
        int curexp = cardData.CardEXP;
        selectslider.fillAmount = (float)curexp / (float)expMax;
        selectslidereffect.fillAmount = (float)curexp / (float)expMax;
        selectexp.text = curexp + "/" + expMax;


        // isCardHavePos returns -1 for a card in no slot, so the remove and deploy buttons are
        // mutually exclusive, as are upgrade and detail.
        bool isshow = (PlayerManager.Instance.isCardHavePos(cardData.CardID)!=-1);
        bool isupgrade = cardData.isCanUpgrade();

        removegameobject.SetActive(isshow);
        fightgameobject.SetActive(!isshow);

        upgradegameobject.SetActive(isupgrade);
        detailgameobject.SetActive(!isupgrade);

        UIManager.Instance.LoadSpriteInIcon(selecticon, icon);
        selecticon.SetNativeSize();
        UIManager.Instance.LoadSpriteInQuality(selectback, cardData.CardInfo.quality, isinfight, true);

        // The visible buttons may have changed, so the button row is marked for a layout pass.
        LayoutRebuilder.MarkLayoutForRebuild(buttoncontent);

        // Guide 114 follows guide 113, points at the upgrade button by its path, and its callback
        // repeats that button's action.
        if (!PlayerManager.Instance.isHaveGuild(114) && PlayerManager.Instance.isHaveGuild(113))    //如果第一次引导
        {
            StartCoroutine(DelayCall(() =>
            {
                RectTransform target = UIManager.Instance.GetTargetUIObjRect(prefabPath, "SelectItem/content/upgradebutton");

                PlayerManager.Instance.ShowGuidInID(114, target, Vector3.zero, Vector3.zero,() =>
                  {
                      SoundManager.Instance.PlaySound(191);
                      selectItem.gameObject.SetActive(false);

                      CardInfoUI_C.ShowUI(selectid, isInFight);
                  }, true);
            }));
        }
    }

    void UpdateGrayArray()
    {
        // The gray pool is indexed by position in the configured card list, which is reused in the
        // same way as the other pools.
        for (int i = 0; i < GrayArray.Count; i++)
        {
            GrayArray[i].gameObject.SetActive(false);
        }

        List<SoldierDataStruct> allCard = SoldierConfig.Instance.GetCardList();

        for (int i = 0; i < allCard.Count; i++)
        {
            SoldierDataStruct soldierdata = allCard[i];

            if (i < GrayArray.Count)
            {
                GrayArray[i].gameObject.SetActive(true);
                GrayArray[i].SetInfo(soldierdata.id, this);
            }
            else
            {
                GameObject g = GameObject.Instantiate(GrayItem);
                if (g != null)
                {
                    g.transform.SetParent(GrayItem.transform.parent);
                    g.SetActive(true);
                    g.transform.localScale = Vector3.one;
                    CardItem cardItem = g.AddComponent<CardItem>();
                    cardItem.SetInfo(soldierdata.id, this);
                    g.AddComponent<ButtonHandler>();
                    GrayArray.Add(cardItem);
                }
            }
        }
    }

    void ShowChangeItem()     //显示换装战斗的士兵
    {
        // Swap mode shows the pending card in ChangeTip, starts the fight items rotating and
        // scrolls the content sideways by half the view's width. If the card data is missing, the
        // method returns with the tip already shown but left unfilled.
        ChangeTip.SetActive(true);
        SetFightListAni(false);
        Content.localPosition = new Vector3(scrollrect.sizeDelta.x/2, 0, 0);

        CardData cardData = PlayerManager.Instance.GetCardData(selectid);
        if (cardData == null)
            return;

        string icon = cardData.CardInfo.icon;

        changelvtext.text = cardData.CardLv.ToString();
        int expMax = cardData.GetCurLevelMaxExp();
        int curexp = cardData.CardEXP;
        changeexplisder.fillAmount = (float)curexp / (float)expMax;
        changeexpeffect.fillAmount = (float)curexp / (float)expMax;
        chengeexptext.text = curexp + "/" + expMax;

        UIManager.Instance.LoadSpriteInQuality(changeiconback, cardData.CardInfo.quality, false, false);
        UIManager.Instance.LoadSpriteInIcon(changeicon, icon);
    }


    /// <summary>
    /// false为进入战斗换位，true为停止
    /// </summary>
    void SetFightListAni(bool isStop)
    {
        // A false argument starts every fight item rotating to signal swap mode; a true argument
        // stops them.
        for (int i = 0; i < FightArray.Count; i++)
        {
            if (isStop)
            {
                FightArray[i].DoStop();
            }
            else
            {
                FightArray[i].DoRota();
            }
        }
    }

    /// <summary>
    /// Waits the delay (0.03 s by default) before invoking the callback; a null callback is
    /// skipped.
    /// </summary>
    IEnumerator DelayCall(Action call,float delay = 0.03f)
    {
        yield return new WaitForSeconds(delay);
        if (call != null)
            call();
    }

    private void OnDisable()
    {
        base.OnDisable();
        // Stopping the coroutines cancels pending bubble hides and guide prompts, so the bubbles
        // are hidden here directly and their pending differences are cleared.
        StopAllCoroutines();
        atkDigital.gameObject.SetActive(false);
        atkCha = 0;
        hpDigital.gameObject.SetActive(false);
        hpCha = 0;
    }

    //数据上报
    void DoReport(string s_action,int cur_selectid)
    {
        // Nothing is reported for an unknown card id; otherwise the action name, the card's report
        // quality and its name are sent as one event.
        CardData cardData = PlayerManager.Instance.GetCardData(cur_selectid);
        if (cardData == null)
            return;

        XGame.KVItems dicVal = new XGame.KVItems();
        dicVal.Add("s_action", s_action);                                          //   s_action   字符串  点击或拖动按钮名称
        dicVal.Add("soldiers_quality", cardData.CardInfo.quality_report);           //   soldiers_quality    字符串  士兵品质
        dicVal.Add("s_id", cardData.CardInfo.name);                                 //   s_id    字符串  士兵英文名称                   
        SDKManager.Instance.ReportMultipleEvent("equip_pannel_airship", dicVal);
    }

    private void OnEnable()
    {
        base.OnEnable();
        // Runs on every activation of the panel, after the base class's own enable handling.
        SDKManager.Instance.PlayInsert("soldiers_panel");
    }
}
