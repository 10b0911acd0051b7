/*
 * Tests the EnchantmentSP component, which changes the sp of the hero's leaders. Each case places
 * one unit on (2,2) and gives the hero two leaders at sp 1 out of 6. It then creates a Neutral
 * enchantment with two EnchantmentSP components, one for the Hero camp and one for Dungeon. After
 * heroIdle it reads both leaders' sp. The two cases differ only in the camp of the unit on the
 * enchanted point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestEnchantmentSP : GamePlayTestScript {
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

        startTestCaseGroup("test camp");
        yield return StartCoroutine(testCamp1());
        yield return StartCoroutine(testCamp2());
        endTestCaseGroup();

    }

    private IEnumerator testCamp1() {
        Vector3[] points = {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        // With a Hero unit on the point, both leaders are expected to go from 1 to 2.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> leaderDatas = new List<ChessmanData>();
        leaderDatas.Add(leaderData(1, 6));
        leaderDatas.Add(leaderData(1, 6));
        // Passing null as the first argument sets only the leaders; the hand is not given data.
        resetHeroHand(null, leaderDatas);

        createEnchantment(testData(1), points[0], DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);
        yield return pass("heroIdle");

        test(gm.hero.leader[0].sp, 2f, "should add sp");
        test(gm.hero.leader[1].sp, 2f, "should add sp");
    }

    private IEnumerator testCamp2() {
        Vector3[] points = {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        // With a Dungeon unit on the point, both leaders are expected to drop from 1 to 0.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> leaderDatas = new List<ChessmanData>();
        leaderDatas.Add(leaderData(1, 6));
        leaderDatas.Add(leaderData(1, 6));
        resetHeroHand(null, leaderDatas);

        createEnchantment(testData(1), points[0], DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);
        // The expected results show that each case applies a net change of one sp: +1 for a Hero
        // holder and -1 for a Dungeon holder.
        yield return pass("heroIdle");

        test(gm.hero.leader[0].sp, 0f, "should reduce sp");
        test(gm.hero.leader[1].sp, 0f, "should reduce sp");
    }

    private ChessmanData leaderData(float sp, float maxSP) {
        ChessmanData data = defaultLeaderData();
        data.sp = sp;
        data.maxSp = maxSP;
        return data;
    }

    private EnchantmentData testData(float sp) {
        EnchantmentData data = defaultEnchantmentData();
        // Both components use the same sp value and differ only in their camp parameter.
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.BattleEnd;
        data.components[0].name = "EnchantmentSP";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["sp"] = sp.ToString();
        data.components[0].param["camp"] = "Hero";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.BattleEnd;
        data.components[1].name = "EnchantmentSP";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["sp"] = sp.ToString();
        data.components[1].param["camp"] = "Dungeon";
        return data;
    }
}
