/*
 * Runs gameplay tests for a condition named Chaos. They check that a chessman carrying it can hit
 * allies as well as enemies, and how it interacts with counterattacks, Taunt, Stealth, Heal and
 * leader skills. startTest waits for the heroIdle state, then runs the cases one after another as
 * nested coroutines inside named test-case groups. Every case rebuilds the battlefield held by gm
 * from DungeonChessmanStartData whose customize field carries JSON from one of the builder methods
 * at the bottom. It then advances play with pass and asserts hp, survivor counts or condition
 * counts through test.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestChaos : GamePlayTestScript
{
    /// <summary>
    /// Each case is awaited with StartCoroutine before the next begins, so cases never overlap on
    /// the shared battlefield. Each group is closed by endTestCaseGroup before the next group
    /// opens.
    /// </summary>
    public override IEnumerator startTest()
    {
        // Nothing may be set up until the game first reaches heroIdle, because every later case
        // starts by resetting the battlefield from that state.
        yield return waitForState("heroIdle");

        startTestCaseGroup("test one turn");
        yield return StartCoroutine(testOneTurn());
        endTestCaseGroup();

        startTestCaseGroup("Test AttackNearOne");
        yield return StartCoroutine(testAttackNearOne1());
        yield return StartCoroutine(testAttackNearOne2());
        yield return StartCoroutine(testAttackNearOne3());
        endTestCaseGroup();

        startTestCaseGroup("Test RemoteAttack");
        yield return StartCoroutine(testRemoteAttack1());
        yield return StartCoroutine(testRemoteAttack2());
        yield return StartCoroutine(testRemoteAttack3());
        endTestCaseGroup();

        startTestCaseGroup("Test PenetrationAttack");
        yield return StartCoroutine(testPenetration1());
        yield return StartCoroutine(testPenetration2());
        yield return StartCoroutine(testPenetration3());
        endTestCaseGroup();

        startTestCaseGroup("Test Taount and Stealth");
        yield return StartCoroutine(testTaunt1());
        yield return StartCoroutine(testStealth1());
        endTestCaseGroup();

        startTestCaseGroup("Test Heal");
        yield return StartCoroutine(testHeal());
        endTestCaseGroup();

        startTestCaseGroup("Test Hero Skill");
        // The same scenario runs once per camp; the two branches in testWithDifferentCamp expect
        // opposite results.
        yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Hero));
        yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Dungeon));
        endTestCaseGroup();
    }

    /// <summary>
    /// Puts two Dungeon chessmen on the field and gives the first both a lasting Chaos and a
    /// ChaosOneTurn condition. It then checks that only the one-turn condition disappears after a
    /// turn.
    /// </summary>
    IEnumerator testOneTurn()
    {
        Vector3[] points = new Vector3[] { new Vector3(2f, 2f), new Vector3(4f, 4f) };
        var startData = new DungeonChessmanStartData[]{
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
            new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon)
        };
        // defaultChessmanData is a separate builder from the defaultData method defined in this
        // class.
        startData[0].customize = defaultChessmanData().toJson();
        startData[1].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        // Only the name is set, so each condition is identified purely by its name when added.
        ConditionData chaosData = new ConditionData();
        chaosData.name = "Chaos";
        ConditionData chaosOneTurnData = new ConditionData();
        chaosOneTurnData.name = "ChaosOneTurn";
               
        // The second argument is passed as null for both conditions.
        c0.cm.addCondition(chaosData, null);
        c0.cm.addCondition(chaosOneTurnData, null);

        // c1 is in the same camp as c0, so it counts as a valid combat target only because Chaos
        // is present.
        test(c0.cm.canBeCombatTarget(c1), true, "chaos should work");
        // Both conditions are fetched through IEnemyFilter, so the count is 2 while both are
        // active.
        test(c0.cm.getConditions<IEnemyFilter>().Count, 2, "chaos and one turn should exist ");

        yield return pass("heroIdle");
        
        test(c0.cm.canBeCombatTarget(c1), true, "chaos should work");
        // With the count at 1, the asserted targeting result must now come from the remaining
        // lasting Chaos alone.
        test(c0.cm.getConditions<IEnemyFilter>().Count, 1, "One turn should be destroy");
    }

    /// <summary>
    /// A Chaos hero with power 2 stands between a Dungeon enemy and a Hero ally, each with 2 hp.
    /// After two passes the assertion expects a single chessman left, so the chaotic hero must have
    /// killed one of each.
    /// </summary>
    IEnumerator testAttackNearOne1()
    {
        // (3,2) and (2,3) are both orthogonal neighbours of (2,2), so both are within reach of a
        // near attack.
        Vector3[] points = new Vector3[] { new Vector3(2f, 2f), new Vector3(3f, 2f), new Vector3(2f, 3f) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chaosChessmanData("AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData().toJson();

        resetBattlefield(startData);

        // Two passes are used because the attacker has two neighbours and the check expects both
        // to fall.
        yield return pass("heroIdle");
        yield return pass("heroIdle");

        // The count comes from getChessmanList using the ImmuneLeaderSkill filter level.
        test(gm.bf.unitController.getChessmanList(
        UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, "Chaos should kill both enemy and ally");
    }

    /// <summary>
    /// The attacker with Chaos hits an ally that has StrikeBack but no Chaos. The check expects the
    /// ally's counterattack to leave the attacker at full hp.
    /// </summary>
    IEnumerator testAttackNearOne2()
    {
        Vector3[] points = new Vector3[] { new Vector3(2f, 2f), new Vector3(3f, 2f) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chaosChessmanData("AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        // With hasChaos false the counter chessman carries only StrikeBack, so its own targeting
        // still respects camps.
        startData[1].customize = counterData("AttackNearOne", false).toJson();

        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        yield return pass("heroIdle");

        // For example, maxHp 4 must remain 4 after the turn.
        test(c0.hp, c0.maxHp, "Counter attack should not attack allies");
    }

    /// <summary>
    /// Same setup as testAttackNearOne2, but the counter chessman also has Chaos, so its
    /// strike-back may hit its Hero ally.
    /// </summary>
    IEnumerator testAttackNearOne3()
    {
        Vector3[] points = new Vector3[] { new Vector3(2f, 2f), new Vector3(3f, 2f) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chaosChessmanData("AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        // counterData gives power 1 and 20 hp, so the Chaos attacker's 2 damage leaves it well
        // alive to strike back.
        startData[1].customize = counterData("AttackNearOne", true).toJson();

        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);        
        
        yield return pass("heroIdle");

        // The expected loss is two hits of c1's power. With builder values this is 4 - 1 * 2 = 2
        // hp remaining.
        test(c0.hp, c0.maxHp - c1.power * 2, "Counter attack should attack allies");
    }

    /// <summary>
    /// Mirrors testAttackNearOne1 with the RemoteAttack combat component, and expects one enemy and
    /// one ally to be killed after two passes.
    /// </summary>
    IEnumerator testRemoteAttack1()
    {
        Vector3[] points = new Vector3[] { new Vector3(2f, 2f), new Vector3(3f, 2f), new Vector3(2f, 3f) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chaosChessmanData("RemoteAttack").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData().toJson();

        resetBattlefield(startData);

        yield return pass("heroIdle");
        yield return pass("heroIdle");

        // As in the near-attack case, a count of 1 means only the attacker survived.
        test(gm.bf.unitController.getChessmanList(
        UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, "Chaos should kill both enemy and ally");
    }

    /// <summary>
    /// RemoteAttack version of the no-Chaos counterattack case; the attacker must stay at full hp.
    /// </summary>
    IEnumerator testRemoteAttack2()
    {
        Vector3[] points = new Vector3[] { new Vector3(2f, 2f), new Vector3(3f, 2f) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chaosChessmanData("RemoteAttack").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = counterData("RemoteAttack", false).toJson();

        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        yield return pass("heroIdle");

        test(c0.hp, c0.maxHp, "Counter attack should not attack allies");
    }

    /// <summary>
    /// RemoteAttack version of the Chaos counterattack case.
    /// </summary>
    IEnumerator testRemoteAttack3()
    {
        Vector3[] points = new Vector3[] { new Vector3(2f, 2f), new Vector3(3f, 2f) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chaosChessmanData("RemoteAttack").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = counterData("RemoteAttack", true).toJson();

        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        yield return pass("heroIdle");

        // 4 - 1 * 2 leaves the attacker at 2 hp, assuming the counterattack lands twice during the
        // turn.
        test(c0.hp, c0.maxHp - c1.power * 2, "Counter attack should attack allies");
    }

    /// <summary>
    /// Penetration attacker with two enemies in a row along x and two allies in a row along y.
    /// After two passes only the attacker is expected to remain.
    /// </summary>
    IEnumerator testPenetration1()
    {
        // Each line of two targets starts one step from (2,2) and ends two steps away, inside the
        // range of 4 given to PenetrationAttack by the builder.
        Vector3[] points = new Vector3[] { new Vector3(2f, 2f), new Vector3(3f, 2f), new Vector3(4f, 2f), new Vector3(2f, 3f), new Vector3(2f, 4f) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chaosChessmanData("PenetrationAttack").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData().toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
        startData[4].customize = defaultData().toJson();

        resetBattlefield(startData);

        yield return pass("heroIdle");
        yield return pass("heroIdle");

        // Four 2-hp targets falling in two passes means each pass must hit a whole line of two.
        test(gm.bf.unitController.getChessmanList(
        UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, "Chaos should kill both enemy and ally");
    }

    /// <summary>
    /// PenetrationAttack version of the case where a counterattack without Chaos must spare the
    /// attacker.
    /// </summary>
    IEnumerator testPenetration2()
    {
        Vector3[] points = new Vector3[] { new Vector3(2f, 2f), new Vector3(3f, 2f) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chaosChessmanData("PenetrationAttack").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = counterData("PenetrationAttack", false).toJson();

        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        yield return pass("heroIdle");

        test(c0.hp, c0.maxHp, "Counter attack should not attack allies");
    }

    /// <summary>
    /// PenetrationAttack version of the case where a Chaos counterattack hits the attacker.
    /// </summary>
    IEnumerator testPenetration3()
    {
        Vector3[] points = new Vector3[] { new Vector3(2f, 2f), new Vector3(3f, 2f) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chaosChessmanData("PenetrationAttack").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = counterData("PenetrationAttack", true).toJson();

        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        yield return pass("heroIdle");

        // Same arithmetic as the other combat types: 4 - 1 * 2 = 2.
        test(c0.hp, c0.maxHp - c1.power * 2, "Counter attack should attack allies");
    }

    /// <summary>
    /// Surrounds the Chaos hero with eight Hero allies, one of which has Taunt. After five turns
    /// every hit is expected to have landed on the taunting ally.
    /// </summary>
    IEnumerator testTaunt1()
    {
        // The eight points are every neighbour of (2,2), diagonals included; (3,2) is the taunting
        // one.
        Vector3[] points = new Vector3[] { 
            new Vector3(2f, 2f), 
            new Vector3(3f, 2f), 
            new Vector3(3f, 3f), 
            new Vector3(2f, 3f), 
            new Vector3(1f, 3f), 
            new Vector3(1f, 2f), 
            new Vector3(1f, 1f), 
            new Vector3(2f, 1f), 
            new Vector3(3f, 1f) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chaosChessmanData("AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        // tauntData raises hp to 99, so five hits of 2 cannot kill it and the hp arithmetic stays
        // checkable.
        startData[1].customize = tauntData().toJson();        
        // The remaining seven neighbours are plain 2-hp allies that a single hit would kill if
        // Taunt were ignored.
        for (int i = 2; i < points.Length; i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultData().toJson();
        }

        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        // testTimes drives both the number of passes and the expected damage, so the two must stay
        // in step.
        int testTimes = 5;
        for (int i = 0; i < testTimes; i++)
        {
            yield return pass("heroIdle");
        }
        // With power 2 and five passes, the expected hp is 99 - 2 * 5 = 89.
        test(c1.hp, c1.maxHp - c0.power * testTimes, "Taunt should work with chaos");
    }

    /// <summary>
    /// The only other chessman is a Stealth enemy next to the Chaos attacker. It is expected to
    /// take no damage during the turn.
    /// </summary>
    IEnumerator testStealth1()
    {
        Vector3[] points = new Vector3[] { new Vector3(2f, 2f), new Vector3(3f, 2f) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chaosChessmanData("AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        // The enemy gets 99 hp from stealthData, so a full-hp result cannot come from it being
        // killed and removed.
        startData[1].customize = stealthData().toJson();


        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        yield return pass("heroIdle");

        test(c1.hp, c1.maxHp, "Stealth should work with chaos");
    }

    /// <summary>
    /// The Chaos attacker's only neighbour is a Taunt enemy. The attacker also gets a Heal
    /// component with amount 1 that fires at battle end.
    /// </summary>
    IEnumerator testHeal()
    {
        Vector3[] points = new Vector3[] { new Vector3(2f, 2f), new Vector3(3f, 2f) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chaosChessmanData("AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = tauntData().toJson();//make sure that the heal target is the second chessman
        resetBattlefield(startData);

        // Kept at 1 and passed to the component as a string, because param is a string dictionary.
        int healAmount = 1;

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        //setup Heal for second chessman
        ChessmanComponentData healData = new ChessmanComponentData();
        // BattleEnd makes the component take part at the end of a battle rather than as the unit's
        // combat.
        healData.type = ChessmanComponent.Type.BattleEnd;
        healData.name = "Heal";
        healData.param = new Dictionary<string,string>();
        healData.param.Add("amount", healAmount.ToString());
        // The component is added to the live chessman after resetBattlefield, not through its
        // start data.
        c0.addComponent(healData, null);

        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        yield return pass("heroIdle");

        // c1 starts at 99 and c0 has power 2, so the check expects exactly 97.
        test(c1.hp, c1.maxHp - c0.power, "Chaos doesn't influence Heal target");
    }

    /// <summary>
    /// Places a single chessman carrying ImmuneLeaderSkill in the camp opposite to the one given.
    /// That camp's hand then gets a leader whose skill casts Chaos at the chessman's point.
    /// </summary>
    IEnumerator testWithDifferentCamp(DCPlayer.Camp camp)
    {
        Vector3[] points = new Vector3[] { new Vector3(2f, 2f) };
        var startData = new DungeonChessmanStartData[1];

        // For the Hero camp, the leader skill targets a Dungeon chessman. The check expects the
        // immune condition to block Chaos entirely.
        if (camp == DCPlayer.Camp.Hero)
        {
            startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
            startData[0].customize = immuneSkillChessmanData().toJson();

            resetBattlefield(startData);
            // Both hands are reset so that only the chaos leader is available when the skill is
            // used.
            resetDungeonHand(null, null);
            var a = new List<ChessmanData>();
            a.Add(chaosLeaderData());
            // The casts give the null arguments a concrete type so the call resolves against the
            // list-taking signature.
            resetHeroHand((List<ChessmanData>)null, a);

            // The leader built by chaosLeaderData is the only entry in the hero hand, so index 0
            // selects it.
            yield return useLeaderSkillOn(0, points[0], 0);


            Chessman c = gm.bf.unitController.getChessman(points[0]);
            // The null check accepts both a missing and an empty condition list as "no chaos".
            test(c.cm.getConditions<IEnemyFilter>() == null || c.cm.getConditions<IEnemyFilter>().Count == 0, true, "Chessman should not have chaos");
        }
        else
        {
            // For the Dungeon camp, the same immune chessman stands on the Hero side. The dungeon
            // skill is expected to apply Chaos to it anyway.
            startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
            startData[0].customize = immuneSkillChessmanData().toJson();

            resetBattlefield(startData);
            resetHeroHand((List<ChessmanData>)null, (List<ChessmanData>)null);
            var a = new List<ChessmanData>();
            a.Add(chaosLeaderData());
            resetDungeonHand(null, a);

            yield return useDungeonSkillOn(0, points[0], 0);

            Chessman c = gm.bf.unitController.getChessman(points[0]);
            // Here the list is used without a null check, so it must exist and hold exactly the
            // one Chaos condition.
            test(c.cm.getConditions<IEnemyFilter>().Count, 1, "Chessman should have chaos");
        }

        // One pass ends the turn after the skill, so later cases start again from heroIdle.
        yield return pass("heroIdle");
    }

    /// <summary>
    /// Builds the attacking chessman for most cases: power 2, 4 hp, one UnitCombat component of the
    /// given kind and the Chaos condition.
    /// </summary>
    ChessmanData chaosChessmanData(string combatName)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 2;
        data.hp = data.maxHp = 4;

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.UnitCombat;
        data.components[0].name = combatName;
        // Only PenetrationAttack gets a range parameter, set to 4.
        if(combatName == "PenetrationAttack")
        {
            data.components[0].param = new Dictionary<string, string>();
            data.components[0].param.Add("range", "4");
        }

        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        // The concatenated pieces join into the same condition name used in testOneTurn.
        data.conditions[0].name = "Ch" + "aos";

        return data;
    }

    /// <summary>
    /// Builds a 20-hp, power-1 chessman with StrikeBack whose combat matches the attacker's. With
    /// hasChaos true it also carries Chaos.
    /// </summary>
    ChessmanData counterData(string combatName, bool hasChaos)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 1;
        data.hp = data.maxHp = 20;

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.UnitCombat;
        data.components[0].name = combatName;
        if (combatName == "PenetrationAttack")
        {
            data.components[0].param = new Dictionary<string, string>();
            data.components[0].param.Add("range", "4");
        }

        // The conditions array is sized first so that StrikeBack can always go in slot 0, with
        // Chaos in slot 1 only when requested.
        if (hasChaos)
        {
            data.conditions = new ConditionData[2];
            data.conditions[1] = new ConditionData();
            data.conditions[1].name = "Cha" + "os";
        }
        else
        {
            data.conditions = new ConditionData[1];
        }

        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "StrikeBack";

        return data;
    }

    /// <summary>
    /// Plain chessman with no components or conditions. Power 4 and 2 hp mean one hit of 2 from the
    /// Chaos attacker is enough to kill it.
    /// </summary>
    ChessmanData defaultData()
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 4;
        data.hp = data.maxHp = 2;

        return data;
    }

    /// <summary>
    /// Starts from defaultData and raises hp to 99, then replaces the conditions with Taunt alone.
    /// </summary>
    ChessmanData tauntData()
    {
        ChessmanData data = defaultData();
        data.hp = data.maxHp = 99;

        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Ta" + "unt";

        return data;
    }

    /// <summary>
    /// Same shape as tauntData but with Stealth: a 99-hp target whose condition is expected to hide
    /// it.
    /// </summary>
    ChessmanData stealthData()
    {
        ChessmanData data = defaultData();
        data.hp = data.maxHp = 99;

        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "S" + "tealth";

        return data;
    }

    /// <summary>
    /// 4-hp, power-2 Unit whose single condition is ImmuneLeaderSkill, used as the target of the
    /// leader-skill cases.
    /// </summary>
    ChessmanData immuneSkillChessmanData()
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 2;
        data.hp = data.maxHp = 4;

        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Immune" + "Lea" + "der" + "Skill";

        return data;
    }

    /// <summary>
    /// Builds a Leader whose ChessmanAction component casts the Chaos spell on a chosen point.
    /// </summary>
    ChessmanData chaosLeaderData()
    {
        ChessmanData data = new ChessmanData();
        data.type = Chessman.ChessmanType.Leader;
        data.atlas = "chessman atlas 0";
        data.sprite = "head hero mage";
        // SP is set to 99 so the skill's cost never stops it from being used.
        data.sp = data.maxSp = 99;

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        // The nested param is itself a JSON string that sets actionSP to 1, read by the named
        // action rather than by this component.
        data.components[0].param["name"] = "ImpCast" + "Cha" + "os";
        data.components[0].param["param"] = "{\"actionSP\": \"1\"}";

        return data;
    }
}
