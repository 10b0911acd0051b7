/*
 * Checks DLLibra, a battle-start component on a dungeon leader that compares the units on the left
 * and right of the board and stuns hero units when the counts differ. Each case places start
 * units, installs the DLLibra leader through resetDungeonHand, resets the battlefield, and reads
 * leftSideCount and rightSideCount from the leader's first IBattleStart component. It then passes
 * endOfBattleStart to check IDisableCombat conditions and waits for heroIdle. In these layouts an
 * x of 0 or 1 counts as left, 3 or 4 as right, and 2 as neither.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class TestDLLibra : GamePlayTestScript
{
    public override IEnumerator startTest ()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("test side count");
        yield return StartCoroutine(testSideCount1());
        yield return StartCoroutine(testSideCount2());
        yield return StartCoroutine(testSideCount3());
        endTestCaseGroup();

        startTestCaseGroup("test event");
        yield return StartCoroutine(testEvent1());
        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    IEnumerator testSideCount1 ()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2), new Vector3(1, 0), new Vector3(3, 0),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		// All three units are hero units built from defaultChessmanData, so only their positions
		// matter.
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData().toJson ();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData().toJson ();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultChessmanData().toJson ();
        
        List<ChessmanData> leader = new List<ChessmanData>();
        leader.Add(testData());
        resetDungeonHand(null, leader);

        resetBattlefield(startData);

        // testData gives the leader one component, so index 0 is the DLLibra; if the cast failed,
        // as would leave libra null and the count calls would throw.
        DLLibra libra = gm.dungeon.leader[0].getComponents<IBattleStart>()[0] as DLLibra;

        // References are taken before battle start so the same chessmen are checked after its
        // effects run.
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);

        // (1, 0) counts as left, (3, 0) as right, and (2, 2) in the middle column counts for
        // neither, giving 1 and 1.
        test (libra.leftSideCount(gm), 1, "1 unit on left side");
        test (libra.rightSideCount(gm), 1, "1 unit on right side");

        yield return pass("endOfBattleStart");

        // Balanced sides should leave every unit without an IDisableCombat list.
        test (c0.cm.getConditions<IDisableCombat>(), null, "no stunned when it's balance");
        test (c1.cm.getConditions<IDisableCombat>(), null, "no stunned when it's balance");
        test (c2.cm.getConditions<IDisableCombat>(), null, "no stunned when it's balance");

        // Returning to heroIdle lets the next case reset from the state startTest first waited
        // for.
        yield return waitForState("heroIdle");
    }

    IEnumerator testSideCount2 ()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2), new Vector3(1, 0), new Vector3(3, 0), new Vector3(0, 1),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData().toJson ();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData().toJson ();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultChessmanData().toJson ();
		// The dungeon unit at (0, 1) still counts toward the left, making it 2 to 1, so the side
		// counts do not filter by camp.
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultChessmanData().toJson ();
        
        List<ChessmanData> leader = new List<ChessmanData>();
        leader.Add(testData());
        resetDungeonHand(null, leader);

        resetBattlefield(startData);

        DLLibra libra = gm.dungeon.leader[0].getComponents<IBattleStart>()[0] as DLLibra;

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);

        test (libra.leftSideCount(gm), 2, "2 units on left side");
        test (libra.rightSideCount(gm), 1, "1 unit on right side");

        yield return pass("endOfBattleStart");
        
        // Imbalance should stun every hero unit, the middle one at (2, 2) included, while the
        // dungeon unit at (0, 1) stays free.
        test (c0.cm.getConditions<IDisableCombat>().Count, 1, "stunned when it's imbalance");
        test (c1.cm.getConditions<IDisableCombat>().Count, 1, "stunned when it's imbalance");
        test (c2.cm.getConditions<IDisableCombat>().Count, 1, "stunned when it's imbalance");
        test (c3.cm.getConditions<IDisableCombat>(), null, "no stunned for dungeon units");

        yield return waitForState("heroIdle");
    }

    IEnumerator testSideCount3 ()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2), new Vector3(1, 0), new Vector3(3, 0), new Vector3(4, 1),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData().toJson ();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData().toJson ();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultChessmanData().toJson ();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		// The hero unit at (4, 1) carries Mascot; right stays 1 even though (3, 0) and (4, 1) are
		// both on that side, so Mascot units are left out and the sides balance.
		startData[3].customize = mascotData().toJson ();
        
        List<ChessmanData> leader = new List<ChessmanData>();
        leader.Add(testData());
        resetDungeonHand(null, leader);

        resetBattlefield(startData);

        DLLibra libra = gm.dungeon.leader[0].getComponents<IBattleStart>()[0] as DLLibra;
        
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);

        test (libra.leftSideCount(gm), 1, "1 unit on left side");
        test (libra.rightSideCount(gm), 1, "1 unit on right side");

        yield return pass("endOfBattleStart");

        test (c0.cm.getConditions<IDisableCombat>(), null, "no stunned when it's balance");
        test (c1.cm.getConditions<IDisableCombat>(), null, "no stunned when it's balance");
        test (c2.cm.getConditions<IDisableCombat>(), null, "no stunned when it's balance");

        yield return waitForState("heroIdle");
    }

    IEnumerator testEvent1 ()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 2), new Vector3(4, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// The ProductionLine unit at (0, 2) summons during battle start, adding a unit on the
		// left.
		startData[0].customize = productionLineData().toJson ();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData().toJson ();

        List<ChessmanData> leader = new List<ChessmanData>();
        leader.Add(testData());
        resetDungeonHand(null, leader);
        
        resetBattlefield(startData);

        DLLibra libra = gm.dungeon.leader[0].getComponents<IBattleStart>()[0] as DLLibra;
        
        test (libra.leftSideCount(gm), 1, "1 unit on left side");
        test (libra.rightSideCount(gm), 1, "1 unit on right side");

        yield return pass("endOfBattleStart");

        // The summon raises the left count to 2 after battle start, yet no unit should be stunned,
        // which the message puts down to DLLibra checking while the sides were still 1 and 1.
        test (libra.leftSideCount(gm), 2, "2 units on left side");
        
        List<Chessman> chessmen = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
        // The loop covers each chessman the list returns, the summoned one included.
        for (int i = 0; i < chessmen.Count; i++)
        {
            test (chessmen[i].cm.getConditions<IDisableCombat>(), null, "it's balance when start, than imbalance after livra checking");
        }

        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// A default unit whose only condition is Mascot, used to show a unit that the side counts
    /// skip.
    /// </summary>
    ChessmanData mascotData()
    {
        ChessmanData data = defaultChessmanData();
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Mascot";
        return data;
    }

    ChessmanData productionLineData()
    {
        ChessmanData data = defaultChessmanData();
        
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData ();
        data.components[0].type = ChessmanComponent.Type.BattleStart;
        data.components[0].name = "ProductionLine";
		data.components[0].param = new Dictionary<string, string> ();
		// range and summonData go into the param map as plain strings, set exactly as written.
		data.components[0].param ["range"] = "Near";
		data.components[0].param ["summonData"] = "[[\"0\"]]";

        return data;
    }
    
    /// <summary>
    /// A leader with one BattleStart component named DLLibra; every case relies on it being the
    /// only one.
    /// </summary>
    ChessmanData testData()
    {
        ChessmanData data = defaultLeaderData();
        
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData ();
        data.components[0].type = ChessmanComponent.Type.BattleStart;
        data.components[0].name = "DLLibra";

        return data;
    }
}
