/*
 * Tests config and bundle loading without booting the game, inside a temporary folder for each
 * test. The constructor resets the singletons involved, points the streaming and persistent paths
 * into that folder, and sets Init to ServerLoad without activating it. LoadFromServer writes one
 * table into a folder that acts as the config server and pumps frames until the config reports
 * done. Dispose clears the URL override, the language key and the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Text and growth tables loaded from a config-server folder (ServerLoad), and hot-updated bundles found first.
public class InfrastructureTests : IDisposable
{
    /// <summary>
    /// xUnit builds one instance per test, so each test gets its own folder.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "inf" + Guid.NewGuid().ToString("N"));

    public InfrastructureTests()
    {
        PlayerLoop.Reset();
        foreach (Type t in new[] { typeof(BundleManager), typeof(TextConfig), typeof(UpgradeConfig), typeof(ServerConfig) })
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (f.FieldType == t) f.SetValue(null, null);
        Application.streamingAssetsPath = Path.Combine(dir, "streaming");
        Application.persistentDataPath = Path.Combine(dir, "data");
        Directory.CreateDirectory(Application.streamingAssetsPath);
        var init = new GameObject("Init");
        // With ServerLoad set, the tests expect LoadConfig to read tables from ServerConfig's URL.
        init.AddComponent<Init>().ConfigLoadPath = ConfigLoadPath.ServerLoad;
        init.SetActive(false); // never starts the game
        PlayerPrefs.SetString("saveLanguage", "1"); // configen
    }

    public void Dispose()
    {
        ServerConfig.ConfigUrlOverride = null;
        PlayerPrefs.DeleteKey("saveLanguage");
        Directory.Delete(dir, true);
    }

    void LoadFromServer(IConfigLoad config, string name, string json)
    {
        // Tables go under configen/, the folder used for language 1, named by lower-case table
        // name.
        FileHelper.WriteFileToString(Path.Combine(dir, "server", "configen", name + ".json"), json);
        ServerConfig.ConfigUrlOverride = Path.Combine(dir, "server");
        bool done = false;
        config.LoadConfig(() => done = true);
        // Up to 600 frames are pumped, because the load may finish on a later frame. The test
        // asserts done instead of assuming it.
        for (int i = 0; i < 600 && !done; i++) PlayerLoop.Frame();
        Assert.True(done);
    }

    [Fact]
    public void TextConfigFormatsArgsAndAnswersEmptyForUnknownKeys()
    {
        // Before any load, a lookup answers "" instead of failing.
        Assert.Equal("", TextConfig.Instance.GetText("text_1001")); // before loading
        LoadFromServer(TextConfig.Instance, "textconfig",
            "[{\"id\":\"text_1001\",\"text\":\"OK\"},{\"id\":\"text_1290\",\"text\":\"Ends in {0}\"},{\"id\":\"term_1\",\"text\":\"+{0}% for {1}\"}]");

        Assert.Equal("OK", TextConfig.Instance.GetText("text_1001"));
        Assert.Equal("Ends in 2d", TextConfig.Instance.GetText("text_1290", "2d"));
        Assert.Equal("", TextConfig.Instance.GetText("text_9999"));
        // An unknown key still answers "" when format arguments are given.
        Assert.Equal("", TextConfig.Instance.GetText("text_9999", 1));
        var term = new TermInfo { desc = "term_1", extraData = new List<int> { 10, 3 } };
        // GetDesc looks up desc as a text key and formats it with extraData, so {0} becomes 10 and
        // {1} becomes 3.
        Assert.Equal("+10% for 3", term.GetDesc());
    }

    [Fact]
    public void UpgradeConfigGivesTheCurveValueAtALevel()
    {
        LoadFromServer(UpgradeConfig.Instance, "upgradeconfig", "[{\"id\":40002,\"value\":[100,150,230]},{\"id\":40001,\"value\":[500]}]");

        Assert.Equal(100, UpgradeConfig.Instance.GetLevelValue(40002, 1));
        Assert.Equal(150, UpgradeConfig.Instance.GetLevelValue(40002, 2));
        // Level 1 reads the first entry; level 9 is past all three entries and gets 230.
        Assert.Equal(230, UpgradeConfig.Instance.GetLevelValue(40002, 9)); // past the end keeps the last value
        Assert.Equal(500, UpgradeConfig.Instance.GetLevelValue(40001, 3));
        Assert.Equal(0, UpgradeConfig.Instance.GetLevelValue(12345, 1));
    }

    [Fact]
    public void HotUpdatedBundleShadowsTheShippedOne()
    {
        // Init(null) reads a manifest file named StreamingAssets from the streaming folder.
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "StreamingAssets"), "== AssetBundleManifest AssetBundleManifest\n");
        foreach (string name in new[] { "hot.unity3d", "plain.unity3d" })
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, name), "== TextAsset note\nshipped\n");
        // Only hot.unity3d has a copy in the hotfix folder, so plain.unity3d must still come from
        // streaming assets.
        FileHelper.WriteFileToString(Path.Combine(PathHelper.AppHotfixResPath, "hot.unity3d"), "== TextAsset note\nupdated\n");
        BundleManager.Instance.Init(null);

        BundleManager.Instance.LoadAssets("hot.unity3d");
        BundleManager.Instance.LoadAssets("plain.unity3d");

        Assert.Equal("updated", ((TextAsset)BundleManager.Instance.GetAsset("hot.unity3d", "note")).text.Trim());
        Assert.Equal("shipped", ((TextAsset)BundleManager.Instance.GetAsset("plain.unity3d", "note")).text.Trim());
        // AssetsBundleHelper.LoadBundle must see the updated copy as well.
        Assert.Equal("updated", ((TextAsset)AssetsBundleHelper.LoadBundle("hot.unity3d")["note"]).text.Trim());
    }
}
