/*
 * Drives the airship equipment screen: the ship sprite, attack and hp totals, one slot per
 * equipment part, a pooled list of unequipped items, and a pooled scroll bag with a tooltip.
 * ShowUI opens the prefab and calls OnInit, which rebuilds both lists and then either fills the
 * stats directly or plays a fly animation for equipping or unequipping. InitInfo works out new
 * totals and Update counts the shown numbers toward them frame by frame, then flashes a "+n" label
 * for gains. OnInit depends on Awake having cached the transforms and built the part-to-slot map.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShipUI_C : BaseUI_C
{
    /// <summary>
    /// Serves as the key for both opening and closing the panel through UIManager.
    /// </summary>
    public static string prefabPath = "ShipUI";
    Image mainIcon;
    Text AtkText;
    Text HeartText;

    GameObject myEquipItem;

    Transform tip;
    Transform content;
    Transform bookItem;
    Transform flyItem;

    Camera camera;

    Transform tipTs;

    /// <summary>
    /// Filled once in Awake from the children of EquipItem, keyed by each child's numeric name.
    /// </summary>
    Dictionary<EquipPart, ShipItem> shipEquipDic = new Dictionary<EquipPart, ShipItem>();

    Transform downEquipflyItem;
    Transform equippar;
    /// <summary>
    /// Pool of inventory rows. It only grows, and rows not needed for the current list are hidden.
    /// </summary>
    private List<ShipItem> MyEquipList = new List<ShipItem>();

    Animation atkAni;
    Animation hpAni;

    Transform atkDigital;
    Transform hpDigital;
    /// <summary>
    /// Pool of scroll bag cells. Like the equipment pool, it only grows.
    /// </summary>
    private List<AwardItemUI> awardItemUIs = new List<AwardItemUI>();//奖励物品列表

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public static void ShowUI(string flyEquipId = null, int cEquipType = 0)
    {
        // The component is added when the prefab lacks it. OnInit runs on every show, so each open
        // refreshes the lists and stats.
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            ShipUI_C script = ui.GetComponent<ShipUI_C>();
            if (script == null)
                script = ui.AddComponent<ShipUI_C>();
            script.OnInit(flyEquipId, cEquipType);
        }, uiLayer.back, "uiprefob");
    }

    public void OnInit(string flyEquipId = null, int cEquipType = 0)
    {
        UpdateEquip();
        UpdateBookBag();
        // Without an equipment id the screen just refreshes, with no fly animation and no
        // counting.
        if (flyEquipId == null)
        {
            InitInfo();
        }
        else
        {
            // Type 1 is the equip flow. If ship data names an item in downupEquip, its slot is
            // cleared and that item flies back toward the equipment area first. The new item then
            // flies from its list row into its slot.
            if (cEquipType == 1)
            {
                var fid = PlayerManager.Instance.ShipID;
                var data = PlayerManager.Instance.GetFlyShipData(fid);
                string downupEquip = data.downupEquip;
                if (downupEquip != null)
                {
                    ClearEquipItem(downupEquip);
                    DownEquipFlyItemAction(downupEquip);

                }
                FlyItemAction(flyEquipId);
            }
            else
            {
                // Any other type is the unequip flow. The stats count from their shown values to
                // the new totals while the item flies out of its slot.
                InitInfo(true);
                DownEquipFlyItemAction(flyEquipId);
            }
        }

        EventManager.Instance.CallAction(EventEnum.MainRedPoint, 1);
    }

    /// <summary>
    /// tempAtk and tempHp hold the values currently shown and nowAtk and nowHp the targets. Update
    /// moves the first pair toward the second.
    /// </summary>
    private int tempAtk = -1;
    private int tempHp = -1;
    private int nowAtk = -1;
    private int nowHp = -1;

    void Awake()
    {
        base.Awake();
        Transform upgradeT = transform.Find("UpgradeBtn");
        Button upgradeBtn = upgradeT.GetComponent<Button>();
        upgradeBtn.onClick.AddListener(() =>
        {
            SDKManager.Instance.ReportEvent("airship_pannel", "p_action", "upgrade_btn");
            SoundManager.Instance.PlaySound(1);

            ShipInfoUI_C.ShowUI();
        });
        Transform tip2 = transform.Find("SynthesisBtn");
        Button synthesisBtn = tip2.GetComponent<Button>();
        synthesisBtn.onClick.AddListener(() =>
        {
            SDKManager.Instance.ReportEvent("airship_pannel", "p_action", "synthesis_btn");
            SoundManager.Instance.PlaySound(1);

            SynthesisUI_C.ShowUI();
        });
        Transform tip3 = transform.Find("TipBtn");
        Button tipBtn = tip3.GetComponent<Button>();
        tipBtn.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
        });
        Transform tip4 = transform.Find("ExchangeBtn");
        Button changeBtn = tip4.GetComponent<Button>();
        changeBtn.onClick.AddListener(() =>
        {
            SDKManager.Instance.ReportEvent("airship_pannel", "p_action", "replace_btn");
            SoundManager.Instance.PlaySound(1);
            ShipInfoUI_C.ShowUI();
        });


        mainIcon = transform.Find("icon").GetComponent<Image>();
        AtkText = transform.Find("Atk/num").GetComponent<Text>();
        HeartText = transform.Find("Hp/num").GetComponent<Text>();
        content = transform.Find("Scroll View/Viewport/Grid");

        ///消耗品池
        myEquipItem = transform.Find("Scroll View/Viewport/Grid/Content/item").gameObject;
        myEquipItem.SetActive(false);
        ///合成池
        bookItem = transform.Find("Scroll View/Viewport/Grid/BookBag/Content/Item");
        ///左上角tip
        tip = transform.Find("SynthesisBtn/tip");

        flyItem = transform.Find("FlyItem");

        Text t = transform.Find("Scroll View/Viewport/Grid/BookBag/Tip/Text").GetComponent<Text>();
        t.text = TextConfig.Instance.GetText("text_1305");

        flyItem.gameObject.SetActive(false);

        downEquipflyItem = transform.Find("DownEquipFlyItem");
        downEquipflyItem.gameObject.SetActive(false);

        equippar = transform.Find("EquipItem");

        // The camera is read from the Canvas two levels up, so the panel must sit exactly two
        // transforms below that Canvas.
        camera = transform.parent.parent.GetComponent<Canvas>().worldCamera;

        tipTs = transform.Find("Scroll View/Viewport/Grid/BookBag/Content/Tip");
        tipTs.gameObject.SetActive(false);

        // Clicks on the background or the scroll area hide the scroll tooltip. A Button is added
        // to each of them for this.
        UnityAction backAc = () =>
        {
            tipTs.gameObject.SetActive(false);
        };
        transform.Find("back").gameObject.AddComponent<Button>().onClick.AddListener(backAc);
        transform.Find("Scroll View").gameObject.AddComponent<Button>().onClick.AddListener(backAc);

        atkAni = transform.Find("Atk/icon").GetComponent<Animation>();
        hpAni = transform.Find("Hp/icon").GetComponent<Animation>();

        atkDigital = transform.Find("Atk/digital");
        atkDigital.gameObject.SetActive(false);
        hpDigital = transform.Find("Hp/digital");
        hpDigital.gameObject.SetActive(false);

        // Each child of EquipItem becomes one part slot. A name that fails to parse maps to part
        // 0, and if two children map to the same part, only the first is kept in the map.
        for (var i = 0; i < equippar.childCount; i++)
        {
            var item = equippar.GetChild(i).gameObject;
            if (item != null)
            {
                ShipItem obj = item.AddComponent<ShipItem>();
                int partId = 0;
                int.TryParse(item.name, out partId);
                EquipPart part = (EquipPart)partId;
                if (obj != null)
                {
                    obj.SetEquipPart(part);
                }
                if (!shipEquipDic.ContainsKey(part))
                {
                    shipEquipDic.Add(part, obj);
                }
            }
        }


    }

    /// <summary>
    /// atkAddCount and hpAddCount are the per-frame steps Update uses. atkCha and hpCha are the
    /// gains shown as "+n" once counting ends.
    /// </summary>
    int atkAddCount = 0;
    int hpAddCount = 0;
    int atkCha = 0;
    int hpCha = 0;
    bool isChange = false;

    private void OnEnable()
    {
        SDKManager.Instance.ReportEvent("airship_pannel", "p_action", "show");

        // Subscribes for later red-point changes and calls the handler once right away, so the tip
        // is correct as soon as the panel shows.
        EventManager.Instance.AddAction(EventEnum.Updatehcrd, UpdateRedpoint);
        UpdateRedpoint(EventEnum.Updatehcrd);

        SDKManager.Instance.PlayInsert("airship_panel");
    }

    private void OnDisable()
    {
        // Stopping coroutines also cancels any pending delayed hide of the "+n" labels, so they
        // are hidden and their gains zeroed here directly.
        StopAllCoroutines();
        EventManager.Instance.RemoveAction(EventEnum.Updatehcrd, UpdateRedpoint);
        tipTs.gameObject.SetActive(false);

        atkDigital.gameObject.SetActive(false);
        atkCha = 0;
        hpDigital.gameObject.SetActive(false);
        hpCha = 0;
    }
    void UpdateRedpoint(EventEnum eventtype, params object[] value)
    {
        // Shows the tip on the synthesis button whenever the player can synthesize something.
        tip.gameObject.SetActive(PlayerManager.Instance.IsCanHecheng());
    }
    //更新飞船属性
    void InitInfo(bool isDU = false)
    {
        // isDU true keeps the shown values as the start point, so the numbers count toward the new
        // totals. False writes the totals straight into the texts with no counting.
        int id = PlayerManager.Instance.ShipID;
        var info = FlyShipConfig.Instance.GetInfo(id);
        if (info != null)
        {
            var fdata = PlayerManager.Instance.GetFlyShipData(id);
            if (fdata != null)
            {
                // If a previous count is still running, the shown values first jump to its target,
                // and the new count starts from there.
                if (isChange)
                {
                    tempAtk = nowAtk;
                    tempHp = nowHp;
                    isChange = false;
                }

                nowAtk = fdata.GetAtk(false);
                nowHp = fdata.GetHp(false);

                if (!isDU)
                {
                    tempAtk = nowAtk;
                    tempHp = nowHp;
                    AtkText.text = MYFunc.Instance.GetLifeText(fdata.GetAtk(false));
                    HeartText.text = MYFunc.Instance.GetLifeText(fdata.GetHp(false));
                }

                // The step is the difference divided by 50 and rounded up, so any change finishes
                // in about 50 frames. For example, going from 100 to 230 gives a step of 3.
                if (tempAtk != nowAtk)
                {
                    isChange = true;
                    if (tempAtk > nowAtk)
                    {
                        atkAddCount = Mathf.CeilToInt((tempAtk - nowAtk) / 50f);
                    }
                    if (tempAtk < nowAtk)
                    {
                        // Only increases play the icon animation. Decreases just count down.
                        atkAni.Play();
                        atkAddCount = Mathf.CeilToInt((nowAtk - tempAtk) / 50f);
                    }

                    // This can be negative. Update shows the label only for positive values.
                    atkCha = nowAtk - tempAtk;
                }

                if (tempHp != nowHp)
                {
                    isChange = true;
                    if (tempHp > nowHp)
                    {
                        hpAddCount = Mathf.CeilToInt((tempHp - nowHp) / 50f);
                    }
                    if (tempHp < nowHp)
                    {
                        hpAni.Play();
                        hpAddCount = Mathf.CeilToInt((nowHp - tempHp) / 50f);
                    }
                    hpCha = nowHp - tempHp;
                }
                // Slot contents are refreshed from the same ship data whether or not counting
                // starts.
                UpdateEquipItem(fdata);
            }
            UIManager.Instance.LoadSpriteInIcon(mainIcon, info.res);
        }
    }

    /// <summary>
    /// Each frame while isChange is set, each stat that differs from its target moves by its step.
    /// </summary>
    private void Update()
    {
        if(isChange)
        {
            if (tempAtk != nowAtk)
            {
                if (tempAtk < nowAtk)
                {
                    tempAtk += atkAddCount;
                    // When less than one step remains, the value snaps to the target. For example,
                    // from 100 to 230 with step 3, after 43 frames the value is 229, the remaining
                    // 1 is under 3, so it becomes 230.
                    tempAtk = nowAtk - tempAtk < atkAddCount ? nowAtk : tempAtk;
                }
                else if(tempAtk > nowAtk)
                {
                    tempAtk -= atkAddCount;
                    tempAtk = tempAtk - nowAtk < atkAddCount ? nowAtk : tempAtk;
                }
                AtkText.text = MYFunc.Instance.GetLifeText(tempAtk);
            }

            if (tempHp != nowHp)
            {
                if (tempHp < nowHp)
                {
                    tempHp += hpAddCount;
                    tempHp = nowHp - tempHp < hpAddCount ? nowHp : tempHp;
                }
                else if (tempHp > nowHp)
                {
                    tempHp -= hpAddCount;
                    tempHp = tempHp - nowHp < hpAddCount ? nowHp : tempHp;
                }
                HeartText.text = MYFunc.Instance.GetLifeText(tempHp);
            }

            // Counting ends only when both stats reach their targets. Each positive gain then
            // shows a "+n" label for 0.6 seconds.
            if(tempAtk == nowAtk && tempHp == nowHp)
            {
                isChange = false;
                if (atkCha > 0)
                {
                    atkDigital.gameObject.SetActive(true);
                    atkDigital.Find("Text").GetComponent<Text>().text = "+" + atkCha.ToString();
                    StartCoroutine(DelayCall(() => { atkDigital.gameObject.SetActive(false); }, 0.6f));
                    atkCha = 0;
                }

                if(hpCha > 0)
                {
                    hpDigital.gameObject.SetActive(true);
                    hpDigital.Find("Text").GetComponent<Text>().text = "+" + hpCha.ToString();
                    StartCoroutine(DelayCall(() => { hpDigital.gameObject.SetActive(false); }, 0.6f));
                    hpCha = 0;
                }

            }
        }
    }

    /// <summary>
    /// 更新装备
    /// </summary>
    void UpdateEquip()
    {
        // Every pooled row is hidden first, so rows that are not refilled stay hidden.
        for (int i = 0; i < MyEquipList.Count; i++)
        {
            MyEquipList[i].gameObject.SetActive(false);
        }
        ///获取装备列表
        List<string> equipList = PlayerManager.Instance.GetEquipList();
        for (int i = 0; i < equipList.Count; i++)
        {
            // Only equipment that is not fitted to the ship gets a row. isEquip returns -1 for
            // these.
            if (PlayerManager.Instance.isEquip(equipList[i]) == -1)
            {
                // Reuses the row at the same index as the item in the full equipment list, and
                // creates and appends a new row when that index is past the pool's end.
                if (i < MyEquipList.Count)
                {
                    MyEquipList[i].gameObject.SetActive(true);
                    MyEquipList[i].SetInfo(equipList[i]);
                }
                else
                {
                    
                    GameObject obj = GameObject.Instantiate(myEquipItem);
                    if (obj != null)
                    {
                        obj.SetActive(true);
                        obj.transform.SetParent(myEquipItem.transform.parent);
                        obj.transform.localScale = Vector3.zero;
                        obj.transform.localScale = Vector3.one;
                        ShipItem item = obj.AddComponent<ShipItem>();
                        if (item != null)
                        {
                            item.SetInfo(equipList[i]);
                        }
                        MyEquipList.Add(item);
                    }
                }

            }
        }
        // The layout is rebuilt right away so row positions are current before any fly animation
        // or guide reads them.
        LayoutRebuilder.ForceRebuildLayoutImmediate(content.gameObject.GetComponent<RectTransform>());

        //首次进入问题
        if (!PlayerManager.Instance.isHaveGuild(110))
        {
            // When guide 110 has not been shown yet, it points at the first pooled row after 0.03
            // seconds. Tapping the guide opens the detail panel for that row's item.
            if(MyEquipList.Count > 0)
            {
                StartCoroutine(DelayCall(() => {
                    RectTransform t = MyEquipList[0].transform.GetComponent<RectTransform>();
                    PlayerManager.Instance.ShowGuidInID(110, t, Vector3.zero, Vector3.zero, () => 
                    {
                        SoundManager.Instance.PlaySound(191);
                        ShipDetailUI_C.ShowUI(MyEquipList[0].equipid);
                    });
                }, 0.03f));
            }
        }
    }
    /// <summary>
    /// 更新合成池
    /// </summary>
    void UpdateBookBag()
    {
        List<AwardItem> _allSynthArray = PlayerManager.Instance.GetAllScrollList();
        // Works out how many cells to add. For example, 5 scrolls with 3 pooled creates 2, while a
        // negative count skips the loop.
        int itemCount = _allSynthArray.Count - awardItemUIs.Count;
        for (int i = 0; i < itemCount; i++)
        {
            Transform trans = GameObject.Instantiate(bookItem);
            trans.SetParent(bookItem.parent);
            trans.localPosition = Vector3.zero;
            trans.localScale = Vector3.one;
            AwardItemUI scrollIcon = trans.gameObject.AddComponent<AwardItemUI>();
            awardItemUIs.Add(scrollIcon);
        }

        for (int i = 0; i < awardItemUIs.Count; i++)
        {
            awardItemUIs[i].gameObject.SetActive(false);
        }

        // The first N pooled cells show the N scrolls in order. Each closure captures its own cell
        // and item, so a tap opens the tip for that scroll.
        for (int i = 0; i < _allSynthArray.Count; i++)
        {
            AwardItemUI awardItemUI = awardItemUIs[i];
            awardItemUI.gameObject.SetActive(true);

            AwardItem awardItem = _allSynthArray[i];
            awardItemUI.SetInfo(_allSynthArray[i], () =>
            {
                ShowBookBagTips(awardItemUI.transform, awardItem);
            },110);
        }
    }

    public void ShowBookBagTips(Transform tagetItem, AwardItem awardItem)
    {
        // The tooltip is placed in the grid's local space beside the tapped cell.
        Vector3 pos = tagetItem.localPosition;
        Debug.Log(pos);

        int width = (int)tagetItem.parent.gameObject.GetComponent<RectTransform>().sizeDelta.x;

        // A cell in the right half of the parent width gets the tooltip offset 83 to its left with
        // the Right arrow showing. Otherwise it goes 83 to the right with the Left arrow. Both
        // cases also shift the tooltip 55 up.
        if (pos.x > width / 2)
        {
            pos += new Vector3(-83f, 55f, 0);
            tipTs.Find("Left").gameObject.SetActive(false);
            tipTs.Find("Right").gameObject.SetActive(true);
        }
        else
        {
            pos += new Vector3(83f, 55, 0);
            tipTs.Find("Left").gameObject.SetActive(true);
            tipTs.Find("Right").gameObject.SetActive(false);
        }
        tipTs.Find("Name").GetComponent<Text>().text = ItemConfig.Instance.GetInfo(awardItem.itemId).name;
        tipTs.Find("Content").GetComponent<Text>().text = ItemConfig.Instance.GetInfo(awardItem.itemId).desc;
        tipTs.localPosition = pos;

        tipTs.gameObject.SetActive(true);
        // Moving the tooltip to the last sibling draws it above the pooled cells.
        tipTs.SetAsLastSibling();
    }

    public void UpdateEquipItem(FlyShipData fdata)
    {
        // Refills every part slot from the ship's fitted equipment.
        Dictionary<EquipPart, ShipItem>.Enumerator DicE = shipEquipDic.GetEnumerator();
        while (DicE.MoveNext())
        {
            KeyValuePair<EquipPart, ShipItem> keypair = DicE.Current;

            string equipId = fdata.GetPartEquip(keypair.Key);
            keypair.Value.SetInfo(equipId);
            var data = PlayerManager.Instance.GetEquipData(equipId);


            // A filled slot reports its click with the equipment's report_info and "_btn". An
            // empty slot loads the background for its part number, for example "equipBg2" for part
            // 2.
            if (keypair.Value.curData != null)
            {
                keypair.Value.EquipedClickCall = () => { SDKManager.Instance.ReportEvent("airship_pannel", "p_action", keypair.Value.curData?.equipInfo?.report_info + "_btn"); };
            }
            else
            {
                //设置底板
                Image slotBack = keypair.Value.transform.GetComponent<Image>();
                UIManager.Instance.LoadSpriteInIcon(slotBack, "equipBg" + ((int)(keypair.Key)).ToString());
            }

        }
    }

    public void ClearEquipItem(string euipId)
    {
        // Passes "1" to the slot's SetInfo and reloads that part's empty-slot background, so the
        // slot looks empty before the removed item flies away.
        var data = PlayerManager.Instance.GetEquipData(euipId);

        ShipItem item = shipEquipDic[data.Part];
        item.SetInfo("1");
        //设置底板
        Image slotBack = item.transform.GetComponent<Image>();
        UIManager.Instance.LoadSpriteInIcon(slotBack, "equipBg" + ((int)(data.Part)).ToString());
    }

    IEnumerator DelayCall(System.Action call, float delay = 0.03f)
    {
        // Waits the given seconds before calling back, and a null callback is skipped. The wait
        // stops if the panel is disabled, because OnDisable stops all coroutines.
        yield return new WaitForSeconds(delay);
        call?.Invoke();
    }

    void FlyItemAction(string curId)
    {
        //找到当前选择的Item 和装备合成部位
        int index = 0;
        // The last row that showed curId, hidden now that it is fitted; UpdateEquip appends rows
        // past the list's end, so a row's index is not always curId's position in the full list.
        for (int i = 0; i < MyEquipList.Count; i++)
        {
            if (MyEquipList[i].equipid == curId)
            {
                index = i + 1;
            }
        }
        // The fitted item's part chooses the destination slot.
        EquipData indata = PlayerManager.Instance.GetEquipData(curId);


        ShipItem Curitem = shipEquipDic[indata.Part];
        Transform preT = MyEquipList[index - 1].transform;
        // Each position is turned from world space to screen pixels, shifted so the screen centre
        // is the origin, and scaled to a 720 by 1600 space. For example, on a 1080 by 2400 screen,
        // the point (810, 1800) becomes (270, 600) and then (180, 400).
        Vector3 prePos = camera.WorldToScreenPoint(preT.position);
        prePos = new Vector3(prePos.x - Screen.width / 2, prePos.y - Screen.height / 2, 0);
        prePos = new Vector3(prePos.x * 720f / Screen.width, prePos.y * 1600f / Screen.height, 0f);

        Transform carrierTs = Curitem.transform;
        Vector3 carrierPos = camera.WorldToScreenPoint(carrierTs.position);
        carrierPos = new Vector3(carrierPos.x - Screen.width / 2, carrierPos.y - Screen.height / 2, 0);
        carrierPos = new Vector3(carrierPos.x * 720f / Screen.width, carrierPos.y * 1600f / Screen.height, 0f);


        flyItem.gameObject.SetActive(true);
        var fyShipItem = flyItem.GetComponent<ShipItem>();
        if (fyShipItem == null)
        {
            fyShipItem = flyItem.gameObject.AddComponent<ShipItem>();
        }
        // Shows the moving item's icon on the single shared fly object.
        fyShipItem.SetInfo(curId);
        flyItem.localPosition = prePos;
        // After the 0.5 second move, the fly object is hidden and InitInfo(true) starts counting
        // the stats toward the new totals.
        flyItem.DOLocalMove(carrierPos, 0.5f).OnComplete(() =>
        {
            flyItem.gameObject.SetActive(false);
            InitInfo(true);
        });
    }

    void DownEquipFlyItemAction(string euipid)
    {
        // Moves from the item's part slot to the centre of the EquipItem container, using the same
        // screen-centred 720 by 1600 conversion as FlyItemAction.
        EquipData euipData = PlayerManager.Instance.GetEquipData(euipid);
        EquipPart eppart = euipData.Part;
        ShipItem Curitem = shipEquipDic[eppart];

        var curposition = camera.WorldToScreenPoint(Curitem.transform.position);
        curposition = new Vector3(curposition.x - Screen.width / 2, curposition.y - Screen.height / 2, 0);
        curposition = new Vector3(curposition.x * 720f / Screen.width, curposition.y * 1600f / Screen.height, 0f);

        Transform parentT2 = equippar;
        Vector3 packpos = camera.WorldToScreenPoint(parentT2.position);
        packpos = new Vector3(packpos.x - Screen.width / 2, packpos.y - Screen.height / 2, 0);
        packpos = new Vector3(packpos.x * 720f / Screen.width, packpos.y * 1600f / Screen.height, 0f);

        downEquipflyItem.gameObject.SetActive(true);
        var item = downEquipflyItem.GetComponent<ShipItem>();
        if (item == null)
        {
            item = downEquipflyItem.gameObject.AddComponent<ShipItem>();
        }
        item.SetInfo(euipid);
        downEquipflyItem.localPosition = curposition;
        // This 0.3 second move only hides its fly object at the end. The stat counting for this
        // flow is started by OnInit.
        downEquipflyItem.DOLocalMove(packpos, 0.3f).OnComplete(() =>
        {
            downEquipflyItem.gameObject.SetActive(false);
        });
    }

}
