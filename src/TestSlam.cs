/*
 * Checks the Slam component that slamChessmanData attaches to a chessman. The tests expect that
 * when its attack lands on an enemy, the enemy is stunned and does not strike back before the next
 * heroIdle. Most cases reset the battlefield with a Slam chessman and power-1 enemies from
 * defaultData, record hp, advance with pass("heroIdle") and compare hp. The cases vary how the hit
 * lands: adjacent and penetrating attacks, a shield absorbing the hit, a full dodge, a critical
 * strike through a dodge, an enemy four squares away, Slam removed by a leader dispel, and damage
 * from an Alert component instead of combat.
 */
using System.Collections;
using UnityEngine;

public class TestSlam : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test with attacking");
        yield return StartCoroutine(testWithAttackNearOne());
        yield return StartCoroutine(testWithPenetrationAttack());
        endTestCaseGroup();

        startTestCaseGroup("test zero damage, missing and critical");
        yield return StartCoroutine(testZeroDamage());
        yield return StartCoroutine(testMiss());
        yield return StartCoroutine(testMissAndCritical());
        yield return StartCoroutine(testMissAndCriticalZero());
        endTestCaseGroup();

        startTestCaseGroup("Test without attacking");
        yield return StartCoroutine(testWithoutAttacking());
        endTestCaseGroup();

        startTestCaseGroup("Test when dispelled");
        yield return StartCoroutine(testWhenDispelled());
        endTestCaseGroup();

        startTestCaseGroup("Test other damages");
        yield return StartCoroutine(testOtherDamages());
        endTestCaseGroup();
    }

    IEnumerator testWithAttackNearOne()
    {
        // The Slam hero at (0,0) and an AttackNearOne enemy at (1,0) are adjacent. Both have power
        // 1 and hp 4, so a single strike back would show as hp 3 on the hero.
        var points = new Vector3[] { new Vector3(0, 0), new Vector3(1, 0) };
        var startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = slamChessmanData(1, 4, 4, "AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(1, 4, 4, "AttackNearOne").toJson();
        resetBattlefield(startData);
        var c = gm.bf.unitController.getChessman(points[0]);
        var oldHp = c.hp;
        yield return pass("heroIdle");
        test(c.hp, oldHp, "Chessman shouldn't be attacked when the enemy is stunned");
    }

    IEnumerator testWithPenetrationAttack()
    {
        // The enemies at x=2 and x=4 both lie within the range "4" given to PenetrationAttack.
        // Both must end up stunned for the hero's hp to stay at 4.
        var points = new Vector3[] { new Vector3(0, 0), new Vector3(2, 0), new Vector3(4, 0) };
        var startData = new DungeonChessmanStartData[3];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = slamChessmanData(1, 4, 4, "PenetrationAttack").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(1, 4, 4, "PenetrationAttack").toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(1, 4, 4, "PenetrationAttack").toJson();
        resetBattlefield(startData);
        var c = gm.bf.unitController.getChessman(points[0]);
        var oldHp = c.hp;
        yield return pass("heroIdle");
        test(c.hp, oldHp, "Chessman shouldn't be attacked when enemies are stunned");
    }

    IEnumerator testZeroDamage()
    {
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(1, 1) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = slamChessmanData(1, 9, 9, "AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(1, 9, 9, "AttackNearOne").toJson();
        resetBattlefield(startData);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        // A Shield with time "1" on c1 means the hero's hit deals zero damage. The test still
        // expects c1 stunned, so c0 stays at maxHp 9.
        var shield = new ConditionData();
        shield.name = "Shield";
        shield.param = new System.Collections.Generic.Dictionary<string,string>();
        shield.param["time"] = "1";
        c1.cm.addCondition(shield);

        yield return pass("heroIdle");
        test(c0.hp, c0.maxHp, "c1 should be stunned even damage is zero");
    }

    IEnumerator testMiss()
    {
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(1, 1) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = slamChessmanData(1, 9, 9, "AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(1, 9, 9, "AttackNearOne").toJson();
        resetBattlefield(startData);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        // Dodging at percent "100" makes c1 avoid the hit, so no stun is expected. c1 then strikes
        // back with power 1, leaving c0 at 9 − 1 = 8.
        var dodging = new ConditionData();
        dodging.name = "Dodging";
        dodging.param = new System.Collections.Generic.Dictionary<string,string>();
        dodging.param["percent"] = "100";
        c1.cm.addCondition(dodging);

        yield return pass("heroIdle");
        test(c0.hp, c0.maxHp - 1, "no stunned when with a miss damge");
    }

    IEnumerator testMissAndCritical()
    {
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(1, 1) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = slamChessmanData(1, 9, 9, "AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(1, 9, 9, "AttackNearOne").toJson();
        resetBattlefield(startData);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        // CriticalStrike with power "1" and percent "100" is put on the attacker, against a 100
        // percent dodge on c1. The critical part is expected to land anyway: c1 ends at 9 − 1 = 8,
        // and c1 is stunned, so c0 stays at 9.
        var critical = new ConditionData();
        critical.name = "CriticalStrike";
        critical.param = new System.Collections.Generic.Dictionary<string,string>();
        critical.param["power"] = "1";
        critical.param["percent"] = "100";
        c0.cm.addCondition(critical);
        var dodging = new ConditionData();
        dodging.name = "Dodging";
        dodging.param = new System.Collections.Generic.Dictionary<string,string>();
        dodging.param["percent"] = "100";
        c1.cm.addCondition(dodging);

        yield return pass("heroIdle");
        test(c0.hp, c0.maxHp, "stunned when critical damage is zero");
        test(c1.hp, c1.maxHp - 1, "take damge from critical strike");
    }

    IEnumerator testMissAndCriticalZero()
    {
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(1, 1) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = slamChessmanData(1, 9, 9, "AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(1, 9, 9, "AttackNearOne").toJson();
        resetBattlefield(startData);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        var critical = new ConditionData();
        critical.name = "CriticalStrike";
        critical.param = new System.Collections.Generic.Dictionary<string,string>();
        critical.param["power"] = "1";
        critical.param["percent"] = "100";
        c0.cm.addCondition(critical);
        var dodging = new ConditionData();
        dodging.name = "Dodging";
        dodging.param = new System.Collections.Generic.Dictionary<string,string>();
        dodging.param["percent"] = "100";
        c1.cm.addCondition(dodging);
        // A one-use Shield is added on top of the dodge, so the critical damage is expected to be
        // absorbed and c1 stays at 9. c0 also stays at 9, because the zero-damage critical hit
        // still stuns.
        var shield = new ConditionData();
        shield.name = "Shield";
        shield.param = new System.Collections.Generic.Dictionary<string,string>();
        shield.param["time"] = "1";
        c1.cm.addCondition(shield);
        yield return pass("heroIdle");
        test(c0.hp, c0.maxHp, "stunned when critical damage is zero");
        test(c1.hp, c1.maxHp, "shield will take the damge from critical strike");
    }

    IEnumerator testWithoutAttacking()
    {
        // The enemy at (4,0) is four squares from the hero, and both sides use AttackNearOne. No
        // exchange is expected, so the hero's hp stays unchanged.
        var points = new Vector3[] { new Vector3(0, 0), new Vector3(4, 0) };
        var startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = slamChessmanData(1, 4, 4, "AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(1, 4, 4, "AttackNearOne").toJson();
        resetBattlefield(startData);
        var c = gm.bf.unitController.getChessman(points[0]);
        var oldHp = c.hp;
        yield return pass("heroIdle");
        test(c.hp, oldHp, "Chessman shouldn't be attacked when enemies are stunned");
    }

    IEnumerator testWhenDispelled()
    {
        var points = new Vector3[] { new Vector3(0, 0), new Vector3(1, 0) };
        var startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = slamChessmanData(1, 4, 4, "AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(1, 4, 4, "AttackNearOne").toJson();
        resetBattlefield(startData);
        var ourSkill = new System.Collections.Generic.List<ChessmanData>();
        ourSkill.Add(dispelLeaderData());
        // resetHeroHand is given null for the hand and a one-item list for leader skills.
        // useLeaderSkillOn(0, points[0]) then casts ImpDispel from dispelLeaderData onto the Slam
        // hero.
        resetHeroHand(null, ourSkill);
        yield return useLeaderSkillOn(0, points[0]);
        // c is fetched after the dispel. With Slam gone, the adjacent enemy is expected to hit
        // back, so hp drops by that enemy's power of 1.
        var c = gm.bf.unitController.getChessman(points[0]);
        var oldHp = c.hp;
        yield return pass("heroIdle");
        test(c.hp, oldHp-1, "Chessman should be attacked");
    }

    IEnumerator testOtherDamages()
    {
        // alertPower sets both the Alert component's power and the expected hp loss, so the two
        // stay in step.
        var alertPower = 1f;
        var points = new Vector3[] { Vector3.zero, new Vector3(1, 1) };
        // startData has one entry although points has two. points[1] is where the hero's chessman
        // is later played from the hand.
        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // c0 is a Dungeon Slam chessman with power 0 and hp 1, so one power-1 attack brings it to
        // 0.
        startData[0].customize = slamChessmanData(0, 1, 1, "AttackNearOne").toJson();
        resetBattlefield(startData);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        var alertData = new ChessmanComponentData();
        // The Alert component is added at runtime with percent "100", so c1 is expected to take
        // alertPower damage as soon as it enters the battlefield.
        alertData.type = ChessmanComponent.Type.DidEnterBattlefield;
        alertData.name = "Alert";
        alertData.param = new System.Collections.Generic.Dictionary<string,string>();
        alertData.param["percent"] = "100";
        alertData.param["power"] = alertPower.ToString();
        c0.addComponent(alertData);
        var ourHand = new System.Collections.Generic.List<ChessmanData>();
        ourHand.Add(defaultData(1, 99, 99, "AttackNearOne"));
        resetHeroHand(ourHand);
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, points[1]);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        test(c1.hp, c1.maxHp - alertPower, "C1 should take damage from alert of c0");
        // Damage from Alert does not come from a UnitCombat component, so Slam is expected not to
        // apply. getConditions<IDisableCombat>() on c1 should therefore return null.
        test(c1.cm.getConditions<IDisableCombat>(), null, "Should not add stunned to c1 since it isn't an UnitCombat");
        yield return pass("heroIdle");
        // With c1 free to act, it is expected to attack c0, giving c0.hp = 1 − 1 = 0.
        test(c0.hp, c0.maxHp - c1.power, "No stunned on c1, should attack c0");
    }

    /// <summary>
    /// Builds a plain unit with a MoveToBattlefield action at index 0 and one UnitCombat component
    /// at index 1, named by combatName. power and originalPower are set to the same value.
    /// </summary>
    ChessmanData defaultData(float power, float hp, float maxHp, string combatName)
    {
        var d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = power;
        d.hp = hp;
        d.maxHp = maxHp;
        d.components = new ChessmanComponentData[2];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.UnitCombat;
        d.components[1].name = combatName;
        // Only PenetrationAttack gets a param dictionary, with range "4". Any other combat name
        // leaves param unset.
        if (combatName == "PenetrationAttack") {
          d.components[1].param = new System.Collections.Generic.Dictionary<string,string>();
          d.components[1].param["range"] = "4";
        }
        return d;
    }

    /// <summary>
    /// Like defaultData, but without the MoveToBattlefield action. UnitCombat sits at index 0, and
    /// index 1 is Slam on DidTakeDamage.
    /// </summary>
    ChessmanData slamChessmanData(float power, float hp, float maxHp, string combatName)
    {
        var d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = power;
        d.hp = hp;
        d.maxHp = maxHp;
        d.components = new ChessmanComponentData[2];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.UnitCombat;
        d.components[0].name = combatName;
        if (combatName == "PenetrationAttack") {
          d.components[0].param = new System.Collections.Generic.Dictionary<string,string>();
          d.components[0].param["range"] = "4";
        }
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.DidTakeDamage;
        d.components[1].name = "Slam";
        return d;
    }

    /// <summary>
    /// Builds a leader whose single action is ActionOnPoint running ImpDispel. sp and maxSp are 99,
    /// and the nested JSON param sets actionSP to "1".
    /// </summary>
    ChessmanData dispelLeaderData()
    {
        var d = new ChessmanData();
        d.type = Chessman.ChessmanType.Leader;
        d.atlas = "chessman atlas 0";
        d.sprite = "head hero mage";
        d.type = Chessman.ChessmanType.Leader;
        d.sp = d.maxSp = 99;
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "ActionOnPoint";
        d.components[0].param = new System.Collections.Generic.Dictionary<string,string>();
        d.components[0].param["name"] = "ImpDispel";
        d.components[0].param["param"] = "{\"actionSP\": \"1\"}";
        return d;
    }
}
