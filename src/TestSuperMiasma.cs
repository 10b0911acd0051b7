/*
 * Tests SuperMiasma, a death effect checked here for its reach and its exceptions. A hero chessman
 * with 1 hp and a DidDie SuperMiasma component is killed by the leader's fireball, and nearby
 * chessmen are then checked for IModifyPower and IPoison conditions. startTest waits for heroIdle
 * and runs the range, mascot and elite cases, each in its own test case group and each rebuilding
 * the board from JSON start data. Every case kills the holder at (2,2) the same way through
 * leaderData, so only the neighbours and their expected conditions change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestSuperMiasma : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test range");
        yield return StartCoroutine(testRange());
        endTestCaseGroup();

        startTestCaseGroup("Test mascot");
        yield return StartCoroutine(testMoscot());
        endTestCaseGroup();

        startTestCaseGroup("Test elite");
        yield return StartCoroutine(testElite());
        endTestCaseGroup();
    }

    IEnumerator testRange()
    {
        // The holder is at (2,2), with neighbours one column away at (1,2) and (3,2) and two
        // columns away at (0,2) and (4,2), mixing hero and dungeon camps on each side.
        var points = new[] {new Vector3(2, 2), new Vector3(1, 2), new Vector3(3, 2), new Vector3(0, 2), new Vector3(4, 2)};
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = superMiasmaData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(2).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(2).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData(2).toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
        startData[4].customize = defaultData(2).toJson();

        resetBattlefield(startData);

        var heroList = new List<ChessmanData>();
        heroList.Add(leaderData());
        // The hand list is null and the leader goes in the second argument, which
        // useLeaderSkillOn(0, ...) then uses.
        resetHeroHand(null, heroList);

        // References are kept from before the skill so the same chessmen are inspected after it.
        var c1 = gm.bf.unitController.getChessman(points[1]);
        var c2 = gm.bf.unitController.getChessman(points[2]);
        var c3 = gm.bf.unitController.getChessman(points[3]);
        var c4 = gm.bf.unitController.getChessman(points[4]);

        // ImpFireball with power 99 kills the 1-hp holder and fires its DidDie component.
        yield return useLeaderSkillOn(0, points[0], 0);
        // All four neighbours, at distances 1 and 2 and from both camps, are expected to receive
        // one power reduction and one poison each.
        test(c1.cm.getConditions<IModifyPower>().Count, 1, "Should add power reduction to c1");
        test(c2.cm.getConditions<IModifyPower>().Count, 1, "Should add power reduction to c2");
        test(c3.cm.getConditions<IModifyPower>().Count, 1, "Should add power reduction to c3");
        test(c4.cm.getConditions<IModifyPower>().Count, 1, "Should add power reduction to c4");
        test(c1.cm.getConditions<IPoison>().Count, 1, "Should add poison to c1");
        test(c2.cm.getConditions<IPoison>().Count, 1, "Should add poison to c2");
        test(c3.cm.getConditions<IPoison>().Count, 1, "Should add poison to c3");
        test(c4.cm.getConditions<IPoison>().Count, 1, "Should add poison to c4");
    }

    IEnumerator testMoscot()
    {
        // The mascot stands two columns away, inside the reach shown by testRange, so only its
        // Mascot condition can account for the missing effect.
        var points = new[] {new Vector3(2, 2), new Vector3(0, 2)};
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = superMiasmaData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = mascotChessmanData().toJson();

        resetBattlefield(startData);

        var heroList = new List<ChessmanData>();
        heroList.Add(leaderData());
        resetHeroHand(null, heroList);

        var c1 = gm.bf.unitController.getChessman(points[1]);

        yield return useLeaderSkillOn(0, points[0], 0);
        // The result is compared with null rather than a Count of zero, so getConditions is
        // expected to return null when nothing matches.
        test(c1.cm.getConditions<IModifyPower>(), null, "Should not add power reduction to c1");
        test(c1.cm.getConditions<IPoison>(), null, "Should not add poison to c1");
    }

    IEnumerator testElite()
    {
        // Same layout as testMoscot, with an Elite chessman in place of the mascot.
        var points = new[] {new Vector3(2, 2), new Vector3(0, 2)};
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = superMiasmaData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = eliteChessmanData().toJson();

        resetBattlefield(startData);

        var heroList = new List<ChessmanData>();
        heroList.Add(leaderData());
        resetHeroHand(null, heroList);

        var c1 = gm.bf.unitController.getChessman(points[1]);

        yield return useLeaderSkillOn(0, points[0], 0);
        // Unlike the mascot, the elite at distance 2 is expected to receive both conditions.
        test(c1.cm.getConditions<IModifyPower>().Count, 1, "Should add power reduction to c1");
        test(c1.cm.getConditions<IPoison>().Count, 1, "Should add poison to c1");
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
    /// The holder has power 0, hp 1, the MoveToBattlefield action and a DidDie SuperMiasma
    /// component with powerReduction "1" and poisonDamage "1".
    /// </summary>
    ChessmanData superMiasmaData()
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
        r.components[1].name = "SuperMiasma";
        r.components[1].param = new Dictionary<string, string>();
        r.components[1].param["powerReduction"] = "1";
        r.components[1].param["poisonDamage"] = "1";

        return r;
    }

    /// <summary>
    /// A chessman with 99 hp, no components and only a Mascot condition.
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
    /// A chessman with power 4, hp 10, no components and only an Elite condition.
    /// </summary>
    ChessmanData eliteChessmanData()
    {
        var r = new ChessmanData();
        r.id = "0";
        r.type = Chessman.ChessmanType.Unit;
        r.atlas = "chessman atlas 0";
        r.sprite = "chessman 0";
        r.power = r.originalPower = 4;
        r.hp = r.maxHp = 10;

        r.conditions = new ConditionData[1];
        r.conditions[0] = new ConditionData();
        r.conditions[0].name = "Elite";

        return r;
    }

    /// <summary>
    /// A hero leader with 99 sp whose ActionOnPoint runs ImpFireball; the nested param string is
    /// JSON with actionSP "1" and power "99".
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
