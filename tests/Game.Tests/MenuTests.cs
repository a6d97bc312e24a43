/*
 * Drives the booted game with GameBoot click and wait scripts, then checks scene objects found by
 * path, PlayerManager state and the saved PlayerPrefs. Most tests call Boot first, which writes a
 * PlayerPrefs.json into the fresh game's folder before it starts, so the game loads a returning
 * player "m1" whose keys are each a base name plus that uid. ClaimPatrol builds on Boot to cause
 * level-ups by claiming a patrol reward, which brings up the level and unlock popups that several
 * tests then step through. Every game object is read through Pm, so each test boots before reading
 * it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Main menu jobs: page switching and top bar, feature unlocks, guides, level-up,
// stamina regeneration, idle-gift timer, and their rules.
public class MenuTests
{
    /// <summary>
    /// Main and Top end in a slash so that child names can be appended directly, while Tip is the
    /// full path of the common tip's text.
    /// </summary>
    const string Main = "Canvas/UI/MainUI(Clone)/", Top = "Canvas/TopUI/", Tip = "Canvas/Tip/CommonTips(Clone)/back(Clone)/content";

    /// <summary>
    /// The property reads PlayerManager.Instance again at each use, so this class never holds a
    /// manager from an earlier boot.
    /// </summary>
    static PlayerManager Pm => PlayerManager.Instance;

    /// <summary>Boots a returning player "m1" whose save holds these strings and ints (the first-fight guide seen).</summary>
    static void Boot(Dictionary<string, string> s, Dictionary<string, int> ints = null)
    {
        // Every other key in the save carries this uid as a suffix, as in "UnlockFeaturem1" or
        // "Levelm1".
        s["player_uid"] = "m1";
        // A caller's own guide list wins, and otherwise only guide 101 counts as seen.
        if (!s.ContainsKey("GuildListm1")) s["GuildListm1"] = "[101]";
        // The file holds two sections, "strings" and "ints", and a null ints argument becomes an
        // empty section rather than a missing one.
        var prefs = new Dictionary<string, object> { ["strings"] = s, ["ints"] = ints ?? new Dictionary<string, int>() };
        // The seed callback gets the game's data folder and writes the save there before the game
        // reads it.
        GameBoot.Fresh(seed: d => File.WriteAllText(Path.Combine(d, "PlayerPrefs.json"), JsonMapper.ToJson(prefs)));
    }

    /// <summary>A player of the given level (save already started) whose patrol has run for 29 blocks (290 exp), then claims it.</summary>
    static void ClaimPatrol(int level)
    {
        // The patrol start time is set 17430 seconds in the past, which the summary counts as 29
        // blocks, and 3000 diamonds and 30 stamina give the later reward checks a known base.
        Boot(new Dictionary<string, string> { ["UnlockFeaturem1"] = "[1,3,1279,1280]", ["GuildListm1"] = "[101,109,112]",
            ["PatrolInfom1"] = "{\"startTime\":" + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 17430) + ",\"tenCount\":0,\"days\":0,\"useQuikCount\":0,\"awardItems\":[]}" },
            new Dictionary<string, int> { ["isnewplayerm1"] = 1, ["Levelm1"] = level, ["Dimondm1"] = 3000, ["Healthm1"] = 30 });
        // Opens the patrol panel from the fight page, claims it, and dismisses the award display,
        // leaving the level-up popup on screen.
        GameBoot.Run("click Canvas/Back/FightUI(Clone)/Activity/Patrol/PatrolBtn", "wait 1",
            "click Canvas/UI/PatrolUI(Clone)/GetAward", "wait 2", "click Canvas/UI/AwardShowUI(Clone)/Bg", "wait 1");
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so this is true only when the object exists and
    /// is active.
    /// </summary>
    static bool Active(string path) => GameObject.Find(path) != null;

    [Fact]
    public void BottomTogglesSwitchPagesAndTopButtonsOpenShopListsAndStaminaTip()
    {
        Boot(new Dictionary<string, string> { ["UnlockFeaturem1"] = "[1,2,3,4,5]", ["GuildListm1"] = "[101,103,109,112]" });
        // Each pair links a bottom toggle name to the page prefab that the toggle opens.
        var pages = new[] { ("card", "ShipUI"), ("bag", "CardUI"), ("setting", "TalentUI"), ("shop", "StoreUI"), ("fight", "FightUI") };
        foreach (var (toggle, page) in pages)
        {
            GameBoot.Run("click " + Main + "contentbottom/" + toggle, "wait 0.5");
            // The newest page is the last child of Canvas/Back, so its name shows which page the
            // toggle opened.
            Assert.Equal(page + "(Clone)", GameObject.Find("Canvas/Back").transform.GetChild(GameObject.Find("Canvas/Back").transform.childCount - 1).name);
            foreach (var (other, otherPage) in pages)
            {
                // Only the tapped toggle may be on, and only its page may be active, so no old
                // page stays open underneath.
                Assert.Equal(other == toggle, GameObject.Find(Main + "contentbottom/" + other).GetComponent<Toggle>().isOn);
                Assert.Equal(other == toggle, Active("Canvas/Back/" + otherPage + "(Clone)"));
            }
            // The relic page shows talent stones in the top bar instead of stamina.
            Assert.Equal(toggle == "setting", Active(Main + "contenttop/talent"));
        }
        // The gold and diamond add buttons open the store scrolled to their own section, which
        // shows as the content's y position.
        GameBoot.Run("click " + Main + "contenttop/Gold/AddButton", "wait 0.5");
        Assert.Equal(1300f, GameObject.Find("Canvas/Back/StoreUI(Clone)/Scroll View/Viewport/Content").transform.localPosition.y);
        GameBoot.Run("click " + Main + "contenttop/Diamonds/AddButton", "wait 0.5");
        Assert.Equal(1600f, GameObject.Find("Canvas/Back/StoreUI(Clone)/Scroll View/Viewport/Content").transform.localPosition.y);
        GameBoot.Run("click " + Main + "contenttop/Strength/AddButton", "wait 0.5");
        // The stamina add button opens a buy tip instead of the store, showing how many buys are
        // left today.
        Assert.Equal("Left today: 3", GameBoot.Text(Top + "CommonBuyTip(Clone)/ItemA/name"));
        // The relic red point follows whether the gold buys the first talent (500).
        Pm.Gold = 100;
        Assert.False(Active(Main + "contentbottom/setting/Label/Redpoint"));
        Pm.Gold = 600;
        Assert.True(Active(Main + "contentbottom/setting/Label/Redpoint"));
    }

    [Fact]
    public void LockedPageRefusesItsToggleAndItsLockTellsTheLevel()
    {
        // No seed means a new player, whose soldier page is still locked.
        GameBoot.Fresh();
        GameBoot.Run("click " + Main + "contentbottom/card", "wait 0.5");
        // The tap is refused, so the fight toggle stays on and no ship page is built.
        Assert.False(GameObject.Find(Main + "contentbottom/card").GetComponent<Toggle>().isOn);
        Assert.True(GameObject.Find(Main + "contentbottom/fight").GetComponent<Toggle>().isOn);
        Assert.False(Active("Canvas/Back/ShipUI(Clone)"));
        // The lock overlay has its own tap, which raises a tip naming the level that opens the
        // page.
        GameBoot.Run("click " + Main + "contentbottom/card/lock", "wait 0.2");
        Assert.Equal("Unlocks at player level 4", GameBoot.Text(Tip));
    }

    [Fact]
    public void PatrolClaimUnlocksAirshipAndSoldiersOneAfterAnother()
    {
        // At level 4, claiming the patrol raises the level, and closing that popup starts the
        // unlock popups.
        ClaimPatrol(4);
        GameBoot.Run("click " + Top + "UpLevelUI(Clone)/Bg", "wait 1");
        Assert.Equal("Airship", GameBoot.Text(Top + "UnlockUI(Clone)/name"));
        // Airship is added to the unlocked list at once while feature 4 waits in the temporary
        // queue for its own popup.
        Assert.Equal("[1,3,1279,1280,2]", PlayerPrefs.GetString("UnlockFeaturem1"));
        Assert.Equal("[4]", PlayerPrefs.GetString("TempUnlockm1"));
        GameBoot.Run("click " + Top + "UnlockUI(Clone)/closebutton", "wait 0.5");
        // Closing the first unlock popup brings up the queued one.
        Assert.Equal("Soldiers", GameBoot.Text(Top + "UnlockUI(Clone)/name"));
        Assert.True(Active(Main + "contentbottom/card/Background"));
        GameBoot.Run("click " + Top + "UnlockUI(Clone)/closebutton", "wait 0.5");
        Assert.False(Active(Top + "UnlockUI(Clone)"));
        // After the last popup the queued feature joins the unlocked list and the queue is saved
        // empty.
        Assert.Equal("[1,3,1279,1280,2,4]", PlayerPrefs.GetString("UnlockFeaturem1"));
        Assert.Equal("[]", PlayerPrefs.GetString("TempUnlockm1"));
        // The soldier toggle loses its lock overlay and can be tapped again.
        Assert.False(Active(Main + "contentbottom/bag/lock"));
        Assert.True(GameObject.Find(Main + "contentbottom/bag").GetComponent<Toggle>().enabled);
    }

    [Fact]
    public void QueuedDuplicateUnlockIsRefusedAndPatrolIconAppearsOnTheFightPage()
    {
        Boot(new Dictionary<string, string> { ["UnlockFeaturem1"] = "[1,3]" });
        // AddLockTemp returns true for a new id and false for one already queued, and the queue is
        // saved only once.
        Assert.True(Pm.AddLockTemp(1279));
        Assert.False(Pm.AddLockTemp(1279));
        Assert.Equal("[1279]", PlayerPrefs.GetString("TempUnlockm1"));
        // Leaving the fight page and coming back is what shows the queued unlock popup.
        GameBoot.Run("click " + Main + "contentbottom/shop", "wait 0.5", "click " + Main + "contentbottom/fight", "wait 0.5");
        Assert.Equal("Patrol", GameBoot.Text(Top + "UnlockUI(Clone)/name"));
        GameBoot.Run("click " + Top + "UnlockUI(Clone)/closebutton", "wait 0.5");
        Assert.False(Active(Top + "UnlockUI(Clone)"));
        Assert.True(Active("Canvas/Back/FightUI(Clone)/Activity/Patrol/PatrolBtn"));
        // Closing the popup moves 1279 from the queue into the unlocked list.
        Assert.Equal("[1,3,1279]", PlayerPrefs.GetString("UnlockFeaturem1"));
        GameBoot.Run("click " + Main + "contentbottom/shop", "wait 0.5", "click " + Main + "contentbottom/fight", "wait 0.5");
        Assert.True(Active("Canvas/Back/FightUI(Clone)/Activity/Patrol/PatrolBtn"));   // the seven-day event is still locked
    }

    [Fact]
    public void GuidesShowTheirTextAndEachTapRunsItsActionThenTheNextFollows()
    {
        // The queue holds feature 2 so that closing its popup starts the airship guide, and the
        // one equipment piece gives that guide an item to equip.
        Boot(new Dictionary<string, string> { ["UnlockFeaturem1"] = "[1,3]", ["TempUnlockm1"] = "[2]",
            ["SaveEquipm1"] = "[{\"uid\":\"e1\",\"id\":3001,\"level\":1,\"quality\":1}]" }, new Dictionary<string, int> { ["isnewplayerm1"] = 1, ["Levelm1"] = 4 });
        GameBoot.Run("click " + Top + "UnlockUI(Clone)/closebutton", "wait 0.5");
        string guide = Top + "GuildUI(Clone)/";
        Assert.Equal("The airship is open. Tap here.", GameBoot.Text(guide + "content/value"));
        // The guide's mask button is placed over the soldier toggle it points at, so tapping it
        // goes through to that toggle.
        Assert.Equal(GameObject.Find(Main + "contentbottom/card").transform.position, GameObject.Find(guide + "maskbutton").transform.position);
        GameBoot.Run("click " + guide + "maskbutton", "wait 1");
        Assert.True(Active("Canvas/Back/ShipUI(Clone)"));
        Assert.Equal("Tap a piece of equipment.", GameBoot.Text(guide + "content/value"));
        GameBoot.Run("click " + guide + "maskbutton", "wait 1");
        Assert.Equal("Tap to equip it.", GameBoot.Text(guide + "content/value"));
        GameBoot.Run("click " + guide + "maskbutton", "wait 1");
        // The guide steps are recorded as seen, and 101 is kept from the save.
        Assert.Equal("[101,109,110,111]", PlayerPrefs.GetString("GuildListm1"));
        // The equip step saves the item's uid into the airship's equipment list.
        Assert.Contains("\"equiplist\":[\"e1\"]", PlayerPrefs.GetString("SaveShipm1"));
        Assert.Equal("Back to the fight!", GameBoot.Text(guide + "content/value"));
    }

    [Fact]
    public void UnknownGuideRunsItsActionAtOnce()
    {
        Boot(new Dictionary<string, string>());
        bool ran = false;
        // Guide 999 has no entry, so the action is invoked during the call and no guide panel is
        // built.
        Pm.ShowGuidInID(999, null, Vector3.zero, Vector3.zero, () => ran = true);
        Assert.True(ran);
        Assert.False(Active(Top + "GuildUI(Clone)"));
    }

    [Fact]
    public void ExpRaisesTheLevelWithItsRewardAndLevelPopupsQueue()
    {
        ClaimPatrol(1);   // 290 exp: level 2 at 100, level 3 at 150 more
        // The 290 exp rise to level 2 at 100 and to level 3 at 150 more, leaving 290 - 100 - 150 =
        // 40.
        Assert.Equal((3, 40), (Pm.Level, Pm.Exp));
        // Each level gives its own diamond reward, 120 and then 130, plus 10 stamina, for 20 in
        // all.
        Assert.Equal((3000 + 120 + 130, 30 + 20), (Pm.Dimond, Pm.Health));
        // Only one level popup exists at a time, and the second waits until the first is closed.
        Assert.Single(GameObject.Find("Canvas/TopUI").GetComponentsInChildren<UpLevelUI_C>());
        Assert.Equal("You reached level 2!", GameBoot.Text(Top + "UpLevelUI(Clone)/node/LevelContent"));
        GameBoot.Run("click " + Top + "UpLevelUI(Clone)/Bg", "wait 1");
        Assert.Equal("You reached level 3!", GameBoot.Text(Top + "UpLevelUI(Clone)/node/LevelContent"));
        GameBoot.Run("click " + Top + "UpLevelUI(Clone)/Bg", "wait 1");
        Assert.Equal("Soldiers", GameBoot.Text(Top + "UnlockUI(Clone)/name"));   // level 3 opens the soldier page after the popups
        Assert.Equal("3", GameBoot.Text(Main + "Lv/num"));
    }

    [Fact]
    public void StaminaRegainedForTheTimeAwayAtTheNextStart()
    {
        // The last stamina time is 910 seconds ago, so at 300 seconds a point 3 points are owed
        // with 10 seconds over.
        Boot(new Dictionary<string, string> { ["EnergyTimeDatam1"] = DateTime.Now.AddSeconds(-910).ToString() },
            new Dictionary<string, int> { ["isnewplayerm1"] = 1, ["Levelm1"] = 1, ["Healthm1"] = 20 });
        Assert.Equal(23, Pm.Health);   // 3 points of 300 s; the next one comes 290 s later
        Assert.Equal("23/30", GameBoot.Text(Main + "contenttop/Strength/num"));
        // 290 seconds left shows as 04:50.
        Assert.StartsWith("04:", GameBoot.Text(Main + "contenttop/Strength/tip"));
    }

    [Fact]
    public void StaminaRegainsOnePointWhileRunning()
    {
        // The last point was 296 seconds ago, so the next is due about 4 seconds after boot, and
        // the loop allows up to 20 real seconds for it.
        Boot(new Dictionary<string, string> { ["EnergyTimeDatam1"] = DateTime.Now.AddSeconds(-296).ToString() },
            new Dictionary<string, int> { ["isnewplayerm1"] = 1, ["Levelm1"] = 1, ["Healthm1"] = 20 });
        var clock = Stopwatch.StartNew();
        while (Pm.Health == 20 && clock.Elapsed.TotalSeconds < 20) GameBoot.Run("wait 1");
        Assert.Equal(21, Pm.Health);
        Assert.Equal("21/30", GameBoot.Text(Main + "contenttop/Strength/num"));
        // The next point's countdown starts again at 300 seconds, so it reads 05:00 or a few
        // seconds under.
        Assert.Matches("^0(4:5.|5:00)$", GameBoot.Text(Main + "contenttop/Strength/tip"));
        // The regeneration time is moved up to about now when the point is given.
        Assert.True((DateTime.Now - Pm.EnergyTimeData).TotalSeconds < 3);
    }

    [Fact]
    public void IdleGiftCountdownRestartsOnlyWhenTappedAtZero()
    {
        GameBoot.Fresh();
        // transform.Find reaches the gift button under the hidden leftcontent, which
        // GameObject.Find would skip.
        Transform gift = GameObject.Find(Main.TrimEnd('/')).transform.Find("leftcontent/GiftButton");
        Text value = gift.Find("value").GetComponent<Text>();
        // At zero the countdown reads all zeros.
        Assert.Equal("Idle reward\n0:0:0", value.text);
        gift.GetComponent<Button>().onClick.Invoke();   // the button sits in leftcontent, which the menu keeps hidden
        GameBoot.Run("wait 0.1");
        // The tap at zero starts a new countdown.
        Assert.StartsWith("Idle reward\n0:0:5", value.text);
        DateTime started = Pm.HangingTimeData;
        gift.GetComponent<Button>().onClick.Invoke();
        // A tap while the countdown runs leaves the saved start time unchanged.
        Assert.Equal(started, Pm.HangingTimeData);
    }
}
