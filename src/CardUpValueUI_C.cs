/*
 * Shows a card's level-up result: the previous and new level side by side, the old attack with its
 * gain, the card's skills and an experience readout. ShowUI attaches the component to the loaded
 * prefab if needed and calls OnInit, which stores the card id and fills every widget from
 * PlayerManager's CardData. Awake must have run first, because UpdateInfo writes to the widgets it
 * caches. Update then drives the experience text from the slider value until the slider reaches
 * zero.
 */
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CardUpValueUI_C : BaseUI_C
{
    public static string prefabPath = "CardUpValueUI";

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public  static void ShowUI(int cardid)
    {
        // The component is added on the first show and reused afterwards, so OnInit runs again on
        // every show with the new id.
        UIManager.Instance.ShowUI(prefabPath, (GameObject ui) =>
        {
            CardUpValueUI_C cardupvalueui_c = ui.GetComponent<CardUpValueUI_C>();
            if (cardupvalueui_c == null)
            {
                cardupvalueui_c = ui.AddComponent<CardUpValueUI_C>();
            }

            cardupvalueui_c.OnInit(cardid);

        }, uiLayer.ui);
    }

    public void OnInit(int cardid)
    {
        curCardID = cardid;
        UpdateInfo();
    }


    /// <summary>
    /// Set only by OnInit; UpdateInfo looks the card up through it.
    /// </summary>
    private int curCardID;

    private Text nametext;
    private Text exptext;
    private Slider expslider;
    private Text beforelv;
    private Image beforeimage;
    private Image beforebackimage;

    private Text curlv;
    private Image curimage;
    private Image curbackimage;
    private Text atk;

    private GameObject skillitem;
    /// <summary>
    /// Holds one CardLvSkill per child of skillcontent, built in Awake; the number of children caps
    /// how many skills can be shown.
    /// </summary>
    private List<CardLvSkill> skillArray;

    private CardData cdata;

    /// <summary>
    /// True from a successful UpdateInfo until Update sees the slider at zero. Update reads cdata
    /// only while this is set, so it never touches a null card.
    /// </summary>
    private bool isShowAni;

    private void Awake()
    {
        base.Awake();
        isShowAni = false;
        if (skillArray == null)
        {
            skillArray = new List<CardLvSkill>();
        }

        // 关闭按钮
        transform.Find("mask").GetComponent<Button>().onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            CloseUI();
            CardUI_C.ShowUI();

            // Runs only while guide 118 is not yet done. The card info panel is closed and the
            // guide is pointed at the main UI's fight icon, opening MainUI when the guide
            // completes. The IsAllUnlocked result for the listed ids is passed through unchanged.
            if (PlayerManager.Instance.isHaveGuild(118) == false)
            {
                CardInfoUI_C.CloseUI();

                bool isready = PlayerManager.Instance.IsAllUnlocked(new int[] { 2, 4, 5 });

                RectTransform rt = UIManager.Instance.GetTargetUIObjRect(MainUI_C.prefabPath, "contentbottom/fight/icon");

                PlayerManager.Instance.ShowGuidInID(118, rt, Vector3.zero, Vector3.zero, () =>
                {
                    MainUI_C.ShowUI(2, 0, true);

                }, isready);
            }
        });

        nametext = transform.Find("name").GetComponent<Text>();
        exptext = transform.Find("exp").GetComponent<Text>();
        expslider = transform.Find("expslider").GetComponent<Slider>();

        beforelv = transform.Find("Itembefore/lv").GetComponent<Text>();
        beforeimage = transform.Find("Itembefore/icon").GetComponent<Image>();
        beforebackimage = transform.Find("Itembefore").GetComponent<Image>();

        curlv = transform.Find("Itemafter/lv").GetComponent<Text>();
        curimage = transform.Find("Itemafter/icon").GetComponent<Image>();
        curbackimage = transform.Find("Itemafter").GetComponent<Image>();

        atk = transform.Find("atk").GetComponent<Text>();


        Transform skillparent = transform.Find("skillcontent");
        for (int i = 0; i < skillparent.childCount; i++)
        {
            Transform onetrans = skillparent.GetChild(i);

            // Each slot starts hidden; UpdateSkill re-enables only as many slots as there are
            // skills.
            CardLvSkill skill = onetrans.gameObject.AddComponent<CardLvSkill>();
            skillArray.Add(skill);
            onetrans.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 更新界面
    /// </summary>
    private void UpdateInfo()
    {
        SoundManager.Instance.PlaySound(12);
        SoundManager.Instance.PlaySound(13);
        cdata = PlayerManager.Instance.GetCardData(curCardID);
        if (cdata != null)
        {
            isShowAni = true;
            var temp = cdata.CardInfo;

            nametext.text = temp.name;
            int maxbexp = cdata.GetCurLevelMaxExp();
            int curbexp = cdata.CardEXP;

            // The card already holds its new level, so the "before" side is derived as one less.
            beforelv.text = (cdata.CardLv - 1).ToString();
            curlv.text = cdata.CardLv.ToString();
            int curatk = cdata.GetFullAtk();
            int beforeatk = cdata.GetBeforeFullAtk();
            int cutatk = curatk - beforeatk;

            // Reads as the label, the old attack and the gain. For example, a full attack of 120
            // and a previous attack of 100 give "label:100 +20".
            atk.text = TextConfig.Instance.GetText("text_48") + ":" + beforeatk.ToString() + " +" + cutatk.ToString();

            UIManager.Instance.LoadSpriteInQuality(beforebackimage, cdata.CardInfo.quality);
            UIManager.Instance.LoadSpriteInQuality(curbackimage, cdata.CardInfo.quality);

            string iconname = cdata.CardInfo.icon;

            UIManager.Instance.LoadSpriteInIcon(beforeimage, iconname);
            beforeimage.SetNativeSize();
            UIManager.Instance.LoadSpriteInIcon(curimage, iconname);
            curimage.SetNativeSize();

            UpdateSkill(curatk, cutatk);
        }
    }

    /// <summary>
    /// 技能列表
    /// </summary>
    private void UpdateSkill(int maxatk, int cutatk)
    {
        // Hiding every slot first clears skills left over from a card shown earlier.
        for (int i = 0; i < skillArray.Count; i++)
        {
            skillArray[i].gameObject.SetActive(false);
        }

        if (cdata != null)
        {
            List<int> skillids = cdata.GetSkillList();

            // Skills beyond the number of slots are skipped, so a card with more skills than slots
            // shows only the first ones.
            for (int i = 0; i < skillids.Count; i++)
            {
                if (i < skillArray.Count)
                {
                    skillArray[i].gameObject.SetActive(true);
                    skillArray[i].SetInfo(skillids[i], maxatk, cutatk, cdata.isSkillUnlock(skillids[i]));
                }
            }
        }
    }
    private void Update()
    {
        if (isShowAni)
        {
            // The shown value runs from CardEXP up to CardEXP plus the previous level's cap as the
            // slider goes from 0 to 1. For example, CardEXP 30, a cap of 100 and a slider at 0.5
            // show "80/100".
            int begincradt = cdata.CardEXP;
            int endradt = cdata.CardEXP + cdata.GetBeforeLevelMaxExp();
            int crdet = (int)Mathf.Lerp(begincradt, endradt, expslider.value);
            exptext.text = crdet.ToString() + "/" + cdata.GetBeforeLevelMaxExp().ToString();

            // Once the slider is back at zero, the readout switches to the current level's
            // experience over its cap and the per-frame update stops.
            if (expslider.value == 0)
            {
                int curmaxen = cdata.GetCurLevelMaxExp();
                int erden = cdata.CardEXP;
                exptext.text = erden.ToString() + "/" + curmaxen.ToString();
                isShowAni = false;
            }
        }
    }
}
