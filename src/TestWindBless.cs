/*
 * Checks that a hero chessman with a WindBless DidEnterBattlefield component, targeting the
 * "DualStrike" addon, affects a chessman carrying a DualStrike condition when that chessman is
 * played. The played chessman should end with battle order 0 and a first IModifyBattleOrder
 * condition whose runtime class name is FirstAttackOnce.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestWindBless : GamePlayTestScript
{
    public override IEnumerator startTest ()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("test addon");
        yield return StartCoroutine( testAddons() );
        endTestCaseGroup();
    }

    IEnumerator testAddons ()
    {
        Vector3[] points = new Vector3[]{
            Vector3.zero
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testChessmanData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> list = new List<ChessmanData>();
        list.Add(dualStrikeChessmanData());
        resetHeroHand(list);

        yield return heroDrawFullHand();
        Vector3 point = new Vector3(2, 2);
        // The played chessman is the one in hand with DualStrike; the WindBless chessman is
        // already on the battlefield from the reset.
        yield return playHandChessmanOn(0, point);
        Chessman c1 = gm.bf.unitController.getChessman(point);
        test(c1.order, 0, "battle order should changed");
        // The check compares the class name through GetType().Name, so renaming that condition
        // class would break this test.
        test(c1.cm.getConditions<IModifyBattleOrder>()[0].GetType().Name, "FirstAttackOnce", "should add first attack once on target");
    }

    ChessmanData dualStrikeChessmanData ()
    {
        ChessmanData t = defaultChessmanData();
        t.components = new ChessmanComponentData[]{
            new ChessmanComponentData()
        };
        t.components[0].type = ChessmanComponent.Type.ChessmanAction;
        t.components[0].name = "MoveToBattlefield";
        t.conditions = new ConditionData[]{
            new ConditionData()
        };
        t.conditions[0].name = "DualStrike";
        return t;
    }

    ChessmanData testChessmanData ()
    {
        ChessmanData t = defaultChessmanData();
        t.components = new ChessmanComponentData[]{
            new ChessmanComponentData()
        };
        t.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
        t.components[0].name = "WindBless";
        t.components[0].param = new Dictionary<string, string>();
        // Only chessmen carrying a condition or addon named DualStrike are targets, matching the
        // condition set in dualStrikeChessmanData.
        t.components[0].param["targetAddons"] = "DualStrike";
        return t;
    }
}
