/*
 * Tests the dual summon leader skill, an ActionOnBattlefield action named ImpDualSummon. Each case
 * clears the battlefield, loads four 0/1 units and a 99-sp leader with resetHeroHand and draws a
 * full hand with heroDrawFullHand. It then plays zero, one or two cards and checks canPlay on the
 * leader's first action or the mask on hand slot 1. The three cases run in order within a single
 * group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestDualSummon : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base testing");
        yield return StartCoroutine(test1HandChesspieces());
        yield return StartCoroutine(test2HandChesspieces());
        yield return StartCoroutine(testNoChesspieces());
        endTestCaseGroup();

    }

    /// <summary>
    /// After slot 0 is played at the origin, slot 1's mask is expected to be on, yet the skill must
    /// still be playable with one card left. Casting it should turn slot 1's mask off again.
    /// </summary>
    IEnumerator test1HandChesspieces()
    {
        resetBattlefield(null);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(defaultData());
        handData.Add(defaultData());
        handData.Add(defaultData());
        handData.Add(defaultData());
        List<ChessmanData> dungeonHandData = handData;
        handData = new List<ChessmanData>();
        handData.Add(leaderData());
        resetHeroHand(dungeonHandData, handData);

        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, Vector3.zero, 0);

        test(gm.hero.hand[1].maskSprite.enabled, true, "Hand 1 should be disabled after a chesspiece was played");

        List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();
        test(actions[0].canPlay(), true, "Dual summon should be able to use when there is only one chesspiece in hand");
        yield return useLeaderSkillOn(0, Vector3.zero, 0);


        test(gm.hero.hand[1].maskSprite.enabled, false, "Hand 1 should be able to use");
    }

    IEnumerator test2HandChesspieces()
    {
        resetBattlefield(null);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(defaultData());
        handData.Add(defaultData());
        handData.Add(defaultData());
        handData.Add(defaultData());
        List<ChessmanData> dungeonHandData = handData;
        handData = new List<ChessmanData>();
        handData.Add(leaderData());
        resetHeroHand(dungeonHandData, handData);

        yield return heroDrawFullHand();

        List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();
        test(actions[0].canPlay(), true, "can be use when 2 chesspiece in hand");
    }

    /// <summary>
    /// After playing slots 0 and 1, at (0,0) and (2,2), the hand is expected to hold no chesspiece,
    /// so canPlay must return false.
    /// </summary>
    IEnumerator testNoChesspieces()
    {
        resetBattlefield(null);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(defaultData());
        handData.Add(defaultData());
        handData.Add(defaultData());
        handData.Add(defaultData());
        List<ChessmanData> dungeonHandData = handData;
        handData = new List<ChessmanData>();
        handData.Add(leaderData());
        resetHeroHand(dungeonHandData, handData);

        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, Vector3.zero, 0);
        yield return playHandChessmanOn(1, new Vector3(2, 2), 0);

        List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();
        test(actions[0].canPlay(), false, "cannot use when no chesspiece in hand");
    }

    /// <summary>
    /// Builds a 0-power, 1/1 unit with only a MoveToBattlefield action, used to fill the hand.
    /// </summary>
    ChessmanData defaultData()
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        return data;
    }

    /// <summary>
    /// Builds a leader with 99 sp and maxSp whose single ActionOnBattlefield component names
    /// ImpDualSummon with actionSP "1".
    /// </summary>
    ChessmanData leaderData()
    {
        ChessmanData data = new ChessmanData();
        data.type = Chessman.ChessmanType.Leader;
        data.atlas = "chessman atlas 0";
        data.sprite = "head hero mage";
        data.sp = data.maxSp = 99;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnBattlefield";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpDualSummon"; 
        data.components[0].param["param"] = "{\"actionSP\": \"1\"}"; 
        return data;
    }
}
