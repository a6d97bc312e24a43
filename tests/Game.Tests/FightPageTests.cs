/*
 * Drives the Fight page with the click, drag and wait commands of player input, then reads UI
 * text, player data and saved PlayerPrefs. Each test starts from AfterFirstWin, which seeds the
 * save file with chapter 1001 won once and a chosen selection, then boots fresh. Some tests
 * restart to show that a change survives a new start.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

// The Fight page as the Player drives it: choose a chapter, preview its hero, claim chapter chests, and their rules.
public class FightPageTests
{
    const string Fight = "Canvas/Back/FightUI(Clone)/";
    const string Chapter = "Canvas/UI/ChapterUI(Clone)/";
    /// <summary>
    /// Chest is the start of a quoted click command; a test appends the chest's child number and
    /// "/clickitem\"" to target one chest.
    /// </summary>
    const string Chest = "click \"" + Fight + "Scroll View/Viewport/ChapterContent/item(Clone)#";

    static PlayerManager Pm => PlayerManager.Instance;

    /// <summary>A player who has won chapter 1001 once (all three of its chests reachable), selecting chapter 1002.</summary>
    static void AfterFirstWin(int selected = 1002)
    {
        // The save file is written before the boot. It holds current chapter 1002, the selection,
        // a uid, a GuildList1 entry, and a chapter1 record for 1001 with maxindex 3, one fight and
        // no claimed rewards.
        GameBoot.Fresh(seed: d => File.WriteAllText(Path.Combine(d, "PlayerPrefs.json"),
            "{\"ints\":{\"curChapterID1\":1002,\"curSelectChapterID1\":" + selected + "},\"strings\":{\"player_uid\":\"1\",\"GuildList1\":\"[101,102,121]\"," +
            "\"chapter1\":\"[{\\\"chapterid\\\":1001,\\\"maxindex\\\":3,\\\"fightcount\\\":1,\\\"rewardDic\\\":[],\\\"chapterstate\\\":2}]\"}}"));
    }

    [Fact]
    public void ChoosingAChapterSavesItAndUpdatesTheFightPage()
    {
        AfterFirstWin();
        Assert.Equal(("2-Dry Canyon", "x6"), (GameBoot.Text(Fight + "title"), GameBoot.Text(Fight + "fightbutton/content/value")));

        // A drag from x 300 to x 800 moves right, which should show the previous chapter.
        GameBoot.Run("click " + Fight + "mianicon", "wait 1", "drag 300 960 800 960", "wait 2"); // drag right: the previous chapter
        Assert.Equal("1-Green Fields", GameBoot.Text(Chapter + "title"));
        GameBoot.Run("click " + Chapter + "contentdes/Choose", "wait 1");

        Assert.Equal(1001, Pm.curSelectChapterID);
        Assert.Equal(1001, PlayerPrefs.GetInt("curSelectChapterID1"));
        Assert.Equal(("1-Green Fields", "x5"), (GameBoot.Text(Fight + "title"), GameBoot.Text(Fight + "fightbutton/content/value")));
        // The chapter icon on the Fight page follows the chosen chapter.
        Assert.Equal("chapter1_unlock", GameObject.Find(Fight + "mianicon").GetComponent<Image>().sprite.name);
        Assert.Null(GameObject.Find(Chapter));
    }

    [Fact]
    public void LockedChapterCannotBeChosen()
    {
        AfterFirstWin();
        GameBoot.Run("click " + Fight + "mianicon", "wait 1", "drag 800 960 300 960", "wait 2"); // drag left: chapter 1003, after the unpassed 1002

        Assert.Equal("3-Frozen Lake", GameBoot.Text(Chapter + "title"));
        Assert.Equal("Clear Dry Canyon first", GameBoot.Text(Chapter + "contentdes/LockTip"));
        GameBoot.Run("click " + Chapter + "contentdes/Choose", "wait 1");
        // The chapter page stays open and the selection stays 1002, so Choose does nothing on a
        // locked chapter.
        Assert.NotNull(GameObject.Find(Chapter + "title"));
        Assert.Equal(1002, Pm.curSelectChapterID);
    }

    [Theory]
    [InlineData(1002, "Inferno Sage", "Already owned: turned into experience", "You already own Inferno Sage")]
    [InlineData(1001, "Laser Hero", "Reward for clearing chapter 1", null)]
    public void HeroPreviewShowsTheChapterHero(int chapter, string name, string tip, string owned)
    {
        AfterFirstWin(chapter);
        // Owning card 1006 before the click makes the preview take the already-owned path.
        if (owned != null) Pm.AddCard(1006, 1, 1); // the hero of chapter 1002, as its chest 2-3 grants it
        string lineup = PlayerPrefs.GetString("fightcard1");
        GameBoot.Run("click " + Fight + "Item");

        // With no owned hero no tip exists, so Text returns null, which matches owned being null.
        Assert.Equal(owned, GameBoot.Text("Canvas/Tip/CommonTips(Clone)/back(Clone)/content"));
        GameBoot.Run("wait 1");
        const string Ui = "Canvas/UI/CardRewardUI(Clone)/";
        SoldierDataStruct hero = SoldierConfig.Instance.GetItem(ChapterConfig.Instance.GetValue(chapter).charactorid);
        Assert.Equal((name, tip, hero.desc), (GameBoot.Text(Ui + "name"), GameBoot.Text(Ui + "named"), GameBoot.Text(Ui + "Des")));
        Assert.Equal(hero.icon, GameObject.Find(Ui + "movie").GetComponent<VideoPlayer>().clip.name);
        // an owned 1006 takes slot 0 and card 1001 leaves the line-up; an unowned hero changes nothing
        Assert.Equal(owned == null ? lineup : lineup.Replace("\"y\":1001}", "\"y\":1006}"), PlayerPrefs.GetString("fightcard1"));
    }

    [Fact]
    public void ReachableChestIsClaimedGrantedAndSaved()
    {
        AfterFirstWin();
        GameBoot.Run(Chest + "3/clickitem\"", "wait 1"); // chest 1-3: 50 diamonds, equipment 3001, two copies of soldier 1001

        // 3050 is a start of 3000 plus the chest's 50 diamonds.
        Assert.Equal(3050, Pm.Dimond);
        Assert.Equal(2, Pm.GetCardData(1001).CardEXP);
        Transform shown = GameObject.Find("Canvas/UI/AwardShowUI(Clone)/Grid/Content").transform;
        // Only Item(Clone) children are counted; their Num texts list the three rewards in order.
        Assert.Equal("50,1,2", string.Join(",", Enumerable.Range(0, shown.childCount).Select(shown.GetChild).Where(t => t.name == "Item(Clone)").Select(t => t.Find("Num").GetComponent<Text>().text)));
        GameBoot.Restart();
        Assert.True(Pm.isGetReward(1001, 3));
        Assert.Equal((3050, 2), (Pm.Dimond, Pm.GetCardData(1001).CardEXP));
        Assert.Contains("\"id\":3001", PlayerPrefs.GetString("SaveEquip1"));
        Transform row = GameObject.Find(Fight + "Scroll View/Viewport/ChapterContent").transform;
        // After the restart, the claimed chest 1-3 is gone from the first three labels, which now
        // read 1-1, 1-2, 2-1.
        Assert.Equal("1-1,1-2,2-1", string.Join(",", Enumerable.Range(1, 3).Select(i => row.GetChild(i).Find("Label").GetComponent<Text>().text)));
    }

    [Fact]
    public void UnreachableChestOnlyShowsItsRewards()
    {
        AfterFirstWin();
        GameBoot.Run(Chest + "4/clickitem\"", "wait 0.5"); // chest 2-1: chapter 1002 not fought yet

        Assert.Equal("400", GameBoot.Text(Fight + "Reward/Scroll View/Viewport/Content/Item(Clone)/num"));
        // Gold stays at its starting 2000, and chest 2-1 is not marked as claimed.
        Assert.Equal((2000, false), (Pm.Gold, Pm.isGetReward(1002, 1)));
    }

    [Fact]
    public void ChestClaimsOnce()
    {
        AfterFirstWin();
        // Both taps run before the wait, so the second lands while the first claim is still open.
        GameBoot.Run(Chest + "1/clickitem\"", Chest + "1/clickitem\"", "wait 0.5"); // second tap before the chest closes

        // 2200 means gold rose from 2000 once, not twice.
        Assert.Equal(2200, Pm.Gold);
        Assert.NotNull(GameObject.Find(Fight + "Reward"));
        Assert.False(Pm.GetChapterData(1001).GetChapterReward(1));
        // The claim must appear in the saved chapter1 string.
        Assert.Contains("\"rewardDic\":[1,1]", PlayerPrefs.GetString("chapter1"));
    }
}
