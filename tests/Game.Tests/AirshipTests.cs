/*
 * Checks airship equipment through the booted game: fitting parts on ship 100 and the resulting
 * stats, upgrading and decomposing pieces, synthesis, and ship upgrades and switching. Boot builds
 * a save for uid a1 from compact piece strings and ship records, seeds it through GameBoot.Fresh
 * and opens the airship page. Tap finds a piece's tile by uid and clicks it through a "#" index.
 * Assertions read PlayerManager.Instance, UI text by path and the saved JSON strings. Those
 * strings are matched with their fields in uid, id, level, quality and id, level, unlock,
 * equiplist order.
 */
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

// Airship jobs through the booted game: fit parts, upgrade, decompose, synthesis, ships, and their rules.
public class AirshipTests
{
    const string Ship = "Canvas/Back/ShipUI(Clone)/", Detail = "Canvas/UI/ShipDetailUI(Clone)/", Synth = "Canvas/UI/SynthesisUI(Clone)/",
        Info = "Canvas/UI/ShipInfoUI(Clone)/", Tip = "Canvas/Tip/CommonTips(Clone)/back(Clone)/content";
    /// <summary>
    /// Owned is the airship page's piece grid and Pool the synthesis window's piece list, both used
    /// with Tap.
    /// </summary>
    const string Owned = Ship + "Scroll View/Viewport/Grid/Content", Pool = Synth + "Scroll View/Viewport/Content";
    // e1-e3 Iron Main Gun (part 4), e4-e6 Iron Cabin (part 1); "uid:equipid:level:quality"
    const string Pieces = "e1:3004:1:1,e2:3004:2:1,e3:3004:1:1,e4:3001:1:1,e5:3001:1:1,e6:3001:1:1";

    static PlayerManager Pm => PlayerManager.Instance;

