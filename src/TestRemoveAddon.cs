/// <summary>
/// Checks the "RemoveAddon" StageStart component, built into a hero leader by testData. After
/// "heroIdle" is passed, a component or condition with the given name is expected to be gone from
/// hero chessmen, subject to any "param" JSON it must match. One case targets an Alert component
/// matched on power, one a Stunned condition with no param, and one an action on another leader.
/// Each case deals its targets through resetHeroHand, passes "heroIdle", and counts what is left.
/// </summary>
public class TestRemoveAddon : GamePlayTestScript {
    public override System.Collections.IEnumerator startTest() {
        // wait for battle start
        yield return waitForState("heroIdle");

        startTestCaseGroup("test component");
        yield return StartCoroutine(testComponent());
        endTestCaseGroup();

        startTestCaseGroup("test condition");
        yield return StartCoroutine(testCondition());
        endTestCaseGroup();

        startTestCaseGroup("test leader");
        yield return StartCoroutine(testLeader());
        endTestCaseGroup();
    }

    System.Collections.IEnumerator testComponent() {
        resetBattlefield();
        resetHeroHand(new System.Collections.Generic.List<ChessmanData>() {
            alertChessman(1f),
            alertChessman(2f),
        }, new System.Collections.Generic.List<ChessmanData>() {
            testData("Alert", "{\"power\":\"1\"}", DCPlayer.Camp.Hero),
        });

        yield return pass("heroIdle");

        // c0 has power "1", which matches the {"power":"1"} param, so its Alert is expected to be
        // removed. c1 has power "2", which does not match, so it keeps its Alert.
        var c0 = gm.hero.hand[0];
        var c1 = gm.hero.hand[1];
        test(c0.getComponents<IDidEnterBattlefield>().Count, 0, "removed");
        test(c1.getComponents<IDidEnterBattlefield>().Count, 1, "not removed since param isn't match");
    }

    System.Collections.IEnumerator testCondition() {
        resetBattlefield();
        resetHeroHand(new System.Collections.Generic.List<ChessmanData>() {
            stunnedChessman(),
        }, new System.Collections.Generic.List<ChessmanData>() {
            testData("Stunned", null, DCPlayer.Camp.Hero),
        });

        yield return pass("heroIdle");

        var c0 = gm.hero.hand[0];
        // The param is null, so the Stunned condition is matched by name alone.
        test(c0.cm.getConditions().Count, 0, "removed");
        
    }

    System.Collections.IEnumerator testLeader() {
        resetBattlefield();
        // Leader 0 is the RemoveAddon leader targeting SelectThenActionOnPoint with name
        // "ImpMoveUnit". Leader 1 is moveUnitLeader, which carries exactly that action.
        resetHeroHand(null, new System.Collections.Generic.List<ChessmanData>() {
            testData("SelectThenActionOnPoint", "{\"name\":\"ImpMoveUnit\"}", DCPlayer.Camp.Hero),
            moveUnitLeader(),
        });

        // This is checked before passing "heroIdle", which shows the action existed before the
        // removal.
        test(gm.hero.leader[1].getComponents<IChessmanAction>().Count, 1, "should have one action");

        yield return pass("heroIdle");

        test(gm.hero.leader[1].getComponents<IChessmanAction>().Count, 0, "removed");
    }

    /// <summary>
    /// The camp is written with ToString, so Hero becomes "Hero". The param may be null, as in
    /// testCondition.
    /// </summary>
    ChessmanData testData(string addonName, string param, DCPlayer.Camp targetCamp) {
        var data = defaultLeaderData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.StageStart;
        data.components[0].name = "RemoveAddon";
        data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
        data.components[0].param["name"] = addonName;
        data.components[0].param["camp"] = targetCamp.ToString();
        data.components[0].param["param"] = param;

        return data;
    }

    ChessmanData stunnedChessman() {
        var data = defaultChessmanData();
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Stunned";
        return data;
    }

    ChessmanData alertChessman(float power) {
        var data = defaultChessmanData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[0].name = "Alert";
        data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
        // 1f.ToString() gives "1", which matches the power value in testComponent's param JSON; 2f
        // gives "2", which does not.
        data.components[0].param["power"] = power.ToString();
        data.components[0].param["percent"] = "100";

        return data;
    }

    ChessmanData moveUnitLeader() {
        var data = defaultLeaderData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "SelectThenActionOnPoint";
        data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
        data.components[0].param["name"] = "ImpMoveUnit";

        return data;
    }
}
