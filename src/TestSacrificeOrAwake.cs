/*
 * Checks when a unit card carrying a SacrificeOrAwake action reports itself playable. Each hero
 * case places zero or one hero unit and resets the hero hand to one such card with par1 = 1 and
 * par2 = 3. It calls heroDrawFullHand, passes to heroIdle zero to four times, then asserts canPlay
 * on the first hand chessman's second action. The final case empties the hero side and checks the
 * card from the dungeon hand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TestSacrificeOrAwake : GamePlayTestScript {

    public TestSacrificeOrAwake (){}

    // ========== Test Function ==========

    public override IEnumerator startTest ()
    {
        // heroIdle is awaited once before the group; later waits happen only through pass inside
        // individual cases.
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        yield return StartCoroutine(testSacrifice1());
        yield return StartCoroutine(testSacrifice2());
        yield return StartCoroutine(testSacrifice3());
        yield return StartCoroutine(testSacrifice4());
        yield return StartCoroutine(testSacrifice5());
        endTestCaseGroup();
    }

    IEnumerator testSacrifice1 ()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(0,0),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        resetBattlefield(startData);
        // Only the hand list is given here, without a leader list.
        resetHeroHand(new List<ChessmanData>(){sacrificeOrAwakeData(1, 3)});
        yield return heroDrawFullHand();
        // Index [1] depends on SacrificeOrAwake being the second component set by
        // sacrificeOrAwakeData; otherwise the as cast gives null.
        SacrificeOrAwake soa = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrAwake;
        test(soa.canPlay(), true, "Should sacrifice");
    }

    IEnumerator testSacrifice2 ()
    {
        // Null start data and no passes: canPlay is expected false.
        resetBattlefield(null);
        resetHeroHand(new List<ChessmanData>(){sacrificeOrAwakeData(1, 3)});
        yield return heroDrawFullHand();
        SacrificeOrAwake soa = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrAwake;
        test(soa.canPlay(), false, "Hand chess can NOT be played because no allies");
    }

    IEnumerator testSacrifice3 ()
    {
        // One ally at (1,1) and one pass, still below par2 = 3; the card is expected playable, as
        // in testSacrifice1 with no pass.
        Vector3[] points = new Vector3[] { new Vector3(1,1) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        resetBattlefield(startData);
        resetHeroHand(new List<ChessmanData>(){sacrificeOrAwakeData(1, 3)});
        yield return heroDrawFullHand();
        yield return pass("heroIdle");
        SacrificeOrAwake soa = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrAwake;
        test(soa.canPlay(), true, "Hand chess can be played");
    }
    
    IEnumerator testSacrifice4 ()
    {
        Vector3[] points = new Vector3[] { new Vector3(2,2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        resetBattlefield(startData);
        resetHeroHand(new List<ChessmanData>(){sacrificeOrAwakeData(1, 3)});
        yield return heroDrawFullHand();
        // Four passes in a row, one more than par2 = 3.
        yield return pass("heroIdle");
        yield return pass("heroIdle");
        yield return pass("heroIdle");
        yield return pass("heroIdle");
        SacrificeOrAwake soa = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrAwake;
        // Still true with an ally present, so in these cases the number of passes never turns a
        // playable card into an unplayable one.
        test(soa.canPlay(), true, "Hand chess can be played");
    }
    
    IEnumerator testSacrifice5 ()
    {
        resetBattlefield(null);
        resetHeroHand(null, null);
        resetDungeonHand(new List<ChessmanData>(){sacrificeOrAwakeData(1, 3)}, null);
        // drawFullChessman is called without yielding, so the check runs in the same frame as the
        // draw.
        gm.dungeon.drawFullChessman(gm);
        SacrificeOrAwake soa = gm.dungeon.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrAwake;
        test(soa.canPlay(), true, "dungeon hand chess can be played without sacrifice");
        yield return null;
    }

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
    /// alliesAmount becomes par1 and turnNumber par2, both as integer text; every case passes (1,
    /// 3).
    /// </summary>
    ChessmanData sacrificeOrAwakeData (int alliesAmount, int turnNumber)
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
        d.components[1].name = "SacrificeOrAwake";
        d.components[1].param = new Dictionary<string, string>();
        d.components[1].param["par1"] = alliesAmount.ToString();
        d.components[1].param["par2"] = turnNumber.ToString();
        return d;
    }
}
