/*
 * Tests the Miasma death effect: a hero chessman with 1 hp and a DidDie Miasma component is killed
 * by a leader skill, and the chessmen around it are then checked for power-reduction and poison
 * conditions. startTest waits for heroIdle and runs both cases in one test case group. Each case
 * rebuilds the board from JSON start data and gives the hero the leader from leaderData.
 * Conditions are read through each chessman's cm.getConditions for the IModifyPower and IPoison
 * interfaces.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestMiasma : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base test");
        yield return StartCoroutine(testAlliesAndEnemies());
        yield return StartCoroutine(testMascot());
        endTestCaseGroup();
    }

    IEnumerator testAlliesAndEnemies()
    {
        // The holder is at (2,2), with a hero ally at (1,2) and a dungeon enemy at (3,2), each one
        // column away, so the case shows the effect reaching both camps.
        var points = new[] {new Vector3(2, 2), new Vector3(1, 2), new Vector3(3, 2)};
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = miasmaData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(2).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(2).toJson();

        resetBattlefield(startData);

        var heroList = new List<ChessmanData>();
        heroList.Add(leaderData());
        // The hand list is null and the leader goes in the second argument, which
        // useLeaderSkillOn(0, ...) then uses at index 0.
        resetHeroHand(null, heroList);

        // The references are taken before the skill so the same chessmen can be read afterwards.
        var c1 = gm.bf.unitController.getChessman(points[1]);
        var c2 = gm.bf.unitController.getChessman(points[2]);

        // ImpFireball with power 99 against the holder's 1 hp kills it, which fires the DidDie
        // component.
        yield return useLeaderSkillOn(0, points[0], 0);
        // Each neighbour is expected to hold exactly one condition of each kind, matching the
        // single Miasma component.
        test(c1.cm.getConditions<IModifyPower>().Count, 1, "Should add power reduction to c1");
        test(c2.cm.getConditions<IModifyPower>().Count, 1, "Should add power reduction to c2");
        test(c1.cm.getConditions<IPoison>().Count, 1, "Should add poison to c1");
        test(c2.cm.getConditions<IPoison>().Count, 1, "Should add poison to c2");
    }

    IEnumerator testMascot()
    {
        var points = new[] {new Vector3(2, 2), new Vector3(3, 2)};
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = miasmaData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = mascotChessmanData().toJson();

        resetBattlefield(startData);

        var heroList = new List<ChessmanData>();
        heroList.Add(leaderData());
        resetHeroHand(null, heroList);

        var c1 = gm.bf.unitController.getChessman(points[1]);

        yield return useLeaderSkillOn(0, points[0], 0);
        // The result is compared with null rather than a zero Count, so getConditions is expected
        // to return null when the mascot holds no matching condition.
        test(c1.cm.getConditions<IModifyPower>(), null, "Should not add power reduction to c1");
        test(c1.cm.getConditions<IPoison>(), null, "Should not add poison to c1");
    }

    /// <summary>
    /// A plain unit with power 2 and the given hp, carrying only the MoveToBattlefield action.
    /// </summary>
    ChessmanData defaultData(float hp)
    {
        var r = new ChessmanData();
        r.id = "0";
        r.type = Chessman.ChessmanType.Unit;
        r.atlas = "chessman atlas 0";
        r.sprite = "chessman 0";
        r.power = r.originalPower = 2;
        r.hp = r.maxHp = hp;

        r.components = new ChessmanComponentData[1];
        r.components[0] = new ChessmanComponentData();
        r.components[0].type = ChessmanComponent.Type.ChessmanAction;
        r.components[0].name = "MoveToBattlefield";
        return r;
    }

    /// <summary>
    /// The holder has power 0, hp 1 so any damage kills it, and a DidDie Miasma component with
    /// powerReduction "1" and poisonDamage "1".
    /// </summary>
    ChessmanData miasmaData()
    {
        var r = new ChessmanData();
        r.id = "0";
        r.type = Chessman.ChessmanType.Unit;
        r.atlas = "chessman atlas 0";
        r.sprite = "chessman 0";
        r.power = r.originalPower = 0;
        r.hp = r.maxHp = 1;

        r.components = new ChessmanComponentData[2];
        r.components[0] = new ChessmanComponentData();
        r.components[0].type = ChessmanComponent.Type.ChessmanAction;
        r.components[0].name = "MoveToBattlefield";
        r.components[1] = new ChessmanComponentData();
        r.components[1].type = ChessmanComponent.Type.DidDie;
        r.components[1].name = "Miasma";
        r.components[1].param = new Dictionary<string, string>();
        r.components[1].param["powerReduction"] = "1";
        r.components[1].param["poisonDamage"] = "1";

        return r;
    }

    /// <summary>
    /// A unit with 99 hp, no components and only a Mascot condition, which the Miasma conditions
    /// are expected to skip.
    /// </summary>
    ChessmanData mascotChessmanData()
    {
        var r = new ChessmanData();
        r.id = "0";
        r.type = Chessman.ChessmanType.Unit;
        r.atlas = "chessman atlas 0";
        r.sprite = "chessman 0";
        r.power = r.originalPower = 0;
        r.hp = r.maxHp = 99;

        r.conditions = new ConditionData[1];
        r.conditions[0] = new ConditionData();
        r.conditions[0].name = "Mascot";

        return r;
    }

    /// <summary>
    /// A hero leader with 99 sp whose ActionOnPoint runs ImpFireball; the nested param string is
    /// JSON holding actionSP "1" and power "99".
    /// </summary>
    ChessmanData leaderData()
    {
        var r = new ChessmanData();
        r.type = Chessman.ChessmanType.Leader;
        r.atlas = "chessman atlas 0";
        r.sprite = "head hero mage";
        r.type = Chessman.ChessmanType.Leader;
        r.sp = r.maxSp = 99;

        r.components = new ChessmanComponentData[1];
        r.components[0] = new ChessmanComponentData();
        r.components[0].type = ChessmanComponent.Type.ChessmanAction;
        r.components[0].name = "ActionOnPoint";
        r.components[0].param = new Dictionary<string, string>();
        r.components[0].param["name"] = "ImpFireball";
        r.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";

        return r;
    }
}
