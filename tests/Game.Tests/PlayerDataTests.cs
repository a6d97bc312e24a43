/*
 * Runs PlayerManager's card upgrade and chapter chest logic without booting the game, against
 * small config tables that are loaded through each config's own LoadConfig. The constructor clears
 * the static singleton fields of the managers and configs, points Unity's data paths at a new
 * temporary folder, writes the tables as bundle text files, and loads them in order: bundle
 * manager, then bundles, then each config. A new player uid per run keeps saves from earlier tests
 * out. The chest test also rebuilds PlayerManager from the save to check that a claim persists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;
using UnityEngine;
using Xunit;

// Card upgrade and chapter chests through PlayerManager, on small tables loaded by the configs' own LoadConfig.
public class PlayerDataTests
{
    /// <summary>
    /// By the tests' numbers, a level 1 card pays 100 gold from row 30003 and needs the 2 exp of
    /// row 30002's second entry, and at level 2 attacks for 15 from row 30001; chapter 1001's
    /// chests sit at waves 1 and 3 and each grants soldier 1002.
    /// </summary>
    const string Tables =
        "== TextAsset soldierconfig\n" +
        "[{\"id\":1001,\"name\":\"a\",\"attack_id\":30001,\"expid\":30002,\"expmoney\":30003,\"quality\":1}," +
        "{\"id\":1002,\"name\":\"b\",\"attack_id\":30001,\"expid\":30002,\"expmoney\":30003,\"quality\":2}]\n" +
        "== TextAsset upgradeconfig\n" +
        "[{\"id\":30001,\"value\":[10,15,20]},{\"id\":30002,\"value\":[0,2,3]},{\"id\":30003,\"value\":[100,200,300]}]\n" +
        "== TextAsset chapterconfig\n" +
        "[{\"id\":1001,\"chapterid\":1,\"waves\":3,\"nextid\":1002,\"name\":\"c1\"},{\"id\":1002,\"chapterid\":2,\"beforeid\":1001,\"name\":\"c2\"}]\n" +
        "== TextAsset chapterrewardconfig\n" +
        "[{\"id\":1001,\"level\":1,\"rewarddic\":[{\"x\":1002,\"y\":10,\"z\":1}]},{\"id\":1001,\"level\":3,\"rewarddic\":[{\"x\":1002,\"y\":10,\"z\":1}]}]\n";

    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own freshly set up
    /// manager.
    /// </summary>
    readonly PlayerManager pm;

    public PlayerDataTests()
    {
        // Clearing every static field whose type is the class itself drops the singleton so that
        // Instance builds a new one.
        foreach (Type t in new[] { typeof(BundleManager), typeof(PlayerManager), typeof(EventManager), typeof(SoldierConfig), typeof(UpgradeConfig),
                     typeof(ChapterConfig), typeof(ChapterRewardConfig) })
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                if (f.FieldType == t) f.SetValue(null, null);
        // A uniquely named folder keeps the tables and saves of different runs apart.
        string dir = Path.Combine(Path.GetTempPath(), "pdt" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.streamingAssetsPath = dir;
        Application.persistentDataPath = dir;
        // CSVLoad picks the folder by language; every folder gets the same tables.
        string[] folders = { "configen", "configcn", "configcnt", "configpt", "configes" };
        // The same tables go into every language folder, so the language chosen at load does not
        // change the data.
        foreach (string f in folders) File.WriteAllText(Path.Combine(dir, f + ".unity3d"), Tables);
        File.WriteAllText(Path.Combine(dir, "StreamingAssets"), "== AssetBundleManifest AssetBundleManifest\n");
        var init = new GameObject("Init");
        init.AddComponent<Init>(); // Awake sets Init.Instance (LocalLoad); kept inactive so it never starts the game
        init.SetActive(false);
        UnityTypeBindings.Register();
        // Configs read their tables from loaded bundles, so the bundle manager is set up and every
        // bundle is loaded before any LoadConfig.
        BundleManager.Instance.Init(null);
        foreach (string f in folders) BundleManager.Instance.LoadAssets(f + ".unity3d");
        SoldierConfig.Instance.LoadConfig(null);
        UpgradeConfig.Instance.LoadConfig(null);
        ChapterConfig.Instance.LoadConfig(null);
        ChapterRewardConfig.Instance.LoadConfig(null);

        pm = PlayerManager.Instance;
        // A new uid gives save keys that no earlier run has written.
        pm.uidData = "t" + Guid.NewGuid().ToString("N");
        pm.InitManager();
        pm.UpdateChapterData();
    }

    [Fact]
    public void CardUpgradeSpendsGoldRaisesLevelAndSaves()
    {
        pm.AddCard(1001, 3); // new card, then 2 exp from the two copies: level 1 needs curve(2) = 2
        pm.Gold = 150;
        bool ok = false;
        // The callback reports whether the upgrade went through.
        pm.UpgradeCard(1001, suc => ok = suc);

        Assert.True(ok);
        CardData card = pm.GetCardData(1001);
        Assert.Equal(2, card.CardLv);
        Assert.Equal(0, card.CardEXP);
        // The level 1 upgrade costs 100 of the 150 gold.
        Assert.Equal(50, pm.Gold);
        Assert.Equal(15, card.GetFullAtk());
        // The card list is saved as JSON under "card" plus the uid.
        var saved = JsonMapper.ToObject<List<CardSaveData>>(PlayerPrefs.GetString("card" + pm.uidData));
        Assert.Equal(2, saved.Find(c => c.cardid == 1001).cardlv);
    }

    [Fact]
    public void CardUpgradeRefusedWithoutGold()
    {
        pm.AddCard(1001, 3);
        // 99 is one short of the 100 cost, so nothing changes, and the 2 exp stay on the card.
        pm.Gold = 99;
        bool? ok = null;
        pm.UpgradeCard(1001, suc => ok = suc);

        Assert.False(ok);
        Assert.Equal(1, pm.GetCardData(1001).CardLv);
        Assert.Equal(2, pm.GetCardData(1001).CardEXP);
        Assert.Equal(99, pm.Gold);
    }

    [Fact]
    public void ChapterChestClaimedOnceAndOnlyWhenReached()
    {
        pm.ChangeChapterWaves(1001, 2); // a battle of chapter 1001 ended in wave 2
        bool ok = false;
        // Wave 1 is within the 2 waves reached, so the first chest can be claimed.
        pm.GetReward((suc, info) => ok = suc, 1001, 1);
        Assert.True(ok);
        Assert.NotNull(pm.GetCardData(1002)); // the chest's soldier was granted

        pm.GetReward((suc, info) => ok = suc, 1001, 1);
        Assert.False(ok); // already claimed
        pm.GetReward((suc, info) => ok = suc, 1001, 3);
        Assert.False(ok); // wave 3 not reached yet

        // The claim survives a reload from the save.
        typeof(PlayerManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // With the field cleared, Instance builds a new manager that knows only what it loads from
        // the save.
        PlayerManager reloaded = PlayerManager.Instance;
        reloaded.uidData = pm.uidData;
        reloaded.InitManager();
        reloaded.UpdateChapterData();
        Assert.True(reloaded.isGetReward(1001, 1));
        Assert.False(reloaded.isCanGetReward(1001, 1));
        // The furthest wave reached is saved along with the claim.
        Assert.Equal(2, reloaded.GetChapterData(1001).MaxIndex);
    }
}