    /// <summary>Boots a save with the airship page unlocked and its guides seen, owning the given pieces (fitted: uids on
    /// ship 100 at shipLevel; ship 101 owned too, 102/103 locked), and opens the airship page.</summary>
    static void Boot(string pieces = Pieces, string fitted = "", int shipLevel = 1)
    {
        // Braces are doubled inside the interpolated string to emit literal JSON braces.
        string ship(int id, int lv, bool on, string eq) => $"{{\"id\":{id},\"level\":{lv},\"unlock\":{(on ? "true" : "false")},\"equiplist\":[{eq}]}}";
        // Each piece such as "e1:3004:1:1" becomes {"uid":"e1","id":3004,"level":1,"quality":1}.
        var s = new JsonData { ["player_uid"] = "a1", ["UnlockFeaturea1"] = "[1,2,3]", ["GuildLista1"] = "[101,110,111,118]",
            ["SaveEquipa1"] = "[" + string.Join(",", pieces.Split(',').Select(p => p.Split(':')).Select(p =>
                $"{{\"uid\":\"{p[0]}\",\"id\":{p[1]},\"level\":{p[2]},\"quality\":{p[3]}}}")) + "]",
            ["SaveShipa1"] = "[" + ship(100, shipLevel, true, string.Join(",", fitted.Split(',', System.StringSplitOptions.RemoveEmptyEntries)
                .Select(u => "\"" + u + "\""))) + "," + ship(101, 1, true, "") + "," + ship(102, 1, false, "") + "," + ship(103, 1, false, "") + "]" };
        var prefs = new JsonData { ["strings"] = s };
        GameBoot.Fresh(seed: dir => File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), prefs.ToJson()));
        // Opens the airship page, so every test starts there.
        Click("Canvas/UI/MainUI(Clone)/contentbottom/card");
    }

    /// <summary>
    /// The path is quoted because some contain spaces, such as "Scroll View".
    /// </summary>
    static void Click(string path, float wait = 1) => GameBoot.Run("click \"" + path + "\"", "wait " + wait);

    /// <summary>Taps the tile of a piece in the owned list or the synthesis pool.</summary>
    static void Tap(string list, string uid)
    {
        // Keeps only active children named item(Clone), which are the piece tiles.
        var tiles = Enumerable.Range(0, GameObject.Find(list).transform.childCount).Select(GameObject.Find(list).transform.GetChild)
            .Where(t => t.gameObject.activeSelf && t.name == "item(Clone)").ToList();
        // Owned tiles carry ShipItem.equipid and pool tiles ShipSynthesisItem.curid.
        int n = tiles.FindIndex(t => (t.GetComponent<ShipItem>()?.equipid ?? t.GetComponent<ShipSynthesisItem>().curid) == uid);
        Assert.True(n >= 0, uid);
        // n counts from 0, so the "#" index used here is n + 1.
        Click(list + "/item(Clone)#" + (n + 1));
    }

    /// <summary>
    /// Uid of the piece in that slot of ship 100, or "" when the slot is empty.
    /// </summary>
    static string Part(EquipPart p) => Pm.GetFlyShipData(100).GetPartEquip(p);
    static string Saved(string key) => PlayerPrefs.GetString(key + "a1");
    /// <summary>
    /// Counts item 1020, of which the default save holds 5 (see UpgradeIsRefusedAndNothingIsSpent).
    /// </summary>
    static int Scrolls => Pm.GetEquipUpItemNum(EquipPart.MainArtillery);

    [Fact]
    public void FitReplaceAndRemoveAPartOnTheActiveShip()
    {
        Boot();
        // With no gun: (100 soldiers + 10 ship) x 1.1 = 121.
        Assert.Equal("121", GameBoot.Text(Ship + "Atk/num"));
        Tap(Owned, "e1");
        Assert.Equal("Equip", GameBoot.Text(Detail + "btncontent/UnEquipBtn/value"));
        // The longer wait lets the fitting finish before its results are read.
        Click(Detail + "btncontent/UnEquipBtn", 2);
        Assert.Equal("e1", Part(EquipPart.MainArtillery));
        Assert.Contains("\"equiplist\":[\"e1\"]", Saved("SaveShip"));
        Assert.Equal("185", GameBoot.Text(Ship + "Atk/num"));      // (100 soldiers + 10 ship + 40 gun) * 1.1 + 20

        Tap(Owned, "e2");                                           // Lv.2 gun replaces e1
        Click(Detail + "btncontent/UnEquipBtn", 2);
        Assert.Equal("e2", Part(EquipPart.MainArtillery));
        Assert.Equal("187", GameBoot.Text(Ship + "Atk/num"));

        // Slot 4 holds the main gun (part 4).
        Click(Ship + "EquipItem/4");
        Assert.Equal("Unequip", GameBoot.Text(Detail + "btncontent/UnEquipBtn/value"));
        Click(Detail + "btncontent/UnEquipBtn", 2);
        Assert.Equal("", Part(EquipPart.MainArtillery));
        // Removing the gun saves ship 100 with an empty equiplist.
        Assert.Contains("{\"id\":100,\"level\":1,\"unlock\":true,\"equiplist\":[]}", Saved("SaveShip"));
        Assert.Equal("121", GameBoot.Text(Ship + "Atk/num"));
    }

    [Fact]
    public void AttackAndLifeComeFromShipLevelPartLevelsQualityAndTerms()
    {
        Boot("e1:3004:5:2,e4:3001:1:1", "e1,e4", shipLevel: 3);
        // ship Lv.3: attack 20, life 200, terms +10% life (1), +10% attack (2); wall 1000 + ship life 200; soldiers 100.
        // e1 Lv.5 quality 2: 18 + 20 (term 4) + 2 (term 2 on 20) + 10 * 2 = 60; terms 4 (+20) and 2 (+10%).
        // e4 Lv.1 quality 1: life 100 + 200 (term 3) + 100 * 1 = 400; term 3 (+200).
        Assert.Equal(60, Pm.GetEquipData("e1").GetAtk());
        Assert.Equal(400, Pm.GetEquipData("e4").GetHp());
        Assert.Equal(236, Pm.GetFlyShipData(100).GetAtk());        // (100 + 20 + 60) * 1.2 + 20
        Assert.Equal(2180, Pm.GetFlyShipData(100).GetHp());        // (1200 + 200 + 400) * 1.1 + 200
        // 2180 is shown abbreviated as 2.18K.
        Assert.Equal(("236", "2.18K"), (GameBoot.Text(Ship + "Atk/num"), GameBoot.Text(Ship + "Hp/num")));
    }

    [Fact]
    public void UpgradeOneLevelThenOneKeyToTheMaximumPayingGoldAndScrolls()
    {
        Boot();
        Tap(Owned, "e1");
        // Lv.1 to Lv.2 costs 50 gold and 1 scroll: 2000 to 1950 and 5 to 4.
        Click(Detail + "btncontent/UpGradeBtn", 0.5f);
        Assert.Equal("Upgraded", GameBoot.Text(Tip));
        Assert.Equal((2, 1950, 4), (Pm.GetEquipData("e1").Level, Pm.Gold, Scrolls));
        Click(Detail + "btncontent/OneKeyUpBtn", 0.5f);              // to Lv.5: 100 + 150 + 200 gold, 1 + 1 + 2 scrolls
        Assert.Equal((5, 1500, 0), (Pm.GetEquipData("e1").Level, Pm.Gold, Scrolls));
        Assert.Equal("Lv.5", GameBoot.Text(Detail + "lv"));
        Assert.Contains("{\"uid\":\"e1\",\"id\":3004,\"level\":5,\"quality\":1}", Saved("SaveEquip"));
        // Gold is saved under "gold" plus the uid.
        Assert.Equal(1500, PlayerPrefs.GetInt("gold" + "a1"));
    }

    [Theory]
    [InlineData(1, 10, 0, "UpGradeBtn", "Not enough gold")]
    [InlineData(1, 2000, 5, "UpGradeBtn", "Not enough scrolls")]
    [InlineData(5, 2000, 0, "UpGradeBtn", "Max level reached")]     // quality 1 tops out at Lv.5
    [InlineData(5, 2000, 0, "OneKeyUpBtn", "已达到最大等级")]
    [InlineData(1, 10, 0, "OneKeyUpBtn", "材料不足")]
    public void UpgradeIsRefusedAndNothingIsSpent(int level, int gold, int dropScrolls, string button, string tip)
    {
        Boot($"e1:3004:{level}:1");
        Pm.Gold = gold;
        Pm.ChangeItemNum(1020, -dropScrolls);
        Tap(Owned, "e1");
        Click(Detail + "btncontent/" + button, 0.5f);
        Assert.Equal(tip, GameBoot.Text(Tip));
        // Level, gold and scrolls must all be as they were before the tap.
        Assert.Equal((level, gold, 5 - dropScrolls), (Pm.GetEquipData("e1").Level, Pm.Gold, Scrolls));
    }

    [Fact]
    public void DecomposeResetsToLevelOneAndRefundsTheUpgrade()
    {
        Boot();
        Tap(Owned, "e2");
        // Opens the decompose confirmation for the Lv.2 piece e2.
        Click(Detail + "decomposebtn");
        Transform grid = GameObject.Find("Canvas/TopUI/DecomposingUI(Clone)/Full/Grid").transform;
        Assert.Equal(new[] { "50", "1" }, Enumerable.Range(0, grid.childCount).Select(grid.GetChild)   // Lv.1 cost: 50 gold, 1 scroll
            .Where(t => t.gameObject.activeSelf && t.name == "Item(Clone)").Select(t => t.Find("Num").GetComponent<UnityEngine.UI.Text>().text));
        Click("Canvas/TopUI/DecomposingUI(Clone)/sure");
        // The Lv.1 cost comes back: 2000 + 50 gold and 5 + 1 scrolls.
        Assert.Equal((1, 2050, 6), (Pm.GetEquipData("e2").Level, Pm.Gold, Scrolls));
        Assert.Contains("{\"uid\":\"e2\",\"id\":3004,\"level\":1,\"quality\":1}", Saved("SaveEquip"));
        Assert.Null(GameObject.Find("Canvas/TopUI/DecomposingUI(Clone)"));
    }

    [Fact]
    public void AFittedPieceCannotBeDecomposed()
    {
        Boot(fitted: "e2");
        // Opens e2 from its ship slot, since it is fitted.
        Click(Ship + "EquipItem/4");
        Click(Detail + "decomposebtn", 0.5f);
        Assert.Equal("Unequip it before decomposing", GameBoot.Text(Tip));
        Assert.Null(GameObject.Find("Canvas/TopUI/DecomposingUI(Clone)"));
        Assert.Equal((2, 2000), (Pm.GetEquipData("e2").Level, Pm.Gold));
    }

    [Fact]
    public void SynthesisByHandRaisesTheTargetAndUsesUpTheMaterials()
    {
        Boot();
        Click(Ship + "SynthesisBtn");
        // The first tap picks the target (e1); e2 and e3 are the materials.
        foreach (string uid in new[] { "e1", "e2", "e3" }) Tap(Pool, uid);
        Click(Synth + "SynthBtn", 2);
        Assert.Equal(2, Pm.GetEquipData("e1").Quality);
        // The materials are removed from the owned list.
        Assert.Equal(new[] { "e1", "e4", "e5", "e6" }, Pm.GetEquipList());
        Assert.Contains("{\"uid\":\"e1\",\"id\":3004,\"level\":1,\"quality\":2}", Saved("SaveEquip"));
        Assert.DoesNotContain("e2", Saved("SaveEquip"));
        // The synthesis animation object is present after the merge.
        Assert.NotNull(GameObject.Find(Synth + "HeChengIng/SingleHecheng"));
    }

    [Fact]
    public void AutoSynthesisMergesEveryFullSetFittedPiecesFirst()
    {
        Boot(fitted: "e2");
        Click(Ship + "SynthesisBtn");
        Click(Synth + "SynthBtn", 2);                               // no target chosen: automatic
        Assert.Equal(new[] { "e2", "e4" }, Pm.GetEquipList());      // e2 (fitted) took e1 and e3, e4 took e5 and e6
        Assert.Equal((2, 2), (Pm.GetEquipData("e2").Quality, Pm.GetEquipData("e4").Quality));
        // The fitted piece stays on the ship after absorbing the others.
        Assert.Equal("e2", Part(EquipPart.MainArtillery));
    }

    [Theory]
    [InlineData("", "e3", "合成材料不足")]                           // quality 1 needs two materials
    [InlineData("e1", "e1,e3", "Equipment in use cannot be merged")]
    public void SynthesisIsRefusedAndNothingIsUsed(string fitted, string materials, string tip)
    {
        Boot(fitted: fitted);
        Click(Ship + "SynthesisBtn");
        // e2 is tapped first, so it is the target.
        Tap(Pool, "e2");
        foreach (string uid in materials.Split(',')) Tap(Pool, uid);
        Click(Synth + "SynthBtn", 0.5f);
        Assert.Equal(tip, GameBoot.Text(Tip));
        // All six pieces remain.
        Assert.Equal(6, Pm.GetEquipList().Count);
        Assert.Equal(1, Pm.GetEquipData("e2").Quality);
    }

    [Fact]
    public void UpgradeAShipSetAnotherActiveAndGoToTheShopForALockedOne()
    {
        Boot();
        Click(Ship + "UpgradeBtn");
        // Ship Lv.1 to Lv.2 costs 200 gold: 2000 to 1800. The next level's cost shows as 400.
        Click(Info + "up/btncontent/UpGradeBtn", 0.5f);
        Assert.Equal((2, 1800), (Pm.GetFlyShipData(100).Level, Pm.Gold));
        Assert.Contains("{\"id\":100,\"level\":2,", Saved("SaveShip"));
        Assert.Equal("400", GameBoot.Text(Info + "up/Gold/num"));

        // Moves on to ship 101.
        Click(Info + "rightbtn", 0.5f);
        Assert.Equal("Equip", GameBoot.Text(Info + "up/btncontent/InFightBtn/value"));
        Click(Info + "up/btncontent/InFightBtn");
        // The active ship id is saved under "shipid" without the uid suffix.
        Assert.Equal((101, 101), (Pm.ShipID, PlayerPrefs.GetInt("shipid")));
        Assert.Equal("ship_101", GameObject.Find(Ship + "icon").GetComponent<UnityEngine.UI.Image>().sprite.name);

        Click(Info + "rightbtn", 0.5f);                              // 102 is locked: only Get
        Assert.Null(GameObject.Find(Info + "up"));
        Click(Info + "Get");
        Assert.NotNull(GameObject.Find("Canvas/Back/StoreUI(Clone)"));
        // Without its trailing slash, Info names the window itself, which has closed.
        Assert.Null(GameObject.Find(Info.TrimEnd('/')));
    }

    [Theory]
    [InlineData(1, 100, 3000, "Not enough gold")]
    [InlineData(5, 2000, 5, "Not enough diamonds")]                 // Lv.5 costs 1000 gold and 10 diamonds
    [InlineData(10, 2000, 3000, "Max level reached")]
    public void ShipUpgradeIsRefusedAndNothingIsSpent(int level, int gold, int diamonds, string tip)
    {
        Boot(shipLevel: level);
        Pm.Gold = gold;
        Pm.Dimond = diamonds;
        Click(Ship + "UpgradeBtn");
        Click(Info + "up/btncontent/UpGradeBtn", 0.5f);
        Assert.Equal(tip, GameBoot.Text(Tip));
        // Level, gold and diamonds are all unchanged.
        Assert.Equal((level, gold, diamonds), (Pm.GetFlyShipData(100).Level, Pm.Gold, Pm.Dimond));
    }
}
