/*
 * Runs the main screen. A bottom bar of five toggles switches between five page UIs. ShowPageUI
 * closes every page, reports the switch, opens the chosen page and resizes the bar buttons. A top
 * bar shows currencies, health, talent stones and a level slider, refreshed by EventManager events
 * that Awake subscribes and OnDestroy removes. The static ShowUI and DoUnlock reach the live
 * instance through UIManager. Pending feature unlocks run as a recursive callback chain in
 * DoUnlock, guarded by DoingUnlock, while red points on each page button come from PlayerManager
 * checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MainUI_C : BaseUI_C
{
	public static string prefabPath = "MainUI";

	/// <summary>
	/// True while an unlock chain started by InDoUnlock is running, so a second chain cannot start.
	/// It is cleared by the chain's end callback or by a guide callback inside DoUnlock.
	/// </summary>
	private bool DoingUnlock;

	/// <summary>
	/// Level read by OnUpdateInfo; -1 until the first read.
	/// </summary>
	private int curLevel = -1;

	/// <summary>
	/// Level the slider is currently animating for; OnUpdateInfo compares it with curLevel to
	/// detect a level-up.
	/// </summary>
	private int tempLevel = -1;

	/// <summary>
	/// Slider value being animated. -1 means not initialised yet, which makes OnUpdateInfo snap the
	/// slider instead of animating it.
	/// </summary>
	private float tempBili = -1f;

	/// <summary>
	/// Target slider fraction, current exp divided by the exp needed for the next level.
	/// </summary>
	private float bili = -1f;


	private Slider exp;

	private Text lvtext;

	private Text goldtext;

	private Text dimondtext;

	private Text strengthtext;

	private Text talentText;

	private Toggle shopbutton;

	private Toggle cardbutton;

	private Toggle fightbutton;

	private Toggle bagbutton;

	private Toggle settingbutton;

	/// <summary>
	/// Rects of the bottom buttons in the order shop, card, fight, bag, setting. The index matches
	/// the switchpage numbers and the toggles list.
	/// </summary>
	private List<RectTransform> buttonRectList;

	private RectTransform buttonPar;

	private bool isMove;

	private Text giftTime;

	private GameObject leftcontent;

	private GameObject rightcontent;

	/// <summary>
	/// Width of an unselected bottom button; maxx is the width of the selected one. Awake
	/// recomputes both from the screen width.
	/// </summary>
	private float minx;

	private float maxx;

	private Text energytime;

	private GameObject energyobject;

	/// <summary>
	/// Page index shown last. -1 means none, and DoReport then sends nothing.
	/// </summary>
	private int lastSwitch;

	/// <summary>
	/// Pool of inactive fly items handed out by GetFlyItem and returned by ResyleFlyItem.
	/// </summary>
	private List<Transform> flyItemList = new List<Transform>();

	private Transform flyCurren;

	private Transform flyItem;

	private Camera camera;

	private Transform goldTs;

	private Transform diomTs;

	private Transform energyTs;

	private Transform expTs;

	private List<Toggle> toggles;

	private int clicklvcount;

	/// <summary>
	/// True while Update is moving tempBili toward bili.
	/// </summary>
	private bool isOpen;

	public static void CloseUI()
	{
		UIManager.Instance.CloseUI(prefabPath);
	}

	/// <summary>
	/// The callback adds MainUI_C if the prefab lacks it, so OnInit runs on a component in either
	/// case.
	/// </summary>
	public static void ShowUI(int switchpage = 0, int showpage = 0, bool isShowButtonAni = true)
	{
		UIManager.Instance.ShowUI(prefabPath, delegate(GameObject ui)
		{
			MainUI_C mainUI_C = ui.GetComponent<MainUI_C>();
			if (mainUI_C == null)
			{
				mainUI_C = ui.AddComponent<MainUI_C>();
			}
			mainUI_C.OnInit(switchpage, showpage, isShowButtonAni);
		});
	}

	/// <summary>
	/// Does nothing unless the main UI is currently shown.
	/// </summary>
	public static void DoUnlock()
	{
		GameObject showUI = UIManager.Instance.GetShowUI(prefabPath);
		MainUI_C component = showUI?.GetComponent<MainUI_C>();
		if (component != null)
		{
			component.InDoUnlock();
		}
	}

	/// <summary>
	/// Walks the children of contentbottom from last to first. Child index n stands for feature id
	/// n+1: a locked feature shows its lock overlay, hides its Background and disables its Toggle
	/// so it cannot be selected.
	/// </summary>
	protected void SetBottomShow()
	{
		Transform transform = base.transform.Find("contentbottom");
		for (int num = transform.childCount - 1; num >= 0; num--)
		{
			Transform transform2 = transform.GetChild(num);
			int guildid = num + 1;
			bool flag = !PlayerManager.Instance.isLock(guildid);
			transform2.Find("lock").gameObject.SetActive(!flag);
			transform2.Find("Background").gameObject.SetActive(flag);
			Button lockBtn = transform2.Find("lock").GetComponent<Button>();
			// Clearing listeners first keeps repeated calls from stacking handlers on the same
			// lock button.
			lockBtn.onClick.RemoveAllListeners();
			lockBtn.onClick.AddListener(delegate
			{
				// The sibling index is read when the button is clicked, not captured from num.
				// Positions 2, 4 and 5 show the same tip text with a different number, and
				// positions 1 and 3 show nothing.
				switch (lockBtn.transform.parent.GetSiblingIndex() + 1)
				{
				case 2:
					CommonTips_C.ShowUI("text_1344", 4);
					break;
				case 4:
					CommonTips_C.ShowUI("text_1344", 3);
					break;
				case 5:
					CommonTips_C.ShowUI("text_1344", 2);
					break;
				}
			});
			transform2.GetComponent<Toggle>().enabled = flag;
		}
		// Red points are refreshed only for unlocked pages; page index i maps to feature id i+1.
		for (int i = 0; i < 5; i++)
		{
			if (!PlayerManager.Instance.isLock(i + 1))
			{
				UpdatePageRedpoint(EventEnum.MainRedPoint, i);
			}
		}
	}

	/// <summary>
	/// Processes one pending unlock from GetTempUnLock, where -1 means none left and endCall runs
	/// at once. The id is marked unlocked, UnlockUI_C is shown, and its callback rebuilds the bar
	/// and recurses, so several pending unlocks play one after another. Example: pending 1, then -1
	/// marks 1, shows its panel, refreshes the bar, recurses, gets -1 and invokes endCall.
	/// </summary>
	private void DoUnlock(Action endCall)
	{
		int tempUnLock = PlayerManager.Instance.GetTempUnLock();
		if (tempUnLock != -1)
		{
			PlayerManager.Instance.UnlockFeature(tempUnLock);
			// For 2, 4 and 5 the chain continues only if the page guide was already seen.
			// Otherwise it stops: the guide points at the bottom button, and finishing it clears
			// DoingUnlock and opens that page instead of calling endCall.
			switch (tempUnLock)
			{
			case 1:
				UnlockUI_C.ShowUI(tempUnLock, delegate
				{
					SetBottomShow();
					DoUnlock(endCall);
				});
				break;
			case 2:
				UnlockUI_C.ShowUI(tempUnLock, delegate
				{
					SetBottomShow();
					if (PlayerManager.Instance.isHaveGuild(109))
					{
						DoUnlock(endCall);
					}
					else
					{
						// The guide starts after DelayCall's default 0.03 s wait. The coroutine
						// dies if the object is disabled, because OnDisable stops all coroutines.
						StartCoroutine(DelayCall(delegate
						{
							GuildUI_C.DoingGuild = false;
							RectTransform targetUIObjRect = UIManager.Instance.GetTargetUIObjRect(prefabPath, "contentbottom/card");
							PlayerManager.Instance.ShowGuidInID(109, targetUIObjRect, Vector3.zero, Vector3.zero, delegate
							{
								DoingUnlock = false;
								ShowUI(1);
							});
						}));
					}
				});
				break;
			case 3:
				// Id 3 shows no unlock panel and ends the chain directly.
				endCall?.Invoke();
				break;
			case 4:
				UnlockUI_C.ShowUI(tempUnLock, delegate
				{
					SetBottomShow();
					if (PlayerManager.Instance.isHaveGuild(112))
					{
						DoUnlock(endCall);
					}
					else
					{
						StartCoroutine(DelayCall(delegate
						{
							GuildUI_C.DoingGuild = false;
							RectTransform targetUIObjRect = UIManager.Instance.GetTargetUIObjRect(prefabPath, "contentbottom/bag");
							PlayerManager.Instance.ShowGuidInID(112, targetUIObjRect, Vector3.zero, Vector3.zero, delegate
							{
								DoingUnlock = false;
								ShowUI(3);
							});
						}));
					}
				});
				break;
			case 5:
				UnlockUI_C.ShowUI(tempUnLock, delegate
				{
					SetBottomShow();
					if (PlayerManager.Instance.isHaveGuild(103))
					{
						DoUnlock(endCall);
					}
					else
					{
						StartCoroutine(DelayCall(delegate
						{
							GuildUI_C.DoingGuild = false;
							// Unlike the other cases, the setting button rect is found from this
							// transform rather than through UIManager.
							RectTransform rectTransform = base.transform.Find("contentbottom/setting").GetComponent<RectTransform>();
							PlayerManager.Instance.ShowGuidInID(103, rectTransform, Vector3.zero, Vector3.zero, delegate
							{
								DoingUnlock = false;
								ShowUI(4);
							});
						}));
					}
				});
				break;
			case 1279:
			case 1280:
				// Fight-screen unlocks are forwarded to FightUI_C if it is shown, then the chain
				// goes on to the next pending id.
				UnlockUI_C.ShowUI(tempUnLock, delegate
				{
					FightUI_C showUI = UIManager.Instance.GetShowUI(FightUI_C.prefabPath)?.GetComponent<FightUI_C>();
					if (showUI != null)
					{
						showUI.UnlockFeature(tempUnLock);
					}
					DoUnlock(endCall);
				});
				break;
			}
		}
		else
		{
			endCall?.Invoke();
		}
	}

	/// <summary>
	/// Waits, polling, until the fight UI exists, then runs the guide on its fightbutton. Finishing
	/// the guide plays a click sound and starts the fight through OnFightLogic.
	/// </summary>
	private void DoFightGuild(int guildid)
	{
		StartCoroutine(DelayWaitUIShow(FightUI_C.prefabPath, delegate(GameObject fobj)
		{
			if (fobj != null)
			{
				RectTransform targetobj = fobj.transform.Find("fightbutton").GetComponent<RectTransform>();
				PlayerManager.Instance.ShowGuidInID(guildid, targetobj, Vector3.zero, Vector3.zero, delegate
				{
					SoundManager.Instance.PlaySound(1);
					fobj.GetComponent<FightUI_C>().OnFightLogic();
				});
			}
		}));
	}

	/// <summary>
	/// SetBottomShow runs first so locked toggles are disabled before a page is chosen. After the
	/// page opens, the toggles are synced and the top bar is refreshed from PlayerManager.
	/// </summary>
	public void OnInit(int switchpage, int showpage = 0, bool isShowButtonAni = true)
	{
		SetBottomShow();
		if (!PlayerManager.Instance.isHaveGuild(101))
		{
			DoFightGuild(101);
		}
		// Setting isOn in OnUpdateToggle raises onValueChanged when the value changes, so a toggle
		// that was off also runs its Awake listener.
		ShowPageUI(switchpage, showpage, isShowButtonAni);
		OnUpdateToggle(switchpage);
		OnUpdateInfo();
		UpdateGold();
		UpdateHealth();
		UpdateTalent();
	}

	/// <summary>
	/// Caches child references, wires every button and toggle, and subscribes to events. It ends by
	/// enlarging the fight button without animation as the initial selection.
	/// </summary>
	private void Awake()
	{
		base.Awake();
		lastSwitch = -1;
		isMove = false;
		// Placeholder widths, replaced below from the RectTransform size.
		minx = 136f;
		maxx = 178f;
		if (buttonRectList == null)
		{
			buttonRectList = new List<RectTransform>();
		}
		Transform transform = base.transform.Find("contentbottom");
		buttonPar = transform.GetComponent<RectTransform>();
		shopbutton = transform.Find("shop").GetComponent<Toggle>();
		shopbutton.onValueChanged.AddListener(delegate(bool ison)
		{
			if (ison)
			{
				SDKManager.Instance.ReportEvent("navigation_panel", "p_action", "shop_btn");
				SoundManager.Instance.PlaySound(1);
				ShowPageUI();
			}
		});
		buttonRectList.Add(shopbutton.GetComponent<RectTransform>());
		cardbutton = transform.Find("card").GetComponent<Toggle>();
		cardbutton.onValueChanged.AddListener(delegate(bool ison)
		{
			if (ison)
			{
				SDKManager.Instance.ReportEvent("navigation_panel", "p_action", "airship_btn");
				SoundManager.Instance.PlaySound(1);
				ShowPageUI(1);
			}
		});
		buttonRectList.Add(cardbutton.GetComponent<RectTransform>());
		fightbutton = transform.Find("fight").GetComponent<Toggle>();
		fightbutton.onValueChanged.AddListener(delegate(bool ison)
		{
			if (ison)
			{
				SDKManager.Instance.ReportEvent("navigation_panel", "p_action", "fight_btn");
				SoundManager.Instance.PlaySound(1);
				ShowPageUI(2);
			}
		});
		buttonRectList.Add(fightbutton.GetComponent<RectTransform>());
		bagbutton = transform.Find("bag").GetComponent<Toggle>();
		bagbutton.onValueChanged.AddListener(delegate(bool ison)
		{
			if (ison)
			{
				SDKManager.Instance.ReportEvent("navigation_panel", "p_action", "soldiers_btn");
				SoundManager.Instance.PlaySound(1);
				ShowPageUI(3);
			}
		});
		buttonRectList.Add(bagbutton.GetComponent<RectTransform>());
		settingbutton = transform.Find("setting").GetComponent<Toggle>();
		settingbutton.onValueChanged.AddListener(delegate(bool ison)
		{
			if (ison)
			{
				SDKManager.Instance.ReportEvent("navigation_panel", "p_action", "relic_btn");
				SoundManager.Instance.PlaySound(1);
				ShowPageUI(4);
			}
		});
		buttonRectList.Add(settingbutton.GetComponent<RectTransform>());
		Transform transform2 = base.transform.Find("contenttop");
		exp = base.transform.Find("Lv").GetComponent<Slider>();
		lvtext = base.transform.Find("Lv/num").GetComponent<Text>();
		goldtext = transform2.Find("Gold/num").GetComponent<Text>();
		goldTs = transform2.Find("Gold/icon");
		diomTs = transform2.Find("Diamonds/icon");
		energyTs = transform2.Find("Strength/icon");
		expTs = base.transform.Find("Lv/icon");
		// The level area's click handler is empty.
		base.transform.Find("Lv/click").GetComponent<Button>().onClick.AddListener(delegate
		{
		});
		dimondtext = transform2.Find("Diamonds/num").GetComponent<Text>();
		strengthtext = transform2.Find("Strength/num").GetComponent<Text>();
		talentText = transform2.Find("talent/num").GetComponent<Text>();
		rightcontent = base.transform.Find("rightcontent").gameObject;
		flyCurren = base.transform.Find("FlyCureen");
		flyItem = base.transform.Find("FlyCureen/Item");
		flyItem.gameObject.SetActive(value: false);
		base.transform.Find("rightcontent/FirstButton").GetComponent<Button>().onClick.AddListener(delegate
		{
			SoundManager.Instance.PlaySound(1);
		});
		base.transform.Find("rightcontent/AdItemButton").GetComponent<Button>().onClick.AddListener(delegate
		{
			SoundManager.Instance.PlaySound(1);
		});
		base.transform.Find("rightcontent/AdButton").GetComponent<Button>().onClick.AddListener(delegate
		{
			SoundManager.Instance.PlaySound(1);
		});
		leftcontent = base.transform.Find("leftcontent").gameObject;
		base.transform.Find("leftcontent/PutButton").GetComponent<Button>().onClick.AddListener(delegate
		{
			SoundManager.Instance.PlaySound(1);
		});
		Button component = base.transform.Find("leftcontent/GiftButton").GetComponent<Button>();
		component.onClick.AddListener(delegate
		{
			SoundManager.Instance.PlaySound(1);
			PlayerManager.Instance.GetHangingTimeSpanReward();
		});
		giftTime = component.transform.Find("value").GetComponent<Text>();
		energyobject = transform2.Find("Strength/update").gameObject;
		energytime = transform2.transform.Find("Strength/tip").GetComponent<Text>();
		energyobject.SetActive(value: false);
		energytime.gameObject.SetActive(value: false);
		// The world camera is taken from the Canvas two levels up the hierarchy.
		camera = base.transform.parent.parent.GetComponent<Canvas>().worldCamera;
		transform2.Find("Strength/AddButton").GetComponent<Button>().onClick.AddListener(delegate
		{
			SoundManager.Instance.PlaySound(1);
			CommonBuyTip_C.ShowUI(3);
		});
		transform2.Find("Gold/AddButton").GetComponent<Button>().onClick.AddListener(delegate
		{
			SoundManager.Instance.PlaySound(1);
			// The gold and diamond add buttons open the store page at inner page 1 or 2.
			OnInit(0, 1);
		});
		transform2.Find("Diamonds/AddButton").GetComponent<Button>().onClick.AddListener(delegate
		{
			SoundManager.Instance.PlaySound(1);
			OnInit(0, 2);
		});
		EventManager.Instance.AddAction(EventEnum.UpdateGold, CallActionUpdate);
		EventManager.Instance.AddAction(EventEnum.UpdateHealth, CallActionUpdate);
		EventManager.Instance.AddAction(EventEnum.UpdateExplevel, CallActionUpdate);
		EventManager.Instance.AddAction(EventEnum.UpdateHealthTime, CallActionUpdate);
		EventManager.Instance.AddAction(EventEnum.CardCanUp, CallActionUpdate);
		EventManager.Instance.AddAction(EventEnum.ChangeMainUI, CallShowPageUI);
		EventManager.Instance.AddAction(EventEnum.TalentStone, UpdateTalent);
		EventManager.Instance.AddAction(EventEnum.MainUITopShow, ShowTop);
		EventManager.Instance.AddAction(EventEnum.FlyIcon, ShowFlyGetCureen);
		EventManager.Instance.AddAction(EventEnum.MainRedPoint, UpdatePageRedpoint);
		for (int i = 0; i < 5; i++)
		{
			if (!PlayerManager.Instance.isLock(i + 1))
			{
				UpdatePageRedpoint(EventEnum.MainRedPoint, i);
			}
		}
		toggles = new List<Toggle>();
		toggles.Add(shopbutton);
		toggles.Add(cardbutton);
		toggles.Add(fightbutton);
		toggles.Add(bagbutton);
		toggles.Add(settingbutton);
		Rect rect = base.gameObject.GetComponent<RectTransform>().rect;
		Debug.Log(string.Format("size----{0}", rect));
		// One selected width (1.3 units) plus four unselected (4 units) equals 5.3 units, so the
		// five buttons fill the full width. Example: width 1080 gives minx about 203.8 and maxx
		// about 264.9.
		minx = rect.width / 5.3f;
		maxx = 1.3f * minx;
		UpdatePageButton(2, isShowButtonAni: false);
	}

	/// <summary>
	/// value[0] selects the top layout. 1 shows gold, diamonds and health and hides talent; 2 shows
	/// talent in place of health; any other value changes nothing.
	/// </summary>
	private void ShowTop(EventEnum eventtype, params object[] value)
	{
		int num = (int)value[0];
		if (num == 1)
		{
			goldtext.transform.parent.gameObject.SetActive(value: true);
			dimondtext.transform.parent.gameObject.SetActive(value: true);
			strengthtext.transform.parent.gameObject.SetActive(value: true);
			talentText.transform.parent.gameObject.SetActive(value: false);
		}
		else if (num == 2)
		{
			goldtext.transform.parent.gameObject.SetActive(value: true);
			dimondtext.transform.parent.gameObject.SetActive(value: true);
			strengthtext.transform.parent.gameObject.SetActive(value: false);
			talentText.transform.parent.gameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// Routes several events to their refreshers. UpdateHealthTime must carry the current time in
	/// value[0] and the refill time in value[1], both as DateTime.
	/// </summary>
	private void CallActionUpdate(EventEnum eventtype, params object[] value)
	{
		switch (eventtype)
		{
		case EventEnum.UpdateGold:
			UpdateGold();
			break;
		case EventEnum.UpdateHealth:
			UpdateHealth();
			break;
		case EventEnum.UpdateExplevel:
			OnUpdateInfo();
			break;
		case EventEnum.CardCanUp:
			UpdateSetIsCardGet();
			break;
		case EventEnum.UpdateHealthTime:
		{
			DateTime curtime = (DateTime)value[0];
			DateTime uptime = (DateTime)value[1];
			OnUpdateHealthTime(curtime, uptime);
			break;
		}
		}
	}

	/// <summary>
	/// type 0 refreshes gold and diamonds, 1 only gold, 2 only diamonds. The fly-icon callback uses
	/// 1 and 2 so each counter changes when its icons land. The talent text is rewritten through
	/// GetLifeText on every call.
	/// </summary>
	private void UpdateGold(int type = 0)
	{
		talentText.text = MYFunc.Instance.GetLifeText(PlayerManager.Instance.TalentStone);
		if (type == 0)
		{
			goldtext.text = MYFunc.Instance.GetLifeText(PlayerManager.Instance.Gold);
			dimondtext.text = MYFunc.Instance.GetLifeText(PlayerManager.Instance.Dimond);
		}
		else if (type == 1)
		{
			goldtext.text = MYFunc.Instance.GetLifeText(PlayerManager.Instance.Gold);
		}
		else if (type == 2)
		{
			dimondtext.text = MYFunc.Instance.GetLifeText(PlayerManager.Instance.Dimond);
		}
	}

	private void UpdateHealth()
	{
		// Shown as "current/max".
		strengthtext.text = PlayerManager.Instance.Health + "/" + PlayerManager.Instance.PlayerData.GetMaxHealth();
	}

	private void UpdateTalent(EventEnum eventtype = EventEnum.TalentStone, params object[] value)
	{
		talentText.text = PlayerManager.Instance.TalentStone.ToString();
	}

	/// <summary>
	/// Example: exp 30 and 120 needed gives bili 0.25. The first call snaps the slider to it. A
	/// later change starts the Update animation, and after a level-up the bar restarts from 0 so it
	/// refills rather than running backwards.
	/// </summary>
	private void OnUpdateInfo()
	{
		curLevel = PlayerManager.Instance.Level;
		int exp = PlayerManager.Instance.Exp;
		int levelValue = UpgradeConfig.Instance.GetLevelValue(40002, curLevel + 1);
		bili = (float)exp / (float)levelValue;
		if (tempBili == -1f)
		{
			tempLevel = curLevel;
			tempBili = bili;
			this.exp.value = tempBili;
		}
		if (tempBili != bili)
		{
			if (tempLevel != curLevel)
			{
				tempBili = 0f;
			}
			isOpen = true;
		}
		lvtext.text = curLevel.ToString();
	}

	/// <summary>
	/// Shows a mm:ss countdown until the refill time, e.g. 90 s left gives "01:30". The label is
	/// hidden once the time has passed.
	/// </summary>
	private void OnUpdateHealthTime(DateTime curtime, DateTime uptime)
	{
		TimeSpan timeSpan = uptime - curtime;
		if (timeSpan.TotalSeconds >= 0.0)
		{
			energytime.gameObject.SetActive(value: true);
			string text = timeSpan.ToString("mm\\:ss");
			energytime.text = text;
		}
		else
		{
			energytime.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Runs every frame. It rewrites the gift timer and steps the exp slider animation.
	/// </summary>
	private void Update()
	{
		if (giftTime != null)
		{
			TimeSpan hangingTimeSpan = PlayerManager.Instance.GetHangingTimeSpan();
			if (hangingTimeSpan.Ticks >= 0)
			{
				// The span is turned into a DateTime only to read its hour, minute and second. The
				// parts are not zero-padded, so 1 h 5 m 3 s shows as "1:5:3".
				DateTime dateTime = new DateTime(hangingTimeSpan.Ticks);
				giftTime.text = TextConfig.Instance.GetText("text_10") + "\n" + dateTime.Hour + ":" + dateTime.Minute + ":" + dateTime.Second;
			}
			else
			{
				giftTime.text = TextConfig.Instance.GetText("text_10") + "\n" + 0 + ":" + 0 + ":" + 0;
			}
		}
		if (isOpen)
		{
			// Adds deltaTime, so an empty-to-full fill takes about one second. The value is then
			// clamped to bili and the animation ends.
			tempBili += Time.deltaTime;
			exp.value = tempBili;
			if (tempBili >= bili)
			{
				tempLevel = curLevel;
				tempBili = bili;
				isOpen = false;
			}
		}
	}

	/// <summary>
	/// value[0] is the page index; the toggles are synced before the page is shown.
	/// </summary>
	private void CallShowPageUI(EventEnum eventtype, params object[] value)
	{
		OnUpdateToggle((int)value[0]);
		ShowPageUI((int)value[0]);
	}

	/// <summary>
	/// BeginShow's callback starts the unlock chain. When the chain ends, the fight guide runs if
	/// PlayerManager asks for a fight and that guide has not been seen.
	/// </summary>
	private void InDoUnlock()
	{
		if (!DoingUnlock)
		{
			DoingUnlock = true;
			PlayerManager.Instance.BeginShow(delegate
			{
				DoUnlock(delegate
				{
					DoingUnlock = false;
					if (PlayerManager.Instance.needtofight && !PlayerManager.Instance.isHaveGuild(119))
					{
						DoFightGuild(119);
					}
				});
			});
		}
	}

	/// <summary>
	/// Opening the fight page first checks for pending unlocks. The top bar is reset to layout 1
	/// before the switch, and the talent page then switches it to layout 2.
	/// </summary>
	private void ShowPageUI(int switchpage = 0, int showpage = 0, bool isShowButtonAni = true)
	{
		if (switchpage == 2)
		{
			InDoUnlock();
		}
		EventManager.Instance.CallAction(EventEnum.MainUITopShow, 1);
		// An index outside 0 to 4 opens and closes nothing, but lastSwitch and the button sizes
		// are still updated, and all buttons shrink.
		switch (switchpage)
		{
		case 0:
			CloseAll();
			DoReport("ShopPanel", lastSwitch, switchpage);
			StoreUI_C.ShowUI(showpage);
			break;
		case 1:
			CloseAll();
			DoReport("AirshipPanel", lastSwitch, switchpage);
			ShipUI_C.ShowUI();
			break;
		case 2:
			CloseAll();
			DoReport("FightPanel", lastSwitch, switchpage);
			FightUI_C.ShowUI();
			break;
		case 3:
			CloseAll();
			DoReport("SoldiersPanel", lastSwitch, switchpage);
			CardUI_C.ShowUI();
			break;
		case 4:
			CloseAll();
			DoReport("RelicPanel", lastSwitch, switchpage);
			TalentUI_C.ShowUI();
			EventManager.Instance.CallAction(EventEnum.MainUITopShow, 2);
			break;
		}
		lastSwitch = switchpage;
		rightcontent.SetActive(value: false);
		leftcontent.SetActive(value: false);
		UpdatePageButton(switchpage);
	}

	/// <summary>
	/// value[0] is a page index. The fight page (2) has no red point case, and each check also
	/// requires the page's feature id (index+1) to be unlocked.
	/// </summary>
	private void UpdatePageRedpoint(EventEnum eventtype = EventEnum.MainRedPoint, params object[] value)
	{
		switch ((int)value[0])
		{
		case 0:
			shopbutton.transform.Find("Label/Redpoint").gameObject.SetActive(!PlayerManager.Instance.isLock(1) && GetPageRedpoint1());
			break;
		case 1:
			cardbutton.transform.Find("Label/Redpoint").gameObject.SetActive(!PlayerManager.Instance.isLock(2) && GetPageRedpoint2());
			break;
		case 3:
			bagbutton.transform.Find("Label/Redpoint").gameObject.SetActive(!PlayerManager.Instance.isLock(4) && GetPageRedpoint4());
			break;
		case 4:
			settingbutton.transform.Find("Label/Redpoint").gameObject.SetActive(!PlayerManager.Instance.isLock(5) && GetPageRedpoint5());
			break;
		}
	}

	/// <summary>
	/// True if any of the ad purchase counts is positive.
	/// </summary>
	private bool GetPageRedpoint1()
	{
		if (PlayerManager.Instance.ADBuyTreasure() > 0 || PlayerManager.Instance.ADBuyShip() > 0)
		{
			return true;
		}
		if (PlayerManager.Instance.ADBuyGold() > 0)
		{
			return true;
		}
		if (PlayerManager.Instance.ADBuyDiamond() > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The checks run in order, and the red point sprite is swapped before each one. When a check
	/// returns true, the sprite shown marks that reason: recommended equipment, possible combine,
	/// or a part that can level up.
	/// </summary>
	private bool GetPageRedpoint2()
	{
		Image component = cardbutton.transform.Find("Label/Redpoint").GetComponent<Image>();
		List<string> equipList = PlayerManager.Instance.GetEquipList();
		UIManager.Instance.LoadSpriteInIcon(component, "dress");
		for (int i = 0; i < equipList.Count; i++)
		{
			if (PlayerManager.Instance.GetEquipData(equipList[i]).IsCommend())
			{
				return true;
			}
		}
		UIManager.Instance.LoadSpriteInUIAltas(component, "gantanhao");
		if (PlayerManager.Instance.IsCanHecheng())
		{
			return true;
		}
		UIManager.Instance.LoadSpriteInUIAltas(component, "shengji");
		// Equipment parts 1 to 6 are checked through the EquipPart enum.
		for (int j = 1; j <= 6; j++)
		{
			EquipPart part = (EquipPart)j;
			EquipData nowShipAtkAndHp = PlayerManager.Instance.GetNowShipAtkAndHp(part);
			if (nowShipAtkAndHp != null && nowShipAtkAndHp.IsCanUpLevel())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True if patrol quick uses remain out of 3, if a ten count is pending, or if any unfinished
	/// task (status other than 3) has met its condition.
	/// </summary>
	private bool GetPageRedpoint3()
	{
		PatrolInfo patrolInfo = PlayerManager.Instance.GetPatrolInfo();
		if (patrolInfo != null)
		{
			if (3 - patrolInfo.useQuikCount > 0)
			{
				return true;
			}
			if (patrolInfo.tenCount > 0)
			{
				return true;
			}
		}
		int activetion = PlayerManager.Instance.Activetion;
		NewTaskInfo taskInfo = PlayerManager.Instance.GetTaskInfo();
		if (taskInfo != null)
		{
			List<NewTask> tasks = taskInfo.tasks;
			Dictionary<int, List<TaskInfo>> dictionary = new Dictionary<int, List<TaskInfo>>();
			dictionary.Clear();
			for (int i = 0; i < tasks.Count; i++)
			{
				int sevenDayTaskId = tasks[i].sevenDayTaskId;
				TaskInfo info = TaskConfig.Instance.GetInfo(sevenDayTaskId);
				int num = -1;
				// Type 4 tasks are grouped under key 0 and type 3 tasks under their type2 value,
				// one key per day.
				if (info.type == 4)
				{
					num = 0;
				}
				else if (info.type == 3)
				{
					num = info.type2;
				}
				if (num != -1)
				{
					if (!dictionary.ContainsKey(num))
					{
						dictionary[num] = new List<TaskInfo>();
					}
					dictionary[num].Add(info);
				}
			}
			List<TaskInfo> list = dictionary[0];
			for (int j = 0; j < list.Count; j++)
			{
				TaskInfo taskInfo2 = list[j];
				int status = PlayerManager.Instance.GetTasInfoByDic(taskInfo2.id).status;
				if (status != 3 && activetion >= taskInfo2.condition)
				{
					return true;
				}
			}
			// Whole days since the task start, rounded up, with 86400 seconds per day. Example:
			// 1.2 days elapsed gives 2, so the day 1 and day 2 groups are checked.
			int num2 = Mathf.CeilToInt((TimeManager.Instance.Time() - taskInfo.startTime) / 86400f);
			for (int k = 1; k < 8; k++)
			{
				if (k > num2)
				{
					break;
				}
				List<TaskInfo> list2 = dictionary[k];
				for (int l = 0; l < list2.Count; l++)
				{
					TaskInfo taskInfo3 = list2[l];
					NewTask tasInfoByDic = PlayerManager.Instance.GetTasInfoByDic(taskInfo3.id);
					int taskProcess = PlayerManager.Instance.GetTaskProcess((TaskEnum)taskInfo3.conditiontype);
					if (tasInfoByDic.status != 3 && taskProcess >= taskInfo3.condition)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True if any owned card from the soldier config can be upgraded.
	/// </summary>
	private bool GetPageRedpoint4()
	{
		List<SoldierDataStruct> cardList = SoldierConfig.Instance.GetCardList();
		for (int i = 0; i < cardList.Count; i++)
		{
			CardData cardData = PlayerManager.Instance.GetCardData(cardList[i].id);
			if (cardData != null && cardData.isCanUpgrade())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True if any talent at levels 1 to the max level is not owned yet but can be unlocked.
	/// </summary>
	private bool GetPageRedpoint5()
	{
		int maxLv = TalentConfig.Instance.GetMaxLv();
		for (int i = 1; i <= maxLv; i++)
		{
			List<int> talentListInLv = TalentConfig.Instance.GetTalentListInLv(i);
			for (int j = 0; j < talentListInLv.Count; j++)
			{
				int num = talentListInLv[j];
				bool flag = PlayerManager.Instance.isHaveTalent(num);
				bool flag2 = PlayerManager.Instance.isCanUnlockUnTip(num);
				if (!flag && flag2)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Acts only while the main UI is shown. Cards 1006 and 1014 each trigger a one-time reward
	/// screen, made one-time by ending guides 30 and 20. Otherwise an upgradable card leads to a
	/// guide on the card button that opens page 1, unless a reward screen is open.
	/// </summary>
	private void UpdateSetIsCardGet()
	{
		if (!UIManager.Instance.GetShowObjUI(prefabPath))
		{
			return;
		}
		if (PlayerManager.Instance.GetCardData(1006) != null && !PlayerManager.Instance.isHaveGuild(30))
		{
			FightUI_C.CloseUI();
			CardRewardUI_C.ShowUI(1006, 1001);
			PlayerManager.Instance.GuildEnd(30);
		}
		else if (PlayerManager.Instance.GetCardData(1014) != null && !PlayerManager.Instance.isHaveGuild(20))
		{
			FightUI_C.CloseUI();
			CardRewardUI_C.ShowUI(1014, 1002);
			PlayerManager.Instance.GuildEnd(20);
		}
		else if (PlayerManager.Instance.isAnyCardUp() && UIManager.Instance.GetShowObjUI(CardRewardUI_C.prefabPath) == null)
		{
			PlayerManager.Instance.ShowGuidInID(10, buttonRectList[1], Vector3.zero, Vector3.zero, delegate
			{
				SoundManager.Instance.PlaySound(1);
				ShowPageUI(1);
			});
		}
	}

	/// <summary>
	/// Sets the selected button to maxx width, icon scale 1.5 and a hidden label; every other
	/// button gets minx, scale 1 and a visible label. A button already at its target width is
	/// skipped entirely, icon and label included.
	/// </summary>
	private void UpdatePageButton(int switchpage, bool isShowButtonAni = true)
	{
		Vector3 endValue = new Vector3(1.5f, 1.5f, 1.5f);
		isMove = true;
		for (int i = 0; i < buttonRectList.Count; i++)
		{
			RectTransform rectTransform = buttonRectList[i];
			Transform transform = rectTransform.Find("icon").GetComponent<Transform>();
			Text text = rectTransform.Find("Label").GetComponent<Text>();
			Color color = text.color;
			if (i == switchpage)
			{
				if (!(rectTransform.sizeDelta.x != maxx))
				{
					continue;
				}
				Vector2 vector = new Vector2(maxx, rectTransform.sizeDelta.y);
				if (isShowButtonAni)
				{
					rectTransform.DOSizeDelta(vector, 0.5f).OnComplete(delegate
					{
						isMove = false;
					}).OnUpdate(delegate
					{
						// The layout is rebuilt on each tween frame so the other buttons reflow
						// while the selected one grows.
						LayoutRebuilder.ForceRebuildLayoutImmediate(buttonPar);
					});
					transform.DOScale(endValue, 0.5f);
					text.DOColor(new Color(color.r, color.g, color.b, 0f), 0.5f);
				}
				else
				{
					isMove = false;
					rectTransform.sizeDelta = vector;
					transform.localScale = endValue;
					text.color = new Color(color.r, color.g, color.b, 0f);
				}
			}
			else
			{
				if (!(rectTransform.sizeDelta.x != minx))
				{
					continue;
				}
				Vector2 vector2 = new Vector2(minx, rectTransform.sizeDelta.y);
				if (isShowButtonAni)
				{
					rectTransform.DOSizeDelta(vector2, 0.5f).OnComplete(delegate
					{
					});
					transform.DOScale(Vector3.one, 0.5f);
					text.DOColor(new Color(color.r, color.g, color.b, 1f), 0.5f);
					continue;
				}
				rectTransform.sizeDelta = vector2;
				transform.localScale = Vector3.one;
				text.color = new Color(color.r, color.g, color.b, 1f);
			}
		}
		if (!isShowButtonAni)
		{
			// Sizes set directly need a single rebuild; the animated path rebuilds in the tween.
			LayoutRebuilder.ForceRebuildLayoutImmediate(buttonPar);
		}
	}

	/// <summary>
	/// Indices outside the toggle list are ignored. The chosen toggle is turned on before the
	/// others are turned off.
	/// </summary>
	public void OnUpdateToggle(int switchpage = 0)
	{
		if (switchpage >= 0 && switchpage < toggles.Count)
		{
			toggles[switchpage].isOn = true;
			for (int num = toggles.Count - 1; num >= 0; num--)
			{
				if (num != switchpage)
				{
					toggles[num].isOn = false;
				}
			}
		}
	}

	private void CloseAll()
	{
		StoreUI_C.CloseUI();
		CardUI_C.CloseUI();
		FightUI_C.CloseUI();
		TalentUI_C.CloseUI();
		ShipUI_C.CloseUI();
	}

	private void OnDestroy()
	{
		base.OnDestroy();
		EventManager.Instance.RemoveAction(EventEnum.UpdateGold, CallActionUpdate);
		EventManager.Instance.RemoveAction(EventEnum.UpdateHealth, CallActionUpdate);
		EventManager.Instance.RemoveAction(EventEnum.UpdateExplevel, CallActionUpdate);
		EventManager.Instance.RemoveAction(EventEnum.UpdateHealthTime, CallActionUpdate);
		EventManager.Instance.RemoveAction(EventEnum.CardCanUp, CallActionUpdate);
		EventManager.Instance.RemoveAction(EventEnum.ChangeMainUI, CallShowPageUI);
		EventManager.Instance.RemoveAction(EventEnum.TalentStone, UpdateTalent);
		EventManager.Instance.RemoveAction(EventEnum.MainUITopShow, ShowTop);
		EventManager.Instance.RemoveAction(EventEnum.FlyIcon, ShowFlyGetCureen);
		EventManager.Instance.RemoveAction(EventEnum.MainRedPoint, UpdatePageRedpoint);
		shopbutton.onValueChanged.RemoveAllListeners();
		cardbutton.onValueChanged.RemoveAllListeners();
		fightbutton.onValueChanged.RemoveAllListeners();
		bagbutton.onValueChanged.RemoveAllListeners();
		settingbutton.onValueChanged.RemoveAllListeners();
	}

	private void OnEnable()
	{
		base.OnEnable();
		// Showing the main screen destroys the loading screen and starts the main background music
		// list.
		UIManager.Instance.CloseUI(LoadingUI_C.prefabPath, isDestroy: true);
		SoundManager.Instance.PlayBGMList("main2", "main3", "main4");
	}

	private void OnDisable()
	{
		base.OnDisable();
		// Resetting to -1 keeps DoReport from reporting the first page shown after the screen is
		// enabled again. Stopping coroutines cancels pending delayed guides and UI waits.
		lastSwitch = -1;
		StopAllCoroutines();
		SoundManager.Instance.StopBGM();
	}

	private IEnumerator DelayCall(Action call, float delay = 0.03f)
	{
		yield return new WaitForSeconds(delay);
		call?.Invoke();
	}

	/// <summary>
	/// Polls every 0.02 s until UIManager returns the UI, with no time limit. Because the wait
	/// follows the lookup, the call comes at least 0.02 s later even when the UI already exists.
	/// </summary>
	private IEnumerator DelayWaitUIShow(string prefabPath, Action<GameObject> call)
	{
		GameObject obj = null;
		while (obj == null)
		{
			obj = UIManager.Instance.GetShowObjUI(prefabPath);
			yield return new WaitForSeconds(0.02f);
		}
		call?.Invoke(obj);
	}

	/// <summary>
	/// Reports only real switches from a known page: the event name comes from the previous page
	/// and the action value from the new one. Example: from 2 to 0 sends "fight_panel" with
	/// "shop_btn".
	/// </summary>
	private void DoReport(string scene, int last_switch, int cur_switch)
	{
		if (last_switch == cur_switch)
		{
			return;
		}
		string text = "";
		switch (last_switch)
		{
		case 0:
			text = "Shop";
			break;
		case 1:
			text = "airship_pannel";
			break;
		case 2:
			text = "fight_panel";
			break;
		case 3:
			text = "soldiers_pannel";
			break;
		case 4:
			text = "relic_pannel";
			break;
		}
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		string text2 = "";
		switch (cur_switch)
		{
		case 0:
			text2 = "shop_btn";
			break;
		case 1:
			text2 = "airship_btn";
			break;
		case 2:
			text2 = "fight_btn";
			break;
		case 3:
			text2 = "soldiers_btn";
			break;
		case 4:
			text2 = "relic_btn";
			break;
		}
		SDKManager.Instance.ReportEvent(text, "p_action", text2);
	}

	/// <summary>
	/// Flies 5 to 9 icons (Range's upper int bound is exclusive) from (0,1,0) to the matching
	/// top-bar icon. With no argument, or with 1, gold icons go to the gold counter.
	/// </summary>
	private void ShowFlyGetCureen(EventEnum eventtype, params object[] value)
	{
		int num = UnityEngine.Random.Range(5, 10);
		Vector3 beginPos = new Vector3(0f, 1f, 0f);
		Vector3 endPos = goldTs.position;
		string resName = "icon-gold";
		if (value.Length != 0)
		{
			switch ((int)value[0])
			{
			case 1:
				resName = "icon-gold";
				break;
			case 2:
				resName = "icon-DIMON";
				endPos = diomTs.position;
				break;
			case 3:
				resName = "icon-physical strength";
				endPos = energyTs.position;
				break;
			case 4:
				resName = "item_1023";
				endPos = expTs.position;
				break;
			case 5:
			{
				resName = "com_renwu";
				// Type 5 targets the seven day login panel's exp bar if that panel exists, and
				// otherwise keeps the gold position.
				Transform transform = base.transform.parent.Find("SevenDayLoginUI(Clone)");
				if (transform != null)
				{
					endPos = transform.Find("AwardProcess/Exp").transform.position;
				}
				break;
			}
			}
		}
		SoundManager.Instance.PlaySound(192);
		MYFunc.Instance.GetAwardEffect(beginPos, endPos, resName, num, "icon", null, delegate
		{
			// Counters are refreshed only when the effect completes, so the number changes as the
			// icons arrive.
			if (value.Length != 0)
			{
				switch ((int)value[0])
				{
				case 1:
					UpdateGold(1);
					break;
				case 2:
					UpdateGold(2);
					break;
				case 3:
					UpdateHealth();
					break;
				case 4:
					OnUpdateInfo();
					break;
				case 5:
					EventManager.Instance.CallAction(EventEnum.SevenDayActionUpdate);
					break;
				}
			}
		});
	}

	/// <summary>
	/// Takes the first pooled item, first cloning the hidden template under FlyCureen if the pool
	/// is empty. The item is activated and removed from the pool until it is returned.
	/// </summary>
	private Transform GetFlyItem()
	{
		if (flyItemList.Count == 0)
		{
			Transform transform = UnityEngine.Object.Instantiate(flyItem);
			transform.SetParent(flyCurren);
			transform.localScale = Vector3.one;
			flyItemList.Add(transform);
		}
		Transform transform2 = flyItemList[0];
		transform2.gameObject.SetActive(value: true);
		flyItemList.RemoveAt(0);
		return transform2;
	}

	/// <summary>
	/// Hides the item and puts it back at the end of the pool for GetFlyItem to reuse.
	/// </summary>
	private void ResyleFlyItem(Transform temItem)
	{
		temItem.gameObject.SetActive(value: false);
		flyItemList.Add(temItem);
	}
}
