/*
 * Checks that a hero chessman with a BattleStart WaterFlooding component creates enchantments when
 * battle start is passed, measured by the battlefield's total enchantment count. On its own at
 * (2,2) it should produce 8 enchantments. Adding a dungeon chessman tagged "tag_sea" at (4,4)
 * should raise the total to 9.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestWaterFlooding : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("base test");
        yield return StartCoroutine(testAround());
        yield return StartCoroutine(testTag());
        endTestCaseGroup();
    }

    IEnumerator testAround()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData().toJson();
        resetBattlefield(startData);
        yield return pass("endOfBattleStart");
        // The count covers all enchantments on the battlefield, so it relies on resetBattlefield
        // leaving none from earlier cases.
        test(gm.bf.enchantmentController.getEnchantments().Count, 8, "should create 8 enchantments");
        yield return waitForState("heroIdle");
    }

    IEnumerator testTag()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
            new Vector3(4, 4)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        // Only the tag differs from the default chessman, so the ninth enchantment is attributed
        // to the "tag_sea" tag.
        startData[1].customize = tagData().toJson();
        resetBattlefield(startData);
        yield return pass("endOfBattleStart");
        test(gm.bf.enchantmentController.getEnchantments().Count, 9, "should create on unit who has a correct tag");
        yield return waitForState("heroIdle");
    }

    ChessmanData tagData()
    {
        ChessmanData t = defaultChessmanData();
        t.tag = new string[]{
            "tag_sea"
        };
        return t;
    }

    /// <summary>
    /// The WaterFlooding component gets no param dictionary, so the component takes nothing from
    /// params.
    /// </summary>
    ChessmanData testData()
    {
        ChessmanData t = defaultChessmanData();
        t.components = new ChessmanComponentData[]{
            new ChessmanComponentData()
        };
        t.components[0].type = ChessmanComponent.Type.BattleStart;
        t.components[0].name = "WaterFlooding";
        return t;
    }
}
