/*
 * Checks whether a unit card carrying a SacrificeOrAccumulate action reports that it can be
 * played, across different board and leader-SP setups. The first four cases reset the battlefield
 * and the hero hand to one such card plus two leaders, then call heroDrawFullHand. They then take
 * the second IChessmanAction of the first hand chessman and assert canPlay. The last case empties
 * the hero side and checks the same card from the dungeon hand. The factories at the bottom turn
 * case arguments into the component's par1 and par2 text parameters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TestSacrificeOrAccumulate : GamePlayTestScript {

    public TestSacrificeOrAccumulate (){}

    // ========== Test Function ==========

    public override IEnumerator startTest ()
    {
        // heroIdle is awaited only once, here; the cases then run back to back with no pass
        // between them.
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

        resetHeroHand(new List<ChessmanData>(){sacrificeOrAccumulateData(1, 5)},
                      new List<ChessmanData>(){leaderData(0), leaderData(0)});
        yield return heroDrawFullHand();
        // Index [1] depends on component order in sacrificeOrAccumulateData, where
        // MoveToBattlefield comes first and SacrificeOrAccumulate second. If that order changes,
        // the as cast gives null and the canPlay call throws.
        SacrificeOrAccumulate soa = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrAccumulate;
        test(soa.canPlay(), true, "Hand chess can be played");
    }

    /// <summary>
    /// Start data is null, so no hero unit is placed. With par1 = 1 and both leaders at sp 0,
    /// canPlay is expected false.
    /// </summary>
    IEnumerator testSacrifice2 ()
    {
        resetBattlefield(null);
        resetHeroHand(new List<ChessmanData>(){sacrificeOrAccumulateData(1, 5)},
                      new List<ChessmanData>(){leaderData(0), leaderData(0)});
        yield return heroDrawFullHand();
        SacrificeOrAccumulate soa = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrAccumulate;
        test(soa.canPlay(), false, "Hand chess can NOT be played because no allies");
    }

    /// <summary>
    /// The board matches testSacrifice1 with one ally, but the leaders hold 2 and 4 SP, each below
    /// par2 = 5; canPlay is still expected true.
    /// </summary>
    IEnumerator testSacrifice3 ()
    {
        Vector3[] points = new Vector3[] { new Vector3(0,0) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        resetBattlefield(startData);
        resetHeroHand(new List<ChessmanData>(){sacrificeOrAccumulateData(1, 5)},
                      new List<ChessmanData>(){leaderData(2), leaderData(4)});
        yield return heroDrawFullHand();
        SacrificeOrAccumulate soa = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrAccumulate;
        test(soa.canPlay(), true, "Hand chess can be played");
    }
    
    /// <summary>
    /// Both leaders hold 6 SP, above par2 = 5, and the result is again true. Across cases 1, 3 and
    /// 4, the leader SP level never changes the outcome while one ally is present.
    /// </summary>
    IEnumerator testSacrifice4 ()
    {
        Vector3[] points = new Vector3[] { new Vector3(0,0) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        resetBattlefield(startData);
        resetHeroHand(new List<ChessmanData>(){sacrificeOrAccumulateData(1, 5)},
                      new List<ChessmanData>(){leaderData(6), leaderData(6)});
        yield return heroDrawFullHand();
        SacrificeOrAccumulate soa = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrAccumulate;
        test(soa.canPlay(), true, "Hand chess can be played");
    }
    
    IEnumerator testSacrifice5 ()
    {
        // The battlefield and both hero lists are cleared, and the card goes to the dungeon hand
        // with a null leader list.
        resetBattlefield(null);
        resetHeroHand(null, null);
        resetDungeonHand(new List<ChessmanData>(){sacrificeOrAccumulateData(1, 5)}, null);
        // drawFullChessman is called directly rather than yielded, so canPlay is checked in the
        // same frame.
        gm.dungeon.drawFullChessman(gm);
        SacrificeOrAccumulate soa = gm.dungeon.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrAccumulate;
        test(soa.canPlay(), true, "dungeon hand chess can be played without sacrifice");
        // The single yield only makes the method an iterator that StartCoroutine can run; the
        // check has already happened.
        yield return null;
    }

    /// <summary>
    /// Board ally: power 2, hp 4, and a MoveToBattlefield action with no param dictionary.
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
    /// alliesAmount becomes par1 and baseSp becomes par2, both as integer text; every case passes
    /// (1, 5).
    /// </summary>
    ChessmanData sacrificeOrAccumulateData (int alliesAmount, int baseSp)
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
        d.components[1].name = "SacrificeOrAccumulate";
        d.components[1].param = new Dictionary<string, string>();
        d.components[1].param["par1"] = alliesAmount.ToString();
        d.components[1].param["par2"] = baseSp.ToString();
        return d;
    }

    /// <summary>
    /// actionSp fills both sp and maxSp, so each leader starts full. Its one ActionOnPoint action
    /// carries its own settings as a JSON string under the "param" key.
    /// </summary>
    ChessmanData leaderData (float actionSp)
    {
        ChessmanData d = new ChessmanData();
        d.type = Chessman.ChessmanType.Leader;
        d.atlas = "chessman atlas 0";
        d.sprite = "head hero mage";
        d.type = Chessman.ChessmanType.Leader;
        d.sp = d.maxSp = actionSp;
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "ActionOnPoint";
        d.components[0].param = new Dictionary<string, string>();
        d.components[0].param["name"] = "ImpFireball";
        d.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"1\"}";
        return d;
    }
}
