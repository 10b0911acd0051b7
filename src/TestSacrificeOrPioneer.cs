/*
 * Checks when a hand card carrying a SacrificeOrPioneer action may be played. Each case rebuilds
 * the battlefield from start data and puts one card built by sacrificeOrPioneerData into a hand.
 * It then kills chosen allies through deadFlow, runs the event center, and asks canPlay on the
 * card's second action component. The hero cases vary how many allies survive and how many die.
 * The last case moves the card to the dungeon hand with an empty board. Each case resets
 * battlefield and hand itself, so the cases share nothing but the game manager gm and can run one
 * after another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestSacrificeOrPioneer : GamePlayTestScript
{
    /// <summary>
    /// Waits for the hero idle state before any reset, then runs the five cases in order inside a
    /// single test case group.
    /// </summary>
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");

        yield return StartCoroutine(testSacrifice1());
        yield return StartCoroutine(testSacrifice2());
        yield return StartCoroutine(testSacrifice3());
        yield return StartCoroutine(testSacrifice4());
        yield return StartCoroutine(testSacrifice5());

        endTestCaseGroup();
    }

    private IEnumerator testSacrifice1()
    {
        // Two hero allies. The one at (0,1) is killed below, which leaves exactly one living ally,
        // matching the par1 value of 1 passed to the card.
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(0, 1) };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> cardData = new List<ChessmanData>();
        cardData.Add(sacrificeOrPioneerData(1, 5));
        resetHeroHand(cardData);

        Chessman c = gm.bf.unitController.getChessman(points[1]);
        // A power of 99 is far above the hp of 4 that defaultData gives, so the hit is lethal.
        Hashtable damageData = new Hashtable();
        damageData["power"] = 99f;
        yield return StartCoroutine(c.deadFlow(damageData));
        // The event center runs right after the death and before drawing and checking, so the
        // check sees the board after that event pass.
        yield return StartCoroutine(gm.eventCenter.startEvent());
        // The card set by resetHeroHand is read from hand slot 0 only after this draw.
        yield return heroDrawFullHand();

        // Index 1 is the second IChessmanAction, matching the order in sacrificeOrPioneerData:
        // MoveToBattlefield first, SacrificeOrPioneer second. The as cast gives null if a
        // different component sits at that index.
        var sop = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrPioneer;
        test(sop.canPlay(), true, "Hand chess can be played");
    }

    private IEnumerator testSacrifice2()
    {
        // A single hero unit that is then killed, so no ally remains on the board and canPlay is
        // expected to be false.
        Vector3[] points = new Vector3[] { new Vector3(0, 0) };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> cardData = new List<ChessmanData>();
        cardData.Add(sacrificeOrPioneerData(1, 5));
        resetHeroHand(cardData);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        Hashtable damageData = new Hashtable();
        damageData["power"] = 99f;
        yield return StartCoroutine(c.deadFlow(damageData));
        yield return StartCoroutine(gm.eventCenter.startEvent());
        yield return heroDrawFullHand();

        var sop = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrPioneer;
        test(sop.canPlay(), false, "Hand chess can NOT be played because no allies");
    }

    private IEnumerator testSacrifice3()
    {
        // Six hero allies. The loops below kill the first five and keep the one at (1,0), so one
        // ally survives and five die, equal to the par2 value of 5.
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(0, 1), new Vector3(0, 2), new Vector3(0, 3), new Vector3(0, 4), new Vector3(1, 0) };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData().toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
        startData[4].customize = defaultData().toJson();
        startData[5] = new DungeonChessmanStartData("0", points[5], DCPlayer.Camp.Hero);
        startData[5].customize = defaultData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> cardData = new List<ChessmanData>();
        cardData.Add(sacrificeOrPioneerData(1, 5));
        resetHeroHand(cardData);

        Hashtable damageData = new Hashtable();
        damageData["power"] = 99f;

        List<Chessman> cList = new List<Chessman>();
        // Stops at points.Length - 1 so the last placed unit is never collected and stays alive.
        // All references are gathered before any death.
        for(int i = 0; i < points.Length - 1; i ++)
        {
            cList.Add(gm.bf.unitController.getChessman(points[i]));
        }

        // Each death gets its own event center run, so deaths are processed one at a time rather
        // than all before the events.
        for(int i = 0; i < cList.Count; i ++)
        {
            yield return StartCoroutine(cList[i].deadFlow(damageData));
            yield return StartCoroutine(gm.eventCenter.startEvent());
        }

        yield return heroDrawFullHand();

        var sop = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrPioneer;
        test(sop.canPlay(), true, "Hand chess can be played");
    }

    private IEnumerator testSacrifice4()
    {
        // Same setup as the previous case plus a seventh ally at (1,1). Six die and one survives,
        // one death more than par2, and canPlay is still expected to be true.
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(0, 1), new Vector3(0, 2), new Vector3(0, 3), new Vector3(0, 4), new Vector3(1, 0), new Vector3(1, 1) };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData().toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
        startData[4].customize = defaultData().toJson();
        startData[5] = new DungeonChessmanStartData("0", points[5], DCPlayer.Camp.Hero);
        startData[5].customize = defaultData().toJson();
        startData[6] = new DungeonChessmanStartData("0", points[6], DCPlayer.Camp.Hero);
        startData[6].customize = defaultData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> cardData = new List<ChessmanData>();
        cardData.Add(sacrificeOrPioneerData(1, 5));
        resetHeroHand(cardData);

        Hashtable damageData = new Hashtable();
        damageData["power"] = 99f;

        List<Chessman> cList = new List<Chessman>();
        // Again the last point is skipped, so only the unit at (1,1) is left alive.
        for (int i = 0; i < points.Length - 1; i++)
        {
            cList.Add(gm.bf.unitController.getChessman(points[i]));
        }

        for (int i = 0; i < cList.Count; i++)
        {
            yield return StartCoroutine(cList[i].deadFlow(damageData));
            yield return StartCoroutine(gm.eventCenter.startEvent());
        }

        yield return heroDrawFullHand();

        var sop = gm.hero.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrPioneer;
        test(sop.canPlay(), true, "Hand chess can be played");
    }

    private IEnumerator testSacrifice5()
    {
        // Clears the board and the hero hand, so no unit is present for the dungeon side.
        resetBattlefield(null);
        resetHeroHand(null, null);

        List<ChessmanData> cardData = new List<ChessmanData>();
        cardData.Add(sacrificeOrPioneerData(1, 5));
        // The card goes into the dungeon hand instead, and drawFullChessman brings it into dungeon
        // hand slot 0, which is read below.
        resetDungeonHand(cardData, null);
        gm.dungeon.drawFullChessman(gm, null);

        var sop = gm.dungeon.hand[0].getComponents<IChessmanAction>()[1] as SacrificeOrPioneer;
        // Expected true on an empty board, unlike the hero case in testSacrifice2, where having no
        // allies makes it false.
        test(sop.canPlay(), true, "dungeon hand chess can be played without sacrifice");

        // The single yield makes this method an iterator, so it can run through StartCoroutine
        // like the other cases. All its steps above run without waiting.
        yield return null;
    }

    /// <summary>
    /// Plain hero unit for the board: power 2, hp and maxHp 4, and only a MoveToBattlefield action.
    /// </summary>
    private ChessmanData defaultData()
    {
        ChessmanData param = new ChessmanData();
        param.id = "0";
        param.type = Chessman.ChessmanType.Unit;
        param.atlas = "chessman atlas 0";
        param.sprite = "chessman 0";
        param.power = param.originalPower = 2;
        param.hp = param.maxHp = 4;
        param.components = new ChessmanComponentData[1];

        param.components[0] = new ChessmanComponentData();
        param.components[0].type = ChessmanComponent.Type.ChessmanAction;
        param.components[0].name = "MoveToBattlefield";

        return param;
    }

    /// <summary>
    /// Card data whose SacrificeOrPioneer action gets alliesAmount as par1 and baseDeadUnits as
    /// par2, both stored as strings. Every case here passes 1 and 5. The card itself has power 0
    /// and hp 1.
    /// </summary>
    private ChessmanData sacrificeOrPioneerData(int alliesAmount, int baseDeadUnits)
    {
        ChessmanData param = new ChessmanData();
        param.id = "0";
        param.type = Chessman.ChessmanType.Unit;
        param.atlas = "chessman atlas 0";
        param.sprite = "chessman 0";
        param.power = param.originalPower = 0;
        param.hp = param.maxHp = 1;
        // Two components in fixed order. The tests fetch the SacrificeOrPioneer action by index 1,
        // so inserting a component before it breaks every case.
        param.components = new ChessmanComponentData[2];

        param.components[0] = new ChessmanComponentData();
        param.components[0].type = ChessmanComponent.Type.ChessmanAction;
        param.components[0].name = "MoveToBattlefield";

        param.components[1] = new ChessmanComponentData();
        param.components[1].type = ChessmanComponent.Type.ChessmanAction;
        param.components[1].name = "SacrificeOrPioneer";
        param.components[1].param = new Dictionary<string, string>();
        param.components[1].param["par1"] = alliesAmount.ToString();
        param.components[1].param["par2"] = baseDeadUnits.ToString();

        return param;
    }
}
