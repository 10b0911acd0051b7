/*
 * Exercises the ImpLightMagicAuroraBreak leader skill through the coroutine helpers of
 * GamePlayTestScript. Each case rebuilds the battlefield from DungeonChessmanStartData whose
 * customize JSON comes from the local ChessmanData builders. It then installs a leader whose
 * single ActionOnPoint component carries the skill's JSON parameters, and either reads the
 * action's valid points or uses the skill and checks the target's hp. The damage cases expect base
 * power plus extraPower for each plain hero unit next to the target, while mascots and dungeon
 * units add nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestLightMagicAuroraBreak : GamePlayTestScript
{
    public TestLightMagicAuroraBreak()
    {
    }

    public override IEnumerator startTest()
    {
        // Blocks until the game state is heroIdle, so every case below starts from that idle state
        // before it resets the board.
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test targets");
        // Each case is started with StartCoroutine and awaited, so the cases run strictly one
        // after another on the same gm. Each case rebuilds its own battlefield and hand rather
        // than relying on what the previous case left.
        yield return StartCoroutine(testTargets1());
        yield return StartCoroutine(testTargets2());
        endTestCaseGroup();
        startTestCaseGroup("Test animation");
        yield return StartCoroutine(testAnimation1());
        yield return StartCoroutine(testAnimation2());
        endTestCaseGroup();
        startTestCaseGroup("Test extra damage");
        yield return StartCoroutine(testExtraPower1());
        yield return StartCoroutine(testExtraPower2());
        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    /// <summary>
    /// Hero leader targeting. Of three dungeon units and one hero unit, only the dungeon unit with
    /// neither Mascot nor ImmuneLeaderSkill (points[2]) should be offered. The hero unit at
    /// points[3] checks that allies are excluded too.
    /// </summary>
    IEnumerator testTargets1()
    {
        Vector3[] points = { new Vector3(1, 1), new Vector3(2, 2), new Vector3(3, 3), new Vector3(4, 4) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        // All four units use template id "0"; the customize JSON from the builders below gives
        // each one its hp and conditions.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = mascotChessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = immuneSkillChessmanData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(4).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData(4).toJson();
        resetBattlefield(startData);
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData(2, 2));
        resetHeroHand(null, hand);
        yield return heroDrawFullHand();
        // ASSERT
        IChessmanAction action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
        List<Vector3> validPoints = action.getValidPoints();
        test(action.canPlay(), true, "should be able to use skill since there's a valid target");
        test(validPoints.Count, 1, "an enemy without mascot nor immune skill can be a target");
        test(validPoints[0], points[2], "the correct target should be on points[2]");
    }

    /// <summary>
    /// Mirror of testTargets1 for the dungeon leader against hero units. Here the ImmuneLeaderSkill
    /// unit is a valid target, so two points are expected, while the Mascot at points[0] and the
    /// dungeon ally at points[3] are not.
    /// </summary>
    IEnumerator testTargets2()
    {
        Vector3[] points = { new Vector3(1, 1), new Vector3(2, 2), new Vector3(3, 3), new Vector3(4, 4) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = mascotChessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = immuneSkillChessmanData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData(4).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultData(4).toJson();
        resetBattlefield(startData);
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData(2, 2));
        resetDungeonHand(null, hand);

        yield return pass("heroIdle");

        // ASSERT
        IChessmanAction action = gm.dungeon.leader[0].getComponents<IChessmanAction>()[0];
        List<Vector3> validPoints = action.getValidPoints();
        test(action.canPlay(), true, "should be able to use skill since there's a valid target");
        test(validPoints.Count, 2, "an enemy with Regular or ImmuneSkill filter could be a target");
        // Index order matters: the test expects getValidPoints to list points[1] before points[2].
        test(validPoints[0], points[1], "ImmuneSkill can be a target for dungeon player");
        test(validPoints[1], points[2], "Regular can be a target for dungeon player");
    }
    
    /// <summary>
    /// Lone target with no hero units around it, so only base power applies: leaderData(1, 1) on a
    /// 4-hp unit should leave 4 - 1 = 3 hp.
    /// </summary>
    IEnumerator testAnimation1()
    {
        Vector3[] points = { new Vector3(2, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(4).toJson();
        resetBattlefield(startData);
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData(1, 1));
        resetHeroHand(null, hand);
        // Test ACT
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0]);
        // ASSERT
        test(c0.hp, c0.maxHp - 1, "should take damage");
    }

    /// <summary>
    /// Target at (2,2) with hero units on all eight surrounding cells. Each neighbour adds
    /// extraPower 1, so the expected result is 99 - 1 - 8 = 90.
    /// </summary>
    IEnumerator testAnimation2()
    {
        Vector3[] points = { new Vector3(2, 2), new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1), new Vector3(1, 2), new Vector3(3, 2), new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 3) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // An hp of 99 keeps the target alive through the full 9 damage, so the remaining hp can be
        // compared exactly.
        startData[0].customize = defaultData(99).toJson();
        for (int i = 1; i < points.Length; i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultData(4).toJson();
        }
        resetBattlefield(startData);
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData(1, 1));
        resetHeroHand(null, hand);
        // Test ACT
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0]);
        // ASSERT
        test(c0.hp, c0.maxHp - 1 - 8, "should take damage");
    }
    
    /// <summary>
    /// The target has three neighbours: a plain hero unit at (1,1), a hero Mascot at (1,2) and a
    /// dungeon unit at (3,3). Only the plain hero unit should add extraPower, so the target goes
    /// from 99 to 99 - 1 - 1 = 97.
    /// </summary>
    IEnumerator testExtraPower1()
    {
        Vector3[] points = { new Vector3(2, 2), new Vector3(1, 1), new Vector3(1, 2), new Vector3(3, 3) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(99).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(1).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = mascotChessmanData().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultData(1).toJson();
        resetBattlefield(startData);
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData(1, 1));
        resetHeroHand(null, hand);
        // Test ACT
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0]);
        // ASSERT
        test(c0.hp, c0.maxHp - 1 - 1, "Mascot and enemy doesn't support extra power");
    }

    /// <summary>
    /// Damage exceeds hp here. Base 1 plus 1 for each of the two adjacent hero units totals 3
    /// against a 2-hp target. The case requires only that hp ends at 0 and that the skill runs to
    /// completion.
    /// </summary>
    IEnumerator testExtraPower2()
    {
        Vector3[] points = { new Vector3(2, 2), new Vector3(1, 1), new Vector3(3, 3) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(2).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(1).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData(1).toJson();
        resetBattlefield(startData);
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData(1, 1));
        resetHeroHand(null, hand);
        // Test ACT
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0]);
        // ASSERT
        test(c0.hp, 0, "No script error");//Not Throw
    }

    #region Utils
    /// <summary>
    /// Plain unit template with hp equal to maxHp, zero power and a single MoveToBattlefield
    /// action; no condition is set. It is used for ordinary targets and for allies that supply
    /// extra power.
    /// </summary>
    ChessmanData defaultData(float hp)
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = global::Chessman.ChessmanType.Unit;
        cd.atlas = "chessman atlas 0";
        cd.sprite = "chessman 0";
        cd.power = cd.originalPower = 0;
        cd.hp = cd.maxHp = hp;
        cd.components = new ChessmanComponentData[1];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "MoveToBattlefield";
        return cd;
    }

    /// <summary>
    /// Same 4-hp unit shape as defaultData(4), but with components left unset and one Mascot
    /// condition. The targeting and damage cases expect this condition to exclude the unit.
    /// </summary>
    ChessmanData mascotChessmanData()
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = global::Chessman.ChessmanType.Unit;
        cd.atlas = "chessman atlas 0";
        cd.sprite = "chessman 0";
        cd.power = cd.originalPower = 0;
        cd.hp = cd.maxHp = 4;
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = new ConditionData();
        cd.conditions[0].name = "Mascot";
        return cd;
    }

    /// <summary>
    /// Like mascotChessmanData but carrying ImmuneLeaderSkill. testTargets1 expects the hero leader
    /// to skip it, while testTargets2 expects the dungeon leader to accept it.
    /// </summary>
    ChessmanData immuneSkillChessmanData()
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = global::Chessman.ChessmanType.Unit;
        cd.atlas = "chessman atlas 0";
        cd.sprite = "chessman 0";
        cd.power = cd.originalPower = 0;
        cd.hp = cd.maxHp = 4;
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = new ConditionData();
        cd.conditions[0].name = "ImmuneLeaderSkill";
        return cd;
    }

    /// <summary>
    /// Leader whose only component is an ActionOnPoint wrapping ImpLightMagicAuroraBreak. Its sp
    /// and maxSp are set to 99, well above the actionSP of 1 in the param.
    /// </summary>
    ChessmanData leaderData(float power, float extraPower)
    {
        ChessmanData cd = new ChessmanData();
        cd.type = global::Chessman.ChessmanType.Leader;
        cd.atlas = "chessman atlas 0";
        cd.sprite = "head hero mage";
        cd.type = Chessman.ChessmanType.Leader;
        cd.sp = 99;
        cd.maxSp = 99;
        cd.components = new ChessmanComponentData[1];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "ActionOnPoint";
        cd.components[0].param = new Dictionary<string, string>();
        cd.components[0].param["name"] = "ImpLightMagicAuroraBreak";
        // power and extraPower are written as quoted strings, like actionSP. For example,
        // leaderData(2, 2) gives {"actionSP": "1", "power":"2", "extraPower":"2"}.
        cd.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"" + power.ToString() + "\", \"extraPower\":\"" + extraPower.ToString() + "\"}";
        return cd;
    }
    #endregion
}
