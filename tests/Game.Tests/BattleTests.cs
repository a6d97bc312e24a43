/*
 * Plays chapter 1001 through its own UI, using GameBoot commands ("click", "wait", "menu") and
 * pointer drags, then checks the state of the singleton managers. Menu writes a PlayerPrefs.json
 * with a player uid and a guide list before GameBoot.Fresh boots to the main menu. Battle seeds
 * UnityEngine.Random and presses the fight button. Settle then polls until the player's move or
 * game over, taking a named rogue skill whenever the offer panel is up. Match and Pass each make
 * one move and then call Settle, so tests can chain turns. Every test opens with Menu or Battle;
 * some then call manager methods such as EndGame, underAttack, repel, summon or bolt hits
 * directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The battle as the Player plays it (fight, swap, rogue skills, pause, quit, revive, result) and the rules it rests on.
public class BattleTests
{
    const string Top = "Canvas/TopUI/";
    /// <summary>
    /// Settle treats the offer panel as up only while this path resolves to an active object.
    /// </summary>
    const string Offer = Top + "ChooseRogueUI(Clone)/content/";
    const string Pause = Top + "PauseUI(Clone)/btn_group/";
    const string Result = Top + "GameOverUI(Clone)/";
    /// <summary>
    /// GameBoot.Text reads the refusal and shortage messages from this tip label.
    /// </summary>
    const string Tip = "Canvas/Tip/CommonTips(Clone)/back(Clone)/content";
    /// <summary>
    /// These expression-bodied properties look the singleton up on every read, so they follow
    /// whatever instance the current boot created.
    /// </summary>
    static WarManager War => WarManager.Instance;
    static PlayerManager Pm => PlayerManager.Instance;
    static List<Enemy> Enemies => EnemyManager.Instance.enemies;

    /// <summary>A fresh player past the battle guides, on the main menu.</summary>
    static void Menu(string prefs = "") =>
        GameBoot.Fresh(seed: d => File.WriteAllText(Path.Combine(d, "PlayerPrefs.json"),
            "{\"strings\":{\"player_uid\":\"1\",\"GuildList1\":\"[101,102,116,117,120,125]\"" + prefs + "}}"));

    /// <summary>Chapter 1001 started from the fight button, up to the first move (or the first skill offer when skill is null).</summary>
    static void Battle(string skill = "Overcharge")
    {
        Menu();
        // Seeds UnityEngine.Random before the fight starts, so anything the game draws from it
        // repeats from run to run; exact assertions such as enemy cells and kill counts rely on
        // this.
        UnityEngine.Random.InitState(1);
        GameBoot.Run("click Canvas/Back/FightUI(Clone)/fightbutton");
        Settle(skill);
    }

    /// <summary>Runs until the player's move or the end, taking the named skill when one is offered (stopping there when null).</summary>
    static void Settle(string skill = "Overcharge")
    {
        // The 300-pass bound keeps a stuck battle from hanging the run. If neither state is
        // reached, the loop ends quietly and the caller's next assertion reports the state.
        for (int i = 0; i < 300 && War.GameState != GameState.CHOOSESOLDIER && War.GameState != GameState.GAMEOVER; i++)
        {
            // With no offer it waits 0.2 s. With a null skill it returns and leaves the offer
            // open. Otherwise it clicks the slot and waits a second so the panel can close before
            // the next check.
            if (GameObject.Find(Offer) == null) GameBoot.Run("wait 0.2");
            else if (skill == null) return;
            else GameBoot.Run("click " + Slot(skill), "wait 1");
        }
    }

    static string Slot(string skill)
    {
        Transform list = GameObject.Find(Offer + "list/Viewport/Content").transform;
        // The slot is matched by the start of its nameText, and First throws
        // InvalidOperationException when no offered skill matches.
        Transform slot = Enumerable.Range(0, list.childCount).Select(list.GetChild).First(s => s.Find("nameText").GetComponent<Text>().text.StartsWith(skill));
        return Offer + "list/Viewport/Content/" + slot.name + "/clickRegion";
    }

    /// <summary>Drags one soldier onto another in screen pixels, as the Player's `drag` does.</summary>
    static void Drag(Vector2Int from, Vector2Int to)
    {
        Transform layer = GameObject.Find("Main/warmap/soliderLayer").transform;
        // Turns a board cell into a screen point. It takes the cell's position in the soldier
        // layer, raises it 0.6 along the layer's local y, moves it to world space with
        // TransformPoint, and projects it through the main camera.
        Vector2 At(Vector2Int c) => Camera.main.WorldToScreenPoint(layer.TransformPoint(SoldierManager.Instance.getSoldierPositionByIndex(c.x, c.y) + new Vector3(0, 0.6f)));
        Host.Drag(At(from), At(to));
    }

    /// <summary>Makes the first match the board offers and plays on to the next move.</summary>
    static void Match()
    {
        // The search has to run first so that getRandomWaitEleminate has candidates; keyIndex and
        // changeIndex are the two cells to swap.
        SoldierMaker.Instance.searchCanEleminateByMoveOneTime();
        EleminateSearchResult move = SoldierMaker.Instance.getRandomWaitEleminate(true);
        Drag(move.keyIndex, move.changeIndex);
        GameBoot.Run("wait 1");
        Settle();
    }

    /// <summary>Passes the turn with the editor's changeRound entry: the enemies act.</summary>
    static void Pass()
    {
        GameBoot.Run("menu Main/warmap WarManager changeRound", "wait 1");
        Settle();
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so a panel that is present but inactive counts
    /// as not shown.
    /// </summary>
    static bool Shown(string path) => GameObject.Find(path) != null;

    [Fact]
    public void FightButtonSpendsStaminaAndSetsUpChapter1001()
    {
        Battle();
        Assert.Equal(25, Pm.Health);
        Assert.NotNull(GameObject.Find("Main/warmap").GetComponent<WarManager>());
        Assert.Equal((1100f, 1100f), (War.wall.life, War.wall.maxLife));
        Assert.Equal((1, 3), (EnemyMaker.Instance.getNowFightRound(), EnemyMaker.Instance.MaxRound));
        // Sorting by y makes the check independent of the order of the enemy list.
        Assert.Equal(new[] { new Vector2Int(5, 1), new Vector2Int(5, 4) }, Enemies.Select(e => e.index).OrderBy(v => v.y));
        // 36 non-empty cells is the full 6 x 6 board that MakesLine also assumes.
        Assert.Equal(36, SoldierMaker.Instance.MapData.Cast<int>().Count(t => t != 0));
        Pass(); // the enemy round: both step toward the wall, then the soldiers' round again
        // Both slimes start in x 5, so after one enemy round they stand in x 4.
        Assert.All(Enemies, e => Assert.Equal(4, e.index.x));
        Assert.Equal(GameState.CHOOSESOLDIER, War.GameState);
    }

    [Theory]
    [InlineData(",\"fightcard1\":\"[{\\\"x\\\":0,\\\"y\\\":1001}]\"", 30, "Deploy 4 soldiers before the fight")]
    [InlineData("", 4, "Not enough energy")]
    public void FightIsRefusedWithoutAFullLineupOrEnoughStamina(string prefs, int health, string tip)
    {
        Menu(prefs);
        Pm.Health = health;
        GameBoot.Run("click Canvas/Back/FightUI(Clone)/fightbutton", "wait 0.5");
        Assert.Equal(tip, GameBoot.Text(Tip));
        Assert.Equal(health, Pm.Health);
        Assert.Null(GameObject.Find("Main/warmap"));
        // The buy prompt appears only in the stamina case: 4 < 5 gives true, 30 gives false.
        Assert.Equal(health < 5, Shown(Top + "CommonBuyTip(Clone)"));
    }

    [Fact]
    public void DraggingOntoANeighbourSwapsOnlyForAMatchAndTheMatchFires()
    {
        Battle();
        // Cloning an int[,] copies every value, so the snapshot stays fixed while the live board
        // changes.
        int[,] board = (int[,])SoldierMaker.Instance.MapData.Clone();
        Vector2Int a = new Vector2Int(0, 0), b = new Vector2Int(0, 1);
        // Walks the pair down column 0 until swapping the two cells in a copy would line up
        // nothing.
        while (MakesLine(board, a, b)) { a.y++; b.y++; }
        Drag(a, b);
        GameBoot.Run("wait 1");
        // A swap that forms no line leaves the board exactly as it was.
        Assert.Equal(board.Cast<int>(), SoldierMaker.Instance.MapData.Cast<int>());
        Assert.Equal(GameState.CHOOSESOLDIER, War.GameState);

        // A level-2 soldier hits for the terms' attack x2, its level-2 skill for x1.2 of that (a burn or static buff adds to it).
        float hit = TermManager.Instance.GetCurAttack() * 2 * 1.2f;
        List<Enemy> targets = Enemies.ToList();
        SoldierMaker.Instance.searchCanEleminateByMoveOneTime();
        EleminateSearchResult move = SoldierMaker.Instance.getRandomWaitEleminate(true);
        Drag(move.keyIndex, move.changeIndex);
        // Runs up to 600 frames until some target loses life.
        for (int i = 0; i < 600 && targets.All(e => e.life == e.maxLife); i++) PlayerLoop.Frame();
        // Each target is either untouched or has lost at least one boosted hit; for example, an
        // attack of 10 gives 10 x 2 x 1.2 = 24. The 0.01 allows for float rounding.
        Assert.All(targets, e => Assert.True(e.life == e.maxLife || e.maxLife - e.life >= hit - 0.01f, e.maxLife - e.life + " < " + hit));
        Settle();
        // Once the match has been cleared and the turn has settled, the board no longer equals the
        // snapshot.
        Assert.NotEqual(board.Cast<int>(), SoldierMaker.Instance.MapData.Cast<int>());
    }

    [Fact]
    public void BoardWithoutMovesIsRebuilt()
    {
        Battle();
        int[] types = { 1001, 1003, 1004, 1005 };
        // For example, (0,0) gets types[0] = 1001, (0,1) gets types[1] = 1003, (1,0) gets types[2]
        // = 1004 and (1,1) gets types[3] = 1005.
        for (int x = 0; x < 6; x++)
            for (int y = 0; y < 6; y++)
                SoldierMaker.Instance.MapData[x, y] = types[x % 2 * 2 + y % 2]; // a 2x2 tiling: no swap lines up three
        // After a full round the board without moves must have been rebuilt into one with a move.
        Pass();
        SoldierMaker.Instance.searchCanEleminateByMoveOneTime();
        Assert.True(SoldierMaker.Instance.CanEleminate());
        // The soldier objects on screen must match the rebuilt MapData cell for cell, not just the
        // numbers.
        for (int x = 0; x < 6; x++)
            for (int y = 0; y < 6; y++)
                Assert.Equal(SoldierMaker.Instance.MapData[x, y], (int)SoldierManager.Instance.getSoldierByIndex(x, y).soldierType);
    }

    static bool MakesLine(int[,] m, Vector2Int a, Vector2Int b)
    {
        // The swap is made on a copy, so the board passed in is left alone.
        int[,] s = (int[,])m.Clone();
        (s[a.x, a.y], s[b.x, b.y]) = (s[b.x, b.y], s[a.x, a.y]);
        for (int x = 0; x < 6; x++)
            for (int y = 0; y < 4; y++)
                if (s[x, y] == s[x, y + 1] && s[x, y] == s[x, y + 2] || s[y, x] == s[y + 1, x] && s[y, x] == s[y + 2, x]) return true;
        return false;
    }

    [Fact]
    public void RogueOfferRerollsFreeThenByAdThenForDiamondsAndAppliesThePick()
    {
        Battle(null);
        string reroll = "click " + Offer + "reChoose", cost = Offer + "reChoose/numText";
        // The first reroll is free; afterwards FreeBuySkill is 0 and the label offers an ad.
        Assert.Equal("Free", GameBoot.Text(cost));
        GameBoot.Run(reroll, "wait 1");
        Assert.Equal((0, "Watch ad"), (War.FreeBuySkill, GameBoot.Text(cost)));
        GameBoot.Run(reroll, "wait 1"); // the desktop branch grants the ad
        // Once the ad reroll is used, the label shows the diamond price of 20.
        Assert.Equal((0, "20"), (War.ADBuySkill, GameBoot.Text(cost)));
        int diamonds = Pm.Dimond;
        GameBoot.Run(reroll, "wait 1");
        Assert.Equal(diamonds - 20, Pm.Dimond);
        // With 10 diamonds, which is below the price of 20, the reroll is refused, nothing is
        // taken and a tip appears.
        Pm.Dimond = 10;
        GameBoot.Run(reroll);
        Assert.Equal((10, "Not enough diamonds"), (Pm.Dimond, GameBoot.Text(Tip)));

        // The wall is lowered before the pick so the repair shows: 500 + 0.2 x 1100 = 720.
        War.wall.life = 500;
        Settle("Repair Crew"); // repairs 20% of the wall
        Assert.Equal("Repair Crew", Assert.Single(RogueMaker.Instance.ObtainedSkill).name);
        Assert.Equal(500 + 0.2f * 1100, War.wall.life, 2);
        Assert.Equal("Repair Crew", GameBoot.Text(Top + "RogueTipsUI(Clone)/top/name"));
    }

    [Fact]
    public void PauseStopsTimeListsTheSkillsAndSavesTheSound()
    {
        Battle();
        GameBoot.Run("click Canvas/UI/WarUI(Clone)/contenttop/Pause/btn", "wait 1");
        Assert.Equal(0f, Time.timeScale);
        // Find returns the first PauseSkill entry, and its icon sprite must be rogue_2.
        Assert.Equal("rogue_2", GameObject.Find(Top + "PauseUI(Clone)/list/view/Viewport/Content/PauseSkill(Clone)/icon").GetComponent<Image>().sprite.name);
        GameBoot.Run("click " + Pause + "voice");
        // With sound off, the value stored under "Sound" is 1.
        Assert.Equal((false, 1), (SoundManager.Instance.isSound, PlayerPrefs.GetInt("Sound")));
        GameBoot.Run("click " + Pause + "continue", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown(Top + "PauseUI(Clone)"));
        // After the game continues, the turn plays on normally and the slimes step to x 4 as in
        // the first test.
        Pass();
        Assert.All(Enemies, e => Assert.Equal(4, e.index.x));
    }

    [Fact]
    public void QuitFromPauseEndsTheBattleAsALossAndReturnsToTheMenu()
    {
        Battle();
        // Pause, then home, then confirm quit in the dialog.
        GameBoot.Run("click Canvas/UI/WarUI(Clone)/contenttop/Pause/btn", "wait 0.5", "click " + Pause + "home", "wait 0.5",
            "click " + Top + "QuitTipsUI(Clone)/btn_group/quit", "wait 1");
        Assert.Equal(("Quit", GameState.GAMEOVER), (War.endType, War.GameState));
        Assert.True(Shown(Result + "tag/lose"));
        Assert.NotEqual(ChapterState.Pass, Pm.GetChapterData(1001).GetChapterState());
        GameBoot.Run("click " + Result + "btn_group/getReward", "wait 2");
        Assert.True(Shown("Canvas/UI/MainUI(Clone)"));
        // Leaving through the result screen undoes the pause's timeScale of 0.
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Enemies);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FallenWallOffersOneReviveAtHalfLife(bool revive)
    {
        Battle();
        for (int i = 0; i < 5; i++) Pass(); // both slimes walk to row 0
        Pass();
        // Each of the two slimes has struck the wall once for the UpgradeConfig value of 41001 at
        // level 20.
        Assert.Equal(1100 - 2 * UpgradeConfig.Instance.GetLevelValue(41001, 20), War.wall.life);
        for (int i = 0; i < 10 && !Shown(Top + "RebornUI(Clone)"); i++) Pass();
        // endType is already "Fail" while the revive panel is up.
        Assert.Equal("Fail", War.endType);
        if (revive)
        {
            GameBoot.Run("click " + Top + "RebornUI(Clone)/content/ad", "wait 1");
            // A revive sets the wall back to half its 1100, which is 550, and hands the move back
            // to the player.
            Assert.Equal((550f, GameState.CHOOSESOLDIER), (War.wall.life, War.GameState));
            for (int i = 0; i < 10 && !Shown(Result); i++) Pass();
        }
        else GameBoot.Run("wait 6");
        Assert.False(Shown(Top + "RebornUI(Clone)"));
        Assert.True(Shown(Result + "tag/lose"));
    }

    [Fact]
    public void WinningTheLastWaveShowsTheRewardsAndReturnsWithTheNewProgress()
    {
        Battle();
        // A SortedSet merges repeated wave numbers and keeps them in ascending order for the
        // comparison.
        var waves = new SortedSet<int>();
        for (int i = 0; i < 20 && War.GameState != GameState.GAMEOVER; i++)
        {
            waves.Add(EnemyMaker.Instance.getNowFightRound());
            Match();
        }
        Assert.Equal(new[] { 1, 2, 3 }, waves);
        Assert.Equal("Win", War.endType);
        Assert.True(Shown(Result + "tag/win"));
        int kills = War.killEnemyCount;
        Assert.Equal(8, kills);
        Assert.Equal(new[] { "x100", "x100", "x1" }, Enumerable.Range(0, 3).Select(i =>
            GameObject.Find(Result + "bg/list/view/Viewport/Content").transform.GetChild(i).Find("num").GetComponent<Text>().text));

        GameBoot.Run("click " + Result + "btn_group/getReward", "wait 2");
        Assert.True(Shown("Canvas/UI/MainUI(Clone)"));
        Assert.Equal("2-Dry Canyon", GameBoot.Text("Canvas/Back/FightUI(Clone)/title"));
        Assert.Equal((2100, 2), (Pm.Gold, Pm.Level));
        Assert.Equal(ChapterState.Pass, Pm.GetChapterData(1001).GetChapterState());
        Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("TempUnlock1")));
    }

    [Theory]
    [InlineData(true, 3)]
    [InlineData(false, 2)]
    public void EndGameSavesTheChapterAndGrantsTheFormulaRewards(bool win, int waves)
    {
        Menu();
        int gold = Pm.Gold, equips = Pm.GetEquipList().Count;
        ReceiveUserSpecailTempData reward = null;
        // The arguments are chapter 1001, the wave reached, the outcome and 5 kills. With chapter
        // 1 this gives gold of 5 x 10 + 1 x 20 = 70.
        Pm.EndGame(r => reward = r, 1001, waves, win, 5);

        ChapterData chapter = Pm.GetChapterData(1001);
        Assert.Equal((win, waves), (chapter.GetChapterState() == ChapterState.Pass, chapter.MaxIndex));
        // The selected chapter moves on to 1002 only on a win.
        Assert.Equal(win ? 1002 : 1001, Pm.curSelectChapterID);
        Assert.Contains("\"maxindex\":" + waves, PlayerPrefs.GetString("chapter1"));
        // gold {kills}*10+{chapter}*20, one piece of equipment; chapter 1's first fight brings exp to level 2
        Assert.Equal(new[] { (1005, 70), (1023, 100) }, reward.itemList.Select(r => (r.id, r.number)));
        Assert.Equal((gold + 70, equips + 1, 2), (Pm.Gold, Pm.GetEquipList().Count, Pm.Level));
        // Running the same chapter again gives exp of 5 x 5 + 1 x 10 = 35 in place of the first
        // fight's 100.
        Pm.EndGame(r => reward = r, 1001, waves, win, 5);
        Assert.Equal((1023, 35), (reward.itemList[1].id, reward.itemList[1].number)); // then exp {kills}*5+{chapter}*10
    }

    [Fact]
    public void InvincibleRoundsKeepTheWallWhole()
    {
        Battle();
        War.wall.invincibleRound = 1; // what the term "add invincible rounds" grants
        // With one invincible round, a 100-point hit leaves the wall at 1100.
        War.wall.underAttack(Enemies[0], 100);
        Assert.Equal(1100f, War.wall.life);
        War.wall.invincibleRound = 0;
        War.wall.underAttack(Enemies[0], 100);
        // With no invincible rounds, the same hit lands: 1100 - 100 = 1000.
        Assert.Equal(1000f, War.wall.life);
    }

    [Fact]
    public void WallLifeFollowsThePlayersLevel()
    {
        Menu();
        // The level is set before the fight so that the wall is built for level 2.
        Pm.Level = 2;
        GameBoot.Run("click Canvas/Back/FightUI(Clone)/fightbutton");
        Settle();
        Assert.Equal(1200f, War.wall.maxLife); // UpgradeConfig 40001 at level 2, and the Scout's 100
    }

    [Fact]
    public void HitsTakeTheBattlesTotalAttackWithOverchargeForThatBattleOnly()
    {
        Battle(); // Overcharge: attack +10%
        Assert.Equal(War.BaseAttack * 1.1f, War.TotalAttack, 2);
        Soldier soldier = SoldierManager.Instance.Soldiers[0];
        soldier.releaseSkills(EleminateType.THREE); // the shot of a match
        // Reseeding with 5 before each call lets both hits draw the same random numbers, so
        // ExtraGlobalAttack is the only difference between them.
        float Hit() { UnityEngine.Random.InitState(5); return TermManager.Instance.GetHitDamage(soldier, Enemies[0], EleminateType.THREE); }
        float boosted = Hit();
        War.ExtraGlobalAttack = 0;
        Assert.Equal(Hit() * 1.1f, boosted, 2);

        War.ExtraGlobalAttack = 10; // as a pick leaves it
        // Quits the battle, collects the result and starts a new fight.
        GameBoot.Run("click Canvas/UI/WarUI(Clone)/contenttop/Pause/btn", "wait 0.5", "click " + Pause + "home", "wait 0.5",
            "click " + Top + "QuitTipsUI(Clone)/btn_group/quit", "wait 1", "click " + Result + "btn_group/getReward", "wait 2",
            "click Canvas/Back/FightUI(Clone)/fightbutton");
        // Stopping at the first offer, before any pick, shows that the 10 set above did not carry
        // over into the new battle.
        Settle(null);
        Assert.Equal(War.BaseAttack, War.TotalAttack);
    }

    [Fact]
    public void OfferEndsWithFewerSkillsWhenFewerThanThreeOfMoreThanThreeTypesAreOpen()
    {
        Menu();
        var rows = RogueSkillConfig.Instance.configDic;
        // The config is cleared and refilled with four rows, so the draw sees only these skill
        // types.
        rows.Clear();
        foreach (int type in new[] { 2, 3, 4, 5 }) // types 4 and 5 hold only a skill whose first level was never learned
            rows[type] = new RogueSkillDataStruct { id = type, type = type, enable = true, name = "s" + type, level = type < 4 ? 1 : 2,
                prefix_skill = type < 4 ? 0 : 99, max_learn_count = 1, extraData = new List<float> { 0 } };
        RogueMaker.Instance.initData();
        List<RogueSkillDataStruct> offer = null;
        // The draw runs on a background thread with a 5 s Join, so a draw that never returns fails
        // the assert; IsBackground keeps such a thread from holding the process open.
        var draw = new System.Threading.Thread(() => offer = RogueMaker.Instance.getRandomGogueSkill()) { IsBackground = true };
        draw.Start();
        Assert.True(draw.Join(5000));
        // Only the two level-1 skills from types 2 and 3 can be offered.
        Assert.Equal(new[] { "s2", "s3" }, offer.Select(s => s.name).OrderBy(n => n));
    }

    [Fact]
    public void SameTypeTargetFindsEveryEnemyOfTheCastersType()
    {
        Battle();
        BaseSkill skill = Enemies[0].gameObject.AddComponent<MeleeFight>();
        skill.owner = Enemies[0];
        // Both slimes must come back as targets for 104; both lists are sorted by index.y so that
        // order does not matter.
        Assert.Equal(Enemies.OrderBy(e => e.index.y), SkillManager.Instance.GetTargetCretures(skill, 104, null).OrderBy(e => e.index.y));
    }

    [Fact]
    public void SkillRangeReachesTheSoldiersOfRowZero()
    {
        Battle();
        var range = new List<Vector2Int> { new Vector2Int(0, 0), new Vector2Int(0, 1) }; // (column, row) offsets
        // The order is checked as well: the (0,1) offset's soldier at (1,2) comes before the
        // origin's soldier at (0,2).
        Assert.Equal(new[] { new Vector2Int(1, 2), new Vector2Int(0, 2) },
            SoldierManager.Instance.GetAllInSkillRange(range, new Vector2Int(0, 2)).Select(c => c.index));
    }

    [Fact]
    public void MoveOffsetsLeadToFreeCellsAroundTheEnemy()
    {
        Battle();
        Enemy slime = Enemies.First(e => e.index.y == 1); // at (5,1), the other one at (5,4)
        var offsets = new List<Vector2Int> { new Vector2Int(-1, 0), new Vector2Int(0, 3), new Vector2Int(-2, 1) }; // (row, column)
        // From (5,1): (-1,0) gives (4,1), (-2,1) gives (3,2), and (0,3) gives (5,4), which the
        // other slime holds, so that cell is dropped.
        Assert.Equal(new[] { new Vector2Int(3, 2), new Vector2Int(4, 1) }, EnemyManager.Instance.GetCanMoveIndexList(slime, offsets));
    }

    /// <summary>
    /// Counts OnSkillEnd calls so the test can see how often the summon finished.
    /// </summary>
    class CountedSummon : SummonSkill { public int ends; public override void OnSkillEnd() => ends++; }

    [Fact]
    public void SummonOverSeveralCellsEndsTheSkillOnce()
    {
        Battle();
        Enemy slime = Enemies[0];
        CountedSummon skill = slime.gameObject.AddComponent<CountedSummon>();
        skill.owner = slime;
        skill.skillData = new SkillDataStruct { bullets_num = 1, occupy_id = 2001,
            effect_range = new List<Vector2Int> { new Vector2Int(-1, 0), new Vector2Int(-2, 0) } };
        // The effect range spans two cells, yet the skill must end only once.
        EnemyManager.Instance.OnSummorSkill(skill);
        Assert.Equal(1, skill.ends);
    }

    [Fact]
    public void RepelStopsBeforeABlockerAndMovesEachPassedEnemyBackOnce()
    {
        Battle();
        Enemy pushed = Enemies.First(e => e.index.y == 1), boss = Enemies.First(e => e.index.y == 4);
        pushed.setIndex(2, 1);
        boss.setIndex(3, 1);
        boss.isBoss = true;
        // The boss one cell behind at (3,1) blocks the push, so the pushed slime stays at (2,1).
        EnemyManager.Instance.OnRepelEnemy(pushed, "k", 3, false);
        Assert.Equal(new Vector2Int(2, 1), pushed.index);

        boss.setIndex(5, 4);
        pushed.setIndex(1, 1);
        var wave = new int[6, 6];
        wave[4, 1] = 2014; // a 2 x 2 giant over rows 3-4
        EnemyManager.Instance.makeEnemy(wave);
        // The giant is the only enemy whose BodySize[1] is 2.
        Enemy giant = Enemies.First(e => e.BodySize[1] == 2);
        // The pushed slime goes from (1,1) by 3 to (4,1), and the giant it passes, made from wave
        // cell [4,1], ends at (3,1).
        EnemyManager.Instance.OnRepelEnemy(pushed, "k", 3, true);
        Assert.Equal(new Vector2Int(4, 1), pushed.index);
        Assert.Equal(new Vector2Int(3, 1), giant.index);
    }

    /// <summary>
    /// Sets hit_count to the jumps left and calls afterHit, which stands in for the bolt striking a
    /// target.
    /// </summary>
    class Bolt : BoltBullet { public void Hit(GameObject target, int jumps) { hit_count = jumps; afterHit(target); } }

    [Fact]
    public void EachChainShotOpensWithTheSkillsOwnMultiplier()
    {
        Battle();
        FireSkill skill = SoldierManager.Instance.Soldiers[0].gameObject.AddComponent<FireSkill>();
        skill.owner = SoldierManager.Instance.Soldiers[0];
        skill.skillData = new SkillDataStruct { damage_multiplier = 1.2f, ejection_count = 1, ejection_damping = new List<float> { 0.5f }, bullet_res = "b", hit_res = "", effect_res = "" };
        Bolt Shot()
        {
            var shot = new GameObject("shot");
            new GameObject("face").transform.SetParent(shot.transform);
            shot.AddComponent<BoxCollider>();
            Bolt bolt = shot.AddComponent<Bolt>();
            bolt.owner = skill;
            bolt.setData(skill.skillData, "Enemy", Vector3.zero); // both shots are set up before either fires
            skill.bullets.Add(bolt);
            return bolt;
        }
        Bolt first = Shot(), second = Shot();
        first.fire();
        first.Hit(Enemies[0].gameObject, 1); // the first shot's jump
        // The first shot's jump leaves the skill reading the damping value of 0.5.
        Assert.Equal(0.5f, skill.skillData.damage_multiplier);
        second.fire();
        second.Hit(Enemies[0].gameObject, 0);
        // Once the second shot fires and hits with no jumps left, the skill reads its own 1.2
        // again, not the 0.5 left by the first jump.
        Assert.Equal(1.2f, skill.skillData.damage_multiplier);
    }
}
