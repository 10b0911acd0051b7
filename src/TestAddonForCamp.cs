/*
 * Checks a leader component, AddonForCamp, that at stage start should give a named condition to
 * the hand units of the camp set in its parameters. startTest waits for heroIdle, then runs three
 * camp cases and one Stunned case, each a nested coroutine that finishes before the next starts.
 * Every case resets the battlefield and hands, passes heroIdle, then reads conditions or unit
 * counts. stunnedLeaderData supplies the leader in each case, differing only in camp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class TestAddonForCamp : GamePlayTestScript
{
    public override IEnumerator startTest ()
    {
        yield return waitForState("heroIdle");

        // Each StartCoroutine is yielded, so one case's resets never overlap the previous case.
        startTestCaseGroup("test camp");
        yield return StartCoroutine(testCampHero());
        yield return StartCoroutine(testCampDungeon());
        yield return StartCoroutine(testCampAll());
        endTestCaseGroup();

        startTestCaseGroup("Stunned");
        yield return StartCoroutine(testStunned());
        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    IEnumerator testCampHero ()
    {
        resetBattlefield(null);
        List<ChessmanData> handH = new List<ChessmanData>();
        handH.Add(defaultChessmanData());
        // The cast gives the null leader argument a List<ChessmanData> type.
        resetHeroHand(handH, (List<ChessmanData>)null);
        List<ChessmanData> handD = new List<ChessmanData>();
        handD.Add(defaultChessmanData());
        
        List<ChessmanData> leaderD = new List<ChessmanData>();
        // The leader sits only in the dungeon hand, so with camp Hero the target side comes from
        // the parameter, not from the leader's owner.
        leaderD.Add(stunnedLeaderData(DCPlayer.Camp.Hero));
        resetDungeonHand(handD, leaderD);

        yield return pass("heroIdle");
        test(gm.hero.hand[0].cm.getConditions().Count, 1, "should add stunned to hero");
        // A chessman with no conditions is expected to report null, not an empty list.
        test(gm.dungeon.hand[0].cm.getConditions(), null, "should not add to dungeon");
    }

    IEnumerator testCampDungeon ()
    {
        resetBattlefield(null);
        List<ChessmanData> handH = new List<ChessmanData>();
        handH.Add(defaultChessmanData());
        resetHeroHand(handH, (List<ChessmanData>)null);
        List<ChessmanData> handD = new List<ChessmanData>();
        handD.Add(defaultChessmanData());
        
        List<ChessmanData> leaderD = new List<ChessmanData>();
        leaderD.Add(stunnedLeaderData(DCPlayer.Camp.Dungeon));
        resetDungeonHand(handD, leaderD);

        yield return pass("heroIdle");
        test(gm.hero.hand[0].cm.getConditions(), null, "should not add to hero");
        // Camp Dungeon swaps the expectations of testCampHero.
        test(gm.dungeon.hand[0].cm.getConditions().Count, 1, "should add stunned to dungeon");
    }

    IEnumerator testCampAll ()
    {
        resetBattlefield(null);
        List<ChessmanData> handH = new List<ChessmanData>();
        handH.Add(defaultChessmanData());
        resetHeroHand(handH, (List<ChessmanData>)null);
        List<ChessmanData> handD = new List<ChessmanData>();
        handD.Add(defaultChessmanData());
        
        List<ChessmanData> leaderD = new List<ChessmanData>();
        leaderD.Add(stunnedLeaderData(DCPlayer.Camp.All));
        resetDungeonHand(handD, leaderD);

        yield return pass("heroIdle");
        test(gm.hero.hand[0].cm.getConditions().Count, 1, "should add to hero");
        // Camp All should reach both sides, one condition each.
        test(gm.dungeon.hand[0].cm.getConditions().Count, 1, "should add stunned to dungeon");
    }

    IEnumerator testStunned ()
    {
        // Stunned for the camp: All
        Vector3[] points = new Vector3[] { new Vector3(2, 2), };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        // One dungeon unit at (2, 2) gives the board a second chessman, so the count checks below
        // start at 2.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData().toJson ();
        resetBattlefield(startData);

        List<ChessmanData> leader = new List<ChessmanData>();
        leader.Add(stunnedLeaderData(DCPlayer.Camp.All));
        resetDungeonHand(null, leader);

        List<ChessmanData> handH = new List<ChessmanData>();
        handH.Add(attackChessman());
        resetHeroHand(handH, (List<ChessmanData>)null);

        yield return pass("heroIdle");
        Vector3 p = new Vector3(1, 1);
        yield return playHandChessmanOn(0, p, 0, null);
        Chessman cm = gm.bf.unitController.getChessman(p);
        // The unit played on (1, 1) from hero slot 0 should be stunned, since camp All covers hero
        // units.
        test(cm.cm.combatDisabled(), true, "should be stunned");
        yield return pass("heroIdle");
        // Per the messages, the count stays 2 while the played unit cannot combat and drops to 1 a
        // turn later, once it can.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 2, "cannot combat");
        yield return pass("heroIdle");
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "can combat");
    }

    /// <summary>
    /// Power 1 and the two components let this hero unit be played onto the board and attack a near
    /// chessman; power and originalPower start equal.
    /// </summary>
    ChessmanData attackChessman()
    {
        ChessmanData data = defaultChessmanData();
        data.power = data.originalPower = 1;
        
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData ();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData ();
        data.components[1].type = ChessmanComponent.Type.UnitCombat;
        data.components[1].name = "AttackNearOne";

        return data;
    }
    
    /// <summary>
    /// camp is stored as the enum name from ToString; the type key is added with a null value, so
    /// the key exists but holds nothing.
    /// </summary>
    ChessmanData stunnedLeaderData(DCPlayer.Camp camp)
    {
        ChessmanData data = defaultLeaderData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData ();
        data.components[0].type = ChessmanComponent.Type.StageStart;
        data.components[0].name = "AddonForCamp";
        data.components[0].param = new Dictionary<string, string> ();
        data.components[0].param ["camp"] = camp.ToString();
        data.components[0].param ["type"] = null;
        data.components[0].param ["name"] = "Stunned";
        return data;
    }
}
