/*
 * Tests the match board of SoldierMaker and the wave loader of EnemyMaker, each on a fresh
 * singleton. MapData starts as a fixed pattern of types 1 to 4, so any line of three can only come
 * from the type-5 cells a test places with SwapFives. The board tests follow the game's order of
 * calls: swap and search, onEleminateSoldier, clearUselessData and fillData, checking MapData and
 * the result lists after each step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The battle's board and wave models on grids the tests lay out: [row, column], row 5 borders the wall.
public class BoardTests
{
    readonly SoldierMaker sm;

    public BoardTests()
    {
        // Setting the private _instance field to null makes the next Instance access build a new
        // maker, so no board or wave state carries over between tests.
        foreach (var t in new[] { typeof(SoldierMaker), typeof(EnemyMaker) })
            t.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        sm = SoldierMaker.Instance;
        sm.usedType.AddRange(new[] { 1, 2, 3, 4 });
        // Background of types 1-4 alternating along rows and columns: no line of three anywhere.
        for (int x = 0; x < 6; x++)
            for (int y = 0; y < 6; y++)
                sm.MapData[x, y] = 1 + x % 2 * 2 + y % 2;
    }

    // Puts type 5 on the cells "xy xy ..." and swaps the last of them with `to`.
    bool SwapFives(string cells, Vector2Int to)
    {
        // Each token is two digits, row then column, so "12" means row 1, column 2; single digits
        // are enough for the 6 by 6 board.
        var list = cells.Split(' ').Select(c => new Vector2Int(c[0] - '0', c[1] - '0')).ToList();
        foreach (var c in list) sm.MapData[c.x, c.y] = 5;
        // The last listed cell is the one moved. For "00 01 12" to (0,2), the 5 at (1,2) trades
        // places with the background 1 at (0,2), which completes row 0 across columns 0 to 2.
        return sm.searchCanEleminateByChangeIndex(list[^1], to);
    }

    [Fact]
    public void SwapIsKeptOnlyWhenItMakesALine()
    {
        // (3,3) holds 1 + 2 + 1 = 4 and (3,4) holds 1 + 2 + 0 = 3. Swapping them makes no line, so
        // the board must still read 4 at (3,3) and no match is pending.
        Assert.False(sm.searchCanEleminateByChangeIndex(new Vector2Int(3, 3), new Vector2Int(3, 4)));
        Assert.Equal(4, sm.MapData[3, 3]);
        Assert.Empty(sm.EleminateSearchArr);

        Assert.True(SwapFives("00 01 12", new Vector2Int(0, 2)));
        Assert.Equal(5, sm.MapData[0, 2]);
        Assert.Equal(1, sm.MapData[1, 2]);
        var r = Assert.Single(sm.EleminateSearchArr);
        Assert.Equal(EleminateType.THREE, r.eType);
        // keyIndex is the cell the moved soldier landed on.
        Assert.Equal(new Vector2Int(0, 2), r.keyIndex);
        Assert.Equal(3, r.arr.Count);
    }

    /// <summary>
    /// In the DING case the moved cell is (0,3), so row 0 and column 2 both end at (0,2). FOUR and
    /// DING leave a special of the matched type 5; FIVE leaves the mage type.
    /// </summary>
    [Theory]
    [InlineData("00 01 03 12", EleminateType.FOUR, 5)]
    [InlineData("00 01 03 04 12", EleminateType.FIVE, (int)SoldierType.ELEMINATE_FIVE_MAGE)]
    [InlineData("00 01 12 22 03", EleminateType.DING, 5)]
    public void BigMatchLeavesItsSpecialSoldier(string cells, EleminateType type, int sType)
    {
        Assert.True(SwapFives(cells, new Vector2Int(0, 2)));
        var r = Assert.Single(sm.EleminateSearchArr);
        Assert.Equal(type, r.eType);
        sm.onEleminateSoldier();
        var sp = sm.GetSpecialSoldier(new Vector2Int(0, 2));
        Assert.Equal(type, sp.eType);
        Assert.Equal(sType, (int)sp.sType);
        Assert.Equal(sType, sm.MapData[0, 2]);
        Assert.All(r.arr.Where(c => c != sp.index), c => Assert.Equal(0, sm.MapData[c.x, c.y]));
    }

    [Fact]
    public void AfterAMatchSurvivorsRiseAndNewSoldiersFillTheGaps()
    {
        // Freezes (4,1) for two rounds; the match below ticks it down to 1 and returns it as the
        // only entry.
        sm.setCanMoveDataByIndex(4, 1, new CanMoveData { index = new Vector2Int(4, 1), canMove = false, waitRound = 2 });
        Assert.True(SwapFives("50 51 42", new Vector2Int(5, 2)));
        // The snapshot is taken before removal, so each moved soldier can be checked against the
        // type at its start cell.
        int[,] before = (int[,])sm.MapData.Clone();
        var ticked = Assert.Single(sm.onEleminateSoldier());
        Assert.Equal(new Vector2Int(4, 1), ticked.index);
        Assert.Equal(1, ticked.waitRound);

        sm.clearUselessData();
        sm.fillData();
        Assert.False(sm.NeedFill());
        // Columns 0 and 2 rise one row; the frozen cell (4,1) holds column 1 in place.
        Assert.Equal(10, sm.SoldierMovePathArr.Count);
        foreach (var p in sm.SoldierMovePathArr)
        {
            // Rising is row + 1 in a single step. In columns 0 and 2 the cells of rows 0 to 4 each
            // move once, which makes 10 paths.
            Assert.Equal(p.index + new Vector2Int(1, 0), p.endIndex);
            Assert.Equal(new List<Vector2Int> { p.endIndex }, p.path);
            Assert.Equal(before[p.index.x, p.index.y], sm.MapData[p.endIndex.x, p.endIndex.y]);
        }
        // New soldiers appear at row 0 of each column that rose, and at row 5 of column 1, below
        // the frozen cell.
        Assert.Equal(new[] { new Vector2Int(0, 0), new Vector2Int(5, 1), new Vector2Int(0, 2) },
            sm.NeedCreateSoldierArr.OrderBy(c => c.y).ThenBy(c => c.x));
    }

    [Fact]
    public void FreshBoardHasNoReadyMatchAndAMove()
    {
        for (int i = 0; i < 20; i++)
        {
            sm.initData();
            Assert.False(sm.NeedFill());
            Assert.True(sm.CanEleminate());
            sm.searchCanEleminateImmdiately();
            Assert.Empty(sm.EleminateSearchArr);
        }
    }

    [Fact]
    public void WavesComeFromFightRows()
    {
        var em = EnemyMaker.Instance;
        ChapterFightInfo Row(int index, int id, bool boss, params Vector2[] pos) =>
            new ChapterFightInfo { id = 1001, index = index, monsterid = id, level = 2, pos = pos.ToList(), isBoss = boss };
        em.setInfo(new List<ChapterFightInfo> {
            Row(1, 2001, false, new Vector2(0, 1), new Vector2(1, 3)), Row(2, 2002, false, new Vector2(5, 2)),
            Row(3, 3001, true, new Vector2(4, 2)), Row(4, 2001, false, new Vector2(0, 0)) });
        // There are four rows but MaxRound is 3; the row with index 4 is used below as a summon
        // wave.
        Assert.Equal(3, em.MaxRound);

        em.setRound(1);
        Assert.Equal(2001, em.MapData[0, 1]);
        Assert.Equal(2001, em.MapData[1, 3]);
        Assert.Equal(2, em.LevelData[1, 3]);
        Assert.Equal(2, em.MapData.Cast<int>().Count(t => t != 0));
        Assert.False(em.inBossFight);
        Assert.True(em.haveNextRound());

        em.setNowFightRound(3);
        em.setDataByRound(3);
        Assert.Equal(3001, em.MapData[4, 2]);
        Assert.True(em.inBossFight);
        Assert.False(em.haveNextRound());
        Assert.True(em.CanSummor());
        // summorRound is pre-incremented and then offset by MaxRound, so a first summon from 0
        // loads wave 3 + 1 = 4, whose enemy stands at (0,0).
        em.setDataByRound(++em.summorRound + em.MaxRound);
        Assert.Equal(2001, em.MapData[0, 0]);
        Assert.False(em.CanSummor());
    }
}
