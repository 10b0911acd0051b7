/*
 * Checks the DualStrike and DualStrikeOneTurn conditions, which should let a hero unit attack a
 * second time, and how they interact with StrikeBack. startTest waits for heroIdle, then runs each
 * case as a nested coroutine in its own group, each finishing before the next. Every case builds a
 * start layout from the ChessmanData builders at the end of the class, resets the battlefield,
 * passes heroIdle, and checks enemy counts or hp. testData, oneTurnTestData and strikeBackTestData
 * all start from the float defaultData and differ only in the single condition they attach.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class TestDualStrike : GamePlayTestScript
{
    public override IEnumerator startTest ()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test merge");
        yield return StartCoroutine(testMerge());
        endTestCaseGroup();

        startTestCaseGroup("Test dual strike");
        yield return StartCoroutine(testDualStrike1());
        endTestCaseGroup();

        startTestCaseGroup("test dual strike one turn");
        yield return StartCoroutine(testDualStrike2());
        endTestCaseGroup();

        startTestCaseGroup("test dual vs strike back");
        yield return StartCoroutine(testStrikeBack1());
        yield return StartCoroutine(testStrikeBack2());
        yield return StartCoroutine(testStrikeBack3());
        endTestCaseGroup();
    }

    IEnumerator testMerge ()
    {
        Vector3 point = new Vector3(2, 2);
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
		startData[0].customize = testData(1, 1, 1).toJson ();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(point);

        // testData already gave this unit DualStrike, so adding another should merge into it and
        // leave one ICanCombatAgain condition.
        c0.cm.addCondition(dualStrikeConditionData(), null);
        test(c0.cm.getConditions<ICanCombatAgain>().Count, 1, "Should merge into one");

        // Two DualStrikeOneTurn additions should merge with each other but not with DualStrike,
        // giving two in total.
        c0.cm.addCondition(oneTurnConditionData(), null);
        c0.cm.addCondition(oneTurnConditionData(), null);
        test(c0.cm.getConditions<ICanCombatAgain>().Count, 2, "One turn conditions should merge into one");

        // After a turn the one-turn entry should be gone and the lasting DualStrike should remain.
        yield return pass("heroIdle");
        test(c0.cm.getConditions<ICanCombatAgain>().Count, 1, "One turn conditions should be removed");
    }

    IEnumerator testDualStrike1 ()
    {
        // Use penetration atk with 2 power
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2), new Vector3(3, 2), new Vector3(2, 3), new Vector3(2, 1), new Vector3(1, 2),
        };
        // The hero at (2, 2) has power 2, hp 4 and a range-4 PenetrationAttack; the four dungeon
        // units, each with 1 hp and 0 power, sit on its four sides.
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(2, 4, 4).toJson ();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(0, 1, 1).toJson ();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(0, 1, 1).toJson ();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultData(0, 1, 1).toJson ();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
		startData[4].customize = defaultData(0, 1, 1).toJson ();
        resetBattlefield(startData);

        // The first turn should leave 2 of the 4 enemies.
        yield return pass("heroIdle");
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2, "Should kill two enemies");
        yield return pass("heroIdle");
        // The second turn should clear the remaining 2, since DualStrike stays on the unit across
        // turns.
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 0, "Should kill all enemies");
    }

    IEnumerator testDualStrike2 ()
    {
        // Use penetration atk with 2 power
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2), new Vector3(3, 2), new Vector3(2, 3), new Vector3(2, 1), new Vector3(1, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// Same layout as testDualStrike1, but the hero carries DualStrikeOneTurn.
		startData[0].customize = oneTurnTestData(2, 4, 4).toJson ();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(0, 1, 1).toJson ();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(0, 1, 1).toJson ();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultData(0, 1, 1).toJson ();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
		startData[4].customize = defaultData(0, 1, 1).toJson ();
        resetBattlefield(startData);

        yield return pass("heroIdle");
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2, "Should kill two enemies");
        yield return pass("heroIdle");
        // With the extra attack gone, the second turn should kill just 1 of the 2 left.
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, "No dual strike in next turn");
    }

    IEnumerator testStrikeBack1 ()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2), new Vector3(3, 2), new Vector3(4, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        // The hero (power 1, hp 2) faces two StrikeBack dungeon units at (3, 2) and (4, 2), both
        // within reach of its range-4 PenetrationAttack.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = oneTurnTestData(1, 2, 2).toJson ();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = strikeBackTestData(1, 2, 2).toJson ();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = strikeBackTestData(1, 2, 2).toJson ();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);

        yield return pass("heroIdle");
        // Three chessmen becoming 2 means the hero died: each StrikeBack returned 1 damage, and 2
        // - 1 - 1 = 0 after the first attack.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2, "Chessman 0 should be killed by strike back");
        // Each dungeon unit lost exactly 1 hp, the one hit of the first attack, so the second
        // attack never started.
        test(c1.hp, c1.maxHp - 1, "Chessman 0 should not trigger the second attack");
        test(c2.hp, c2.maxHp - 1, "Chessman 0 should not trigger the second attack");
    }

    IEnumerator testStrikeBack2 ()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2), new Vector3(3, 2), new Vector3(4, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // Hero hp is raised to 5 and the targets' hp to 3, so the hero survives the first round of
        // strike-backs (5 - 2 = 3) and can attack again.
        startData[0].customize = oneTurnTestData(1, 5, 5).toJson ();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = strikeBackTestData(1, 3, 3).toJson ();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = strikeBackTestData(1, 3, 3).toJson ();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);

        yield return pass("heroIdle");
        // Two power-1 hits should leave each target at maxHp - 2, here 3 - 2 = 1.
        test(c1.hp, c1.maxHp - 2, "Chessman 0 should trigger the second attack");
        test(c2.hp, c2.maxHp - 2, "Chessman 0 should trigger the second attack");
    }

    IEnumerator testStrikeBack3 ()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 2), new Vector3(2, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // A third argument of type string selects the defaultData overload that takes a combat
        // component, so this dungeon unit has power 1, hp 10 and AttackNearOne.
        startData[0].customize = defaultData(1, 10, "AttackNearOne").toJson ();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testData(1, 10, 10).toJson ();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        ConditionData strikeBackData = new ConditionData();
        strikeBackData.name = "StrikeBack";
        // StrikeBack is added on top of the DualStrike from testData, so the hero both answers
        // attacks and attacks twice.
        c1.cm.addCondition(strikeBackData, null);

        yield return pass("heroIdle");
        // Traced: c0 hits c1 for 1, c1 strikes back for 1 and then lands two power-1 attacks, so
        // c0 ends at 10 - 1 - 2 = 7 and c1 at 9.
        test(c0.hp, c0.maxHp - 1 - 2, "hp = max hp - strike back - dual strike");
        test(c1.hp, c1.maxHp - 1, "should take damage from c0");
    }

    /// <summary>
    /// Starts from a fresh ChessmanData rather than defaultChessmanData, so it has no components or
    /// conditions until a caller adds them; hp and maxHp are set separately.
    /// </summary>
    ChessmanData defaultData(float power, float hp, float maxHp)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        
        return data;
    }

    /// <summary>
    /// Unlike the float overload, this one starts from defaultChessmanData, sets hp and maxHp to
    /// the same value, and attaches one UnitCombat component, named by combat, with range "2".
    /// </summary>
    ChessmanData defaultData(float power, float hp, string combat)
    {
        ChessmanData data = defaultChessmanData();
        data.power = data.originalPower = power;
        data.hp = data.maxHp = hp;

		data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData ();
        data.components [0].type = ChessmanComponent.Type.UnitCombat;
		data.components [0].name = combat;
		data.components [0].param = new Dictionary<string, string> ();
		data.components [0].param ["range"] = "2";
        
        return data;
    }

    ChessmanData testData(float power, float hp, float maxHp)
    {
        ChessmanData data = defaultData(power, hp, maxHp);
        
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData ();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		// PenetrationAttack with range "4" and the lightning effect; oneTurnTestData and
		// strikeBackTestData repeat this component exactly.
		data.components[0].name = "PenetrationAttack";
		data.components[0].param = new Dictionary<string, string> ();
		data.components[0].param ["range"] = "4";
		data.components[0].param ["effect"] = "lightning";

		data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        // DualStrike is the lasting variant that testMerge and testDualStrike1 expect to stay
        // across turns.
        data.conditions[0].name = "DualStrike";
        return data;
    }

    ChessmanData oneTurnTestData(float power, float hp, float maxHp)
    {
        ChessmanData data = defaultData(power, hp, maxHp);
        
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData ();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		data.components[0].name = "PenetrationAttack";
		data.components[0].param = new Dictionary<string, string> ();
		data.components[0].param ["range"] = "4";
		data.components[0].param ["effect"] = "lightning";

		data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        // The one-turn variant, expected to be removed after a turn.
        data.conditions[0].name = "DualStrikeOneTurn";
        return data;
    }

    ChessmanData strikeBackTestData(float power, float hp, float maxHp)
    {
        ChessmanData data = defaultData(power, hp, maxHp);
        
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData ();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		data.components[0].name = "PenetrationAttack";
		data.components[0].param = new Dictionary<string, string> ();
		data.components[0].param ["range"] = "4";
		data.components[0].param ["effect"] = "lightning";

        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        // Giving the dungeon units StrikeBack makes each one answer the hero's attacks, as the
        // strike-back cases expect.
        data.conditions[0].name = "StrikeBack";
        return data;
    }

    /// <summary>
    /// Condition data for addCondition; each call builds a new object, so repeated additions never
    /// share an instance.
    /// </summary>
    ConditionData dualStrikeConditionData()
    {
        ConditionData data = new ConditionData();
        data.name = "DualStrike";
        return data;
    }

    ConditionData oneTurnConditionData()
    {
        ConditionData data = new ConditionData();
        data.name = "DualStrikeOneTurn";
        return data;
    }
}
