/*
 * Tests the EnchantmentReinforcement component, which adds units to the board at battle end. Each
 * case places one or more units, creates an enchantment on (2,2), waits, passes to heroIdle and
 * counts the units on the board. The camp group pairs each enchantment camp with a holder of each
 * camp. The valid-points group fills the area around the enchantment. The life-turn group counts
 * the units added on each pass and checks that the enchantment is removed when its time runs out.
 * testData builds the component, and testLiftTimeData narrows it to one unit per turn with a time
 * limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestEnchantmentReinforcement : GamePlayTestScript {
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

        startTestCaseGroup("test camp");
        // The two camp arguments test the same enchantment camp against a Dungeon holder and a
        // Hero holder.
        yield return StartCoroutine(testNeutral(DCPlayer.Camp.Dungeon));
        yield return StartCoroutine(testNeutral(DCPlayer.Camp.Hero));
        yield return StartCoroutine(testDungeonCamp(DCPlayer.Camp.Dungeon));
        yield return StartCoroutine(testDungeonCamp(DCPlayer.Camp.Hero));
        yield return StartCoroutine(testHeroCamp(DCPlayer.Camp.Dungeon));
        yield return StartCoroutine(testHeroCamp(DCPlayer.Camp.Hero));
        endTestCaseGroup();

        startTestCaseGroup("test valid points");
        yield return StartCoroutine(testNoValidPoints());
        endTestCaseGroup();

        startTestCaseGroup("test life turn");
        // The overload with no argument covers a time of -1. The others cover lifetimes of 1 to 3
        // turns.
        yield return StartCoroutine(testLifeTime());
        yield return StartCoroutine(testLifeTime(1));
        yield return StartCoroutine(testLifeTime(2));
        yield return StartCoroutine(testLifeTime(3));
        endTestCaseGroup();

        yield return pass("heroIdle");

    }

    private IEnumerator testNeutral(DCPlayer.Camp holderCamp) {
        Vector3[] points = {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        // holderCamp decides which camp owns the single unit standing on the enchanted point.
        startData[0] = new DungeonChessmanStartData("0", points[0], holderCamp);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        // neutral enchantment shoud not has camp value
        createEnchantment(testData("Near"), points[0], DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);
        yield return pass("heroIdle");
        // Only units of holderCamp are counted. The expected 5 is the holder plus one unit for
        // each of the four entries in testData's summonData.
        test(gm.bf.unitController.getChessmanList(holderCamp, UnitController.CapabilityFilterLevel.All).Count, 5, "should summon reinforcement");
    }

    private IEnumerator testDungeonCamp(DCPlayer.Camp holderCamp) {
        Vector3[] points = {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], holderCamp);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        createEnchantment(testData("Near"), points[0], DCPlayer.Camp.Dungeon);
        yield return new WaitForSeconds(1.0f);
        yield return pass("heroIdle");
        // A Dungeon enchantment is expected to summon only for a Dungeon holder. Otherwise the
        // holder's camp keeps its single unit.
        if (holderCamp == DCPlayer.Camp.Dungeon) {
            test(gm.bf.unitController.getChessmanList(holderCamp, UnitController.CapabilityFilterLevel.All).Count, 5, "should summon reinforcement");
        } else {
            test(gm.bf.unitController.getChessmanList(holderCamp, UnitController.CapabilityFilterLevel.All).Count, 1, "should not summon reinforcement");
        }
    }

    private IEnumerator testHeroCamp(DCPlayer.Camp holderCamp) {
        Vector3[] points = {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], holderCamp);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        createEnchantment(testData("Near"), points[0], DCPlayer.Camp.Hero);
        yield return new WaitForSeconds(1.0f);
        yield return pass("heroIdle");
        // This mirrors testDungeonCamp: a Hero enchantment summons only when the holder is Hero.
        if (holderCamp == DCPlayer.Camp.Hero) {
            test(gm.bf.unitController.getChessmanList(holderCamp, UnitController.CapabilityFilterLevel.All).Count, 5, "should summon reinforcement");
        } else {
            test(gm.bf.unitController.getChessmanList(holderCamp, UnitController.CapabilityFilterLevel.All).Count, 1, "should not summon reinforcement");
        }
    }

    private IEnumerator testNoValidPoints() {
        // The nine points form the 3x3 block from (1,1) to (3,3), so the centre and all eight
        // points around it are occupied.
        Vector3[] points = {new Vector3(2, 2), new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1),
            new Vector3(1, 2), new Vector3(3, 2), new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 3)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        for (int i = 0; i < points.Length; i++) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultChessmanData().toJson();
        }
        resetBattlefield(startData);

        // neutral enchantment shoud not has camp value
        createEnchantment(testData("Near"), points[0], DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);
        yield return pass("heroIdle");
        // The count covers every camp. Staying at 9 means none of the four summon entries found a
        // free point within the Near range.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 9, "should not summon more units");
    }

    private IEnumerator testLifeTime() {
        Vector3[] points = {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        // A time of -1 is used here, and the enchantment is not expected to be destroyed.
        createEnchantment(testLiftTimeData(-1), points[0], DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);
        yield return pass("heroIdle");
        // Each pass is expected to add one unit: 1 + 1 = 2 after the first pass and 3 after the
        // second.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 2, "should summon reinforcement");
        yield return pass("heroIdle");
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 3, "should summon reinforcement");
    }

    private IEnumerator testLifeTime(int life) {
        Vector3[] points = {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        createEnchantment(testLiftTimeData(life), points[0], DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);

        // The expected count after pass i is the holder plus i + 1 summons. For example, with life
        // 3 the counts are 2, 3 and 4.
        for (int i = 0; i < life; i++) {
            yield return pass("heroIdle");
            test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1 + i + 1, "should summon reinforcement");
        }

        // After life passes, the enchantment list is expected to be empty.
        test(gm.bf.enchantmentController.getEnchantments().Count, 0, "should destroy");
    }

    private EnchantmentData testData(string range) {
        EnchantmentData data = defaultEnchantmentData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.BattleEnd;
        data.components[0].name = "EnchantmentReinforcement";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["range"] = range;
        // There are four single-id groups; the camp tests expect one summoned unit per group.
        data.components[0].param["summonData"] = "[[\"1\"], [\"1\"], [\"1\"], [\"1\"]]";
        return data;
    }

    private EnchantmentData testLiftTimeData(int lifeTurn) {
        EnchantmentData data = testData("Near");
        // Overwriting summonData with a single group makes each turn add exactly one unit, which
        // the per-pass counts rely on.
        data.components[0].param["summonData"] = "[[\"1\"]]";
        // The turn count is stored as text, so -1 becomes "-1".
        data.components[0].param["time"] = lifeTurn.ToString();

        return data;
    }
}
