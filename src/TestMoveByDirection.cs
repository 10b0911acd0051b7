/*
 * Runs battle-start MoveByDirection moves and checks where the moving unit ends up and how many
 * position-change notifications it sends. startTest waits for heroIdle and then runs each case as
 * a nested coroutine, one after another. Each case rebuilds the board with resetBattlefield from
 * start data whose customize field holds serialized ChessmanData. It then fetches the mover by its
 * start point and lets pass("heroIdle") play out the battle start before it asserts. The
 * moveEventCount field is shared by listenToMoveEvent, the callback and releaseListener, so the
 * counting cases wrap their pass between a listen and a release.
 */
using UnityEngine;

public class TestMoveByDirection : GamePlayTestScript
{
    /// <summary>
    /// Counts the "on unit position change" notifications received since listenToMoveEvent last
    /// reset it.
    /// </summary>
    int moveEventCount;

    override public System.Collections.IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("test move");
        yield return StartCoroutine(testNormal());
        yield return StartCoroutine(testOutSide());
        yield return StartCoroutine(testMove1());
        yield return StartCoroutine(testMove2());
        yield return StartCoroutine(testZeroHp1());
        yield return StartCoroutine(testZeroHp2());
        endTestCaseGroup();
        yield return pass("heroIdle");
    }

    System.Collections.IEnumerator testNormal()
    {
        // The hero at (0,1) moves Right 3 steps with nothing in its way. The test expects x to
        // grow by 3, to (3,1), and exactly one notification for the whole move.
        var p0 = new Vector3(0, 1);
        var points = new Vector3[] { p0 };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(MoveByDirection.Direction.Right, 3).toJson();
        resetBattlefield(startData);

        var c = gm.bf.unitController.getChessman(p0);
        // Listening starts only after resetBattlefield, so placing the start units is not counted;
        // the count is checked to be 0 before the pass.
        listenToMoveEvent();
        test(moveEventCount, 0, "reset event count");
        yield return pass("heroIdle");
        test(c.point, new Vector3(3, 1), "should move to 3,1");
        test(moveEventCount, 1, "there should be 1 event");
        releaseListener();
    }

    System.Collections.IEnumerator testOutSide()
    {
        // Three steps Left from x = 1 are expected to stop at x = 0 after one step. The other unit
        // at (2,1) is on the opposite side and does not block.
        var p0 = new Vector3(1, 1);
        var p1 = new Vector3(2, 1);
        var points = new Vector3[] { p0, p1 };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(MoveByDirection.Direction.Left, 3).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        var c = gm.bf.unitController.getChessman(p0);
        listenToMoveEvent();
        test(moveEventCount, 0, "reset event count");
        yield return pass("heroIdle");
        test(c.point, new Vector3(0, 1), "should move to 0,1");
        test(moveEventCount, 1, "there should be 1 event");
        releaseListener();
    }

    System.Collections.IEnumerator testMove1()
    {
        // Up is expected to increase y. From (1,1), with a unit at (1,3), a 3-step move should
        // stop at (1,2), the square before the blocker.
        var p0 = new Vector3(1, 1);
        var p1 = new Vector3(1, 3);
        var points = new Vector3[] { p0, p1 };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(MoveByDirection.Direction.Up, 3).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        var c = gm.bf.unitController.getChessman(p0);
        listenToMoveEvent();
        test(moveEventCount, 0, "reset event count");
        yield return pass("heroIdle");
        test(c.point, new Vector3(1, 2), "should move to 1,2");
        test(moveEventCount, 1, "there should be 1 event");
        releaseListener();
    }

    System.Collections.IEnumerator testMove2()
    {
        // A unit directly below at (1,0) leaves no free square. The test expects no movement and
        // zero notifications, so a blocked move must not notify.
        var p0 = new Vector3(1, 1);
        var p1 = new Vector3(1, 0);
        var points = new Vector3[] { p0, p1 };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(MoveByDirection.Direction.Down, 3).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        var c = gm.bf.unitController.getChessman(p0);
        listenToMoveEvent();
        test(moveEventCount, 0, "reset event count");
        yield return pass("heroIdle");
        test(c.point, new Vector3(1, 1), "should not move");
        test(moveEventCount, 0, "there should be no event");
        releaseListener();
    }

    System.Collections.IEnumerator testZeroHp1()
    {
        // The Dungeon Hyakka with power 99 and the hero mover both have BattleStart components.
        // The test expects c2 at (1,1) to reach 0 hp and still stop c1 from moving Right.
        var p0 = new Vector3(0, 0);
        var p1 = new Vector3(0, 1);
        var p2 = new Vector3(1, 1);
        var points = new Vector3[] { p0, p1, p2 };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = hyakkaData(99).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testData(MoveByDirection.Direction.Right, 4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        var c1 = gm.bf.unitController.getChessman(points[1]);
        var c2 = gm.bf.unitController.getChessman(points[2]);
        yield return pass("heroIdle");
        test(c2.hp, 0f, "c2 should be killed by hyakka");
        test(c1.point, points[1], "should not move. stopped by zero hp unit");
    }

    System.Collections.IEnumerator testZeroHp2()
    {
        // Against power 99, the mover's 2 hp from testData is expected to reach zero, and a
        // zero-hp unit is expected to stay put.
        var p0 = new Vector3(0, 0);
        var p1 = new Vector3(1, 1);
        var points = new Vector3[] { p0, p1 };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = hyakkaData(99).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testData(MoveByDirection.Direction.Right, 4).toJson();
        resetBattlefield(startData);

        var c1 = gm.bf.unitController.getChessman(points[1]);
        // This case asserts at endOfBattleStart, then waits for heroIdle so that startTest's final
        // pass("heroIdle") starts from that state.
        yield return pass("endOfBattleStart");
        test(c1.point, points[1], "should not move when hp is zero");
        yield return waitForState("heroIdle");
    }

    void listenToMoveEvent()
    {
        // The count is reset here as well as in releaseListener, so a counting case starts at 0
        // whatever ran before it.
        moveEventCount = 0;
        Quaritix.NotificationCenter.DefaultCenter().onNotification(
            "on unit position change", null, onUnitPositionChange);
    }

    bool onUnitPositionChange(string notification, object sender, System.Collections.Generic.Dictionary<string, object> moreInfo)
    {
        moveEventCount++;
        return true;
    }

    void releaseListener()
    {
        // The name and delegate must match the ones passed to onNotification, or the subscription
        // stays.
        Quaritix.NotificationCenter.DefaultCenter().offNotification(
            "on unit position change", onUnitPositionChange);
        moveEventCount = 0;
    }

    ChessmanData testData(MoveByDirection.Direction direction, int steps)
    {
        // Builds on defaultChessmanData: 2 hp and one BattleStart MoveByDirection component. Its
        // parameters are strings: Direction.Right becomes "Right" through the enum name, and steps
        // 3 becomes "3".
        var data = defaultChessmanData();
        data.hp = data.maxHp = 2;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.BattleStart;
        data.components[0].name = "MoveByDirection";
        data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
        data.components[0].param["direction"] = direction.ToString();
        data.components[0].param["steps"] = steps.ToString();
        return data;
    }

    ChessmanData hyakkaData(float power)
    {
        // Same shape as testData, but with a Hyakka component; power 99 is written as "99". hp
        // stays at the defaultChessmanData value.
        var data = defaultChessmanData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.BattleStart;
        data.components[0].name = "Hyakka";
        data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
        data.components[0].param["power"] = power.ToString();
        return data;
    }
}
