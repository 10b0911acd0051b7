/*
 * Tests a dungeon behaviour whose PassTurn condition fires the leader's fireball only when the
 * pass count equals 1. testPass blocks the board with Obstruction enchantments so the dungeon must
 * pass, then clears them and checks that one unit was placed and hit by the spell. Blocking again
 * raises the pass count to 2, after which the unit's hp must stay the same.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TestPassTurnCondition : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("test pass");

        yield return StartCoroutine(testPass());

        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    private IEnumerator testPass()
    {
        resetBattlefield(null);

        resetDungeonHand(new List<ChessmanData> { defaultChessmanData(), defaultChessmanData(), defaultChessmanData() }, new List<ChessmanData> { defaultLeaderData() });

        yield return pass("heroIdle");

        DungeonBehaviorData[] behaviorData = new DungeonBehaviorData[1];
        behaviorData[0] = randomBehaviorData(1);

        // One behaviour is set, using skill index 0 with a PassTurn == 1 condition, together with
        // RandomStrategy.
        resetDungeonHeroBehavior(behaviorData);

        DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
        strategyData[0] = new DungeonData.StrategyData();
        strategyData[0].name = "RandomStrategy";

        resetDungeonStrategy(strategyData);

        int passCount = gm.dungeon.heroBehaviorController.getPassCount();
        test(passCount, 0, "pass count should be 0. " + passCount);

        // With every cell blocked, the dungeon cannot place a unit, and the test expects its turn
        // to count as a pass.
        createFullObstruction();

        yield return new WaitForSeconds(1);

        yield return pass("heroIdle");

        passCount = gm.dungeon.heroBehaviorController.getPassCount();
        test(passCount, 1, "pass count should be 1. " + passCount);

        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "no units on battlefield");

        // With the cells free again, the dungeon can place a unit and, with the pass count at 1,
        // its behaviour casts the fireball.
        gm.bf.enchantmentController.clearEnchantments();

        yield return new WaitForSeconds(1);

        yield return pass("heroIdle");

        var chessman = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All)[0];

        passCount = gm.dungeon.heroBehaviorController.getPassCount();
        test(passCount, 1, "pass count should be 1. " + passCount);

        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "one unit on battlefield");

        // The fireball's power of 1 is expected to take the 99-hp unit to 98.
        test(chessman.hp, chessman.maxHp - 1, "should cast spell. " + chessman.hp + " : " + (chessman.maxHp - 1));

        createFullObstruction();

        yield return new WaitForSeconds(1);

        yield return pass("heroIdle");

        passCount = gm.dungeon.heroBehaviorController.getPassCount();
        test(passCount, 2, "pass count should be 2. " + passCount);

        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "no more units on battlefield");

        // The pass count is now 2, so the == 1 condition fails and hp is expected to stay at 98.
        test(chessman.hp, chessman.maxHp - 1, "should not cast spell since pass count is 2");
    }

    /// <summary>
    /// Units get hp 99 so that a 1-power fireball leaves them alive, and MoveToBattlefield lets the
    /// dungeon place them.
    /// </summary>
    protected override ChessmanData defaultChessmanData()
    {
        var cd = base.defaultChessmanData();
            cd.hp = cd.maxHp = 99;

            cd.components = new ChessmanComponentData[1];
            cd.components[0] = new ChessmanComponentData();
            cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
            cd.components[0].name = "MoveToBattlefield";

        return cd;
    }

    /// <summary>
    /// The leader's only action is ImpFireball at a point, with power 1, which is the skill at
    /// behaviour skillIndex 0.
    /// </summary>
    protected override ChessmanData defaultLeaderData()
    {
        var sld = base.defaultLeaderData();
            sld.components = new ChessmanComponentData[1];
            sld.components[0] = new ChessmanComponentData();
            sld.components[0].type = ChessmanComponent.Type.ChessmanAction;
            sld.components[0].name = "ActionOnPoint";
            sld.components[0].param = new Dictionary<string, string>();
            sld.components[0].param["name"] = "ImpFireball";
            sld.components[0].param["param"] = "{\"power\":\"1\"}";

        return sld;
    }

    /// <summary>
    /// Covers a fixed 5x5 grid with neutral Obstruction enchantments, x from j and y from i.
    /// </summary>
    private void createFullObstruction()
    {
        var data = defaultEnchantmentData();
            data.conditions = new ConditionData[1];
            data.conditions[0] = new ConditionData();
            data.conditions[0].name = "Obstruction";

        for (int i = 0; i < 5; ++i)
        {
            for (int j = 0; j < 5; ++j)
            {
                createEnchantment(data, new Vector3(j, i), DCPlayer.Camp.Neutral);
            }
        }
    }

    /// <summary>
    /// Adds one PassTurn condition per given value and joins them with OR, so the behaviour applies
    /// when the pass count matches any of them.
    /// </summary>
    private DungeonBehaviorData randomBehaviorData(params int[] turns)
    {
        DungeonBehaviorData data = new DungeonBehaviorData();
        data.skillIndex = 0;
        data.rate = 1.0f;
        data.conditionMethod = DungeonBehaviorData.ConditionMethod.OR;
        data.conditions = new ConditionData[turns.Length];
        for (int i = 0; i < turns.Length; ++i)
        {
            data.conditions[i] = passCountConditionData(turns[i]);
        }
        data.targetingStrategy = new ConditionData();
        data.targetingStrategy.name = "Random";
        data.orderStrategy = new ConditionData();
        data.orderStrategy.name = "SkillOrderAfter";

        return data;
    }

    /// <summary>
    /// The condition compares the pass count with the given number using the == operator, and
    /// stores the number as a string.
    /// </summary>
    private ConditionData passCountConditionData(int turnNumber)
    {
        var data = new ConditionData();
        data.name = "PassTurn";
        data.param = new Dictionary<string, string>();
        data.param["operator"] = "==";
        data.param["value"] = turnNumber.ToString();

        return data;
    }
}
