/*
 * Checks when a unit card carrying a SacrificeOrContend action can be played, depending on how
 * many hero and dungeon units stand on the board. Each hero case lays units along column 0, resets
 * the hero hand to one such card and calls heroDrawFullHand. It then asserts canPlay on the first
 * hand chessman's second action. par1 stays 1 while par2, taken from moreEnemiesAmount, varies
 * between cases. The last case empties the hero side and checks the same card from the dungeon
 * hand instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TestSacrificeOrContend : GamePlayTestScript {

    public TestSacrificeOrContend (){}

    // ========== Test Function ==========

    public override IEnumerator startTest ()
    {
        // heroIdle is awaited once; the five cases then follow with no pass between them.
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        yield return StartCoroutine(testSacrifice1());
        yield return StartCoroutine(testSacrifice2());
        yield return StartCoroutine(testSacrifice3());
        yield return StartCoroutine(testSacrifice4());
        yield return StartCoroutine(testSacrifice5());
        endTestCaseGroup();
    }

    /// <summary>
    /// Two hero units at (0,0) and (0,1) and one dungeon unit at (0,2). There are more hero units
    /// than dungeon units, and with par2 = 3 the card is expected playable.
    /// </summary>
    IEnumerator testSacrifice1 ()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(0,0),
            new Vector3(0,1),
            new Vector3(0,2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData().toJson();
        resetBattlefield(startData);

        resetHeroHand(new List<ChessmanData>(){sacrificeOrContendData(1, 3)});
        yield return heroDrawFullHand();
        // Index [1] depends on SacrificeOrContend being the second component set by
        // sacrificeOrContendData; otherwise the as cast gives null and canPlay throws.
        SacrificeOrContend soc = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrContend;
        test(soc.canPlay(), true, "Hand chess can be played");
    }

    /// <summary>
    /// Only dungeon units are placed, so hero units number 0 against par1 = 1. Dungeon units
    /// outnumber them by 2, below par2 = 3, and canPlay is expected false.
    /// </summary>
    IEnumerator testSacrifice2 ()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(0,0),
            new Vector3(0,1),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData().toJson();
        resetBattlefield(startData);

        resetHeroHand(new List<ChessmanData>(){sacrificeOrContendData(1, 3)});
        yield return heroDrawFullHand();
        SacrificeOrContend soc = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrContend;
        test(soc.canPlay(), false, "Hand chess can NOT be played because no allies");
    }

    /// <summary>
    /// Two hero units against three dungeon units, a gap of 1 that equals par2 = 1; expected true.
    /// </summary>
    IEnumerator testSacrifice3 ()
    {
        Vector3[] points = new Vector3[] { new Vector3(0,0), new Vector3(0,1), new Vector3(0,2), new Vector3(0,3), new Vector3(0,4) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultData().toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
        startData[4].customize = defaultData().toJson();
        resetBattlefield(startData);

        resetHeroHand(new List<ChessmanData>(){sacrificeOrContendData(1, 1)});
        yield return heroDrawFullHand();
        SacrificeOrContend soc = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrContend;
        test(soc.canPlay(), true, "Hand chess can be played");
    }
    
    /// <summary>
    /// One hero unit against four dungeon units, a gap of 3 above par2 = 2; expected true.
    /// </summary>
    IEnumerator testSacrifice4 ()
    {
        Vector3[] points = new Vector3[] { new Vector3(0,0), new Vector3(0,1), new Vector3(0,2), new Vector3(0,3), new Vector3(0,4) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultData().toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
        startData[4].customize = defaultData().toJson();
        resetBattlefield(startData);

        resetHeroHand(new List<ChessmanData>(){sacrificeOrContendData(1, 2)});
        yield return heroDrawFullHand();
        SacrificeOrContend soc = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrContend;
        test(soc.canPlay(), true, "Hand chess can be played");
    }
    
    IEnumerator testSacrifice5 ()
    {
        // The battlefield is cleared and both hero lists are emptied before the card is placed in
        // the dungeon hand with a null second list.
        resetBattlefield(null);
        resetHeroHand(null, null);
        resetDungeonHand(new List<ChessmanData>(){sacrificeOrContendData(1, 3)}, null);
        // drawFullChessman runs without a yield, so canPlay is checked in the same frame.
        gm.dungeon.drawFullChessman(gm);
        SacrificeOrContend soa = gm.dungeon.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrContend;
        test(soa.canPlay(), true, "dungeon hand chess can be played without sacrifice");
        // The lone yield only makes the method an iterator for StartCoroutine.
        yield return null;
    }

    /// <summary>
    /// Board unit for both sides: power 2, hp 4, and a MoveToBattlefield action with no param
    /// dictionary; camp comes from the start data, not from here.
    /// </summary>
    ChessmanData defaultData ()
    {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = 2;
        d.hp = d.maxHp = 4;
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        return d;
    }

    /// <summary>
    /// alliesAmount becomes par1 and moreEnemiesAmount par2, as integer text. The cases pass (1,3),
    /// (1,3), (1,1), (1,2) and (1,3).
    /// </summary>
    ChessmanData sacrificeOrContendData (int alliesAmount, int moreEnemiesAmount)
    {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = 0;
        d.hp = d.maxHp = 1;
        d.components = new ChessmanComponentData[2];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.ChessmanAction;
        d.components[1].name = "SacrificeOrContend";
        d.components[1].param = new Dictionary<string, string>();
        d.components[1].param["par1"] = alliesAmount.ToString();
        d.components[1].param["par2"] = moreEnemiesAmount.ToString();
        return d;
    }
}
