/*
 * Checks how a FirstAttackOnce condition in a chessman's start data sets its battle order, and
 * when that condition goes away. testMerge1 places a dungeon chessman at (0, 0) next to the tested
 * hero at (1, 1) and adds LastAttack on top. It expects both order conditions to be kept, with
 * order 0, until a pass to heroIdle; after that, FirstAttackOnce should be gone and order should
 * become 1. testMerge2 uses two hero-camp units, so there is no enemy to attack, and expects a
 * second FirstAttackOnce to merge into the first and to survive the pass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestFirstAttackOnce : GamePlayTestScript {

	public TestFirstAttackOnce() { }

	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

        startTestCaseGroup("test merge");
        yield return StartCoroutine(testMerge1());
        yield return StartCoroutine(testMerge2());
        endTestCaseGroup();
	}

    IEnumerator testMerge1() {
        var points = new Vector3[] { Vector3.zero, new Vector3(1, 1) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData(4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testData().toJson();
        resetBattlefield(startData);
        // Checks run straight after resetBattlefield without a pass, so order 0 here comes from
        // the FirstAttackOnce already in the start data.
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        test(c1.order, 0, "first attack should work. " + c1.order);
        ConditionData lastAttackData = new ConditionData();
        lastAttackData.name = "LastAttack";
        c1.cm.addCondition(lastAttackData, null);
        test(c1.cm.getConditions<IModifyBattleOrder>().Count, 2, "keep both first attack once and last attack");
        // Both conditions are present, and the expected order is still 0, so FirstAttackOnce is
        // asserted to outrank LastAttack while it lasts.
        test(c1.order, 0, "first attack once > last attack");
        yield return pass("heroIdle");
        test(c1.cm.getConditions<IModifyBattleOrder>().Count, 1, "first attck once should be destroyed");
        test(c1.order, 1, "last attack. " + c1.order);
        yield return pass("heroIdle");
    }

    IEnumerator testMerge2() {
        var points = new Vector3[] { Vector3.zero, new Vector3(1, 1) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultChessmanData(4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testData().toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        test(c1.order, 0, "first attack should work");
        ConditionData data = new ConditionData();
        data.name = "FirstAttackOnce";
        c1.cm.addCondition(data, null);
        test(c1.cm.getConditions<IModifyBattleOrder>().Count, 1, "merge into one");
        yield return pass("heroIdle");
        // Both chessmen are in the hero camp, so AttackNearOne has no enemy to hit, and
        // FirstAttackOnce is expected to still be there.
        test(c1.cm.getConditions<IModifyBattleOrder>().Count, 1, "no attack, should not remove first attack once");          
    }

    /// <summary>
    /// Sets hp and maxHp to the same value on top of the parameterless defaultChessmanData.
    /// </summary>
    ChessmanData defaultChessmanData(float hp) {
        var d = defaultChessmanData();
        d.hp = d.maxHp = hp;
        return d;
    }

    /// <summary>
    /// Builds a power-1 unit with MoveToBattlefield and AttackNearOne components and a
    /// FirstAttackOnce condition already in its data, so the condition exists from placement.
    /// </summary>
    ChessmanData testData() {
        var d = defaultChessmanData();
        d.power = d.originalPower = 1;
		d.components = new ChessmanComponentData[2];
		d.components[0] = new ChessmanComponentData();
		d.components[0].type = ChessmanComponent.Type.ChessmanAction;
		d.components[0].name = "MoveToBattlefield";
		d.components[1] = new ChessmanComponentData();
		d.components[1].type = ChessmanComponent.Type.UnitCombat;
		d.components[1].name = "AttackNearOne";
        d.conditions = new ConditionData[1];
        d.conditions[0] = new ConditionData();
        d.conditions[0].name = "FirstAttackOnce";
        return d;
    }
}
