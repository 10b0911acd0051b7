/*
 * Checks that the Bonding battle-start component gives its owner a Shield when a unit carrying the
 * configured tag is on the battlefield. Three cases run in order. Each places the Bonding unit at
 * (2,2) and a tag_1 unit at (4,4), inspects the owner's ILateModifyDamage conditions before and
 * after the endOfBattleStart state, and then waits for heroIdle. The enemy and ally cases differ
 * only in the tagged unit's camp, while the last case starts the owner with a one-use Shield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestBonding : GamePlayTestScript {
    #region override
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        startTestCaseGroup("base test");
        yield return StartCoroutine(testEnemyCamp());
        yield return StartCoroutine(testAllyCamp());
        yield return StartCoroutine(testHadShield());
        endTestCaseGroup();
    }
    #endregion override

    IEnumerator testEnemyCamp() {
        Vector3[] points = {
            new Vector3(2, 2), new Vector3(4, 4), 
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData("tag_1", 3, 0).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = tagData("tag_1").toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        // Before battle start the lookup is expected to return null rather than an empty list, so
        // the [0] index after endOfBattleStart depends on Bonding having added a condition.
        test(c0.cm.getConditions<ILateModifyDamage>(), null, "no shield with c0");
        yield return pass("endOfBattleStart");
        // The first late-damage modifier is cast to Shield, and its available times should equal
        // the amount of 3 passed to testData.
        test((c0.cm.getConditions<ILateModifyDamage>()[0] as Shield).getAvailableTimes(), 3, "enemy with correct tag should trigger shield");
        yield return waitForState("heroIdle");
    }

    IEnumerator testAllyCamp() {
        Vector3[] points = {
            new Vector3(2, 2), new Vector3(4, 4), 
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData("tag_1", 3, 0).toJson();
        // Here the tagged unit is in the Hero camp, the same camp as the Bonding owner.
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = tagData("tag_1").toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        test(c0.cm.getConditions<ILateModifyDamage>(), null, "no shield with c0");
        yield return pass("endOfBattleStart");
        test((c0.cm.getConditions<ILateModifyDamage>()[0] as Shield).getAvailableTimes(), 3, "ally with correct tag should trigger shield");
        yield return waitForState("heroIdle");
    }

    IEnumerator testHadShield() {
        Vector3[] points = {
            new Vector3(2, 2), new Vector3(4, 4), 
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // shield = 1 gives the owner an existing Shield with one use, so it enters battle already
        // holding one ILateModifyDamage condition.
        startData[0].customize = testData("tag_1", 3, 1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = tagData("tag_1").toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        test(c0.cm.getConditions<ILateModifyDamage>().Count, 1, "shield on c0");
        yield return pass("endOfBattleStart");
        // Together these checks expect Bonding to leave an existing Shield alone: its times stay
        // at 1 instead of becoming 3, and no second Shield is added.
        test((c0.cm.getConditions<ILateModifyDamage>()[0] as Shield).getAvailableTimes(), 1, "do not modify old shield");
        test(c0.cm.getConditions<ILateModifyDamage>().Count, 1, "no more shield");
        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// Built on the base class's defaultChessmanData; the params array becomes the unit's tag list,
    /// so tagData("tag_1") yields a single tag.
    /// </summary>
    ChessmanData tagData(params string[] tags) {
        ChessmanData c = defaultChessmanData();
        c.tag = tags;
        return c;
    }

    /// <summary>
    /// Replaces the default components with a single BattleStart Bonding component whose tag and
    /// amount are stored as strings. A Shield condition with time set to shield is attached only
    /// when shield &gt; 0; otherwise the default conditions are left as they are.
    /// </summary>
    ChessmanData testData(string tag, float amount, float shield) {
        ChessmanData c = defaultChessmanData();
        c.components = new ChessmanComponentData[1];
        c.components[0] = new ChessmanComponentData();
        c.components[0].type = ChessmanComponent.Type.BattleStart;
        c.components[0].name = "Bonding";
        c.components[0].param = new Dictionary<string, string>();
        c.components[0].param["tag"] = tag;
        c.components[0].param["amount"] = amount.ToString();
        if (shield > 0) {
            c.conditions = new ConditionData[1];
            c.conditions[0] = new ConditionData();
            c.conditions[0].name = "Shield";
            c.conditions[0].param = new Dictionary<string, string>();
            c.conditions[0].param["time"] = shield.ToString();
        }
        return c;
    }
}
