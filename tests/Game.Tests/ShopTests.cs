/*
 * Plays the shop page through the booted game: store purchases paid in gold, diamonds or real
 * money, free diamonds for watching ads, soldier and airship lottery chests, and the weighted roll
 * behind the chests. OpenShop boots a new player with uid "1" whose first guide is done, and opens
 * the shop, so by these tests' numbers each test starts at 2000 gold and 3000 diamonds. Tiles
 * reads the names shown in a store row so they can be compared with StoreConfig's list for that
 * row, and each test checks the currencies, the saved PlayerPrefs and the tips or reward screens
 * that result.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

// The shop page as the Player drives it: store goods, free currency by ad, lottery chests, and their rules.
public class ShopTests
{
    /// <summary>
    /// Store is the scroll content that holds every row, and the others are the buy confirm button,
    /// the common tip text and the reward screen.
    /// </summary>
    const string Store = "Canvas/Back/StoreUI(Clone)/Scroll View/Viewport/Content/";
    const string Sure = "Canvas/TopUI/BuyTipUI(Clone)/ButtonContent/sure";
    const string Tip = "Canvas/Tip/CommonTips(Clone)/back(Clone)/content";
    const string Reward = "Canvas/UI/OpenRewardUI(Clone)";

    static PlayerManager Pm => PlayerManager.Instance;

    /// <summary>A new player whose first-fight guide is done, on the shop page.</summary>
    static void OpenShop()
    {
        GameBoot.Fresh(seed: d => File.WriteAllText(Path.Combine(d, "PlayerPrefs.json"),
            "{\"strings\":{\"player_uid\":\"1\",\"GuildList1\":\"[101]\"}}"));
        GameBoot.Run("click Canvas/UI/MainUI(Clone)/contentbottom/shop", "wait 1");
    }

    static string[] Tiles(string list)
    {
        Transform l = GameObject.Find(Store + list).transform;
        // Only active children named Item(Clone) count as tiles, in child order, so other children
        // and hidden tiles are skipped.
        return Enumerable.Range(0, l.childCount).Select(l.GetChild).Where(t => t.gameObject.activeSelf && t.name == "Item(Clone)")
            .Select(t => t.Find("name").GetComponent<UnityEngine.UI.Text>().text).ToArray();
    }

    [Fact]
    public void StoreListsTheGoodsAndBuyingPaysGrantsAndSaves()
    {
        OpenShop();
        // Each row shows the goods of its store type in the config's order.
        Assert.Equal(StoreConfig.Instance.GetTypeOfList(StoreType.gold).Select(s => s.name), Tiles("backC"));
        Assert.Equal(StoreConfig.Instance.GetTypeOfList(StoreType.dimond).Select(s => s.name), Tiles("backD"));

        GameBoot.Run("click \"" + Store + "backC/Item(Clone)#2\"", "wait 0.5", "click " + Sure, "wait 0.5"); // Gold Pile: 5000 gold for 100 diamonds

        Assert.Equal("Purchase complete", GameBoot.Text(Tip));
        // 2000 + 5000 gold and 3000 - 100 diamonds.
        Assert.Equal((7000, 2900), (Pm.Gold, Pm.Dimond));
        Assert.Equal(7000, PlayerPrefs.GetInt("gold1"));
        Assert.Equal(2900, PlayerPrefs.GetInt("Dimond1"));
        // The award display shortens 5000 to 5K.
        Assert.Equal("5K", GameBoot.Text("Canvas/UI/AwardShowUI(Clone)/Grid/Content/Item(Clone)/Num"));
        Assert.Null(GameObject.Find("Canvas/TopUI/BuyTipUI(Clone)"));
    }

    [Theory]
    [InlineData("backD/Item(Clone)#2", "Not enough gold")]     // Diamond Sack costs 5000 gold, the player has 2000
    [InlineData("backC/Item(Clone)#3", "Not enough diamonds")] // Gold Vault costs 2000 diamonds, the player has 100
    public void PurchaseIsRefusedWithoutEnoughCurrency(string tile, string tip)
    {
        OpenShop();
        // With 100 diamonds the player can afford neither good.
        Pm.Dimond = 100;
        GameBoot.Run("click \"" + Store + tile + "\"", "wait 0.5", "click " + Sure, "wait 0.5");

        Assert.Equal(tip, GameBoot.Text(Tip));
        // A refused purchase takes neither currency.
        Assert.Equal((2000, 100), (Pm.Gold, Pm.Dimond));
    }

    [Fact]
    public void RealMoneyGoodsAreGrantedOnlyWhenPaid()
    {
        OpenShop();
        string pouch = "click \"" + Store + "backD/Item(Clone)#3\""; // Diamond Pouch, 500 diamonds
        GameBoot.Run(pouch, "wait 0.5", "click " + Sure, "wait 1");
        // Without an allowed payment the diamonds stay at 3000, and the confirm tip stays open for
        // a second try.
        Assert.Equal(3000, Pm.Dimond);

        XGame.XGameSdk.AllowNextPayment();
        GameBoot.Run("click " + Sure, "wait 1");
        Assert.Equal(3500, Pm.Dimond);
    }

    [Fact]
    public void FreeDiamondsByAdUntilTheDailyCountEndsThenTheRowLeaves()
    {
        OpenShop();
        for (int i = 0; i < 3; i++)
            GameBoot.Run("click \"" + Store + "backD/Item(Clone)#1\"", "wait 1", "click Canvas/UI/AwardShowUI(Clone)/Bg", "wait 0.5");

        // Three ads at 50 diamonds each: 3000 + 150.
        Assert.Equal(3150, Pm.Dimond);
        // The ad count saved for the day has reached 0.
        Assert.Equal(0, (int)JsonMapper.ToObject(PlayerPrefs.GetString("AdSaveData1"))["ad_buy_diamond"]);
        // Once the count is spent, the free diamonds tile leaves the row.
        Assert.Equal(new[] { "Diamond Sack", "Diamond Pouch", "Diamond Chest" }, Tiles("backD"));
    }

    [Fact]
    public void SoldierChestOpensWithKeyThenAdThenDiamondsAndSavesTheSoldiers()
    {
        OpenShop();
        // Sums the copies of every soldier in the saved card list.
        int Copies() => JsonMapper.ToObject(PlayerPrefs.GetString("card1")).Cast<JsonData>().Sum(c => (int)c["cardnum"]);

        GameBoot.Run("click \"" + Store + "backE/OpenOne\"", "wait 5", "click " + Reward + "/mask", "wait 1");
        // The first open uses the only key, item 1026.
        Assert.Equal(0, Pm.GetItemNum(1026));
        Assert.True(Copies() > 0);

        GameBoot.Run("click \"" + Store + "backE/AdOpen\"", "wait 5", "click " + Reward + "/mask", "wait 1");
        // The ad open uses the last ad chance and costs no diamonds.
        Assert.Equal(0, Pm.ADBuyTreasure());
        Assert.Equal(3000, Pm.Dimond);

        GameBoot.Run("click \"" + Store + "backE/OpenTen\"", "wait 10");
        // The ten-chest open is paid in diamonds: 3000 - 1350.
        Assert.Equal(1650, Pm.Dimond);
        Assert.True(Copies() >= 12);
    }

    [Fact]
    public void TenDrawGivesTenRewards()
    {
        OpenShop();
        GameBoot.Run("click \"" + Store + "backF/OpenTen\"", "wait 10");

        // The airship ten-draw costs 1800 diamonds: 3000 - 1200.
        Assert.Equal(1200, Pm.Dimond);
        Transform shown = GameObject.Find(Reward + "/ItemPar").transform;
        Assert.Equal(10, Enumerable.Range(0, shown.childCount).Count(i => shown.GetChild(i).gameObject.activeSelf)); // the flying effects are hidden
        // The draw's output id yields ten awards, matching the ten tiles shown.
        Assert.Equal(10, StoreOutputConfig.Instance.GetAwardItems(StoreConfig.Instance.GetInfo(2).out_id).Count);
        // The bonus draw is a rare airship, which becomes the player's beside the first one.
        Assert.True(JsonMapper.ToObject(PlayerPrefs.GetString("SaveShip1")).Cast<JsonData>().Count(s => (bool)s["unlock"]) >= 2);
    }

    [Fact]
    public void LotteryIsRefusedWithoutEnoughCurrency()
    {
        OpenShop();
        // 100 diamonds cannot pay for the ten-chest open.
        Pm.Dimond = 100;
        GameBoot.Run("click \"" + Store + "backE/OpenTen\"", "wait 0.5");

        Assert.Equal("Not enough currency", GameBoot.Text(Tip));
        Assert.Equal(100, Pm.Dimond);
        // A refused draw opens no reward screen.
        Assert.Null(GameObject.Find(Reward));
    }

    [Fact]
    public void WeightedRollPicksByOutRate()
    {
        OpenShop();
        StoreOutputInfo chest = StoreOutputConfig.Instance.GetInfo(211); // common soldier 0.8, rare soldier 0.2
        // 2000 rolls of the same chest give a count that is checked statistically.
        List<int> ids = Enumerable.Repeat(211, 2000).ToList();

        int common = StoreOutputConfig.Instance.GetAwardItems(ids).Count(a => a.itemQuility == 1);
        // At a 0.8 rate about 1600 rolls are common, and the range allows 100 either way.
        Assert.InRange(common, 1500, 1700);
        // GetInfo returns the object that the roll reads, so changing its rates here forces the
        // outcome.
        chest.out_rate = new List<float> { 0, 1 };
        Assert.All(StoreOutputConfig.Instance.GetAwardItems(ids), a => Assert.Equal((4, 2), (a.type, a.itemQuility)));
        chest.out_rate = new List<float> { 1, 0 };
        Assert.All(StoreOutputConfig.Instance.GetAwardItems(ids), a => Assert.Equal((4, 1), (a.type, a.itemQuility)));
    }
}
