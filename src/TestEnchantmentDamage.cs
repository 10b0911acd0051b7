/*
 * Tests the EnchantmentDamage enchantment component. Each case rebuilds the board with
 * resetBattlefield and places an enchantment built by testData(99) on a unit's point. It then
 * waits one second, passes to heroIdle and compares the unit's hp with the expected value. The hp
 * group varies the target: a plain unit, a Mascot, an empty point, and a unit that also carries a
 * second damage source. The camp group varies the camp given to the enchantment. startTest chains
 * the cases as nested coroutines, so each case ends before the next one resets the board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestEnchantmentDamage : GamePlayTestScript {
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

        // The hp group expects a kill on an ordinary unit and no change on a Mascot. The
        // empty-board case only has to reach heroIdle without a failure.
        startTestCaseGroup("test hp");
        yield return StartCoroutine(testHp());
        yield return StartCoroutine(testMascot());
        yield return StartCoroutine(testNoUnit());
        yield return StartCoroutine(testZeroHp());
        endTestCaseGroup();

        startTestCaseGroup("test camp");
        yield return StartCoroutine(testDifferentCamp());
        yield return StartCoroutine(testSameCamp());
        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    private IEnumerator testHp() {
        Vector3[] points = {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        // The reference is taken before the enchantment is created so that hp can be read from the
        // same object after the battle end.
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        // With power 99 the expected result is hp 0, not a partial loss, so a weaker damage rule
        // would fail here.
        createEnchantment(testData(99), points[0], DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);
        // The hp check comes after this pass because the damage component is registered as
        // BattleEnd.
        yield return pass("heroIdle");
        test(c0.hp, 0f, "chessman should take damge");
    }

    private IEnumerator testMascot() {
        Vector3[] points = {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // The only difference from testHp is the Mascot condition added by mascotData.
        startData[0].customize = mascotData().toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        createEnchantment(testData(99), points[0], DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);
        yield return pass("heroIdle");
        // Comparing with maxHp rather than a fixed number means any damage at all fails the case.
        test(c0.hp, c0.maxHp, "mascot cannot be a target");
    }

    private IEnumerator testNoUnit() {
        // Passing null leaves the board empty, so the enchantment at Vector3.zero has no unit to
        // hit. The case makes no assertion and only needs the pass to complete.
        resetBattlefield(null);

        createEnchantment(testData(99), Vector3.zero, DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);

        yield return pass("heroIdle");
    }

    private IEnumerator testZeroHp() {
        Vector3[] points = {new Vector3(2, 2), new Vector3(4, 4)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData().toJson();
        // The second unit belongs to the Hero camp and carries KeelungFirestorm, which is also a
        // BattleEnd component. Both damage sources therefore act in the same battle end.
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = keelungFirestorm().toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        createEnchantment(testData(99), points[0], DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);
        yield return pass("heroIdle");
        // Only the final hp of 0 is asserted; the ordering of the two damage sources is not
        // checked.
        test(c0.hp, 0f, "chessman should be killed by firestorm without any script error");
    }

    private IEnumerator testDifferentCamp() {
        Vector3[] points = {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        // A Hero enchantment under a Dungeon unit is expected to leave hp at maxHp.
        createEnchantment(testData(99), points[0], DCPlayer.Camp.Hero);
        yield return new WaitForSeconds(1.0f);
        yield return pass("heroIdle");
        test(c0.hp, c0.maxHp, "do nothing for different camp");
    }

    private IEnumerator testSameCamp() {
        Vector3[] points = {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        // The same setup with a Dungeon enchantment is expected to kill the unit.
        createEnchantment(testData(99), points[0], DCPlayer.Camp.Dungeon);
        yield return new WaitForSeconds(1.0f);
        yield return pass("heroIdle");
        test(c0.hp, 0f, "work for same camp");
    }

    private ChessmanData mascotData() {
        ChessmanData data = defaultChessmanData();
        // A new one-element array replaces any conditions from defaultChessmanData, so Mascot is
        // the unit's only condition.
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Mascot";
        return data;
    }

    private ChessmanData keelungFirestorm() {
        ChessmanData data = defaultChessmanData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.BattleEnd;
        data.components[0].name = "KeelungFirestorm";
        data.components[0].param = new Dictionary<string, string>();
        // All four power parameters are set to the same value, so any of them gives 99.
        data.components[0].param["minPower"] = "99";
        data.components[0].param["maxPower"] = "99";
        data.components[0].param["newMinPower"] = "99";
        data.components[0].param["newMaxPower"] = "99";
        return data;
    }

    private EnchantmentData testData(float power) {
        EnchantmentData data = defaultEnchantmentData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.BattleEnd;
        data.components[0].name = "EnchantmentDamage";
        data.components[0].param = new Dictionary<string, string>();
        // The float is stored as text: for example, 99f becomes "99".
        data.components[0].param["power"] = power.ToString();
        return data;
    }

}
