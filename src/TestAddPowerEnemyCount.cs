/*
 * Checks that a played unit carrying AddPowerEnemyCount gains power for each unit in the opposing
 * camp, up to a cap. Each case seeds units with resetBattlefield, gives the hero a one-card hand
 * holding the component, plays it at (2, 2) and compares the placed unit's power with
 * originalPower. The plain count case runs first, then the cap case, both inside one test group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestAddPowerEnemyCount: GamePlayTestScript
{
    override public IEnumerator startTest()
    {    
        yield return waitForState("heroIdle");
        
        startTestCaseGroup("base test");
        yield return StartCoroutine(testEnemyCount());
        yield return StartCoroutine(testMax());
        endTestCaseGroup();
        
    }

    IEnumerator testEnemyCount()
    {
        // Three Dungeon-camp units and one Hero-camp unit, all default data. The card is played
        // from the hero's hand, so only the three Dungeon units should count, giving 3 × 1 = 3.
        // The Hero unit checks that allies are left out.
        Vector3[] points = new Vector3[] {new Vector3(0f, 0f), new Vector3(1f, 0f), new Vector3(2f, 0f), new Vector3(3f, 0f)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultChessmanData().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> startingDeck = new List<ChessmanData>();
        // max 25 is far above the three enemies present, so the cap plays no part here.
        startingDeck.Add(testData(1f, 25f));
        resetHeroHand(startingDeck, null); 

        yield return heroDrawFullHand();

        Vector3 placeTarget = new Vector3(2f, 2f);
        yield return playHandChessmanOn(0, placeTarget, 0, null);

        Chessman c = gm.bf.unitController.getChessman(placeTarget);
        test(c.power, c.originalPower + 3, "add 3 power since there are 3 enemies");
    }

    IEnumerator testMax()
    {
        // All four seeded units are Dungeon-camp enemies. With amount 1 and max 2, the uncapped
        // gain of 4 × 1 = 4 must be clamped to 2, as the final assertion expects.
        Vector3[] points = new Vector3[] {new Vector3(0f, 0f), new Vector3(1f, 0f), new Vector3(2f, 0f), new Vector3(3f, 0f)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultChessmanData().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> startingDeck = new List<ChessmanData>();
        startingDeck.Add(testData(1f, 2f));
        resetHeroHand(startingDeck, null); 

        yield return heroDrawFullHand();

        Vector3 placeTarget = new Vector3(2f, 2f);
        yield return playHandChessmanOn(0, placeTarget, 0, null);

        Chessman c = gm.bf.unitController.getChessman(placeTarget);
        test(c.power, c.originalPower + 2, "max 2");
    }

    /// <summary>
    /// Builds the card under test: MoveToBattlefield lets it be played from hand, and
    /// AddPowerEnemyCount is in the DidEnterBattlefield slot. amount and max are written into param
    /// through float.ToString, so 1f becomes "1".
    /// </summary>
    ChessmanData testData(float amount, float max)
    {
        ChessmanData data = defaultChessmanData();
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "AddPowerEnemyCount";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["amount"] = amount.ToString();
        data.components[1].param["max"] = max.ToString();
        return data;
    }
}
