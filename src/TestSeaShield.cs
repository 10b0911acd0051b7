/*
 * Checks that a SeaShield battle-start component grants a Shield condition only when the "tide"
 * enchantment is on the holder's square, and that it never adds a second one. Shield presence is
 * read through the chessman's ILateModifyDamage conditions, where null means none and Count tracks
 * how many there are. Three cases run in order, and each one resets a single hero chessman at
 * (2,2).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestSeaShield : GamePlayTestScript
{
    public TestSeaShield()
    {

    }

    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("base test");
        yield return StartCoroutine(testCorrect());
        yield return StartCoroutine(testCorrectWithShield());
        yield return StartCoroutine(testIncorrect());
        endTestCaseGroup();
    }

    private IEnumerator testCorrect()
    {
        var points = new Vector3[] {
            new Vector3(2f, 2f)
        };

        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(false).toJson();
        resetBattlefield(startData);
        // The enchantment is placed before any step runs, so the first pass is the first chance
        // for the component to act.
        createEnchantment(enchantmentData("tide"), points[0], DCPlayer.Camp.Dungeon);
        var c = gm.bf.unitController.getChessman(points[0]);
        // Before any step the check expects null, the result with no conditions, rather than a
        // zero count.
        test(c.cm.getConditions<ILateModifyDamage>(), null, "the chessman doesn't have a shield");
        yield return pass("heroIdle");
        // The first ILateModifyDamage condition is cast to Shield to read getAvailableTimes. A
        // positive value is taken as a working shield.
        var shield = c.cm.getConditions<ILateModifyDamage>()[0] as Shield;
        var t = shield.getAvailableTimes();
        test(t > 0, true, "the chessman now has a shield");
        // A second step with the enchantment still in place must leave the count at 1.
        yield return pass("heroIdle");
        test(c.cm.getConditions<ILateModifyDamage>().Count, 1, "should not get more shields");
    }

    private IEnumerator testCorrectWithShield()
    {
        var points = new Vector3[] {
            new Vector3(2f, 2f)
        };

        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // The chessman already holds a Shield condition, so the count is 1 before any step and is
        // expected to stay 1.
        startData[0].customize = testData(true).toJson();
        resetBattlefield(startData);
        createEnchantment(enchantmentData("tide"), points[0], DCPlayer.Camp.Dungeon);
        var c = gm.bf.unitController.getChessman(points[0]);
        test(c.cm.getConditions<ILateModifyDamage>().Count, 1, "has shield");
        yield return pass("heroIdle");
        test(c.cm.getConditions<ILateModifyDamage>().Count, 1, "no more shields");
    }

    private IEnumerator testIncorrect()
    {
        var points = new Vector3[] {
            new Vector3(2f, 2f)
        };

        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(false).toJson();
        // There is no enchantment at first, so one step must leave the chessman without a shield.
        // Only then is an enchantment with a different id added and a second step run.
        resetBattlefield(startData);
        var c = gm.bf.unitController.getChessman(points[0]);
        test(c.cm.getConditions<ILateModifyDamage>(), null, "the chessman doesn't have a shield");
        yield return pass("heroIdle");
        test(c.cm.getConditions<ILateModifyDamage>(), null, "should not trigger");
        createEnchantment(enchantmentData("tide_x"), points[0], DCPlayer.Camp.Dungeon);
        yield return pass("heroIdle");
        test(c.cm.getConditions<ILateModifyDamage>(), null, "should not trigger");
    }

    /// <summary>
    /// hasShield adds a preset Shield condition; otherwise the conditions are left as
    /// defaultChessmanData sets them.
    /// </summary>
    private ChessmanData testData(bool hasShield)
    {
        var d = defaultChessmanData();
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.BattleStart;
        d.components[0].name = "SeaShield";
        if (hasShield) {
            d.conditions = new ConditionData[1];
            d.conditions[0] = new ConditionData();
            d.conditions[0].name = "Shield";
        }
        return d;
    }

    private EnchantmentData enchantmentData(string id)
    {
        var e = defaultEnchantmentData();
        e.id = id;
        return e;
    }
}
