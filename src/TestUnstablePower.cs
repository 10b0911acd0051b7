/*
 * Exercises the UnstablePower component alongside other OnLeaderSkill components on a hero unit.
 * Each case puts one unit at (2,2), gives a leader card built by leaderData to a hand and casts it
 * on that unit. It then checks power, hp and how many IOnLeaderSkill components remain. Cast from
 * the dungeon side, only EnergyWeapon is expected to act. Cast from the hero side, UnstablePower
 * is expected to strip the components and their power gain, unless the unit's hp has already
 * reached 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestUnstablePower : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("test camp");
        yield return StartCoroutine(testEnemyCamp());
        endTestCaseGroup();

        startTestCaseGroup("test event");
        yield return StartCoroutine(testEvent1());
        yield return StartCoroutine(testZeroHp());
        endTestCaseGroup();

        yield return pass("heroIdle");        
    }

    private IEnumerator testEnemyCamp()
    {
        ///// init /////
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData().toJson();
        resetBattlefield(startData);

        // c0 is captured before the skill is used, and the later checks read it again expecting
        // its values to have changed.
        var c0 = gm.bf.unitController.getChessman(points[0]);

        // reset dungeon hand
        var checkData = new List<ChessmanData>();
        checkData.Add(leaderData());
        // The leader card goes into the dungeon hand through the named leaderData argument, so the
        // skill comes from the side opposed to the hero unit.
        resetDungeonHand(leaderData: checkData);

        ///// test action /////
        yield return useDungeonSkillOn(0, points[0]);

        // Power above originalPower shows EnergyWeapon acted on the dungeon skill.
        test(c0.power > c0.originalPower, true, "should trigger energy weapon");
        // Count 2 means EnergyWeapon and UnstablePower are both still attached.
        test(c0.getComponents<IOnLeaderSkill>().Count, 2, "should not trigger unstable power");
    }

    private IEnumerator testEvent1()
    {
        ///// init /////
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData().toJson();
        resetBattlefield(startData);

        var c0 = gm.bf.unitController.getChessman(points[0]);

        // reset hero hand
        var checkData = new List<ChessmanData>();
        checkData.Add(leaderData());
        // The same card is now in the hero hand, so the skill comes from the unit's own side.
        resetHeroHand(leaderData: checkData);

        ///// test action /////
        yield return useLeaderSkillOn(0, points[0]);

        // Power back at originalPower means the +2 from EnergyWeapon (extraPower "2") was removed
        // along with the components.
        test(c0.power, c0.originalPower, "addons been removed");
        // Count 0 expects UnstablePower to remove itself as well as EnergyWeapon.
        test(c0.getComponents<IOnLeaderSkill>().Count, 0, "should trigger unstable power");
    }

    private IEnumerator testZeroHp()
    {
        ///// init /////
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = backfireData().toJson();
        resetBattlefield(startData);

        var c0 = gm.bf.unitController.getChessman(points[0]);

        // reset hero hand
        var checkData = new List<ChessmanData>();
        checkData.Add(leaderData());
        resetHeroHand(leaderData: checkData);

        ///// test action /////
        yield return useLeaderSkillOn(0, points[0]);

        // Backfire damage 99 is expected to leave hp at exactly 0f, not below it.
        test(c0.hp, 0f, "hp should be zero");
        // With hp at 0, both components are expected to stay, giving count 2.
        test(c0.getComponents<IOnLeaderSkill>().Count, 2, "do nothing when zero hp");
    }

    private ChessmanData testData()
    {
        var data = defaultChessmanData();
        // Both components listen on OnLeaderSkill. EnergyWeapon carries its bonus as the string
        // "2" in extraPower, and UnstablePower takes no params.
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
        data.components[0].name = "EnergyWeapon";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["extraPower"] = "2";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
        data.components[1].name = "UnstablePower";
        return data;
    }

    private ChessmanData backfireData()
    {
        // Backfire replaces EnergyWeapon so that the leader skill itself brings the unit to 0 hp
        // before UnstablePower is checked.
        var data = defaultChessmanData();
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
        data.components[0].name = "Backfire";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["damage"] = "99";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
        data.components[1].name = "UnstablePower";
        return data;
    }

    private ChessmanData leaderData()
    {
        var checkData = defaultLeaderData();
        checkData.components = new ChessmanComponentData[1];
        checkData.components[0] = new ChessmanComponentData();
        checkData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        checkData.components[0].name = "ActionOnPoint";
        checkData.components[0].param = new Dictionary<string, string>();
        // ActionOnPoint is given an action name and, in param "param", that action's own
        // parameters as a nested JSON string with power 1.
        checkData.components[0].param["name"] = "ImpHolyBeam";
        checkData.components[0].param["param"] = "{\"power\": \"1\"}";
        return checkData;
    }
}
