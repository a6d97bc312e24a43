/*
 * Loads every config table from the shipped configen bundle and checks that rows referenced across
 * tables exist. The constructor resets each config singleton and BundleManager, finds the
 * repository root, points Unity's paths at it and at a temporary folder, and loads the bundle
 * once. Each test then calls LoadConfig itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using Xunit;

// The shipped tables of StreamingAssets/configen, loaded by the configs' own LoadConfig, and their cross-references.
public class DataTests
{
    /// <summary>
    /// Holds every class in the game assembly that implements IConfigLoad; the test below expects
    /// 22 of them.
    /// </summary>
    static readonly Type[] Configs = typeof(IConfigLoad).Assembly.GetTypes()
        .Where(t => typeof(IConfigLoad).IsAssignableFrom(t) && t.IsClass).ToArray();

    public DataTests()
    {
        foreach (Type t in Configs.Append(typeof(BundleManager)))
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                if (f.FieldType == t) f.SetValue(null, null);
        // Starts at the test binaries and walks up parent folders until one holds Game.slnx.
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Game.slnx"))) dir = Path.GetDirectoryName(dir);
        Application.streamingAssetsPath = Path.Combine(dir, "StreamingAssets");
        // A new persistent folder each run keeps files saved by earlier runs out of the load.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "dt" + Guid.NewGuid().ToString("N"));
        var init = new GameObject("Init");
        init.AddComponent<Init>(); // Awake sets Init.Instance (LocalLoad); kept inactive so it never starts the game
        init.SetActive(false);
        PlayerPrefs.SetString("saveLanguage", "1"); // English: configen
        UnityTypeBindings.Register();
        BundleManager.Instance.Init(null);
        BundleManager.Instance.LoadAssets("configen.unity3d");
    }

    [Fact]
    public void EveryTableLoadsAndRefersToRowsThatExist()
    {
        int loaded = 0;
        foreach (Type t in Configs)
            ((IConfigLoad)t.GetProperty("Instance").GetValue(null)).LoadConfig(() => loaded++);
        Assert.Equal(22, Configs.Length);
        Assert.Equal(22, loaded);

        // chapter -> fight waves -> enemies -> their skills
        var chapters = ChapterConfig.Instance.GetChapterAllList();
        Assert.True(chapters.Count >= 5);
        Assert.NotNull(ChapterConfig.Instance.GetValue(1001));
        foreach (ChapterInfo c in chapters)
        {
            var waves = ChapterFightConfig.Instance.GetCurChapterFightInfo(c.id);
            // A chapter's wave indexes must cover 1 to c.waves with no gap; several rows may share
            // an index.
            Assert.Equal(Enumerable.Range(1, c.waves), waves.Select(w => w.index).Distinct().OrderBy(i => i));
            foreach (ChapterFightInfo w in waves)
                Assert.All(EnemyConfig.Instance.GetItem(w.monsterid).skill_arr, s => Assert.NotNull(SkillConfig.Instance.GetItem(s)));
            Assert.NotEmpty(ChapterRewardConfig.Instance.GetCurChapterReward(c.id));
        }

        // soldier -> skills -> skill buffs -> buffs
        for (int id = 1001; id <= 1005; id++)
        {
            SoldierDataStruct s = SoldierConfig.Instance.GetItem(id);
            Assert.True(UpgradeConfig.Instance.GetLevelValue(s.attack_id, 1) > 0);
            foreach (int skill in s.active_skill.Concat(s.growthSkillIdArr))
                foreach (int sb in SkillConfig.Instance.GetItem(skill).skillbuff_id)
                    Assert.NotNull(BuffConfig.Instance.GetItem(SkillBuffConfig.Instance.GetItem(sb).buff_id));
        }

        // store -> outputs -> items, and a ten-pull gives ten awards
        for (int id = 1; id <= 4; id++)
            foreach (int o in StoreConfig.Instance.GetInfo(id).out_id)
                Assert.All(StoreOutputConfig.Instance.GetInfo(o).out_content, v => Assert.NotNull(ItemConfig.Instance.GetInfo(v.x)));
        // Store 4's outputs are the ten-pull; award entries with itemId 0 are not counted.
        Assert.Equal(10, StoreOutputConfig.Instance.GetAwardItems(StoreConfig.Instance.GetInfo(4).out_id).Count(a => a.itemId != 0));

        GameInitInfo g = GameInitConfig.Instance.GetValue(1);
        Assert.All(g.init_soldier_list, s => Assert.NotNull(SoldierConfig.Instance.GetItem(s)));
        Assert.All(g.init_bag, v => Assert.NotNull(ItemConfig.Instance.GetInfo(v.x)));
        Assert.NotNull(FlyShipConfig.Instance.GetInfo(g.init_flyship));
        Assert.True(UpgradeConfig.Instance.GetLevelValue(40002, 2) > 0);
        Assert.Equal("Fight", TextConfig.Instance.GetText("text_3"));
    }

    [Fact]
    public void TaskConfigFindsEveryTaskById()
    {
        // With a null callback, the table is still expected to load.
        TaskConfig.Instance.LoadConfig(null);
        var tasks = TaskConfig.Instance.GetTaskInfos();
        Assert.True(tasks.Count > 7);
        Assert.All(tasks, t => Assert.Same(t, TaskConfig.Instance.GetInfo(t.id)));
        // No task has id 0, so the lookup gives null.
        Assert.Null(TaskConfig.Instance.GetInfo(0));
    }
}
