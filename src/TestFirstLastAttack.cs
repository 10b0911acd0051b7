/*
 * Checks how the FirstAttack and LastAttack conditions set the battle order of two hero units at
 * (2, 2) and (3, 2), where order 0 acts first, and how they colour the order label. Each case sets
 * up the pair with at most one condition and checks their orders. It then adds a condition and
 * expects the two orders to swap. Messages print order + 1, so an order of 1 reads as "current 2".
 * Both condition payloads come from two lazily filled fields that every case shares.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestFirstLastAttack : GamePlayTestScript {

    /// <summary>
    /// Cached condition payloads, filled on the first call to getFirstAttackData or
    /// getLastAttackData and reused afterwards.
    /// </summary>
    private ConditionData _firstAttackData;
    private ConditionData _lastAttackData;

	public TestFirstLastAttack() { }

	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

        startTestCaseGroup("Test first attack");
        yield return StartCoroutine(testFirstAttack());
        endTestCaseGroup();

        startTestCaseGroup("Test last attack");
        yield return StartCoroutine(testLastAttack());
        endTestCaseGroup();

        startTestCaseGroup("Test merge");
        yield return StartCoroutine(testMerge());
        endTestCaseGroup();

        startTestCaseGroup("Test color");
        yield return StartCoroutine(testColor());
        endTestCaseGroup();
    }

    IEnumerator testFirstAttack() {
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(3, 2) };
        var startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        ChessmanData cd = chessmanData();
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = getFirstAttackData();
        startData[1].customize = cd.toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[0]), c2 = gm.bf.unitController.getChessman(points[1]);
        // c2 starts with FirstAttack, so c2 is expected at order 0 and c1 at order 1; the message
        // shows both as 1-based positions.
        test(c1.order, 1, string.Format("Order of Chessman 1 should be {0}, current {1}", 2, c1.order + 1));
        test(c2.order, 0, string.Format("Order of Chessman 2 should be {0}, current {1}", 1, c2.order + 1));
        yield return pass("heroIdle");
        // Giving c1 FirstAttack as well is expected to put c1 ahead of c2; the checks run right
        // after addCondition, with no pass or wait.
        c1.cm.addCondition(getFirstAttackData(), null);
        test(c1.order, 0, string.Format("Order of Chessman 1 should be {0}, current {1}", 1, c1.order + 1));
        test(c2.order, 1, string.Format("Order of Chessman 2 should be {0}, current {1}", 2, c2.order + 1));
        yield return null;
    }
    IEnumerator testLastAttack() {
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(3, 2) };
        var startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        ChessmanData cd = chessmanData();
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = getLastAttackData();
        startData[0].customize = cd.toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = chessmanData().toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[0]), c2 = gm.bf.unitController.getChessman(points[1]);
        // c1 carries LastAttack from placement, so c1 is expected at order 1, behind the
        // unconditioned c2.
        test(c1.order, 1, string.Format("Order of Chessman 1 should be {0}, current {1}", 2, c1.order + 1));
        test(c2.order, 0, string.Format("Order of Chessman 2 should be {0}, current {1}", 1, c2.order + 1));
        yield return pass("heroIdle");
        // Adding LastAttack to c2 as well is expected to move c2 behind c1.
        c2.cm.addCondition(getLastAttackData(), null);
        test(c1.order, 0, string.Format("Order of Chessman 1 should be {0}, current {1}", 1, c1.order + 1));
        test(c2.order, 1, string.Format("Order of Chessman 2 should be {0}, current {1}", 2, c2.order + 1));
        yield return null;
    }
    IEnumerator testMerge() {
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(3, 2) };
        var startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = chessmanData().toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[0]), c2 = gm.bf.unitController.getChessman(points[1]);
        // c2 gets LastAttack and then FirstAttack. The check expects order 0, so on merge the
        // later FirstAttack is expected to decide the order.
        c1.cm.addCondition(getLastAttackData(), null);
        c2.cm.addCondition(getLastAttackData(), null);
        c2.cm.addCondition(getFirstAttackData(), null);
        test(c2.order, 0, "Order of Chessman 2 should be 1 after merge first into last attack " + c2.order);
        yield return null;
    }
    /// <summary>
    /// Expects the label colour to follow the condition: NegativeColor with LastAttack,
    /// PositiveColor once FirstAttack is added, and NormalColor after the conditions are cleared.
    /// </summary>
    IEnumerator testColor() {
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(3, 2) };
        var startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        ChessmanData cd = chessmanData();
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = getLastAttackData();
        startData[0].customize = cd.toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = chessmanData().toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        test(c1.orderLabel.color, Constants.NegativeColor, "Order color should be negative color");
        yield return new WaitForSeconds(1f);
        c1.cm.addCondition(getFirstAttackData(), null);
        test(c1.orderLabel.color, Constants.PositiveColor, "Order color should be positive");
        yield return new WaitForSeconds(1f);
        c1.cm.clearConditions(false);
        test(c1.orderLabel.color, Constants.NormalColor, "Order color should be normal");
    }

    /// <summary>
    /// Defaults are power 2, hp 4 and sp 0. Only a positive power gets the AttackNearOne combat
    /// component, so power 0 leaves components unset.
    /// </summary>
    ChessmanData chessmanData(float power = 2, float hp = 4) {
        var d = new ChessmanData();
        d.id = "0";
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = power;
        d.hp = hp;
        d.sp = 0;        
        d.type = Chessman.ChessmanType.Unit;
        if (power > 0) {
            d.components = new ChessmanComponentData[1];
            d.components[0] = new ChessmanComponentData();
            d.components[0].type = ChessmanComponent.Type.UnitCombat;
            d.components[0].name = "AttackNearOne";
        }
        return d;
    }

    /// <summary>
    /// Returns the same ConditionData instance on every call, so the start data and every
    /// addCondition in the class share one object for each name.
    /// </summary>
    ConditionData getFirstAttackData() {
        if (_firstAttackData == null) {
            _firstAttackData = new ConditionData();
            _firstAttackData.name = "FirstAttack";
        }
        return _firstAttackData;
    }
    ConditionData getLastAttackData() {
        if (_lastAttackData == null) {
            _lastAttackData = new ConditionData();
            _lastAttackData.name = "LastAttack";
        }
        return _lastAttackData;
    }
}
