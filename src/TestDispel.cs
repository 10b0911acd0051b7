/*
 * Tests the dispel leader skill. It checks which conditions and components a dispel removes, how a
 * dispel interacts with a power aura, and how the ImmuneLeaderSkill condition behaves for each
 * camp. startTest waits for "heroIdle" and then runs the cases in sequence inside named groups.
 * Each case resets the battlefield and hands from ChessmanData serialized with toJson, adds buffs
 * directly or by playing a card, casts ImpDispel with useLeaderSkillOn or useDungeonSkillOn, and
 * then checks power, condition counts or component counts. The builders at the end make the units
 * and a 99-sp leader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestDispel : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test dispel condition and component");
        yield return StartCoroutine(testDispelCondition());
        endTestCaseGroup();

        startTestCaseGroup("Test dispel aura effect");
        yield return StartCoroutine(testDispelAuraEffect());
        endTestCaseGroup();

        startTestCaseGroup("Test with different camp");
        yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Hero));
        yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Dungeon));
        endTestCaseGroup();
    }

    /// <summary>
    /// target0 gets a Taunt condition and an ExtraPower condition with +2 power; target1 gets a
    /// BattleEnd Heal component and a LeaveBattlefield LoseMoraleOnLeave component. The checks
    /// before the cast confirm that the buffs took effect (power 2 becomes 4, one
    /// ILeaveBattlefield), so a later failure points at the dispel.
    /// </summary>
    IEnumerator testDispelCondition()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };
        DungeonChessmanStartData[] startData =  new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(2, 4, 4).toJson(); // 2 power, 4/4 hp
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(2, 4, 4).toJson(); // 2 power, 4/4 hp
        resetBattlefield(startData);

        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(leaderData()); // 99 SP
        resetHeroHand(null, handData);

        Chessman target0 = gm.bf.unitController.getChessman(points[0]);
        Chessman target1 = gm.bf.unitController.getChessman(points[1]);

        ConditionData condition1 = new ConditionData();
        condition1.name = "Taunt";

        ConditionData condition2 = new ConditionData();
        condition2.name = "ExtraPower"; 
        condition2.param = new Dictionary<string, string>();
        // The ExtraPower amount is passed as the string "2" in the condition's param dictionary,
        // and the check below expects exactly originalPower + 2.
        condition2.param["additionPower"] = "2";

        target0.cm.addCondition(condition1, null);
        target0.cm.addCondition(condition2, null);
        test(target0.power, target0.originalPower + 2, "Extra power should work");

        ChessmanComponentData m1 = new ChessmanComponentData();
        m1.type = ChessmanComponent.Type.BattleEnd;
        m1.name = "Heal"; 

        ChessmanComponentData m2 = new ChessmanComponentData();
        m2.type = ChessmanComponent.Type.LeaveBattlefield;
        m2.name = "LoseMoraleOnLeave"; 
        m2.param = new Dictionary<string, string>();
        m2.param["showDescription"] = "true";

        target1.addComponent(m1, null);
        target1.addComponent(m2, null);
        test(target1.getComponents<ILeaveBattlefield>().Count, 1, "LoseMoraleOnLeave should work");

        yield return useLeaderSkillOn(0, points[0], 0);
        


        // After the dispel on target0, its power must fall back to originalPower and no condition,
        // Taunt included, may remain.
        test(target0.power, target0.originalPower, "ExtraPower should be dispelled");
        test(target0.cm.getConditions().Count, 0, "There should be no conditions");

        // The second cast comes only after passing back to "heroIdle", and it again uses leader
        // slot 0.
        yield return pass("heroIdle");

        yield return useLeaderSkillOn(0, points[1], 0);
        
        test(target1.getComponents<IBattleEnd>().Count, 0, "Heal should be dispelled");
        // The test expects the dispel to remove Heal but keep LoseMoraleOnLeave; the message adds
        // the actual count so a failure shows it.
        test(target1.getComponents<ILeaveBattlefield>().Count, 1, "LoseMoraleOnLeave should not be dispelled. " + target1.getComponents<ILeaveBattlefield>().Count);
    }

    /// <summary>
    /// A hero-camp 2/4 unit is placed at (2,2), and an aura unit with +1 PowerAura is played from
    /// hand onto (3,2), which should raise the first unit's power to 3. Dispelling the buffed unit
    /// is expected to leave the +1 in place. Dispelling the aura's source should remove its IAura
    /// and bring the first unit back to 2.
    /// </summary>
    IEnumerator testDispelAuraEffect()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };
        DungeonChessmanStartData[] startData =  new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2, 4, 4).toJson(); // 2 power, 4/4 hp
        resetBattlefield(startData);

        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(powerAuraChessmanData(1));
        // The list holding the aura unit goes to resetHeroHand as its first argument under the
        // name dungeonHandData, and a new list with the leader goes as the second argument.
        List<ChessmanData> dungeonHandData = handData;
        handData = new List<ChessmanData>();
        handData.Add(leaderData()); // 99 SP
        resetHeroHand(dungeonHandData, handData);

        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[1], 0);
        Chessman target = gm.bf.unitController.getChessman(points[0]);
        Chessman target1 = gm.bf.unitController.getChessman(points[1]);
        test(target.power, target.originalPower + 1, "Power aura should work");

        yield return useLeaderSkillOn(0, points[0], 0);
        test(target.power, target.originalPower + 1, "Power aura effect should be dispelled");

        yield return pass("heroIdle");

        yield return useLeaderSkillOn(0, points[1], 0);
        test(target1.getComponents<IAura>().Count, 0, "Power aura should be dispelled");
        test(target.power, target.originalPower, "Power aura effect should be inactived");
    }

    /// <summary>
    /// In the Hero branch, after casting on an immune dungeon-camp unit, (2,2) must not be among
    /// the hero leader's valid points; a null list also passes. In the Dungeon branch, the dungeon
    /// leader's valid points must include the immune hero-camp unit.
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
            handData.Add(leaderData());
            resetHeroHand(null, handData);

            yield return useLeaderSkillOn(0, points[0], 0);
            IChessmanAction action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
            test(action.getValidPoints() == null || !action.getValidPoints().Contains(points[0]), true, "Chessman cannot be a target of hero leader skill");
        }
        else
        {
            startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
            startData[0].customize = immuneSkillChessmanData().toJson(); // 2 power, 4 hp
            resetBattlefield(startData);
            resetHeroHand(null, null);

            List<ChessmanData> handData = new List<ChessmanData>();
            handData.Add(leaderData());
            resetDungeonHand(null, handData);

            yield return useDungeonSkillOn(0, points[0], 0);
            IChessmanAction action = gm.dungeon.leader[0].getComponents<IChessmanAction>()[0];
            test(action.getValidPoints().Contains(points[0]), true, "Chessman can be a target of dungeon leader skill");
        }

        yield return null;
    }

    /// <summary>
    /// Sets power, originalPower, hp and maxHp from the arguments and adds no components or
    /// conditions, so hp can start below maxHp if needed.
    /// </summary>
    ChessmanData defaultData(float power, float hp, float maxHp)
    {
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

    /// <summary>
    /// Builds a 1/4 unit with a MoveToBattlefield component whose "id" is "0" and a PowerAura
    /// component whose "additionPower" comes from power.ToString(), so 1 becomes "1".
    /// </summary>
    ChessmanData powerAuraChessmanData(float power)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 1;
        data.hp = data.maxHp = 4;
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["id"] = "0";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.Aura;
        data.components[1].name = "PowerAura";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param.Add("additionPower", power.ToString());
        return data;
    }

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
    /// Builds a leader whose ActionOnPoint component names ImpDispel with actionSP "1"; 99 sp
    /// covers the two casts that a single case makes.
    /// </summary>
    ChessmanData leaderData()
    {
        ChessmanData data = new ChessmanData();
        data.type = Chessman.ChessmanType.Leader;
        data.atlas = "chessman atlas 0";
        data.sprite = "head hero mage";
        data.type = Chessman.ChessmanType.Leader;
        data.sp = data.maxSp = 99;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpDispel"; 
        data.components[0].param["param"] = "{\"actionSP\": \"1\"}"; 
        return data;
    }
}
