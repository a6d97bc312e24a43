/*
 * Shows a detail panel for one piece of equipment. Static ShowUI finds or adds the component and
 * calls OnInit, which stores the id and runs InitInfo. InitInfo reads the EquipData from
 * PlayerManager and writes it into widgets that Awake has already cached, so Awake must have run
 * before OnInit. The button handlers Awake wires up call PlayerManager, then redraw through
 * InitInfo and refresh ShipUI_C. curData is the state they share with DoReport. InitInfo may also
 * start a delayed guide coroutine, and OnDisable stops it.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using XGame;
using System.Collections;

public class ShipDetailUI_C : BaseUI_C
{
    /// <summary>
    /// Key given to UIManager both to show and to close this panel.
    /// </summary>
    public static string prefabPath = "ShipDetailUI";
    Text qualitytext;//品质
    Text nametext;//名字
    Text lvtext;//等级
    Text atktext;
    Image atkicon;
    /// <summary>
    /// Id of the equipment on display, set by OnInit and read by every button handler and by the
    /// guide callback.
    /// </summary>
    string curid;
    /// <summary>
    /// Last EquipData loaded by InitInfo; DoReport sends nothing while this is null.
    /// </summary>
    EquipData curData;

    Image quilityIcon;

    Text upmoney;//金币 
    Text updimond;//钻石
    Image icon;//图标
    Image qualityImg;//图标

    Image scrollImge;

    Text equiptext;

    Transform content;
    Transform itemTs;
    /// <summary>
    /// Pool of description rows cloned from itemTs; it only grows, and InitInfo hides any rows
    /// beyond the current description count.
    /// </summary>
    List<Transform> transforms = new List<Transform>();

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(ShipDetailUI_C.prefabPath);
    }

    /// <summary>
    /// Reuses the component if the prefab already has one, otherwise adds it, then loads the given
    /// id.
    /// </summary>
    public static void ShowUI(string equipid)
    {
        UIManager.Instance.ShowUI(ShipDetailUI_C.prefabPath, (GameObject ui) =>
        {
            ShipDetailUI_C c = ui.GetComponent<ShipDetailUI_C>();
            if (c == null)
            {
                c = ui.AddComponent<ShipDetailUI_C>();
            }
            c.OnInit(equipid);
        });
    }

    public void OnInit(string equipid)
    {
        curid = equipid;
        InitInfo();
    }

    void Awake()
    {
        base.Awake();
        transform.Find("closebtn").GetComponent<Button>().onClick.AddListener(() =>
        {

            DoReport("close_btn");
            SoundManager.Instance.PlaySound(1);
            CloseUI();
        });

        //遮罩关闭
        transform.Find("mask").gameObject.AddComponent<Button>().onClick.AddListener(() =>
        {

            DoReport("close_btn");
            SoundManager.Instance.PlaySound(1);
            CloseUI();
        });

        // isEquip returning -1 is treated as not equipped; an equipped item only gets a tip, while
        // an unequipped one opens DecomposingUI_C and this panel closes.
        transform.Find("decomposebtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(191);
            DoReport("decompose_btn");
            if (PlayerManager.Instance.isEquip(curid) != -1)
            {
                CommonTips_C.ShowUI("text_1247");
            }
            else
            {
                DecomposingUI_C.ShowUI(curid);
                CloseUI();
            }
        });

        // The "value" label on this button is switched between two texts by InitInfo depending on
        // whether the item is equipped.
        Button equipbtn = transform.Find("btncontent/UnEquipBtn").GetComponent<Button>();

        equipbtn.onClick.AddListener(() =>
          {
              SoundManager.Instance.PlaySound(1);
              DoReport("disboard_btn");
              // A zero result leaves the panel as it is; any other result redraws, is passed with
              // the id to ShipUI_C, and closes the panel.
              int js = PlayerManager.Instance.EquipItem(curid);

              if (js != 0)
              {
                  InitInfo();
                  ShipUI_C.ShowUI(curid, js);
                  CloseUI();
              }
          });

        transform.Find("btncontent/UpGradeBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            DoReport("upgrade_btn");
            // Only a true result shows the tip, redraws and refreshes ShipUI_C; false does nothing
            // here.
            if (PlayerManager.Instance.UpgradeEquip(curid))
            {
                CommonTips_C.ShowUI("text_1272");
                InitInfo();
                ShipUI_C.ShowUI(null, 0);
            }

        });

        transform.Find("btncontent/OneKeyUpBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            DoReport("one_click_upgrade_btn");
            // Result codes: 0 redraws like a normal upgrade, 1 shows the max-level literal, 2
            // shows the not-enough-materials literal, and any other code shows nothing.
            int code = PlayerManager.Instance.OneKeyUpgradeEquip(curid);
            if (code == 0)
            {
                CommonTips_C.ShowUI("text_1272");
                InitInfo();
                ShipUI_C.ShowUI(null, 0);
            }
            else if (code == 1)
            {
                CommonTips_C.ShowUI("已达到最大等级");
            }
            else if (code == 2)
            {
                CommonTips_C.ShowUI("材料不足");
            }
        });


        qualitytext = transform.Find("quality").GetComponent<Text>();

        quilityIcon = transform.Find("qualityIcon").GetComponent<Image>();

        nametext = transform.Find("name").GetComponent<Text>();

        lvtext = transform.Find("lv").GetComponent<Text>();
        atktext = transform.Find("atk").GetComponent<Text>();
        atkicon = atktext.transform.Find("atkicon").GetComponent<Image>();
        content = transform.Find("Content");
        itemTs = transform.Find("Content/Item");
        // The template row stays hidden so only its clones appear in the list.
        itemTs.gameObject.SetActive(false);



        upmoney = transform.Find("Gold/num").GetComponent<Text>();
        updimond = transform.Find("Diamonds/num").GetComponent<Text>();
        scrollImge = transform.Find("Diamonds/icon").GetComponent<Image>();

        icon = transform.Find("EquipItem/icon").GetComponent<Image>();
        qualityImg = transform.Find("EquipItem").GetComponent<Image>();

        equiptext = equipbtn.transform.Find("value").GetComponent<Text>();

    }

    void InitInfo()
    {

        // If no data is found, nothing on the panel is updated and curData becomes null, which
        // also silences later reports.
        EquipData data = PlayerManager.Instance.GetEquipData(curid);
        curData = data;
        if (data != null)
        {
            EquipInfo info = data.equipInfo;
            if (info != null)
            {
                nametext.text = info.name;
                UIManager.Instance.LoadSpriteInIcon(icon, info.icon);
                // Frame sprite name comes from the quality number, e.g. Quality 3 gives
                // "quality_3".
                UIManager.Instance.LoadSpriteInIcon(qualityImg, string.Format("quality_{0}", data.Quality));
                icon.SetNativeSize();
            }


            qualitytext.text = data.GetQualityText();
            // Sent after curData is assigned so the show event carries this item's type, level and
            // quality.
            DoReport("show");
            UIManager.Instance.LoadSpriteInIcon(quilityIcon, data.GetQualityTipText());

            // Every pooled row is hidden first so rows left from a longer earlier list do not stay
            // visible.
            for (int i = 0; i < transforms.Count; i++)
            {
                transforms[i].gameObject.SetActive(false);
            }
            List<BoolAndString> descs = data.GetDes();
            for (int i = 0; i < descs.Count; i++)
            {
                // A row is cloned only when the index passes the pool size, e.g. pool of 2 and 4
                // descriptions clones rows for i = 2 and i = 3.
                if (i + 1 > transforms.Count)
                {
                    Transform t = (Transform)GameObject.Instantiate(itemTs);
                    t.SetParent(content);
                    t.localScale = Vector3.one;
                    t.localPosition = Vector3.zero;
                    transforms.Add(t);
                }
                Transform ts = transforms[i];
                ts.gameObject.SetActive(true);
                ts.Find("Text").GetComponent<Text>().text = descs[i].content;
                Image si = ts.Find("Icon").GetComponent<Image>();
                string spName = "";
                // Icon prefix depends on whether the entry is reached, e.g. index 2 reached gives
                // "unlock_2", not reached gives "lock_2".
                if (descs[i].isArrive)
                {
                    spName = string.Format("unlock_{0}", descs[i].index);
                }
                else
                {
                    spName = string.Format("lock_{0}", descs[i].index);
                }
                UIManager.Instance.LoadSpriteInIcon(si, spName);
            }



            bool IsEquip = PlayerManager.Instance.isEquip(curid) != -1;
            if (IsEquip)
            {
                equiptext.text = TextConfig.Instance.GetText("text_1242");
            }
            else
            {
                equiptext.text = TextConfig.Instance.GetText("text_1244");
            }
            lvtext.text = TextConfig.Instance.GetText("text_1246", data.Level);

            int Atk = data.GetAtk();
            // A zero attack switches the line to the hp text and the other atlas icon.
            if (Atk != 0)
            {
                atktext.text = TextConfig.Instance.GetText("text_1250", Atk);
                UIManager.Instance.LoadSpriteInUIAltas(atkicon, "detailatk");
            }
            else
            {
                atktext.text = TextConfig.Instance.GetText("text_1251", data.GetHp());
                UIManager.Instance.LoadSpriteInUIAltas(atkicon, "soiderheart");

            }
            // The scroll icon is found through the item's part, then the scroll item id, then that
            // item's config icon.
            int sid = PlayerManager.Instance.GetScrollIdByPart(data.Part);
            UIManager.Instance.LoadSpriteInIcon(scrollImge, ItemConfig.Instance.GetInfo(sid).icon);
            scrollImge.SetNativeSize();
            // Both cost labels use "owned/needed", gold formatted by GetLifeText and the part's
            // upgrade items next to GetUpScroll.
            upmoney.text = MYFunc.Instance.GetLifeText(PlayerManager.Instance.Gold) + "/" + data.GetUpMoney().ToString();
            updimond.text = PlayerManager.Instance.GetEquipUpItemNum(data.Part) + "/" + data.GetUpScroll();

            // Guide 111 runs only if not yet seen and the item is not equipped; after 0.32 s it
            // points at the equip button, and its callback equips exactly like the button,
            // possibly chaining guide 118 at the main UI fight icon before redrawing and closing.
            if (!PlayerManager.Instance.isHaveGuild(111) && !IsEquip)
            {
                StartCoroutine(DelayCall(() =>
                {
                    RectTransform equi = transform.Find("btncontent/UnEquipBtn").GetComponent<RectTransform>();
                    PlayerManager.Instance.ShowGuidInID(111,equi, Vector3.zero, Vector3.zero,
                        () =>
                        {
                            int rcode = PlayerManager.Instance.EquipItem(curid);
                            if (rcode != 0)
                            {
                                if (!PlayerManager.Instance.isHaveGuild(118))
                                {
                                    bool isNotStroy = PlayerManager.Instance.IsAllUnlocked(new int[] { 2, 4, 5 });
                                    PlayerManager.Instance.ShowGuidInID(118, UIManager.Instance.GetTargetUIObjRect(
                                        MainUI_C.prefabPath,"contentbottom/fight/icon"),
                                        Vector3.zero, Vector3.zero,
                                        () => { MainUI_C.ShowUI(2); }, isNotStroy);
                                }
                                InitInfo();
                                ShipUI_C.ShowUI(curid, rcode);
                                CloseUI();
                            }
                            
                        }, true);
                }, 0.32f));
            }
        }

    }

    /// <summary>
    /// Waits the given seconds, 0.03 by default, then invokes the callback if it is not null.
    /// </summary>
    IEnumerator DelayCall(Action call, float delay = 0.03f)
    {
        yield return new WaitForSeconds(delay);
        if (call != null)
        {
            call();
        }
    }

    void OnDisable()
    {
        base.OnDisable();
        // Stopping coroutines keeps a pending guide from firing after the panel is hidden.
        this.StopAllCoroutines();
    }

    void OnEnable()
    {
        base.OnEnable();
        SDKManager.Instance.PlayInsert("equip_panel_airship");
    }

    void DoReport(string p_action)
    {
        if (curData == null)
            return;
        KVItems kv = new KVItems();

        kv.Add("p_action", p_action);
        kv.Add("equip_type", curData.equipInfo.report_info);
        kv.Add("equip_level", curData.Level);
        // The quality label key is offset from 1322, e.g. quality 2 gives "text_1324".
        kv.Add("equip_quality", TextConfig.Instance.GetText(string.Format("text_{0}", 1322 + curData.equipInfo.quality)));
        SDKManager.Instance.ReportMultipleEvent("equip_pannel_airship", kv);

    }
}
