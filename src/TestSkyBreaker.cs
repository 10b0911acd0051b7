/*
 * Checks the SkyBreaker condition. The tests expect it to raise a chessman's power by its
 * additionPower while an enchantment of the chessman's own camp exists, and to drop the bonus when
 * that enchantment is replaced or destroyed. Each coroutine resets the battlefield and places or
 * plays a chessman built by testData(2). It then creates an enchantment at Vector3.zero, waits one
 * real second for it to take effect and compares power with originalPower. The cases cover
 * stacking, wrong camp, enchantment before chessman, chessman before enchantment, replacement and
 * a one-turn enchantment.
 */
using System.Collections;
using UnityEngine;

public class TestSkyBreaker : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("test merge");
        yield return StartCoroutine(testMerge());
        endTestCaseGroup();

        startTestCaseGroup("test camp");
        yield return StartCoroutine(testCamp());
        endTestCaseGroup();

        startTestCaseGroup("test enchantment number");
        yield return StartCoroutine(testEtC());
        yield return StartCoroutine(testCtE());
        yield return StartCoroutine(testReplace());
        yield return StartCoroutine(testDestroy());
        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    IEnumerator testMerge()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = testData(2).toJson();
        resetBattlefield(startData);
        // Chessman and enchantment are both Dungeon camp here, so the camp rule is met on the
        // enemy side too.
        createEnchantment(defaultEnchantmentData(), Vector3.zero, DCPlayer.Camp.Dungeon);
        yield return new WaitForSeconds(1);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        test(c0.power, c0.originalPower + 2, "should add power");
        var data = new ConditionData();
        data.name = "SkyBreaker";
        data.param = new System.Collections.Generic.Dictionary<string, string>();
        data.param["additionPower"] = "3";
        // A second SkyBreaker condition with additionPower "3" is added at runtime. The tests
        // expect it to stack rather than merge: power becomes originalPower + 2 + 3, and the
        // condition list holds two entries.
        c0.cm.addCondition(data);
        test(c0.power, c0.originalPower + 2 + 3, "should add more power");
        test(c0.cm.getConditions().Count, 2, "should have two conditions");
    }

    IEnumerator testEtC()
    {
        resetBattlefield();
        var ourHand = new System.Collections.Generic.List<ChessmanData>();
        ourHand.Add(testData(2));
        resetHeroHand(ourHand);
        // The hand holds only the SkyBreaker chessman, so after the draw, index 0 given to
        // playHandChessmanOn is that chessman. The enchantment already exists when the chessman
        // enters.
        yield return heroDrawFullHand();
        createEnchantment(defaultEnchantmentData(), Vector3.zero, DCPlayer.Camp.Hero);
        yield return new WaitForSeconds(1);

        var points = new Vector3(2, 2);
        yield return playHandChessmanOn(0, points);
        var c = gm.bf.unitController.getChessman(points);
        test(c.power, c.originalPower + 2, "should add power after chessman entered");
    }

    IEnumerator testCtE()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(2).toJson();
        resetBattlefield(startData);
        // Here the chessman is already on the board when the Hero enchantment appears, the reverse
        // order of testEtC.
        createEnchantment(defaultEnchantmentData(), Vector3.zero, DCPlayer.Camp.Hero);
        yield return new WaitForSeconds(1);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        test(c0.power, c0.originalPower + 2, "should add power");
    }

    IEnumerator testReplace()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(2).toJson();
        resetBattlefield(startData);
        createEnchantment(defaultEnchantmentData(), Vector3.zero, DCPlayer.Camp.Hero);
        yield return new WaitForSeconds(1);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        test(c0.power, c0.originalPower + 2, "should add power");
        // A Dungeon enchantment created at the same point is expected to take the place of the
        // Hero one. The Hero chessman should then lose its +2.
        createEnchantment(defaultEnchantmentData(), Vector3.zero, DCPlayer.Camp.Dungeon);
        yield return new WaitForSeconds(1);
        test(c0.power, c0.originalPower, "should revert");
    }

    IEnumerator testDestroy()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(2).toJson();
        resetBattlefield(startData);
        // oneTurnEnchantment carries DestroyOnStageStart, so after advancing to heroIdle the
        // enchantment is expected gone and power back at originalPower.
        createEnchantment(oneTurnEnchantment(), Vector3.zero, DCPlayer.Camp.Hero);
        yield return new WaitForSeconds(1);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        test(c0.power, c0.originalPower + 2, "should add power");
        yield return pass("heroIdle");
        test(c0.power, c0.originalPower, "should revert");
    }

    IEnumerator testCamp()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(2).toJson();
        resetBattlefield(startData);
        // A Hero chessman with only a Dungeon enchantment present must keep its originalPower.
        createEnchantment(defaultEnchantmentData(), Vector3.zero, DCPlayer.Camp.Dungeon);
        yield return new WaitForSeconds(1);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        test(c0.power, c0.originalPower, "should not add power with incorrect enchantment");
    }

    EnchantmentData oneTurnEnchantment()
    {
        var d = defaultEnchantmentData();
        // Replaces the default components with a single StageStart component named
        // DestroyOnStageStart.
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.StageStart;
        d.components[0].name = "DestroyOnStageStart";
        return d;
    }

    /// <summary>
    /// The same data is placed directly by resetBattlefield and also played from the hand in
    /// testEtC. It carries a MoveToBattlefield action besides the condition, and additionPower is
    /// stored as text, so 2f becomes "2".
    /// </summary>
    ChessmanData testData(float additionPower)
    {
        var d = defaultChessmanData();
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.conditions = new ConditionData[1];
        d.conditions[0] = new ConditionData();
        d.conditions[0].name = "SkyBreaker";
        d.conditions[0].param= new System.Collections.Generic.Dictionary<string,string>();
        d.conditions[0].param["additionPower"] = additionPower.ToString();
        return d;
    }
}
