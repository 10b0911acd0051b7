/*
 * Tests HpEnhancer, a BattleStart component that raises hp and maxHp of a friendly neighbour for
 * the battle. Every case resets the battlefield with one plain unit at (0,0) and one HpEnhancer
 * unit, then records the plain unit's hp and maxHp. It advances through endOfBattleStart to check
 * the boost, then waits for heroIdle, so the next case starts from the idle state. The cases vary
 * the plain unit's camp, the distance between the two, and whether a dispel hits the enhancer
 * before battle start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestHpEnhancer : GamePlayTestScript {

    public TestHpEnhancer() {
    }

    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test with friends around");
        yield return StartCoroutine(testWithFriendsAround());
        endTestCaseGroup();

        startTestCaseGroup("Test with enemies around");
        yield return StartCoroutine(testWithEnemiesAround());
        endTestCaseGroup();

        startTestCaseGroup("Test with remote friends");
        yield return StartCoroutine(testWithRemoteFriends());
        endTestCaseGroup();

        startTestCaseGroup("Test when dispelled");
        yield return StartCoroutine(testWhenDispelled());
        endTestCaseGroup();
    }

    IEnumerator testWithFriendsAround() {
        Vector3[] points = new Vector3[2] {
            new Vector3(0f, 0f),
            new Vector3(1f, 0f)
        };
        // The neighbour starts at 4 of 4 hp, so a boost of 1 should give 5 of 5 after battle
        // start.
        float additionMaxHp = 1f;
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2f, 4f, 4f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = hpEnhancerChessmanData(2f, 4f, 4f, additionMaxHp).toJson();

        resetBattlefield(startData);
        Chessman c = gm.bf.unitController.getChessman(points[0]);
        float oldHp = c.hp;
        float oldMaxHp = c.maxHp;

        yield return pass("endOfBattleStart");
        test(c.hp, oldHp + additionMaxHp, "Chessman's HP should be increased");
        test(c.maxHp, oldMaxHp + additionMaxHp, "Chessman's max HP should be increased");

        // Once back at heroIdle both values must return to 4, so the boost lasts only through the
        // battle.
        yield return waitForState("heroIdle");
        test(c.hp, oldHp, "Chessman's hp should be reverted");
        test(c.maxHp, oldMaxHp, "Chessman's max hp should be reverted");
    }

    IEnumerator testWithEnemiesAround() {
        Vector3[] points = new Vector3[2] {
            new Vector3(0f, 0f),
            new Vector3(1f, 0f)
        };
        float additionMaxHp = 1f;
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        // Same layout, but the neighbour belongs to the Dungeon camp and must not be boosted.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(2f, 4f, 4f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = hpEnhancerChessmanData(2f, 4f, 4f, additionMaxHp).toJson();

        resetBattlefield(startData);
        Chessman c = gm.bf.unitController.getChessman(points[0]);
        float oldHp = c.hp;
        float oldMaxHp = c.maxHp;

        yield return pass("endOfBattleStart");
        test(c.hp, oldHp, "Chessman's HP shouldn't be increased");
        test(c.maxHp, oldMaxHp, "Chessman's max HP shouldn't be increased");

        yield return waitForState("heroIdle");
    }

    IEnumerator testWithRemoteFriends() {
        // (4,0) is four cells from the plain unit, and no boost is expected at that distance.
        Vector3[] points = new Vector3[2] {
            new Vector3(0f, 0f),
            new Vector3(4f, 0f)
        };
        float additionMaxHp = 1f;
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2f, 4f, 4f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = hpEnhancerChessmanData(2f, 4f, 4f, additionMaxHp).toJson();

        resetBattlefield(startData);
        Chessman c = gm.bf.unitController.getChessman(points[0]);
        float oldHp = c.hp;
        float oldMaxHp = c.maxHp;

        yield return pass("endOfBattleStart");
        test(c.hp, oldHp, "Chessman's HP shouldn't be increased");
        test(c.maxHp, oldMaxHp, "Chessman's max HP shouldn't be increased");

        yield return waitForState("heroIdle");
    }

    IEnumerator testWhenDispelled() {
        Vector3[] points = new Vector3[2] {
            new Vector3(0f, 0f),
            new Vector3(1f, 0f)
        };
        float additionMaxHp = 1f;
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2f, 4f, 4f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = hpEnhancerChessmanData(2f, 4f, 4f, additionMaxHp).toJson();

        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(dispelLeaderData());
        resetHeroHand(null, leaders);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        float oldHp = c.hp;
        float oldMaxHp = c.maxHp;

        // The dispel is used on the enhancer at (1,0) before endOfBattleStart, so its BattleStart
        // effect is expected never to apply.
        yield return useLeaderSkillOn(0, points[1], 0);
        yield return pass("endOfBattleStart");
        test(c.hp, oldHp, "Chessman's HP shouldn't be increased");
        test(c.maxHp, oldMaxHp, "Chessman's max HP shouldn't be increased");

        yield return waitForState("heroIdle");
    }

    // Test Util
    ChessmanData defaultData(float power, float hp, float maxHp) {
        // Built from an empty ChessmanData rather than the base defaults, with power and
        // originalPower both set to the same value.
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

    ChessmanData hpEnhancerChessmanData(float power, float hp, float maxHp, float additionMaxHp) {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;

        data.components = new ChessmanComponentData[] {
            new ChessmanComponentData()
        };
        // BattleStart is the trigger type, which is why the cases step through endOfBattleStart
        // before checking.
        data.components[0].type = ChessmanComponent.Type.BattleStart;
        data.components[0].name = "HpEnhancer";
        data.components[0].param = new Dictionary<string, string>();
        // Stored as text, e.g. 1f becomes "1".
        data.components[0].param["additionMaxHp"] = additionMaxHp.ToString();

        return data;
    }

    ChessmanData dispelLeaderData() {
        // A leader built from scratch with 99 of 99 SP, so the dispel costing 1 SP can be paid;
        // its action is ImpDispel with actionSP 1.
        ChessmanData data = new ChessmanData();
        data.type = Chessman.ChessmanType.Leader;
        data.atlas = "chessman atlas 0";
        data.sprite = "head hero mage";
        data.type = Chessman.ChessmanType.Leader;
        data.sp = data.maxSp = 99f;
        data.components = new ChessmanComponentData[] {
            new ChessmanComponentData()
        };
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpDispel";
        data.components[0].param["param"] = "{\"actionSP\": \"1\"}";
        return data;
    }
}
