/*
 * Card detail popup. ShowUI opens the prefab through UIManager, reuses or adds this component and
 * calls OnInit, which stores the card id and fight flag and refreshes through UpdateInfo. When
 * PlayerManager has data for the card, the view shows its level, experience, attack, quality,
 * upgrade cost and per-skill lock state. Otherwise it shows level-1 values from SoldierConfig,
 * marks every skill locked and hides the upgrade button. Awake caches widgets, wires the close,
 * upgrade and skill controls, and starts loading five video clips. LoadVideo later plays the clip
 * whose key equals the card's icon name. Upgrades go through PlayerManager.UpgradeCard and refresh
 * the view on success.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class CardInfoUI_C : BaseUI_C
{
    public static string prefabPath = "CardInfoUI";

    private int curCardID = 0;
    private bool isInFight = false; // 是否处于战斗状态 True 是 False 否

    private Text nametext;
    private Text lvtext;
    private Text atktext;
    private Text qulitytext;
    private Text leveltext;
    private Text exptext;
    private Image icon;
    private Image iconkuang;
    private Image expslider;    //经验slider
    private Image expslidereffect;  //特效面板

    /// <summary>
    /// Icons of skill toggles A to E in that order. A list index here matches a skill-list index in
    /// ShowList and SelectSkill.
    /// </summary>
    private List<Image> skillimageList;
    private Text skillname;
    private Text skilldes;

    private GameObject upgradegameobject;
    private Image upgradebtnimg;
    private RectTransform showtipSure;

    private Text upgradetext;

    private GameObject islock;
    private GameObject ShowTip;
    private Text suregold;

    private VideoPlayer videoPlayer;
    private GameObject playObject;
    /// <summary>
    /// Filled by the asynchronous loads started in Awake, keyed by the strings "1001" to "1005".
    /// </summary>
    private Dictionary<string, VideoClip> videoClips = new Dictionary<string, VideoClip>();

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public static void ShowUI(int cardid, bool isInFight = false)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            CardInfoUI_C levelUpSuccessAwardUI = ui.GetComponent<CardInfoUI_C>();
            if (levelUpSuccessAwardUI == null)
            {
                levelUpSuccessAwardUI = ui.AddComponent<CardInfoUI_C>();
            }
            levelUpSuccessAwardUI.OnInit(cardid, isInFight);
        });
    }

    public void OnInit(int cardid, bool isInFight)
    {
        curCardID = cardid;
        this.isInFight = isInFight;
        UpdateInfo();
    }

    /// <summary>
    /// Runs the base setup first. Every Find below needs the prefab child to exist at that exact
    /// path.
    /// </summary>
    void Awake()
    {
        base.Awake();
        if (skillimageList == null)
        {
            skillimageList = new List<Image>();
        }

        transform.Find("closebutton").GetComponent<Button>().onClick.AddListener(()=>
        {
            SoundManager.Instance.PlaySound(1);
            CloseUI();
        });

        // A Button is added to the mask at runtime so tapping outside the panel also closes it.
        transform.Find("mask").gameObject.AddComponent<Button>().onClick.AddListener(()=>
        {
            SoundManager.Instance.PlaySound(1);
            CloseUI();
        });

        nametext = transform.Find("name").GetComponent<Text>();
        atktext = transform.Find("atk").GetComponent<Text>();
        qulitytext = transform.Find("quallity").GetComponent<Text>();
        leveltext = transform.Find("lv").GetComponent<Text>();
        exptext = transform.Find("Item/exp").GetComponent<Text>();
        iconkuang = transform.Find("Item").GetComponent<Image>();
        icon = transform.Find("Item/icon").GetComponent<Image>();
        expslider = transform.Find("Item/expslider").GetComponent<Image>();
        expslidereffect = transform.Find("Item/expslider1").GetComponent<Image>();
        islock = transform.Find("lock").gameObject;
        skillname = transform.Find("skillname").GetComponent<Text>();
        skilldes  = transform.Find("skilldes").GetComponent<Text>();

        Button leveupbtn = transform.Find("upgradbutton").GetComponent<Button>();
        leveupbtn.onClick.AddListener(()=>
        {   
            SoundManager.Instance.PlaySound(1);
            // Goes through the gold check in OnShowComfirmItem, which upgrades straight away
            // rather than opening the SureShow panel.
            OnShowComfirmItem();
        });
        upgradebtnimg = leveupbtn.GetComponent<Image>();
        upgradetext =  leveupbtn.transform.Find("content/value").GetComponent<Text>();
        upgradegameobject = leveupbtn.gameObject;

        // The confirm panel starts hidden and is hidden again by every UpdateInfo. Tapping its
        // background hides it, and its sure button runs SureClick.
        ShowTip = transform.Find("SureShow").gameObject;
        ShowTip.SetActive(false);
        
        ShowTip.GetComponent<Button>().onClick.AddListener(()=>
        {
            ShowTip.SetActive(false);
        });

        Button suretip = ShowTip.transform.Find("surebutton").GetComponent<Button>();
        suretip.onClick.AddListener(()=>
        {
            SureClick();
        });
        showtipSure = suretip.GetComponent<RectTransform>();
        suregold = suretip.transform.Find("content/value").GetComponent<Text>();

        {
            Toggle skilltogglerA = transform.Find("skillcontent/skilltoggleA").GetComponent<Toggle>();
            skilltogglerA.onValueChanged.AddListener((ison) =>
            {
                SoundManager.Instance.PlaySound(1);
                if (ison)
                {
                    SelectSkill(0);
                }
            });

            Toggle skilltogglerB = transform.Find("skillcontent/skilltoggleB").GetComponent<Toggle>();
            skilltogglerB.onValueChanged.AddListener((ison) =>
            {
                SoundManager.Instance.PlaySound(1);
                if (ison)
                {
                    SelectSkill(1);
                }
            });

            Toggle skilltogglerC = transform.Find("skillcontent/skilltoggleC").GetComponent<Toggle>();
            skilltogglerC.onValueChanged.AddListener((ison) =>
            {
                SoundManager.Instance.PlaySound(1);
                if (ison)
                {
                    SelectSkill(2);
                }
            });

            Toggle skilltogglerD = transform.Find("skillcontent/skilltoggleD").GetComponent<Toggle>();
            skilltogglerD.onValueChanged.AddListener((ison) =>
            {
                SoundManager.Instance.PlaySound(1);
                if (ison)
                {
                    SelectSkill(3);
                }
            });

            // The fifth toggle only plays a sound; it never calls SelectSkill.
            Toggle skilltogglerE = transform.Find("skillcontent/skilltoggleE").GetComponent<Toggle>();
            skilltogglerE.onValueChanged.AddListener((ison) =>
            {
                SoundManager.Instance.PlaySound(1);
            });
            skillimageList.Add(skilltogglerA.transform.Find("icon").GetComponent<Image>());
            skillimageList.Add(skilltogglerB.transform.Find("icon").GetComponent<Image>());
            skillimageList.Add(skilltogglerC.transform.Find("icon").GetComponent<Image>());
            skillimageList.Add(skilltogglerD.transform.Find("icon").GetComponent<Image>());
            skillimageList.Add(skilltogglerE.transform.Find("icon").GetComponent<Image>());
        }

        videoPlayer = transform.Find("moviekuang/mask/movie").GetComponent<VideoPlayer>();
        Button playVideobutton = transform.Find("moviekuang/PlayButton").GetComponent<Button>();
        playVideobutton.onClick.AddListener(() =>
        {
            // Hides the play button and starts whichever clip LoadVideo last assigned.
            playObject.SetActive(false);
            videoPlayer.Play();
        });
        playObject = playVideobutton.gameObject;
        playObject.SetActive(false);
        
        // Five keys, 1001 to 1005 inclusive. videoKey is declared inside the loop, so each
        // callback stores its clip under its own key.
        for (int i = 1001; i <= 1005; i++)
        {
            string videoKey = i.ToString();
            BundleManager.Instance.LoadVideoInBundle(videoKey, (clip) =>
            {
                // A failed load leaves the key absent, and LoadVideo then skips that card.
                if (clip != null)
                {
                    videoClips[videoKey] = clip;
                }
            });
        }

    }

    /// <summary>
    /// Checks gold before upgrading. With 500 gold and a cost of 500, have &gt;= need passes and
    /// the upgrade proceeds; with 499, tip "text_1100" is shown. An unowned card does nothing.
    /// </summary>
    private void OnShowComfirmItem()
    {
        CardData cardData = PlayerManager.Instance.GetCardData(curCardID);

        if (cardData != null)
        {
            int have = PlayerManager.Instance.Gold;
            int need = cardData.GetUpgradeMoney();
            if (have >= need)
            {
                SureClick();
            }
            else
            {
                CommonTips_C.ShowUI("text_1100");
            }
        }
    }

    private void SureClick()
    {
        SoundManager.Instance.PlaySound(1);
        // On success it refreshes this panel, opens the value popup, counts the upgrade task and
        // raises red-point event 3. On failure nothing changes.
        PlayerManager.Instance.UpgradeCard(curCardID, (isSuc) =>
        {
            if (isSuc)
            {
                SoundManager.Instance.PlaySound(11);
                UpdateInfo();
                CardUpValueUI_C.ShowUI(curCardID);
                PlayerManager.Instance.TaskTargetAdd(TaskEnum.UPLEVELSODIER);
                EventManager.Instance.CallAction(EventEnum.MainRedPoint, 3);
            }
        });
    }

    /// <summary>
    /// Called from OnInit and after a successful upgrade, so every displayed field is rewritten
    /// each time.
    /// </summary>
    private void UpdateInfo()
    {
        ShowTip.SetActive(false);
        videoPlayer.gameObject.SetActive(false);

        CardData cardData = PlayerManager.Instance.GetCardData(curCardID);
        if (cardData != null)
        {
            SoldierDataStruct card = cardData.CardInfo;
            // canUpgrade only picks the button sprite. The button stays clickable, and gold is
            // checked later in OnShowComfirmItem.
            bool canUpgrade = cardData.isCanUpgrade();

            UIManager.Instance.LoadSpriteInUIAltas(upgradebtnimg, canUpgrade? "botton-play-big" : "botton-play-gray", false);

            nametext.text = card.name;
            leveltext.text = "Lv." + cardData.CardLv.ToString();

            int allexp = cardData.GetCurLevelMaxExp();
            int curexp = cardData.CardEXP;
            // The bar shows the fraction of this level's experience, e.g. 30 of 120 gives 0.25.
            // The effect bar is kept in step with it.
            expslider.fillAmount = (float)curexp/(float)allexp;
            expslidereffect.fillAmount = (float)curexp / (float)allexp;
            exptext.text = curexp.ToString()+"/"+allexp.ToString();
            atktext.text = cardData.GetFullAtk().ToString();

            // Quality text keys are offset from 1253, so quality 2 reads "text_1255", which is
            // then passed through GetNoRichText.
            string qualityshort = TextConfig.Instance.GetText($"text_{1253 + card.quality}");
            qulitytext.text = MYFunc.Instance.GetNoRichText(qualityshort);

            ShowList(false);
            
            string icon_name = cardData.CardInfo.icon;
            // isInFight selects which quality frame variant is loaded.
            UIManager.Instance.LoadSpriteInQuality(iconkuang, card.quality, isInFight);
            UIManager.Instance.LoadSpriteInIcon(icon, icon_name);
            islock.SetActive(false);
            upgradegameobject.SetActive(true);

            upgradetext.text = cardData.GetUpgradeMoney().ToString();
            suregold.text = cardData.GetUpgradeMoney().ToString();
            // The icon name doubles as the video key, so only cards whose icon matches one of the
            // five loaded keys get a video.
            LoadVideo(cardData.CardInfo.icon);

			// Guide step 115 is shown only when step 114 is done, 115 is not, and the card can
			// upgrade. After 0.32 s it points at "upgradbutton", and its callback runs SureClick
			// directly without the gold check.
			if (!PlayerManager.Instance.isHaveGuild(115) && PlayerManager.Instance.isHaveGuild(114) && cardData.isCanUpgrade())
			{
                StartCoroutine(DelayCall(() => {
                    RectTransform tran = UIManager.Instance.GetTargetUIObjRect(prefabPath, "upgradbutton");
				    PlayerManager.Instance.ShowGuidInID(115, tran, Vector3.zero, Vector3.zero, () => {
                        SoundManager.Instance.PlaySound(1);
					    SureClick();
                    });
                },0.32f));
			}
        }
        else
        {
            // Unowned card: stats shown are the level-1 values from config.
            var soldierdata = SoldierConfig.Instance.GetItem(curCardID);
            if (soldierdata != null)
            {
                UIManager.Instance.LoadSpriteInIcon(icon, soldierdata.icon);
            }
            
            nametext.text = soldierdata.name;
            leveltext.text = "Lv.1";
            // Attack is read from UpgradeConfig at level 1 for the soldier's attack_id.
            int power = UpgradeConfig.Instance.GetLevelValue(soldierdata.attack_id, 1);
            atktext.text = power.ToString();
            expslider.fillAmount = 0;
            exptext.text = TextConfig.Instance.GetText("text_1225");
            qulitytext.text = "";

            ShowList(true);
            // Hidden for unowned units. The owned branch above shows it again on each refresh.
            upgradegameobject.SetActive(false);
            islock.SetActive(true);
            expslidereffect.fillAmount = 0;
            
            LoadVideo(soldierdata.icon);
        }


        // Fits the icon to a width of 82 while keeping its aspect, e.g. a 164x200 sprite becomes
        // 82x100.
        icon.SetNativeSize();
        float w = icon.rectTransform.sizeDelta.x;
        float h = icon.rectTransform.sizeDelta.y;
        float baseShowWH = 82;
        icon.rectTransform.sizeDelta = new Vector3(baseShowWH, baseShowWH / w * h, 1);
    }

    /// <summary>
    /// Hides all slots, then shows one per skill id that SkillConfig knows. Owned cards lock each
    /// slot by isSkillUnlock; unowned cards lock every slot. It ends by selecting skill 0 so the
    /// text matches the first slot.
    /// </summary>
    void ShowList(bool isLock)
    {
        for (int i = 0; i < skillimageList.Count; i++)
        {
            skillimageList[i].transform.parent.gameObject.SetActive(false);
            skillimageList[i].gameObject.SetActive(false);
        }

        CardData cardData = PlayerManager.Instance.GetCardData(curCardID);
        if (cardData != null)
        {
            List<int> skillidlist = cardData.GetSkillList();
            for (int i = 0; i < skillidlist.Count; i++)
            {

				SkillDataStruct data = SkillConfig.Instance.GetItem(skillidlist[i]);
				// An id missing from SkillConfig leaves that slot's icon hidden.
				if (data != null && skillimageList.Count > i)
				{
					GameObject locknode = skillimageList[i].transform.parent.Find("lock").gameObject;
					skillimageList[i].transform.parent.gameObject.SetActive(true);
					skillimageList[i].gameObject.SetActive(true);

					UIManager.Instance.LoadSpriteInIcon(skillimageList[i], "skill_" + data.id.ToString());
					skillimageList[i].SetNativeSize();
					locknode.SetActive(!cardData.isSkillUnlock(skillidlist[i]));
				}
				else
				{
					skillimageList[i].gameObject.SetActive(false);
				}
			}
        }
        else
        {
            var soldierdata = SoldierConfig.Instance.GetItem(curCardID);
            if (soldierdata!=null)
            {
                var skillidlist = soldierdata.growthSkillIdArr;
                for (int i = 0; i < skillidlist.Count; i++)
                {
                    SkillDataStruct data = SkillConfig.Instance.GetItem(skillidlist[i]);
                    if (data != null && skillimageList.Count > i)
                    {
                        skillimageList[i].transform.parent.gameObject.SetActive(true);

                        GameObject locknode = skillimageList[i].transform.parent.Find("lock").gameObject;
                        skillimageList[i].gameObject.SetActive(true);
                        UIManager.Instance.LoadSpriteInIcon(skillimageList[i], "skill_" + data.id.ToString());
                        skillimageList[i].SetNativeSize();
                        locknode.SetActive(true);
                    }
                    else
                    {
                        skillimageList[i].gameObject.SetActive(false);
                    }

                }
            }
            

        }

        SelectSkill(0);
    }

    /// <summary>
    /// Shows the name and description of the skill at index. A locked skill gets an extra line from
    /// "text_1207" with its unlock level. An index past the list leaves the text unchanged.
    /// </summary>
    void SelectSkill(int index)
    {
        CardData cardData = PlayerManager.Instance.GetCardData(curCardID);
        if (cardData != null)
        {
            List<int> skillidlist = cardData.GetSkillList();
            if (index < skillidlist.Count)
            {
                SkillDataStruct data = SkillConfig.Instance.GetItem(skillidlist[index]);
                if (data != null)
                {
                    skillname.text = data.skill_name;
                    skilldes.text = data.desc;
                    if (!cardData.isSkillUnlock(skillidlist[index]))
                    {
                        skilldes.text = skilldes.text + "\n" + TextConfig.Instance.GetText("text_1207", data.unlock_level);
                    }
                }
            }
        }
        else
        {
            var soldierdata = SoldierConfig.Instance.GetItem(curCardID);
            if (soldierdata != null)
            {
                var skillids = soldierdata.growthSkillIdArr;
                if (index < skillids.Count)
                {
                    SkillDataStruct data = SkillConfig.Instance.GetItem(skillids[index]);
                    if (data != null)
                    {
                        skillname.text = data.skill_name;
                        skilldes.text = data.desc;
                        // For an unowned card every skill counts as locked, so the unlock line is
                        // always appended.
                        skilldes.text = skilldes.text + "\n" + TextConfig.Instance.GetText("text_1207", data.unlock_level);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays only if the clip for this key has finished loading. If the Awake load is still
    /// pending, no video is shown for this refresh.
    /// </summary>
    private void LoadVideo(string videoname)
    {
        if (!String.IsNullOrEmpty(videoname) && videoClips.ContainsKey(videoname))
        {
            VideoClip video = videoClips[videoname];
            if (video != null)
            {
				if (videoPlayer.isPlaying)
				{
                    videoPlayer.Stop();
                }
				videoPlayer.gameObject.SetActive(true);
				videoPlayer.clip = video;
				videoPlayer.isLooping = true;
				videoPlayer.targetTexture.Release();
				videoPlayer.Play();
            }
        }
    }

	/// <summary>
	/// Coroutine used by UpdateInfo to delay the guide for step 115.
	/// </summary>
	IEnumerator DelayCall(Action call, float delay = 0.03f)
	{
		yield return new WaitForSeconds(delay);
		call?.Invoke();
	}

    private void OnDisable()
	{
		base.OnDisable();
        // Cancels a pending guide delay so it cannot fire after the panel is closed.
        StopAllCoroutines();
	}
}
