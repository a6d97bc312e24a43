/*
 * Boots the whole game through GameBoot and checks what a player sees and keeps across starts.
 * Each test begins with GameBoot.Fresh, which clears statics and the save, can seed the data
 * folder, and can point the boot at a local resource or config folder. Restart boots again on the
 * same folder, and Dispose ends the game after every test. UI text is read by scene path.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

// The start as the Player runs it: first boot to the main menu, a second start, the hot-update check and ServerLoad.
public class BootTests : IDisposable
{
    const string Menu = "Canvas/UI/MainUI(Clone)/";

    public void Dispose() => GameBoot.End();

    /// <summary>
    /// Reads the repository's shipped StreamingAssets copy, so tests can build altered server files
    /// from real content.
    /// </summary>
    static string Shipped(string name) => File.ReadAllText(Path.Combine(Host.RepoRoot(), "StreamingAssets", name));

    [Fact]
    public void FirstBootBuildsTheNewPlayerFromGameConfig()
    {
        GameBoot.Fresh();
        var pm = PlayerManager.Instance;
        GameInitInfo cfg = GameInitConfig.Instance.GetValue(1);

        Assert.False(string.IsNullOrEmpty(pm.uidData));
        Assert.Equal(pm.uidData, PlayerPrefs.GetString("player_uid"));
        foreach (Vector3Int item in cfg.init_bag)
        {
            // A bag entry holds the item id in x and the count in z. The ids 1004 to 1007 are read
            // through the player's own currency properties instead of GetItemNum.
            int have = item.x switch { 1004 => pm.Dimond, 1005 => pm.Gold, 1006 => pm.Health, 1007 => pm.TalentStone, _ => pm.GetItemNum(item.x) };
            Assert.Equal(item.z, have);
        }
        Assert.Equal(1, pm.Level);
        Assert.Equal(cfg.init_soldier_list.OrderBy(i => i), pm.GetCardList().Values.OrderBy(i => i));
        Assert.True(pm.GetFlyShipData(cfg.init_flyship).UnLock);
        Assert.Equal("1", GameBoot.Text(Menu + "Lv/num"));
        Assert.Equal(pm.Health + "/" + cfg.max_health, GameBoot.Text(Menu + "contenttop/Strength/num"));
        Assert.Equal("1-" + ChapterConfig.Instance.GetValue(1001).name, GameBoot.Text("Canvas/Back/FightUI(Clone)/title"));
        Assert.Null(GameObject.Find("Canvas/Back/LoadingUI(Clone)"));
    }

    [Fact]
    public void SecondStartKeepsThePlayerAndItsState()
    {
        GameBoot.Fresh();
        string uid = PlayerManager.Instance.uidData;
        int diamonds = PlayerManager.Instance.Dimond;
        PlayerManager.Instance.Gold = 4321;

        GameBoot.Restart();

        Assert.Equal(uid, PlayerManager.Instance.uidData);
        Assert.Equal(4321, PlayerManager.Instance.Gold);
        Assert.Equal(diamonds, PlayerManager.Instance.Dimond); // the starting bag is not given twice
        // The gold set before the restart must reach the menu, where 4321 is shown as 4.32K.
        Assert.Equal("4.32K", GameBoot.Text(Menu + "contenttop/Gold/num"));
    }

    [Fact]
    public void HotUpdateDownloadsOnlyTheChangedBundleAndLoadsThatCopy()
    {
        string server = Path.Combine(Path.GetTempPath(), "res-" + Guid.NewGuid().ToString("N"));
        // Only this bundle's content changes, so only its MD5 differs from the local list;
        // icon.unity3d keeps "b" on both sides.
        byte[] changed = Encoding.UTF8.GetBytes(Shipped("uiprefob.unity3d").Replace("\nLv/icon\n", "\nLv/icon: Text \"v2\"\n"));
        // The hash is written as lowercase hex.
        string md5 = Convert.ToHexString(MD5.HashData(changed)).ToLowerInvariant();
        Directory.CreateDirectory(Path.Combine(server, "res"));
        File.WriteAllBytes(Path.Combine(server, "res", "uiprefob.unity3d"), changed);
        File.WriteAllText(Path.Combine(server, "version.txt"), "1.0.1");
        File.WriteAllText(Path.Combine(server, "filelist.json"),
            "[{\"BundleFile\":\"uiprefob.unity3d\",\"MD5\":\"" + md5 + "\",\"Size\":" + changed.Length + "},{\"BundleFile\":\"icon.unity3d\",\"MD5\":\"b\",\"Size\":9}]");

        // seed runs before the boot and writes the local file list, with "a" for uiprefob.
        GameBoot.Fresh(resUrl: server, seed: data => File.WriteAllText(Path.Combine(data, "filelist.json"),
            "[{\"BundleFile\":\"uiprefob.unity3d\",\"MD5\":\"a\",\"Size\":9},{\"BundleFile\":\"icon.unity3d\",\"MD5\":\"b\",\"Size\":9}]"));

        Assert.Equal(new[] { "uiprefob.unity3d" }, Directory.GetFiles(Path.Combine(GameBoot.DataDir, "res")).Select(Path.GetFileName));
        Assert.Equal("1.0.1", File.ReadAllText(Path.Combine(GameBoot.DataDir, "version.txt")));
        Assert.Equal("v2", GameBoot.Text(Menu + "Lv/icon"));

        // The same version again goes straight on with the copy already downloaded.
        File.Delete(Path.Combine(server, "res", "uiprefob.unity3d"));
        // The server copy has been deleted, so an unchanged version must start from the bundle
        // already in DataDir.
        GameBoot.Restart(resUrl: server);
        Assert.Equal("v2", GameBoot.Text(Menu + "Lv/icon"));

        // A bundle that fails to download does not stop the start, and the old version stays for the next try.
        File.WriteAllText(Path.Combine(server, "version.txt"), "1.0.2");
        // The listed icon bundle does not exist on the server, so its download fails.
        File.WriteAllText(Path.Combine(server, "filelist.json"), "[{\"BundleFile\":\"icon.unity3d\",\"MD5\":\"c\",\"Size\":9}]");
        GameBoot.Restart(resUrl: server);
        Assert.Equal("v2", GameBoot.Text(Menu + "Lv/icon"));
        Assert.Equal("1.0.1", File.ReadAllText(Path.Combine(GameBoot.DataDir, "version.txt")));
    }

    [Fact]
    public void ServerLoadReadsTheTablesFromAFolderUrl()
    {
        string server = Path.Combine(Path.GetTempPath(), "cfg-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(server, "configen"));
        // The shipped configen bundle is text split on "== TextAsset " headers. In each chunk the
        // first line is the table name and the rest is its JSON.
        foreach (string table in Shipped("configen.unity3d").Split("== TextAsset ", StringSplitOptions.RemoveEmptyEntries))
        {
            int nl = table.IndexOf('\n');
            File.WriteAllText(Path.Combine(server, "configen", table[..nl].Trim() + ".json"), table[(nl + 1)..].Replace("Green Fields", "Blue Hills"));
        }

        GameBoot.Fresh(configUrl: server);

        Assert.Equal("1-Blue Hills", GameBoot.Text("Canvas/Back/FightUI(Clone)/title"));
        // Gold must still equal the init_bag count for id 1005, which shows the init table also
        // came from the folder.
        Assert.Equal(GameInitConfig.Instance.GetValue(1).init_bag.First(i => i.x == 1005).z, PlayerManager.Instance.Gold);
    }
}
