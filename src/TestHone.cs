/*
 * Tests the Hone component, which grants SP to the hero's leaders when its chessman takes damage.
 * Each case puts one Hone chessman (1 hp, amount 2) at (2,2) and gives the hero two fireball
 * leaders at 1 of 6 SP. Leader 0 then fires on that chessman, and the case reads both leaders' SP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestHone : GamePlayTestScript {

    public TestHone() {
    }

    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        yield return StartCoroutine(testAddSP());
        yield return StartCoroutine(testZeroDamage());
        endTestCaseGroup();
    }

    IEnumerator testAddSP() {
        Vector3[] points = new Vector3[1] {
            new Vector3(2f, 2f),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(2, 1).toJson();
        resetBattlefield(startData);

        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(fireballLeader(1, 1, 6));
        leaders.Add(fireballLeader(1, 1, 6));
        resetHeroHand(null, leaders);

        yield return useLeaderSkillOn(0, points[0], 0);

        // Leader 0 pays the fireball's actionSP of 1 and gains 2: 1 − 1 + 2 = 2; leader 1 only
        // gains: 1 + 2 = 3.
        test(gm.hero.leader[0].sp, 2f, "check final sp " + gm.hero.leader[0].sp);
        test(gm.hero.leader[1].sp, 3f, "check leader 2 sp" + gm.hero.leader[1].sp);
    }

    IEnumerator testZeroDamage() {
        Vector3[] points = new Vector3[1] {
            new Vector3(2f, 2f),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(2, 1).toJson();
        resetBattlefield(startData);

        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(fireballLeader(1, 1, 6));
        leaders.Add(fireballLeader(1, 1, 6));
        resetHeroHand(null, leaders);

        // A Shield condition, carrying only its name, is added directly to the Hone chessman
        // before the skill.
        Chessman c = gm.bf.unitController.getChessman(points[0]);
        ConditionData shield = new ConditionData();
        shield.name = "Shield";
        c.cm.addCondition(shield, null);

        yield return useLeaderSkillOn(0, points[0], 0);

        // Shield is the only difference from testAddSP, so both leaders are expected to stay at
        // their post-cost values: 1 − 1 = 0 and an untouched 1.
        test(gm.hero.leader[0].sp, 0f, "should not add sp");
        test(gm.hero.leader[1].sp, 1f, "should not add sp");
    }

    ChessmanData testData(float amount, float hp) {
        ChessmanData data = defaultChessmanData();
        // hp and maxHp are both set to the given value, which is 1 in both cases.
        data.hp = data.maxHp = hp;
        data.components = new ChessmanComponentData[] {
            new ChessmanComponentData()
        };
        data.components[0].type = ChessmanComponent.Type.DidTakeDamage;
        data.components[0].name = "Hone";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["amount"] = amount.ToString();

        return data;
    }

    ChessmanData fireballLeader(float power, float sp, float maxSp) {
        ChessmanData data = defaultLeaderData();
        data.sp = sp;
        data.maxSp = maxSp;
        data.components = new ChessmanComponentData[] {
            new ChessmanComponentData()
        };
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpFireball";
        // Builds the nested action parameters as a JSON string; with power 1 it reads
        // {"power":"1","actionSP":"1"}.
        data.components[0].param["param"] = "{\"power\":\"" + power.ToString() + "\",\"actionSP\":\"1\"}";

        return data;
    }
}
