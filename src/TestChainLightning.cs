/*
 * Tests the chain lightning leader skill with coroutines: startTest waits for "heroIdle" and then
 * runs each case in turn inside named test groups. Each case rebuilds the battlefield from
 * DungeonChessmanStartData, whose customize field holds a ChessmanData serialized with toJson. It
 * then puts a leader from leaderData into a hand, fires the skill and checks summed hp or the
 * count of units left. The builders at the bottom make the plain, immune, resonance and leader
 * data, and the leader's power and bounce count go into the action's JSON parameter. All cases
 * share the gm game state, so each one resets the board and the hands before it acts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestChainLightning : GamePlayTestScript
{
    /// <summary>
    /// Every case is awaited with yield return StartCoroutine, so the cases run strictly one after
    /// another; this matters because they all reset the same shared battlefield.
    /// </summary>
    public override IEnumerator startTest()
    {
        // No setup happens until the game reports "heroIdle", so the first case starts from the
        // hero's idle state.
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base test");
        yield return StartCoroutine(testAnimation1());
        yield return StartCoroutine(testAnimation2());
        endTestCaseGroup();

        startTestCaseGroup("Test targets");
        yield return StartCoroutine(testBounceTarget());
        yield return StartCoroutine(testTargets1());
        yield return StartCoroutine(testTargets2());
        yield return StartCoroutine(testTargets3());
        endTestCaseGroup();
        
        startTestCaseGroup("Test with different camp");
        yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Hero));
        yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Dungeon));
        endTestCaseGroup();
    }

    /// <summary>
    /// Four dungeon units with 4 hp each stand in a 2x2 square, and the leader has power 1 and
    /// bounce 4. The check compares summed hp against summed maxHp, so it holds no matter which
    /// units the bounces land on: 16 max hp should end as 12.
    /// </summary>
    IEnumerator testAnimation1()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
            new Vector3(2, 3),
            new Vector3(3, 3),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(4).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultData(4).toJson();
        resetBattlefield(startData);

        Chessman leader0 = gm.bf.unitController.getChessman(points[0]);
        Chessman leader1 = gm.bf.unitController.getChessman(points[1]);
        Chessman leader2 = gm.bf.unitController.getChessman(points[2]);
        Chessman leader3 = gm.bf.unitController.getChessman(points[3]);

        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(leaderData(1, 4));
        resetHeroHand(null, handData);

        // The first leader's skill is aimed at the unit on (2,2), and hp is read only after the
        // yield returns, once the skill's coroutine has finished.
        yield return useLeaderSkillOn(0, points[0], 0);
        float totalHp = leader0.maxHp + leader1.maxHp + leader2.maxHp + leader3.maxHp;
        float finalHp = leader0.hp + leader1.hp + leader2.hp + leader3.hp;
        test(finalHp, totalHp - 4, "Total damage should be 4");
    }

    /// <summary>
    /// This is the same square, but with 99-hp units and bounce 12, three times the number of
    /// units. The test expects a total loss of exactly 12, from 396 down to 384, even though only
    /// four units exist.
    /// </summary>
    IEnumerator testAnimation2()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
            new Vector3(2, 3),
            new Vector3(3, 3),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(99).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(99).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(99).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultData(99).toJson();
        resetBattlefield(startData);

        Chessman leader0 = gm.bf.unitController.getChessman(points[0]);
        Chessman leader1 = gm.bf.unitController.getChessman(points[1]);
        Chessman leader2 = gm.bf.unitController.getChessman(points[2]);
        Chessman leader3 = gm.bf.unitController.getChessman(points[3]);

        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(leaderData(1, 12));
        resetHeroHand(null, handData);

        yield return useLeaderSkillOn(0, points[0], 0);
        float totalHp = leader0.maxHp + leader1.maxHp + leader2.maxHp + leader3.maxHp;
        float finalHp = leader0.hp + leader1.hp + leader2.hp + leader3.hp;
        test(finalHp, totalHp - 12, "Total damage should be 12");
    }

    /// <summary>
    /// Twelve 1-hp units sit on the border of a 5x5 square (x and y from 0 to 4, corners left
    /// empty), and the bounce count equals the unit count. The test expects the chain to leave no
    /// unit on the battlefield, counted with CapabilityFilterLevel.All.
    /// </summary>
    IEnumerator testBounceTarget()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 0),
            new Vector3(2, 0),
            new Vector3(3, 0),
            new Vector3(4, 1),
            new Vector3(4, 2),
            new Vector3(4, 3),
            new Vector3(3, 4),
            new Vector3(2, 4),
            new Vector3(1, 4),
            new Vector3(0, 3),
            new Vector3(0, 2),
            new Vector3(0, 1),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        // Every unit gets the same 1-hp data, so one hit from a power-1 leader is expected to
        // remove it.
        for (int i = 0; i < points.Length; i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(1).toJson();
        }
        resetBattlefield(startData);

        List<ChessmanData> handData = new List<ChessmanData>();
        // Because the bounce count comes from points.Length, adding or removing border points
        // keeps bounces equal to the number of units.
        handData.Add(leaderData(1, points.Length));
        resetHeroHand(null, handData);

        yield return useLeaderSkillOn(0, points[0], 0);
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "Should kill all units");
    }

    /// <summary>
    /// A lone unit carries the ImmuneLeaderSkill condition. The skill is expected to be unplayable,
    /// and getValidPoints may return either null or an empty list, since the check accepts both.
    /// </summary>
    IEnumerator testTargets1()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = immuneLeaderData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(leaderData(1, 4));
        resetHeroHand(null, handData);

        List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();
        test(actions[0].canPlay(), false, "Immune leader cannot be the first target");
        List<Vector3> validPoints = actions[0].getValidPoints();
        test(validPoints == null || validPoints.Count == 0, true, "No valid points");

        // A bare yield keeps this method a coroutine without firing any skill.
        yield return null;
    }

    /// <summary>
    /// An immune 1-hp unit stands next to a 2-hp unit. Only the plain unit should be a valid first
    /// target (one valid point). After the skill is aimed at (3,2) with bounce 3, the test expects
    /// an empty battlefield, so a bounce is expected to reach the immune unit as well.
    /// </summary>
    IEnumerator testTargets2()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = immuneLeaderData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(2).toJson();
        resetBattlefield(startData);

        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(leaderData(1, 3));
        resetHeroHand(null, handData);

        List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();
        List<Vector3> validPoints = actions[0].getValidPoints();
        test(validPoints.Count, 1, "Should exist a valid point");

        yield return useLeaderSkillOn(0, points[1], 0);
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "Bunuce should hit immune leader target");
    }

    /// <summary>
    /// A hero-camp unit with the Resonance component sits at the origin, and three 1-hp dungeon
    /// units stand on the diagonal. The skill has power 1 and bounce 2 and is aimed at (1,1); the
    /// test expects exactly two dungeon units to survive.
    /// </summary>
    IEnumerator testTargets3()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),
            new Vector3(1, 1),
            new Vector3(2, 2),
            new Vector3(3, 3),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // resonanceData(99) passes 99 as the Resonance "power" parameter, and this unit keeps only
        // 1 hp.
        startData[0].customize = resonanceData(99).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(1).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(1).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultData(1).toJson();
        resetBattlefield(startData);

        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(leaderData(1, 2));
        resetHeroHand(null, handData);

        yield return useLeaderSkillOn(0, points[1], 0);
        // Filtering by the Dungeon camp leaves the hero-camp resonance unit out of the count.
        List<Chessman> enemies = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All);
        test(enemies.Count, 2, "Lightning should not bounce to other target when the first target is zero hp");
    }

    /// <summary>
    /// In the Hero branch, the hero leader casts on an immune dungeon-camp unit and its hp must
    /// stay at 4. In the Dungeon branch the camps are swapped and the dungeon leader casts on an
    /// immune hero-camp unit, so hp must fall by 1, from 4 to 3. The test therefore expects the
    /// immunity to hold only against the hero's skill.
    /// </summary>
    IEnumerator testWithDifferentCamp(DCPlayer.Camp camp)
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
        };
        DungeonChessmanStartData[] startData =  new DungeonChessmanStartData[1];
        if (camp == DCPlayer.Camp.Hero)
        {
            startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
            startData[0].customize = immuneSkillChessmanData().toJson(); // 2 power, 4 hp
            resetBattlefield(startData);
            resetDungeonHand(null, null);

            List<ChessmanData> handData = new List<ChessmanData>();
            handData.Add(leaderData(1, 2));
            resetHeroHand(null, handData);

            // The target is fetched and its hp saved before the cast, so the comparison after the
            // yield measures only this skill's effect.
            Chessman target = gm.bf.unitController.getChessman(points[0]);
            float oldHp = target.hp;
            yield return useLeaderSkillOn(0, points[0], 0);
            test(target.hp, oldHp, "Chessman should not be hurt");
        }
        else
        {
            startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
            startData[0].customize = immuneSkillChessmanData().toJson(); // 2 power, 4 hp
            resetBattlefield(startData);
            resetHeroHand(null, null);

            List<ChessmanData> handData = new List<ChessmanData>();
            handData.Add(leaderData(1, 2));
            resetDungeonHand(null, handData);

            Chessman target = gm.bf.unitController.getChessman(points[0]);
            float oldHp = target.hp;
            yield return useDungeonSkillOn(0, points[0], 0);
            test(target.hp, oldHp - 1, "Chessman should be hurt");
        }

        // After either branch the test passes back to "heroIdle", so the caller's next step starts
        // from the hero's idle state.
        yield return pass("heroIdle");
    }

    /// <summary>
    /// Builds a unit with 0 power, hp and maxHp both set to the argument, and one MoveToBattlefield
    /// action component.
    /// </summary>
    ChessmanData defaultData(float hp)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = hp;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        return data;
    }

    /// <summary>
    /// Takes the 1-hp default unit and replaces its conditions with a single ImmuneLeaderSkill
    /// condition; it keeps the MoveToBattlefield component.
    /// </summary>
    ChessmanData immuneLeaderData()
    {
        ChessmanData data = defaultData(1);
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "ImmuneLeaderSkill";
        return data;
    }

    /// <summary>
    /// Builds a 1/1 unit with three components: MoveToBattlefield, an OnLeaderSkill Resonance whose
    /// "power" parameter is the damage as a string (99 becomes "99"), and an AttackNearOne combat
    /// component.
    /// </summary>
    ChessmanData resonanceData(float damage)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = 1;
        data.maxHp = 1;
        data.components = new ChessmanComponentData[3];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
        data.components[1].name = "Resonance";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["power"] = damage.ToString();
        data.components[2] = new ChessmanComponentData();
        data.components[2].type = ChessmanComponent.Type.UnitCombat;
        data.components[2].name = "AttackNearOne";
        return data;
    }

    /// <summary>
    /// Builds a 2-power, 4/4 unit with no components and only the ImmuneLeaderSkill condition;
    /// testWithDifferentCamp relies on its hp of 4.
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
        data.conditions[0].name = "ImmuneLeaderSkill";
        return data;
    }

    /// <summary>
    /// Builds a leader with 99 sp and 99 maxSp, with one ActionOnPoint component that names
    /// ImpChainLightning, and puts the skill settings into a JSON string parameter.
    /// </summary>
    ChessmanData leaderData(float power, int bounce)
    {
        ChessmanData data = new ChessmanData();
        data.type = Chessman.ChessmanType.Leader;
        data.atlas = "chessman atlas 0";
        data.sprite = "head hero mage";
        data.type = Chessman.ChessmanType.Leader;
        data.sp = 99;
        data.maxSp = 99;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpChainLightning"; 
        // The JSON is built by string concatenation and every value is quoted: power 1 with bounce
        // 4 gives {"actionSP": "1", "power":"1", "bounce":"4"}.
        data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"" + power.ToString() + "\", \"bounce\":\"" + bounce.ToString() + "\"}"; 
        return data;
    }
}
