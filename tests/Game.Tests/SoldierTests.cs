/*
 * Plays the soldier page through the booted game: taking soldiers off and putting them into the
 * four-slot line-up, the card detail panel, and card upgrades. Boot writes a save for uid "p1"
 * with the soldier page unlocked, builds the card list from "id:level:exp" strings, optionally
 * sets which soldiers may be deployed, and opens the page. Click taps a path under the card page
 * and waits a second, and Saved reads a save key for that uid, so tests can check the line-up
 * through PlayerManager and through the saved JSON.
 */
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

// Soldier jobs through the booted game: line-up, card details, card upgrade.
public class SoldierTests
{
    /// <summary>
    /// Card is the scroll content under the card page, and Info is the card detail panel.
    /// </summary>
    const string Card = "MyCard/Viewport/Content/", Info = "Canvas/UI/CardInfoUI(Clone)/";

    /// <summary>Boots a save of a player after the first win (soldier page unlocked, guide 101 seen) with the given cards,
    /// each "id:level:exp"; unlocked lists the deployable soldiers (null keeps the game's default), and opens the soldier page.</summary>
    static void Boot(string cards = "1001:1:0,1003:1:0,1004:1:0,1005:1:0", string unlocked = null)
    {
        // Each "1001:1:0" entry becomes one saved card with level 1, exp 0, one copy and state 0.
        var s = new JsonData { ["player_uid"] = "p1", ["UnlockFeaturep1"] = "[1,3,4]", ["GuildListp1"] = "[101]",
            ["cardp1"] = "[" + string.Join(",", cards.Split(',').Select(c => c.Split(':')).Select(c =>
                $"{{\"cardid\":{c[0]},\"cardlv\":{c[1]},\"cardnum\":1,\"cardexp\":{c[2]},\"cardstate\":0}}")) + "]" };
        // Without this key the game's own default decides which soldiers can be deployed.
        if (unlocked != null) s["UnlockSoliderp1"] = unlocked;
        var prefs = new JsonData { ["strings"] = s };
        GameBoot.Fresh(seed: dir => File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), prefs.ToJson()));
        // The bottom bag toggle opens the soldier page.
        GameBoot.Run("click Canvas/UI/MainUI(Clone)/contentbottom/bag", "wait 1");
    }

    /// <summary>
    /// Each tap waits a second so that the panels it opens are built before the next step.
    /// </summary>
    static void Click(string path) => GameBoot.Run("click Canvas/Back/CardUI(Clone)/" + path, "wait 1");

    static string Saved(string key) => PlayerPrefs.GetString(key + "p1");

    /// <summary>
    /// With1002 adds soldier 1002 to the default four, and AllUnlocked lets all five be deployed.
    /// </summary>
    const string With1002 = "1001:1:0,1002:1:0,1003:1:0,1004:1:0,1005:1:0", AllUnlocked = "[1001,1002,1003,1004,1005]";

    [Fact]
    public void LineupRemoveThenDeployFillsTheFreeSlotAndSaves()
    {
        Boot(With1002, AllUnlocked);
        Click(Card + "backA/Content/Item(Clone)");   // slot 0: 1001
        Click("SelectItem/content/removebutton");
        // Removing the soldier leaves slot 0 empty, read as 0, and its id leaves the saved
        // line-up.
        Assert.Equal(0, PlayerManager.Instance.GetPosCard(0));
        Assert.DoesNotContain("1001", Saved("fightcard"));
        Click(Card + "backB/Content/Item(Clone)");   // owned list, highest quality first: 1002
        Click("SelectItem/content/fightbutton");
        Assert.Equal(1002, PlayerManager.Instance.GetPosCard(0));
        // The line-up is saved as slot and soldier pairs, x being the slot and y the soldier.
        Assert.Contains("{\"x\":0,\"y\":1002}", Saved("fightcard"));
    }

    [Fact]
    public void DeployWithFullLineupSwapsWithTheTappedSlot()
    {
        Boot(With1002, AllUnlocked);
        Click(Card + "backB/Content/Item(Clone)");
        Click("SelectItem/content/fightbutton");
        // With all four slots taken, deploying opens a swap view instead of placing the soldier.
        Assert.NotNull(GameObject.Find("Canvas/Back/CardUI(Clone)/Change"));
        Click(Card + "backA/Content/Item(Clone)");
        // Tapping the first slot puts 1002 there in place of 1001, and the others keep their
        // places.
        Assert.Equal(new[] { 1002, 1003, 1004, 1005 }, Enumerable.Range(0, 4).Select(PlayerManager.Instance.GetPosCard));
        Assert.Contains("{\"x\":0,\"y\":1002}", Saved("fightcard"));
    }

    [Fact]
    public void LockedSoldierOpensTheGiftBagInsteadOfDeploying()
    {
        // With no unlocked list given, 1002 cannot be deployed by default.
        Boot(With1002);
        Click(Card + "backB/Content/Item(Clone)");
        Click("SelectItem/content/fightbutton");
        Assert.NotNull(GameObject.Find("Canvas/UI/GiftBagUI(Clone)"));
        // -1 means the soldier holds no slot.
        Assert.Equal(-1, PlayerManager.Instance.isCardHavePos(1002));
    }

    [Fact]
    public void CardInfoShowsStatsSkillLocksAndVideoAndLocksAnUnownedSoldier()
    {
        Boot();
        Click(Card + "backA/Content/Item(Clone)");
        Click("SelectItem/content/detailbutton");
        // The panel shows the first slot's soldier: name, level, attack, quality, and exp against
        // what the next level needs.
        Assert.Equal(new[] { "Flame Mage", "Lv.1", "20", "Green", "0/2" },
            new[] { "name", "lv", "atk", "quallity", "Item/exp" }.Select(p => GameBoot.Text(Info + p)));
        Assert.Null(GameObject.Find(Info + "skillcontent/skilltoggleA/lock"));
        Assert.NotNull(GameObject.Find(Info + "skillcontent/skilltoggleB/lock"));   // skill 102 unlocks at level 2
        Assert.NotNull(GameObject.Find(Info + "moviekuang/mask/movie"));
        // ShowUI on a soldier the player lacks shows it locked with no upgrade button.
        CardInfoUI_C.ShowUI(1002);   // what tapping a soldier the player does not own opens
        Assert.Equal("Laser Hero", GameBoot.Text(Info + "name"));
        Assert.NotNull(GameObject.Find(Info + "lock"));
        Assert.Null(GameObject.Find(Info + "upgradbutton"));
        CardInfoUI_C.ShowUI(1001);   // an owned soldier again on the same panel
        // Showing an owned soldier on the same panel brings the upgrade button back.
        Assert.NotNull(GameObject.Find(Info + "upgradbutton"));
    }

    [Fact]
    public void UpgradeSpendsGoldRaisesLevelSavesAndShowsTheGain()
    {
        // The card starts with 30 exp, more than level 1 needs.
        Boot("1001:1:30,1003:1:0,1004:1:0,1005:1:0");
        Click(Card + "backA/Content/Item(Clone)");
        Click("SelectItem/content/upgradebutton");
        GameBoot.Run("click " + Info + "upgradbutton", "wait 1");
        Assert.Equal(1900, PlayerManager.Instance.Gold);   // 2000 - curve 32001 at level 1
        // The upgrade uses 2 of the 30 exp, leaving 28, and saves level 2.
        Assert.Contains("\"cardid\":1001,\"cardlv\":2,\"cardnum\":1,\"cardexp\":28", Saved("card"));
        // The gain panel shows the old attack and the rise.
        Assert.Equal("Attack:20 +5", GameBoot.Text("Canvas/UI/CardUpValueUI(Clone)/atk"));
        Assert.Equal(" ", GameBoot.Text("Canvas/UI/CardUpValueUI(Clone)/skillcontent/s2/value"));   // skill 102 now unlocked
    }

    [Fact]
    public void UpgradeWithoutEnoughGoldIsRefused()
    {
        Boot("1001:1:30,1003:1:0,1004:1:0,1005:1:0");
        // 99 gold is too little for the 100 upgrade cost.
        PlayerManager.Instance.Gold = 99;
        Click(Card + "backA/Content/Item(Clone)");
        Click("SelectItem/content/detailbutton");   // the popup offers upgrade only when it can be paid
        GameBoot.Run("click " + Info + "upgradbutton", "wait 0.3");   // the tip rises and goes after 0.8 s
        // The refusal leaves the level and the gold as they were.
        Assert.Equal(1, PlayerManager.Instance.GetCardData(1001).CardLv);
        Assert.Equal(99, PlayerManager.Instance.Gold);
        Assert.Equal("Not enough gold", GameBoot.Text("Canvas/Tip/CommonTips(Clone)/back(Clone)/content"));
    }
}
