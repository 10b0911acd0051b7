/*
 * Tests the Insane BattleStart component together with the Chaos and ChaosOneTurn conditions.
 * startTest waits for heroIdle and then runs a base group and a multiple-targets group. Each case
 * puts an Insane unit of the Hero camp at the origin, with its damage and target count as
 * component params, beside other units. It then passes to endOfBattleStart or heroIdle and checks
 * hp or IEnemyFilter condition counts. The cases expect that Insane hurts Chaos-afflicted enemies
 * but not allies, leaves itself without an IEnemyFilter, and gives an enemy one. A one-turn chaos
 * is gone by heroIdle, and with several targets each is hit at most once, up to count of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TestInsane : GamePlayTestScript {

    public TestInsane() {
    }

    public override IEnumerator startTest() {
        // Every case that passes only to endOfBattleStart waits for heroIdle before returning, so
        // each following case also starts from heroIdle.
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base test");
        yield return StartCoroutine(testAlly());
        yield return StartCoroutine(testEnemy());
        yield return StartCoroutine(testSelf());
        yield return StartCoroutine(testAddChaos());
        yield return StartCoroutine(testChaosOneTurn());


        endTestCaseGroup();

        startTestCaseGroup("multiple targets");
        yield return StartCoroutine(testUnitMoreThanCount1());
        yield return StartCoroutine(testUnitMoreThanCount2());
        yield return StartCoroutine(testUnitEqualCount());
        yield return StartCoroutine(testUnitLessThanCount1());
        endTestCaseGroup();
    }

    IEnumerator testAlly() {
        Vector3[] points = new [] {
            Vector3.zero, new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // insaneData(1, 1) gives power 1 and count 1. The ally at (2,2) has Chaos and hp 2.
        startData[0].customize = insaneData(1, 1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = chaosData(2).toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        yield return pass("endOfBattleStart");
        // The Chaos ally belongs to the Hero camp like the Insane unit, so its hp must stay at
        // maxHp 2 after battle start.
        test(c1.hp, c1.maxHp, "Allies can not be targets");
        yield return waitForState("heroIdle");
    }

    IEnumerator testEnemy() {
        Vector3[] points = new [] {
            Vector3.zero, new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = insaneData(1, 1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = chaosData(2).toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        yield return pass("endOfBattleStart");
        // Here the Chaos unit is in the Dungeon camp, and one hit of power 1 takes it from 2 to
        // the expected 1.
        test(c1.hp, c1.maxHp - 1, "Enemies can be targets");
        yield return waitForState("heroIdle");
    }

    IEnumerator testSelf() {
        Vector3[] points = new [] {
            Vector3.zero
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = insaneData(1, 1).toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        yield return pass("endOfBattleStart");
        // With no other unit on the field, getConditions is expected to return null rather than an
        // empty list for the Insane unit itself.
        test(c0.cm.getConditions<IEnemyFilter>(), null, "Self cannot be a target");
        yield return waitForState("heroIdle");
    }

    IEnumerator testAddChaos() {
        Vector3[] points = new [] {
            Vector3.zero, new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = insaneData(1, 1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        // The enemy has no Chaos of its own. defaultData gives it hp 1 and no conditions.
        startData[1].customize = defaultData(1).toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        yield return pass("endOfBattleStart");
        // After battle start the enemy must hold exactly one IEnemyFilter condition, which Insane
        // added.
        test(c1.cm.getConditions<IEnemyFilter>().Count, 1, "SHould get chaos");
        yield return waitForState("heroIdle");
    }

    IEnumerator testChaosOneTurn() {
        Vector3[] points = new [] {
            Vector3.zero, new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = insaneData(1, 1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(1).toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        ConditionData chaosOneTurn = new ConditionData();
        chaosOneTurn.name = "ChaosOneTurn";
        // ChaosOneTurn is added by hand before battle start, and the test counts it as an
        // IEnemyFilter condition.
        c1.cm.addCondition(chaosOneTurn);
        yield return pass("endOfBattleStart");
        // Two are expected: the ChaosOneTurn added above plus the one from Insane.
        test(c1.cm.getConditions<IEnemyFilter>().Count, 2, "SHould get chaos");
        yield return waitForState("heroIdle");
        // By heroIdle the one-turn condition must be removed, leaving only the one from Insane.
        test(c1.cm.getConditions<IEnemyFilter>().Count, 1, "ONe turn chaos should be destroy");
    }

    #region multiple targets
    IEnumerator testUnitMoreThanCount1() {
        Vector3[] points = new [] {
            Vector3.zero, new Vector3(4, 3), new Vector3(4, 4), new Vector3(3, 4)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // insaneData(1, 2) gives power 1 and count 2 against three Chaos enemies with hp 4 each,
        // 12 in total.
        startData[0].customize = insaneData(1, 2).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = chaosData(4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = chaosData(4).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = chaosData(4).toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);
        yield return pass("heroIdle");
        // Two hits of 1 on 12 total hp give the expected 10.
        test(c1.hp + c2.hp + c3.hp, 10f, "check total hp. " + (c1.hp + c2.hp + c3.hp));
        // hp above maxHp - 2 means the unit lost less than 2, so with power 1 it was hit at most
        // once.
        test(c1.hp > c1.maxHp - 2, true, "cannot hit any target twice");
        test(c2.hp > c2.maxHp - 2, true, "cannot hit any target twice");
        test(c3.hp > c3.maxHp - 2, true, "cannot hit any target twice");
    }

    IEnumerator testUnitMoreThanCount2() {
        Vector3[] points = new [] {
            Vector3.zero, new Vector3(4, 3), new Vector3(4, 4)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // Count 1 against two enemies of hp 4 gives one hit, so the total drops from 8 to 7.
        startData[0].customize = insaneData(1, 1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = chaosData(4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = chaosData(4).toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        yield return pass("heroIdle");
        test(c1.hp + c2.hp, 7f, "check total hp. " + (c1.hp + c2.hp));
    }

    IEnumerator testUnitEqualCount() {
        Vector3[] points = new [] {
            Vector3.zero, new Vector3(4, 3), new Vector3(4, 4), new Vector3(3, 4)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // Count 3 matches the three enemies, so the expected total is 12 - 3 = 9, one hit each.
        startData[0].customize = insaneData(1, 3).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = chaosData(4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = chaosData(4).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = chaosData(4).toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);
        yield return pass("heroIdle");
        test(c1.hp + c2.hp + c3.hp, 9f, "check total hp. " + (c1.hp + c2.hp + c3.hp));
        test(c1.hp > c1.maxHp - 2, true, "cannot hit any target twice");
        test(c2.hp > c2.maxHp - 2, true, "cannot hit any target twice");
        test(c3.hp > c3.maxHp - 2, true, "cannot hit any target twice");
    }

    IEnumerator testUnitLessThanCount1() {
        Vector3[] points = new [] {
            Vector3.zero, new Vector3(4, 3), new Vector3(4, 4)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // Count 3 exceeds the two enemies, so with no repeated targets only two hits land and the
        // total goes from 8 to 6.
        startData[0].customize = insaneData(1, 3).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = chaosData(4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = chaosData(4).toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        yield return pass("heroIdle");
        test(c1.hp + c2.hp, 6f, "check total hp. " + (c1.hp + c2.hp));
    }
    #endregion multiple targets

    /// <summary>
    /// Every unit built in this file has power 0, so none brings attack damage of its own. Its hp
    /// and maxHp are set equal, and its only component is a ChessmanAction MoveToBattlefield.
    /// </summary>
    ChessmanData defaultData(float hp) {
        ChessmanData cData = new ChessmanData();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        cData.power = cData.originalPower = 0;
        cData.hp = cData.maxHp = hp;
        cData.components = new ChessmanComponentData[1];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cData.components[0].name = "MoveToBattlefield";
        return cData;
    }

    /// <summary>
    /// This starts from defaultData and adds one condition named Chaos.
    /// </summary>
    ChessmanData chaosData(float hp) {
        ChessmanData cData = defaultData(hp);
        cData.conditions = new ConditionData[1];
        cData.conditions[0] = new ConditionData();
        cData.conditions[0].name = "Chaos";
        return cData;
    }

    /// <summary>
    /// The Insane unit has hp 1 and a BattleStart component whose params are strings. For example,
    /// insaneData(1, 3) stores power "1" and count "3", and count defaults to 1 when omitted.
    /// </summary>
    ChessmanData insaneData(float damage, int count = 1) {
        ChessmanData cData = new ChessmanData();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        cData.power = cData.originalPower = 0;
        cData.hp = cData.maxHp = 1;
        cData.components = new ChessmanComponentData[2];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cData.components[0].name = "MoveToBattlefield";
        cData.components[1] = new ChessmanComponentData();
        cData.components[1].type = ChessmanComponent.Type.BattleStart;
        cData.components[1].name = "Insane";
        cData.components[1].param = new Dictionary<string, string>();
        cData.components[1].param["power"] = damage.ToString();
        cData.components[1].param["count"] = count.ToString();
        return cData;
    }
}
