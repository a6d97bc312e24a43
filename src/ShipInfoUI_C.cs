/*
 * Browses airships one at a time. Awake wires the buttons, loads every ship id from FlyShipConfig,
 * and ShowShip builds one ShipInfoItem per id, starting the selection on the current ShipID.
 * InitInfo shows the ship at curSelect: its stats, either the get button or the owned section, the
 * in-fight label and its skills, and ChooseShip then scales the picker items. curFInfo and
 * curFData hold the shown ship for DoReport and are cleared on disable. The left and right buttons
 * wrap the index around the list.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using XGame;

public class ShipInfoUI_C : BaseUI_C
{

    public static string prefabPath = "ShipInfoUI";

    GameObject GetObject;
    GameObject HaveObject;
    Text moneytext;//金币
    Text dimondtext;//钻石
    Text atktext;//攻击
    Text hptext;//血量
    Image icon;//图标
    Text qualitytext;//品质

    GameObject SkillItemObject;
    GameObject ShipItemObject;
    List<ShipSkillItem> skillItems = new List<ShipSkillItem>();
    List<ShipInfoItem> ShipInfoItemList = new List<ShipInfoItem>();
    List<int> shipList = new List<int>();
    /// <summary>
    /// Index into both shipList and ShipInfoItemList, which ShowShip builds in the same order.
    /// </summary>
    int curSelect = 0;

    Text InFightText;

    FlyShipInfo curFInfo;
    FlyShipData curFData;

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(ShipInfoUI_C.prefabPath);
    }


    public static void ShowUI()
    {
        UIManager.Instance.ShowUI(ShipInfoUI_C.prefabPath, (GameObject ui) =>
        {
            ShipInfoUI_C c = ui.GetComponent<ShipInfoUI_C>();
            if (c == null)
            {
                c = ui.AddComponent<ShipInfoUI_C>();
            }
            c.OnInit();
        });
    }

    public void OnInit()
    {
        InitInfo();
    }
    void Awake()
    {
        base.Awake();

        transform.Find("closebtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            DoReport("return_btn", curFInfo, curFData);
            SoundManager.Instance.PlaySound(1);
            CloseUI();
        });

        //获得按钮
        Button GetBtn = transform.Find("Get").GetComponent<Button>();
        GetBtn.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            // The bounds check skips the click when the list is empty; otherwise it closes this
            // panel and opens store tab 0.
            if (curSelect < shipList.Count)
            {
                DoReport("get_now_btn", curFInfo, curFData);
                CloseUI();
                StoreUI_C.ShowUI(0);
            }
        });

        GetObject = GetBtn.gameObject;
        HaveObject = transform.Find("up").gameObject;
        // Stays hidden until InitInfo finds the ship owned and unlocked.
        HaveObject.SetActive(false);
        //应用按钮
        Button inbtn = HaveObject.transform.Find("btncontent/InFightBtn").GetComponent<Button>();
        inbtn.onClick.AddListener(() =>
        {
            if (curSelect < shipList.Count)
            {
                DoReport("go_into_battle_btn", curFInfo, curFData);
                int shipid = shipList[curSelect];
                // Makes this ship the in-fight one and refreshes ShipUI_C; this panel's label
                // changes only on the next InitInfo.
                PlayerManager.Instance.ShipID = shipid;
                ShipUI_C.ShowUI(null, 0);
            }
        });
        //升级
        HaveObject.transform.Find("btncontent/UpGradeBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (curSelect < shipList.Count)
            {
                int shipid = shipList[curSelect];
                DoReport("upgrade_btn", curFInfo, curFData);
                // Only a successful upgrade redraws the costs and stats.
                if (PlayerManager.Instance.UpgradeShip(shipid))
                {
                    InitInfo();
                }
            }
        });

        moneytext = HaveObject.transform.Find("Gold/num").GetComponent<Text>();
        dimondtext = HaveObject.transform.Find("Diamonds/num").GetComponent<Text>();
        atktext = transform.Find("Atk/num").GetComponent<Text>();
        hptext = transform.Find("Hp/num").GetComponent<Text>();
        icon = transform.Find("icon").GetComponent<Image>();
        qualitytext = transform.Find("quality").GetComponent<Text>();

        transform.Find("leftbtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Moving left past the start wraps to the end, e.g. 5 ships and index 0 gives 4.
            curSelect--;
            if (curSelect < 0)
            {
                curSelect = shipList.Count - 1;
            }
            InitInfo();

        });
        transform.Find("rightbtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Moving right past the end wraps to 0, e.g. 5 ships and index 4 gives 0.
            curSelect++;
            if (curSelect >= shipList.Count)
            {
                curSelect = 0;
            }
            InitInfo();
        });



        SkillItemObject = transform.Find("content/skillitem").gameObject;
        SkillItemObject.SetActive(false);

        ShipItemObject = transform.Find("Scroll View/Viewport/Content/shipitem").gameObject;
        ShipItemObject.SetActive(false);

        InFightText = inbtn.transform.Find("value").GetComponent<Text>();

        // The list is loaded once here and must exist before ShowShip builds the picker.
        shipList = FlyShipConfig.Instance.GetArray();


        ShowShip();
    }

    void InitInfo()
    {

        if (curSelect < shipList.Count)
        {
            int shipid = shipList[curSelect];
            FlyShipInfo info = FlyShipConfig.Instance.GetInfo(shipid);
            curFInfo = info;
            if (info != null)
            {
                FlyShipData data = PlayerManager.Instance.GetFlyShipData(shipid);
                curFData = data;
                if (data != null)
                {
                    // The Atk label is filled with the ship level, not an attack value.
                    atktext.text = data.Level.ToString() + "";
                    hptext.text = MYFunc.Instance.GetLifeText(data.GetHp(true));
                    moneytext.text =data.GetUpMoney().ToString();
                    dimondtext.text = data.GetUpDimond().ToString();
                }
                else
                {
                    atktext.text = data.Level.ToString() + "";
                    hptext.text = MYFunc.Instance.GetLifeText(info.hp);
                }

                // Get and owned sections are exclusive, e.g. data present but UnLock false shows
                // Get and hides upgrade.
                GetObject.SetActive(data == null || !data.UnLock);
                HaveObject.SetActive(data != null && data.UnLock);

                UIManager.Instance.LoadSpriteInIcon(icon, info.res);

                // Label shows the in-fight text only when this ship is the player's current
                // ShipID.
                if (PlayerManager.Instance.ShipID == shipid)
                {
                    InFightText.text = TextConfig.Instance.GetText("text_1224");
                }
                else
                {
                    InFightText.text = TextConfig.Instance.GetText("text_1244");
                }
                qualitytext.text = FlyShipConfig.Instance.GetQualityText(info.quality);
                ShowSkill(info, data);
                ChooseShip();
            }
            // Runs even when info was null, because DoReport itself returns on null info.
            DoReport("show", curFInfo, curFData);
        }

    }

    /// <summary>
    /// Hides all skill items, reuses existing ones for the first entries, and clones the template
    /// beside it for extra skills; the pool never shrinks.
    /// </summary>
    void ShowSkill(FlyShipInfo fInfo, FlyShipData fData)
    {
        for (int i = 0; i < skillItems.Count; i++)
        {
            skillItems[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < fInfo.skilllist.Count; i++)
        {
            if (i < skillItems.Count)
            {
                skillItems[i].gameObject.SetActive(true);
                skillItems[i].SetInfo(fInfo.skilllist[i], fData);
            }
            else
            {
                GameObject skillG = GameObject.Instantiate(SkillItemObject);
                if (skillG != null)
                {
                    skillG.transform.SetParent(SkillItemObject.transform.parent);
                    skillG.SetActive(true);
                    skillG.transform.localPosition = Vector3.zero;
                    skillG.transform.localScale = Vector3.one;
                    ShipSkillItem skillItem = skillG.AddComponent<ShipSkillItem>();
                    if (skillItem != null)
                    {
                        skillItem.SetInfo(fInfo.skilllist[i], fData);
                    }
                    skillItems.Add(skillItem);
                }

            }


        }

    }

    void ShowShip()
    {
        for (int i = 0; i < shipList.Count; i++)
        {
            // One item per ship in list order, so the item index matches the ship index used by
            // ChooseShip.
            GameObject shipG = GameObject.Instantiate(ShipItemObject);
            if (shipG != null)
            {
                shipG.transform.SetParent(ShipItemObject.transform.parent);
                shipG.SetActive(true);
                shipG.transform.localPosition = Vector3.zero;
                shipG.transform.localScale = Vector3.one;
                ShipInfoItem shipItem = shipG.AddComponent<ShipInfoItem>();
                if (shipItem != null)
                {
                    shipItem.SetInfo(shipList[i]);
                }

                ShipInfoItemList.Add(shipItem);
            }
            if (shipList[i] == PlayerManager.Instance.ShipID)
            {
                curSelect = i;
            }

        }


    }
    /// <summary>
    /// Tweens the selected item to 1.1 and every other item to 0.9 over 0.2 s.
    /// </summary>
    void ChooseShip()
    {
        for (int i = 0; i < shipList.Count; i++)
        {
            if (i == curSelect)
            {
                ShipInfoItemList[i].transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.2f);
            }
            else
            {
                ShipInfoItemList[i].transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.2f);
            }
        }
    }

    void OnDisable()
    {
        base.OnDisable();
        curFData = null;
        curFInfo = null;
        for (int i = 0; i < ShipInfoItemList.Count; i++)
        {
            // Scale is reset so the picker starts neutral the next time the panel opens.
            ShipInfoItemList[i].transform.localScale = Vector3.one;
            DOTween.Kill(ShipInfoItemList[i]);
        }
    }

    void DoReport(string p_action, FlyShipInfo fInfo, FlyShipData fData)
    {
        if (fInfo == null)
            return;
        KVItems kv = new KVItems();

        kv.Add("p_action", p_action);
        kv.Add("airship_level", fData == null ? 0 : fData.Level);
        // Quality is taken from the label text that InitInfo last wrote.
        kv.Add("equip_quality", qualitytext.text);
        SDKManager.Instance.ReportMultipleEvent("upgrade_and_replace_pannel_airship", kv);

    }
    void OnEnable()
    {
        base.OnEnable();
        SDKManager.Instance.PlayInsert("upgrade_and_replace_pannel_airship");
    }
}
