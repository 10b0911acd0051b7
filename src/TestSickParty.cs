/*
 * Checks the SickParty battle-start component. The tests expect it to cut enemy power by 2 for one
 * turn, and to survive clearComponents only when it is marked eternal. startTest waits for
 * heroIdle, then runs four coroutines in sequence. Each coroutine rebuilds the battlefield through
 * resetBattlefield from chessman data serialized with toJson. Power assertions compare power
 * against originalPower, so only the change SickParty makes is measured.
 */
using System.Collections;
using UnityEngine;

public class TestSickParty : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        yield return StartCoroutine(testAnimation());
        yield return StartCoroutine(testCamp());
        endTestCaseGroup();

        startTestCaseGroup("test dispel");
        yield return StartCoroutine(testDispel());
        yield return StartCoroutine(testDispel2());
        endTestCaseGroup();
        
        yield return pass("heroIdle");
    }

    IEnumerator testAnimation()
    {
        // Index 0 is the SickParty hero at (2,2). The other seven points hold Dungeon chessmen of
        // power 99, each within two squares of the hero on both axes.
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(0, 0), new Vector3(2, 0), new Vector3(4, 0),  new Vector3(1, 1), new Vector3(3, 1), new Vector3(1, 3), new Vector3(3, 3) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(eternal:false).toJson();
        for (var i = 1; i < points.Length; ++i){
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultChessmanData(99).toJson();
        }
        resetBattlefield(startData);
        yield return pass("endOfBattleStart");

        // Right after battle start each enemy is expected at 99 − 2 = 97, where the 2 is
        // reductionPower in testData. By the next heroIdle the one-turn reduction should be gone
        // and power back at 99.
        for (var i = 1; i < points.Length; ++i){
            var c = gm.bf.unitController.getChessman(points[i]);
            test(c.power, c.originalPower - 2, "should reduce power");
        }
        yield return waitForState("heroIdle");
        for (var i = 1; i < points.Length; ++i){
            var c = gm.bf.unitController.getChessman(points[i]);
            test(c.power, c.originalPower, "should revert power");
        }
    }

    IEnumerator testCamp()
    {
        var points = new Vector3[] { Vector3.zero, new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(eternal:false).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultChessmanData(99).toJson();
        resetBattlefield(startData);
        // c1 is fetched before battle start, so the same instance is checked afterwards. Both
        // pieces are Hero camp, so its power must stay at originalPower.
        var c1 = gm.bf.unitController.getChessman(points[1]);
        yield return pass("endOfBattleStart");
        test(c1.power, c1.originalPower, "ally cannot be a target");
        yield return waitForState("heroIdle");
    }

    IEnumerator testDispel()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(eternal:false).toJson();
        resetBattlefield(startData);

        var c0 = gm.bf.unitController.getChessman(points[0]);
        // Both dispel tests call clearComponents(false) directly instead of going through a dispel
        // skill. They differ only in the eternal flag, and expect IBattleStart counts of 0 and 1
        // respectively.
        c0.clearComponents(false);
        test(c0.getComponents<IBattleStart>().Count, 0, "should be dispeled");
        yield return null;
    }

    IEnumerator testDispel2()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(eternal:true).toJson();
        resetBattlefield(startData);

        var c0 = gm.bf.unitController.getChessman(points[0]);
        c0.clearComponents(false);
        test(c0.getComponents<IBattleStart>().Count, 1, "should not be dispeled");
        yield return null;
    }

    ChessmanData defaultChessmanData(float power)
    {
        var d = defaultChessmanData();
        // Setting power and originalPower together makes originalPower the baseline that the power
        // assertions measure from.
        d.power = d.originalPower = power;
        return d;
    }

    ChessmanData testData(bool eternal = false)
    {
        var d = defaultChessmanData();
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.BattleStart;
        d.components[0].name = "SickParty";
        d.components[0].param = new System.Collections.Generic.Dictionary<string,string>();
        // The capabilities value is a JSON array whose single element is itself a JSON string
        // naming PowerReductionOneTurn with reductionPower "2", hence the layered escaping.
        d.components[0].param["capabilities"] = "[\"{ \\\"name\\\":\\\"PowerReductionOneTurn\\\", \\\"param\\\":{\\\"reductionPower\\\":\\\"2\\\"} }\"]";
        // bool.ToString stores "True" or "False".
        d.components[0].param["eternal"] = eternal.ToString();
        return d;
    }
}
