/*
 * Drives the booted game with scripted clicks and waits, then checks stamina buying, patrol
 * rewards, the seven-day event with its activity chests, and the gift bag. Each test begins with
 * Boot, which writes a PlayerPrefs.json seed for GameBoot.Fresh, so tests differ only in Boot's
 * arguments. GameBoot.Run plays its command strings in order. The assertions read
 * PlayerManager.Instance, the saved PlayerPrefs and UI text found by scene path, so they check
 * both memory and what was persisted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Stamina purchase, patrol rewards, the seven-day event, the gift bag, and their rules.
public class ActivityTests
{
    /// <summary>
    /// Window paths end in a slash so a child's name can be appended; Tip is the full path of the
    /// common tip's text node.
    /// </summary>
    const string Buy = "Canvas/TopUI/CommonBuyTip(Clone)/";
    const string Patrol = "Canvas/UI/PatrolUI(Clone)/";
    const string Seven = "Canvas/UI/SevenDayLoginUI(Clone)/";
    const string Tip = "Canvas/Tip/CommonTips(Clone)/back(Clone)/content";

    static PlayerManager Pm => PlayerManager.Instance;

    /// <summary>A player back after the first win (patrol and seven-day event unlocked, first-fight guide done),
    /// whose patrol started patrolSeconds ago and whose seven-day event started eventDays ago.</summary>
    static void Boot(int patrolSeconds = 0, double eventDays = 0, string features = "1,3,1279,1280")
    {
        // Patrol and event start times are set relative to the real clock, so the tests that
        // compare a saved startTime also read the current time.
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Per-player keys end with the player_uid value, here "1", as in GuildList1 and
        // UnlockFeature1.
        var s = new Dictionary<string, string> { ["player_uid"] = "1", ["GuildList1"] = "[101]", ["UnlockFeature1"] = "[" + features + "]" };
        // With the default of 0 no PatrolInfo is saved at all.
        if (patrolSeconds > 0)
            s["PatrolInfo1"] = JsonMapper.ToJson(new PatrolInfo { startTime = (int)now - patrolSeconds, awardItems = new List<AwardItem>() });
        // The event has 22 tasks, ids 101-108 and 201-214, with only their ids set. With eventDays
        // 2.5 the start is 2.5 x 86400 = 216000 s before now.
        if (eventDays > 0)
            s["SaveTaskInfo1"] = JsonMapper.ToJson(new NewTaskInfo { startTime = (int)(now - eventDays * 86400),
                tasks = Enumerable.Range(101, 8).Concat(Enumerable.Range(201, 14)).Select(id => new NewTask { sevenDayTaskId = id }).ToList() });
        // Fresh passes its data directory to the seed callback, which writes the prefs under
        // "strings".
        GameBoot.Fresh(seed: d => File.WriteAllText(Path.Combine(d, "PlayerPrefs.json"),
            JsonMapper.ToJson(new Dictionary<string, object> { ["strings"] = s })));
    }

    /// <summary>
    /// Invokes onClick directly, so the button's Clickable check in OnPointerClick is skipped and a
    /// non-interactable button still fires.
    /// </summary>
    static void Click(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

    /// <summary>
    /// Reads the saved JSON rather than memory. First throws if the id is not among the tasks.
    /// </summary>
    static NewTask SavedTask(int id) =>
        JsonMapper.ToObject<NewTaskInfo>(PlayerPrefs.GetString("SaveTaskInfo1")).tasks.First(t => t.sevenDayTaskId == id);

    [Fact]
    public void StaminaIsBoughtWithDiamondsOrAnAdUntilMoneyOrTheDailyLimitRunsOut()
    {
        Boot();
        // Buys once with diamonds and once by ad. The results imply a start of 3000 diamonds and
        // 30 stamina (2950 + 50, 50 - 2 x 10).
        GameBoot.Run("click Canvas/UI/MainUI(Clone)/contenttop/Strength/AddButton", "wait 0.5",
            "click " + Buy + "ToBuy", "wait 0.5", "click " + Buy + "adbutton", "wait 0.5");
        Assert.Equal((2950, 50), (Pm.Dimond, Pm.Health)); // 50 diamonds for 10, and 10 more by the ad
        // The same values must already be in the saved prefs, not only in memory.
        Assert.Equal((2950, 50), (PlayerPrefs.GetInt("Dimond1"), PlayerPrefs.GetInt("Health1")));
        // Each way of buying shows 2 left after one use.
        Assert.Equal("Left today: 2", GameBoot.Text(Buy + "ItemA/name"));
        Assert.Equal("Left today: 2", GameBoot.Text(Buy + "ItemB/name"));

        // 10 diamonds is below the price of 50, so the purchase is refused and nothing changes.
        Pm.Dimond = 10;
        GameBoot.Run("click " + Buy + "ToBuy", "wait 0.5");
        Assert.Equal("Not enough diamonds", GameBoot.Text(Tip));
        Assert.Equal((10, 50), (Pm.Dimond, Pm.Health));

        Pm.Dimond = 1000;
        // Two buys use up the daily count: 1000 - 2 x 50 = 900 and 50 + 2 x 10 = 70. The third is
        // refused with the tip below.
        GameBoot.Run("click " + Buy + "ToBuy", "wait 0.5", "click " + Buy + "ToBuy", "wait 0.5", "click " + Buy + "ToBuy", "wait 0.5");
        Assert.Equal("Available again tomorrow", GameBoot.Text(Tip));
        Assert.Equal((900, 70), (Pm.Dimond, Pm.Health));
    }

    [Fact]
    public void PatrolRewardIsClaimedAndSavedAndAQuickPatrolAddsMore()
    {
        // 3 h 30 s is 10830 s, which gives 18 whole ten-minute blocks; the extra 30 s do not make
        // a 19th.
        Boot(patrolSeconds: 3 * 3600 + 30);
        GameBoot.Run("click Canvas/Back/FightUI(Clone)/Activity/Patrol/PatrolBtn", "wait 1");
        Assert.Equal("360", GameBoot.Text(Patrol + "Mask/Rect/Content/Item(Clone)/Num")); // 18 blocks: 180 kills x 2 gold
        Assert.Equal(("2/min", "1/min"), (GameBoot.Text(Patrol + "Income/Item1/content"), GameBoot.Text(Patrol + "Income/Item2/content")));

        GameBoot.Run("click " + Patrol + "GetAward", "wait 1");
        // 2000 starting gold + 360.
        Assert.Equal(2360, Pm.Gold);
        Assert.Equal(180, Pm.GetItemNum(1023)); // 180 kills x 1 exp
        var saved = JsonMapper.ToObject<PatrolInfo>(PlayerPrefs.GetString("PatrolInfo1"));
        // Claiming restarts the patrol at the current time, within a 5 s allowance.
        Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - saved.startTime, 0, 5);
        Assert.Empty(saved.awardItems);

        // After a claim the button is disabled, so the Click below reaches onClick only because
        // Click skips that check.
        Assert.False(GameObject.Find(Patrol + "GetAward").GetComponent<Button>().interactable);
        Click(Patrol + "GetAward"); // a tap before the 600 s are up
        Assert.Equal("Nothing to claim yet", GameBoot.Text(Tip));
        Assert.Equal(2360, Pm.Gold);

        // 480 minutes x 2 gold = 960.
        GameBoot.Run("click " + Patrol + "GetQuikAward", "wait 1"); // under 30 min: a quick patrol of 480 minutes
        Assert.Equal(2360 + 960, Pm.Gold);
        Assert.Equal(2, Pm.FastPatrol());
    }

    [Fact]
    public void PatrolAccruesAtMost72BlocksAndTheAdDoublesThem()
    {
        // 20 h is 120 ten-minute blocks, which is capped at 72 (720 minutes).
        Boot(patrolSeconds: 20 * 3600);
        GameBoot.Run("click Canvas/Back/FightUI(Clone)/Activity/Patrol/PatrolBtn", "wait 1");
        Assert.Equal(72, Pm.GetPatrolInfo().tenCount);
        Assert.Equal("1.44K", GameBoot.Text(Patrol + "Mask/Rect/Content/Item(Clone)/Num")); // 720 minutes: 720 kills x 2 gold

        GameBoot.Run("click " + Patrol + "GetQuikAward", "wait 1"); // past 30 min: the ad doubles the pending reward
        Assert.Equal(2000 + 2 * 1440, Pm.Gold);
        Assert.Equal((2, 3), (Pm.DoubleGetPatrol(), Pm.FastPatrol()));
        // The doubled reward is paid out and the pending list is emptied.
        Assert.Empty(Pm.GetPatrolInfo().awardItems);
    }

    [Fact]
    public void SevenDayTaskIsClaimedAndSavedLockedDaysIgnoreTapsAndGoJumps()
    {
        // 2.5 days in, days 1-3 are open and day 4 onward stays locked.
        Boot(eventDays: 2.5);
        GameBoot.Run("click Canvas/Back/FightUI(Clone)/Activity/SevenDay/SavenDayBtn", "wait 1");
        Assert.Null(GameObject.Find(Seven + "Days/Item3/Lock"));
        Assert.NotNull(GameObject.Find(Seven + "Days/Item4/Lock"));

        // Claims the first task row of the current day.
        GameBoot.Run("click " + Seven + "TaskContent/Grid/Content/Item(Clone)/GetBtn", "wait 1");
        Assert.Equal((10, 2200), (Pm.Activetion, Pm.Gold)); // 10 activity points and 200 gold
        Assert.Equal((3, 0), (SavedTask(201).status, SavedTask(202).status)); // both are done, so they keep the table's order
        Transform rows = GameObject.Find(Seven + "TaskContent/Grid/Content").transform;
        // Finds the row by its text rather than by its position, since claimed rows may move.
        Transform row = Enumerable.Range(0, rows.childCount).Select(rows.GetChild).First(t => t.Find("TaskDetail").GetComponent<Text>().text == "Log in for 1 day(s)");
        Assert.True(row.Find("Got").gameObject.activeSelf);

        // Day 5 is locked, so the tap selects nothing.
        GameBoot.Run("click " + Seven + "Days/Item5", "wait 0.5");
        Assert.Null(GameObject.Find(Seven + "Days/Item5/Select"));
        GameBoot.Run("click " + Seven + "Days/Item3", "wait 0.5");
        Assert.Equal("Clear 1 chapter(s)", GameBoot.Text(Seven + "TaskContent/Grid/Content/Item(Clone)/TaskDetail")); // neither is done
        // "#2" addresses the second Item(Clone) row.
        GameBoot.Run("click " + Seven + "TaskContent/Grid/Content/Item(Clone)#2/GoBtn", "wait 1"); // "Upgrade a soldier 1 time(s)"
        // Go closes the event window and opens the target page.
        Assert.Null(GameObject.Find(Seven));
        Assert.NotNull(GameObject.Find("Canvas/Back/CardUI(Clone)"));
    }

    [Fact]
    public void ActivityChestOpensOnlyAtItsThreshold()
    {
        // Day 2 of the event with no activity points yet.
        Boot(eventDays: 1.5);
        GameBoot.Run("click Canvas/Back/FightUI(Clone)/Activity/SevenDay/SavenDayBtn", "wait 1",
            "click " + Seven + "AwardProcess/Awards/Item1", "wait 0.5"); // 0 of 10 points: only the tooltip
        // The tooltip lists the first chest's reward of 20 diamonds.
        Assert.Equal("20", GameBoot.Text(Seven + "AwardProcess/Awards/Tips/Grid/Content/Item(Clone)/Num"));
        Assert.Equal((0, 3000), (SavedTask(101).status, Pm.Dimond));

        // The waits let the points reach the bar before the award popup is dismissed.
        GameBoot.Run("click " + Seven + "TaskContent/Grid/Content/Item(Clone)/GetBtn", "wait 2",
            "click Canvas/UI/AwardShowUI(Clone)/Bg", "wait 3"); // the points fly to the bar, which then refreshes
        Assert.Equal("10", GameBoot.Text(Seven + "AwardProcess/Exp/Text"));
        // With 10 points only the first chest opens (3000 + 20); the second is refused.
        GameBoot.Run("click " + Seven + "AwardProcess/Awards/Item1", "wait 0.5", "click " + Seven + "AwardProcess/Awards/Item2", "wait 0.5");
        Assert.Equal(3020, Pm.Dimond);
        // Tasks 101 and up back the chests. Opening the first sets 101 to 3, while 102 stays 0.
        Assert.Equal((3, 0), (SavedTask(101).status, SavedTask(102).status));
        Assert.NotNull(GameObject.Find(Seven + "AwardProcess/Awards/Item1/IconClose"));
    }

    [Fact]
    public void PaidGiftBagUnlocksTheLaserHeroAndGrantsItsItems()
    {
        // Feature 4 is added to the unlocked list so the gift bag button is present.
        Boot(features: "1,3,4,1279,1280");
        GameBoot.Run("click Canvas/Back/FightUI(Clone)/GiftBag", "wait 1");
        Assert.Equal("$0.99", GameBoot.Text("Canvas/UI/GiftBagUI(Clone)/content/get/price"));
        // One child of the content is not an item row, so 3 items are listed.
        Assert.Equal(3, GameObject.Find("Canvas/UI/GiftBagUI(Clone)/content/Scroll View/Viewport/Content").transform.childCount - 1);

        // Lets the next SDK payment succeed; UnpaidGiftBagGrantsNothing runs without it.
        XGame.XGameSdk.AllowNextPayment();
        GameBoot.Run("click Canvas/UI/GiftBagUI(Clone)/content/get", "wait 1");
        Assert.True(Pm.IsSoliderUnlock(1002));
        Assert.NotNull(Pm.GetCardData(1002));
        // 2000 + 5000 gold and 3000 + 300 diamonds.
        Assert.Equal((7000, 3300), (Pm.Gold, Pm.Dimond));
        // Reboots from the saved data to show the unlock and the card were persisted.
        GameBoot.Restart();
        Assert.True(Pm.IsSoliderUnlock(1002));
        Assert.NotNull(Pm.GetCardData(1002));
    }

    [Fact]
    public void UnpaidGiftBagGrantsNothing()
    {
        Boot(features: "1,3,4,1279,1280");
        GameBoot.Run("click Canvas/Back/FightUI(Clone)/GiftBag", "wait 1", "click Canvas/UI/GiftBagUI(Clone)/content/get", "wait 1");
        Assert.False(Pm.IsSoliderUnlock(1002));
        Assert.Null(Pm.GetCardData(1002));
        // The starting amounts, unchanged.
        Assert.Equal((2000, 3000), (Pm.Gold, Pm.Dimond));
    }
}
