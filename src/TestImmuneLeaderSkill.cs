/*
 * Tests the ImmuneLeaderSkill condition through coroutine cases that startTest runs one after
 * another inside named test case groups. Each case builds a battlefield from
 * DungeonChessmanStartData whose customize field holds a ChessmanData serialized with toJson, may
 * set the hero's hand or leaders, then acts and checks hp or condition counts. The expectations
 * are these. A unit with the condition is no valid point for a point-targeted leader action and
 * keeps full hp against point and whole-field leader skills. Splash from a skill aimed at a
 * neighbour still hits it, and unit combat still damages it. A clean-up unit entering next to it
 * leaves the condition in place, repeated copies merge, and UnitController queries at Regular
 * filter level skip it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestImmuneLeaderSkill : GamePlayTestScript {

    public TestImmuneLeaderSkill() {
    }

    public override IEnumerator startTest() {
        // No case starts until the game first reaches the heroIdle state.
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test hero skill");
        yield return StartCoroutine(testHeroSkillWithUnit());
        yield return StartCoroutine(testHeroSkillWithAllField());
        yield return StartCoroutine(testHeroSkillWithSpreading());
        endTestCaseGroup();

        startTestCaseGroup("Test combat");
        yield return StartCoroutine(testCombat());
        endTestCaseGroup();

        startTestCaseGroup("Test with clean up");
        yield return StartCoroutine(testWithCleanUp());
        endTestCaseGroup();

        startTestCaseGroup("Test merge");
        yield return StartCoroutine(testMerge());
        endTestCaseGroup();
        
        startTestCaseGroup("Test unitController API");
        yield return StartCoroutine(testAPI());
        endTestCaseGroup();
    }

    IEnumerator testHeroSkillWithUnit() {
        Vector3[] points = new [] {
            new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        // The unit sits in the Hero camp, and its customize JSON gives power 0, hp 4, maxHp 4 and
        // the ImmuneLeaderSkill condition.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = immuneLeaderSkillChessmanData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> leaderData = new List<ChessmanData>();
        leaderData.Add(fireBallLeaderData());
        // The first argument is null and the second list holds the leaders, so only the fireball
        // leader is set and the hand is not given cards.
        resetHeroHand(null, leaderData);

        // fireBallLeaderData defines exactly one component, so actions[0] is its ActionOnPoint
        // action, and its valid points are expected to be empty because the only chessman on the
        // field is immune.
        List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();
        List<Vector3> fireballValidPoints = actions[0].getValidPoints();
        test(fireballValidPoints == null || fireballValidPoints.Count == 0, true, "Chessman shouldn't be the target of hero skill");

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        // The skill is used on the immune unit's point anyway. A fireball of power 1 landing would
        // leave hp at 3 instead of the expected 4.
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c.hp, c.maxHp, "Chessman shouldn't be attacked by hero");
    }

    IEnumerator testHeroSkillWithAllField() {
        Vector3[] points = new [] {
            new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        // Here the unit is in the Dungeon camp, so it is the side a field-wide hero skill would
        // hit.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = immuneLeaderSkillChessmanData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> leaderData = new List<ChessmanData>();
        leaderData.Add(fireStormLeaderData());
        resetHeroHand(null, leaderData);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0], 0);
        // The fire storm parameters give minPower 1 and maxPower 3, so any hit would drop hp to
        // between 3 and 1; the test expects it to stay at 4.
        test(c.hp, c.maxHp, "Chessman shouldn't be attacked by hero");
    }

    IEnumerator testHeroSkillWithSpreading() {
        Vector3[] points = new [] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        // The aimed unit would take targetDamage 3, and each other unit reached by the storm would
        // take otherDamage 1.
        float targetDamage = 3;
        float otherDamage = 1;
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        // The plain unit at (2,2) is the one aimed at. The immune unit at (3,2) only receives the
        // spread damage.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(0, 4, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = immuneLeaderSkillChessmanData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> leaderData = new List<ChessmanData>();
        leaderData.Add(arcaneStormLeaderData(targetDamage, otherDamage));
        resetHeroHand(null, leaderData);

        // The chessman checked is the immune one at points[1], not the target at points[0].
        Chessman c = gm.bf.unitController.getChessman(points[1]);
        yield return useLeaderSkillOn(0, points[0], 0);
        // With maxHp 4 and otherDamage 1, the immune unit is expected to end at hp 3. So the
        // immunity blocks direct targeting but not spreading damage.
        test((float)c.hp, (float)(c.maxHp - otherDamage), "Chessman should be attacked");
    }

    IEnumerator testCombat() {
        Vector3[] points = new [] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // The Dungeon unit has power 2 and an AttackNearOne combat component, and the immune Hero
        // unit stands beside it at (3,2).
        startData[0].customize = defaultData(2, 4, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = immuneLeaderSkillChessmanData(0, 4, 4).toJson();
        resetBattlefield(startData);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        yield return pass("heroIdle");
        // The expected hp after passing to heroIdle is 4 - 2 = 2, so combat damage from another
        // unit still lands on an immune chessman.
        test((float)c2.hp, (float)(c2.maxHp - c1.power), "Chessman 2 should be attacked by chessman 1");
    }

    IEnumerator testWithCleanUp() {
        Vector3[] points = new [] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        // Only the immune unit at points[1] is placed, which leaves points[0] empty for the card
        // played from hand.
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[0].customize = immuneLeaderSkillChessmanData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(cleanUpChessmanData(0, 4, 4));
        // This single-argument call sets the hero's hand to the clean-up chessman, unlike the
        // leader-only calls above.
        resetHeroHand(handData);
        Chessman c = gm.bf.unitController.getChessman(points[1]);
        yield return pass("heroIdle");
        // Hand card 0 is placed on (2,2), next to the immune unit, and its DidEnterBattlefield
        // CleanUp component runs on entry. The test counts ICapabilityFilter conditions as the
        // immunity and expects exactly one to remain.
        yield return playHandChessmanOn(0, points[0], 0);
        test(c.cm.getConditions<ICapabilityFilter>() != null && c.cm.getConditions<ICapabilityFilter>().Count == 1, true, "Chessman shouldn't be cleaned up");
    }

    IEnumerator testMerge() {
        Vector3[] points = new [] {
            new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = immuneLeaderSkillChessmanData(0, 4, 4).toJson();
        resetBattlefield(startData);

        // The unit already carries one ImmuneLeaderSkill condition from its customize data. The
        // two added below bring three copies in all, yet the count must stay at 1.
        Chessman c = gm.bf.unitController.getChessman(points[0]);
        c.cm.addCondition(immuneLeaderSkillData());
        c.cm.addCondition(immuneLeaderSkillData());
        test(c.cm.getConditions<ICapabilityFilter>().Count, 1, "Two conditions should be merged into one");
        // A single yield keeps this a coroutine, which startTest can wait on like the other cases.
        yield return null;
    }

    IEnumerator testAPI() {
        Vector3[] points = new [] {
            new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = immuneLeaderSkillChessmanData(0, 4, 4).toJson();
        resetBattlefield(startData);


        // Without a filter level this same call returns the unit, as the earlier cases rely on. At
        // Regular level the immune unit is expected to be filtered out, so the result must be
        // null.
        Chessman c = gm.bf.unitController.getChessman(points[0], UnitController.CapabilityFilterLevel.Regular);
        test(c, null, "getChessman (point, FilterLevel)");

        // The bool result must be false for the same reason. The out parameter reuses c.
        bool b = gm.bf.unitController.tryGetChessman(points[0], out c, UnitController.CapabilityFilterLevel.Regular);
        test(b, false, "tryGetChessman (point, FilterLevel");

        // The battlefield holds only the immune unit, so every Regular-level query below is
        // expected to return null or an empty list.
        List<Vector3> r = gm.bf.unitController.getChessmanPoints(UnitController.CapabilityFilterLevel.Regular);
        test(r == null || r.Count == 0, true, "getNonEmptyPoints (FilterLevel)");

        List<Chessman> cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.Regular);
        test(cList == null || cList.Count == 0, true, "getChessmanList (Camp, FilterLevel)");
        cList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.Regular);
        test(cList == null || cList.Count == 0, true, "getChessmanList (FilterLevel)");
        // The neighbourhood queries use Vector3.one as the centre and each must come back empty at
        // Regular level.
        cList = gm.bf.unitController.getNearAllies(DCPlayer.Camp.Dungeon, Vector3.one, UnitController.CapabilityFilterLevel.Regular);
        test(cList == null || cList.Count == 0, true, "getNearAllies (Camp, point, FilterLevel)");
        cList = gm.bf.unitController.getNearEnemies(DCPlayer.Camp.Hero, Vector3.one, UnitController.CapabilityFilterLevel.Regular);
        test(cList == null || cList.Count == 0, true, "getNearEnemies (Camp, point, FilterLevel)");
        cList = gm.bf.unitController.getNearChessman(Vector3.one, UnitController.CapabilityFilterLevel.Regular);
        test(cList == null || cList.Count == 0, true, "getNearChessman (point, FilterLevel)");

        yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// This builds a plain unit with no conditions. power and originalPower are set to the same
    /// value, and its one UnitCombat component is AttackNearOne.
    /// </summary>
    ChessmanData defaultData(float power, float hp, float maxHp) {
        ChessmanData cData = new ChessmanData();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        cData.power = cData.originalPower = power;
        cData.hp = hp;
        cData.maxHp = maxHp;
        cData.components = new ChessmanComponentData[1];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.UnitCombat;
        cData.components[0].name = "AttackNearOne";
        return cData;
    }

    /// <summary>
    /// This unit has the same stats as defaultData, but it has no components and one condition
    /// named ImmuneLeaderSkill with only its name set.
    /// </summary>
    ChessmanData immuneLeaderSkillChessmanData(float power, float hp, float maxHp) {
        ChessmanData cData = new ChessmanData();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        cData.power = cData.originalPower = power;
        cData.hp = hp;
        cData.maxHp = maxHp;
        cData.conditions = new ConditionData[1];
        cData.conditions[0] = new ConditionData();
        cData.conditions[0].name = "ImmuneLeaderSkill";  
        return cData;
    }

    /// <summary>
    /// Three components are set, in array order: a ChessmanAction MoveToBattlefield, an
    /// AttackNearOne combat component, and a DidEnterBattlefield CleanUp.
    /// </summary>
    ChessmanData cleanUpChessmanData(float power, float hp, float maxHp) {
        ChessmanData cData = new ChessmanData();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        cData.power = cData.originalPower = power;
        cData.hp = hp;
        cData.maxHp = maxHp;
        cData.components = new ChessmanComponentData[3];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cData.components[0].name = "MoveToBattlefield";
        cData.components[1] = new ChessmanComponentData();
        cData.components[1].type = ChessmanComponent.Type.UnitCombat;
        cData.components[1].name = "AttackNearOne";
        cData.components[2] = new ChessmanComponentData();
        cData.components[2].type = ChessmanComponent.Type.DidEnterBattlefield;
        cData.components[2].name = "CleanUp";
        return cData;
    }

    /// <summary>
    /// This is a bare condition with only its name set. testMerge adds it directly through the
    /// condition manager.
    /// </summary>
    ConditionData immuneLeaderSkillData() {
        ConditionData cData = new ConditionData();
        cData.name = "ImmuneLeaderSkill";
        return cData;
    }

    /// <summary>
    /// The leader has sp and maxSp of 99 and one ActionOnPoint component. Its param names the
    /// ImpFireball action and passes a JSON string with actionSP 1 and power 1.
    /// </summary>
    ChessmanData fireBallLeaderData() {
        ChessmanData cData = new ChessmanData();
        cData.type = Chessman.ChessmanType.Leader;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "head hero mage";
        cData.type = Chessman.ChessmanType.Leader;
        cData.sp = cData.maxSp = 99;
        cData.components = new ChessmanComponentData[1];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cData.components[0].name = "ActionOnPoint";
        cData.components[0].param = new Dictionary<string, string>();
        cData.components[0].param["name"] = "ImpFireball";
        cData.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"1\"}";
        return cData;
    }

    /// <summary>
    /// The component is ActionOnBattlefield rather than ActionOnPoint, so no single target is
    /// needed. ImpFireStorm takes a minPower and maxPower range.
    /// </summary>
    ChessmanData fireStormLeaderData() {
        ChessmanData cData = new ChessmanData();
        cData.type = Chessman.ChessmanType.Leader;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "head hero mage";
        cData.type = Chessman.ChessmanType.Leader;
        cData.sp = cData.maxSp = 99;
        cData.components = new ChessmanComponentData[1];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cData.components[0].name = "ActionOnBattlefield";
        cData.components[0].param = new Dictionary<string, string>();
        cData.components[0].param["name"] = "ImpFireStorm";
        cData.components[0].param["param"] = "{\"actionSP\": \"1\", \"minPower\": \"1\", \"maxPower\": \"3\"}";
        return cData;
    }

    /// <summary>
    /// The param JSON is built by string concatenation. For example, targetDamage 3 and otherDamage
    /// 1 give {"actionSP": "1", "target": "3", "other": "1"}.
    /// </summary>
    ChessmanData arcaneStormLeaderData(float targetDamage, float otherDamage) {
        ChessmanData cData = new ChessmanData();
        cData.type = Chessman.ChessmanType.Leader;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "head hero mage";
        cData.type = Chessman.ChessmanType.Leader;
        cData.sp = cData.maxSp = 99;
        cData.components = new ChessmanComponentData[1];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cData.components[0].name = "ActionOnPoint";
        cData.components[0].param = new Dictionary<string, string>();
        cData.components[0].param["name"] = "ImpArcaneStorm";
        cData.components[0].param["param"] = "{\"actionSP\": \"1\", \"target\": \"" + targetDamage.ToString() + "\", \"other\": \"" + otherDamage.ToString() + "\"}";
        return cData;
    }
}
