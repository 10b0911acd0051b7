/*
 * Tests a Balance component that runs when a played unit enters the battlefield: its summonData
 * lists four entries, and the test counts the dungeon units that appear. On an empty board four
 * dungeon units are expected. When every cell carries a hero-owned Obstruction enchantment, none
 * are expected.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TestBalance : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("test summon data");

        yield return StartCoroutine(testSummonData());

        endTestCaseGroup();

        startTestCaseGroup("test summon point");

        yield return StartCoroutine(testSummonPoint());

        endTestCaseGroup();

    }

    private IEnumerator testSummonData()
    {
        // The JSON holds four one-element arrays, which matches the expected count of 4.
        string summonData = "[[\"0\"],[\"0\"],[\"0\"],[\"0\"]]";

        resetBattlefield(null);

        resetHeroHand(new List<ChessmanData> { balanceChessmanData(summonData) }, null);

        yield return heroDrawFullHand();

        // index 0
        yield return playHandChessmanOn(0, Vector3.zero, 0);

        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 4, "should summon 4 enemies");
    }

    private IEnumerator testSummonPoint()
    {
        string summonData = "[[\"0\"],[\"0\"],[\"0\"],[\"0\"]]";

        resetBattlefield(null);

        // Obstruction fills every cell before the card is played, so Balance has no free cell for
        // a summon.
        createObstructionFull(DCPlayer.Camp.Hero);

        resetHeroHand(new List<ChessmanData> { balanceChessmanData(summonData) }, null);
        
        yield return heroDrawFullHand();

        // index 0
        yield return playHandChessmanOn(0, Vector3.zero, 0);

        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 0, "should summon no enemies");
    }

    /// <summary>
    /// Component 0, MoveToBattlefield, lets the card be played onto the board, and component 1 runs
    /// Balance once it enters.
    /// </summary>
    private ChessmanData balanceChessmanData(string summonData)
    {
        var cd = defaultChessmanData();

        cd.components = new ChessmanComponentData[2];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "MoveToBattlefield";
        cd.components[1] = new ChessmanComponentData();
        cd.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        cd.components[1].name = "Balance";
        cd.components[1].param = new Dictionary<string, string>();
        cd.components[1].param["summonData"] = summonData;

        return cd;
    }

    private EnchantmentData obstructionEnchantmentData()
    {
        var data = defaultEnchantmentData();
            data.conditions = new ConditionData[1];
            data.conditions[0] = new ConditionData();
            data.conditions[0].name = "Obstruction";

        return data;
    }

    /// <summary>
    /// The loop covers the full columnNum by rowNum grid, with the column as x and the row as y.
    /// </summary>
    private void createObstructionFull(DCPlayer.Camp camp)
    {
        for (int i = 0; i < gm.bf.columnNum; ++i)
        {
            for (int j = 0; j < gm.bf.rowNum; ++j)
            {
                createEnchantment(obstructionEnchantmentData(), new Vector3(i, j), camp);
            }
        }
    }
}
