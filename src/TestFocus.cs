/*
 * Checks the Focus condition, which adds a fixed amount of power during battle, in two groups that
 * run after the game reaches heroIdle. Each case resets the battlefield with units that carry a
 * Focus condition, inspects their IModifyPower conditions, then steps to endOfBattleStart to
 * compare power against originalPower. The final pass on heroIdle lets the last battle finish
 * before the coroutine returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestFocus : GamePlayTestScript {

	#region Implemented from GamePlayTestScript

	public TestFocus() {

	}

	public override IEnumerator startTest() {

		yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
		yield return StartCoroutine(baseTest());
		endTestCaseGroup();

        startTestCaseGroup("test dispel");
        yield return StartCoroutine(testDispel());
        endTestCaseGroup();

        yield return pass("heroIdle"); // ensure test end

	}

	#endregion

    /// <summary>
    /// Stacks two Focus conditions on one hero unit, 10 from its data and 5 added directly, and
    /// expects power to rise by 15 during battle and fall back afterwards.
    /// </summary>
    IEnumerator baseTest() {

        #region Set up

        var points = new Vector3[] {
            new Vector3(2, 2),
        };

        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(10).toJson();

        resetBattlefield(startData);

        #endregion

        #region Test

        // Current, one from its data, another provided be hand
        var cm0 = gm.bf.unitController.getChessman(points[0]);
        var focusData = new ConditionData();
        focusData.name = "Focus";
        focusData.param = new Dictionary<string, string>();
        focusData.param["additionPower"] = "5";
        cm0.cm.addCondition(focusData);

        // A count of 2 shows the added Focus is kept beside the first rather than merged with or
        // replacing it.
        test(cm0.cm.getConditions<IModifyPower>().Count, 2, "should keep all focus");
        
        yield return pass("endOfBattleStart");

        test(cm0.power, cm0.originalPower + 10 + 5, "both of focus should work");

        yield return waitForState("heroIdle");

        // Checked once the state is back at heroIdle, after the battle that began at
        // endOfBattleStart has ended.
        test(cm0.power, cm0.originalPower, "should revert power on battle end");

        #endregion

    }

    /// <summary>
    /// Gives two dungeon units a 2-power Focus, only the second eternal, then clears conditions on
    /// both and expects only the eternal one to remain and still add its 2 power.
    /// </summary>
    IEnumerator testDispel() {

        #region Set up

        var points = new Vector3[] {
            new Vector3(2, 2), new Vector3(3, 2),
        };

        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = testData(2).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = testData(2, true).toJson();

        resetBattlefield(startData);

        #endregion

        #region Test

        var cm0 = gm.bf.unitController.getChessman(points[0]);
        var cm1 = gm.bf.unitController.getChessman(points[1]);

        test(cm0.cm.getConditions<IModifyPower>().Count, 1, "focus exist");
        test(cm1.cm.getConditions<IModifyPower>().Count, 1, "focus exist");

        cm0.cm.clearConditions(false);
        cm1.cm.clearConditions(false);

        test(cm0.cm.getConditions<IModifyPower>().Count, 0, "focus not exist");
        test(cm1.cm.getConditions<IModifyPower>().Count, 1, "focus exist");

        yield return pass("endOfBattleStart");

        test(cm0.power, cm0.originalPower, "no focus to increase power");
        test(cm1.power, cm1.originalPower + 2, "focus should work well");

        yield return waitForState("heroIdle");

        #endregion

    }

    /// <summary>
    /// Builds a default chessman with one Focus condition; params are strings, so 10f becomes "10"
    /// and the flag becomes "True" or "False" through bool.ToString.
    /// </summary>
    ChessmanData testData(float additionPower, bool eternal = false) {

        var data = defaultChessmanData();

        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Focus";
        data.conditions[0].param = new Dictionary<string, string>();
        data.conditions[0].param["additionPower"] = additionPower.ToString();
        data.conditions[0].param["eternal"] = eternal.ToString();

        return data;

    }

}
