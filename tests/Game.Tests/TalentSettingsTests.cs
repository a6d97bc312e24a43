using System.IO;
using UnityEngine;
using Xunit;

// The Relic page and the settings screen through the booted game, with the talent refusals and the language change.
public class TalentSettingsTests
{
    const string Item = "click \"Canvas/Back/TalentUI(Clone)/Scroll View/Viewport/Content/Item(Clone)#";
    const string Tip = "Canvas/Tip/CommonTips(Clone)/back(Clone)/content";
    const string Setting = "Canvas/Back/SettingUI(Clone)/";
    const string QuitTip = "Canvas/TopUI/QuitTipsUI(Clone)/";

    static PlayerManager Pm => PlayerManager.Instance;

    /// <summary>A level 1 player with the relic page unlocked and no talents, on the relic page.</summary>
    static void Relic(int gold, int stones)
    {
        GameBoot.Fresh(seed: d => File.WriteAllText(Path.Combine(d, "PlayerPrefs.json"),
            "{\"ints\":{\"isnewplayer1\":1,\"Level1\":1,\"gold1\":" + gold + ",\"TalentStone1\":" + stones + "}," +
            "\"strings\":{\"player_uid\":\"1\",\"UnlockFeature1\":\"[1,3,5]\",\"GuildList1\":\"[101]\"}}"));
        GameBoot.Run("click Canvas/UI/MainUI(Clone)/contentbottom/setting", "wait 1");
    }

    static string Study(int item)
    {
        GameBoot.Run(Item + item + "/study\"");
        string tip = GameBoot.Text(Tip);
        GameBoot.Run("wait 1");
        return tip;
    }

    /// <summary>A first start played into the first battle, where the settings entry of WarManager's menu works.</summary>
    static void Battle()
    {
        GameBoot.Fresh();
        GameBoot.Run("click Canvas/TopUI/GuildUI(Clone)/maskbutton", "wait 5");
    }

    [Fact]
    public void LearningTalentsSpendsGoldOrStonesSavesAndRaisesTheStats()
    {
        Relic(700, 5);
        float atk = TermManager.Instance.GetCurAttack(), life = TermManager.Instance.GetCurLife();

        Study(1);   // Reinforced Hull: 500 gold, wall life +50
        Study(2);   // Sharp Cannons: 5 stones, attack +10, after Reinforced Hull

        Assert.Equal((200, 0), (Pm.Gold, Pm.TalentStone));
        Assert.Equal("[1,2]", PlayerPrefs.GetString("TalentList1"));
        Assert.Equal((atk + 10, life + 50), (TermManager.Instance.GetCurAttack(), TermManager.Instance.GetCurLife()));
        Assert.Equal("Learned", GameBoot.Text("Canvas/Back/TalentUI(Clone)/Scroll View/Viewport/Content/Item(Clone)/have"));
    }

    [Fact]
    public void RefusedTalentsShowTheReasonAndSpendNothing()
    {
        Relic(400, 4);
        Assert.Equal("Not enough gold", Study(1));
        Assert.Equal("Learn Reinforced Hull first", Study(2));
        Assert.Equal("Player level too low", Study(5));   // Heavy Armor needs level 3

        Pm.Gold = 500;
        Study(1);
        Assert.Equal("Not enough talent stones", Study(2));
        Assert.Equal((0, 4, "[1]"), (Pm.Gold, Pm.TalentStone, PlayerPrefs.GetString("TalentList1")));
    }

    [Fact]
    public void SettingsToggleSoundAndVibrationAndCopyThePlayerId()
    {
        Battle();
        GameBoot.Run("menu Main/warmap WarManager \"打开设置\"", "click " + Setting + "soundbutton", "click " + Setting + "zdbutton");
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("Sound"), PlayerPrefs.GetInt("Shock")));   // sound off, vibration on
        Assert.NotNull(GameObject.Find(Setting + "soundbutton/toggleoff"));
        Assert.NotNull(GameObject.Find(Setting + "zdbutton/toggleon"));

        GameBoot.Run("click " + Setting + "copybutton");
        Assert.Equal(Pm.uidData, UnitySendAndroid.AndroidCall.LastCopied);
        Assert.Equal("Copied", GameBoot.Text(Tip));
    }

    [Fact]
    public void ChangingTheLanguageReloadsTheTablesFromItsFolderAndUpdatesOpenScreens()
    {
        Battle();
        string pause = "click Canvas/UI/WarUI(Clone)/contenttop/Pause/btn", home = "click Canvas/TopUI/PauseUI(Clone)/btn_group/home";
        GameBoot.Run(pause, home, "click " + QuitTip + "btn_group/cancel");   // the quit tip is built in English, then hidden

        GameBoot.Run("menu Main/warmap WarManager \"打开设置\"", "select " + Setting + "langug 3", "wait 1");

        Assert.Equal("3", PlayerPrefs.GetString("saveLanguage"));
        Assert.Equal("¿Abandonar la batalla?", TextConfig.Instance.GetText("text_2013"));   // only configes has it
        GameBoot.Run(pause, home);
        Assert.Equal("¿Abandonar la batalla?", GameBoot.Text(QuitTip + "title"));
    }
}
