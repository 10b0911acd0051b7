/*
 * Checks that a played unit carrying AddPowerHurtCount gains power according to how many hurt
 * units are on the battlefield. Each case seeds units with resetBattlefield, gives the hero a
 * one-card hand holding the component, plays it at (2, 2), then reads the unit at that position
 * and compares power with originalPower. startTest awaits the cases one by one in one group:
 * enemies hurt, allies hurt, both camps mixed, and the max cap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestAddPowerHurtCount: GamePlayTestScript
{
    override public IEnumerator startTest()
    {    
        // Nothing is set up until the game reaches heroIdle, the state in which a hero card can be
        // played.
        yield return waitForState("heroIdle");
        
        startTestCaseGroup("base test");
        // Each case is awaited in full before the next starts, because every case rebuilds the
        // same battlefield and hand.
        yield return StartCoroutine(testEnemyHurtCount());
        yield return StartCoroutine(testAllyHurtCount());
        yield return StartCoroutine(testTwoCampHurtCount());
        yield return StartCoroutine(testMax());
        endTestCaseGroup();
    }

    IEnumerator testEnemyHurtCount()
    {
        // Two Dungeon units are hurt, at hp 1 of 4 and 2 of 4, and a third is a default unit. The
        // assertion expects a count of exactly 2, so the default unit must not count as hurt.
        Vector3[] points = new Vector3[] {new Vector3(0f, 0f), new Vector3(1f, 0f), new Vector3(2f, 0f)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = testHurtData(1f, 4f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = testHurtData(2f, 4f).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> startingDeck = new List<ChessmanData>();
        // amount 1 and max 25 leave the cap unreachable, so the expected gain is 2 × 1 = 2.
        startingDeck.Add(testData(1f, 25f));
        resetHeroHand(startingDeck, null); 

        yield return heroDrawFullHand();

        Vector3 placeTarget = new Vector3(2f, 2f);
        // (2, 2) is empty in every setup here, so the lookup by the same point after the play
        // finds the newly placed unit.
        yield return playHandChessmanOn(0, placeTarget, 0, null);

        Chessman c = gm.bf.unitController.getChessman(placeTarget);
        test(c.power, c.originalPower + 2, "add 2 power since there are 2 hurt units");
    }

    IEnumerator testAllyHurtCount()
    {
        // Identical to the enemy case except that all units are in the Hero camp, which shows that
        // hurt allies count just like hurt enemies.
        Vector3[] points = new Vector3[] {new Vector3(0f, 0f), new Vector3(1f, 0f), new Vector3(2f, 0f)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testHurtData(1f, 4f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testHurtData(2f, 4f).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> startingDeck = new List<ChessmanData>();
        startingDeck.Add(testData(1f, 25f));
        resetHeroHand(startingDeck, null); 

        yield return heroDrawFullHand();

        Vector3 placeTarget = new Vector3(2f, 2f);
        yield return playHandChessmanOn(0, placeTarget, 0, null);

        Chessman c = gm.bf.unitController.getChessman(placeTarget);
        test(c.power, c.originalPower + 2, "add 2 power since there are 2 hurt units");
    }

    IEnumerator testTwoCampHurtCount()
    {
        // One hurt unit and one default unit per camp. The expected +2 means hurt units from both
        // camps are added together, and the default units add nothing.
        Vector3[] points = new Vector3[] {new Vector3(0f, 0f), new Vector3(1f, 0f), new Vector3(2f, 0f), new Vector3(3f, 0f)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = testHurtData(1f, 4f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testHurtData(2f, 4f).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultChessmanData().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> startingDeck = new List<ChessmanData>();
        startingDeck.Add(testData(1f, 25f));
        resetHeroHand(startingDeck, null); 

        yield return heroDrawFullHand();

        Vector3 placeTarget = new Vector3(2f, 2f);
        yield return playHandChessmanOn(0, placeTarget, 0, null);

        Chessman c = gm.bf.unitController.getChessman(placeTarget);
        test(c.power, c.originalPower + 2, "add 2 power since there are 2 hurt units");
    }

    IEnumerator testMax()
    {
        // Four units at hp 1 of 4, two in each camp, against max 2. Without the cap the gain would
        // be 4 × 1 = 4, so expecting originalPower + 2 verifies the clamp.
        Vector3[] points = new Vector3[] {new Vector3(0f, 0f), new Vector3(1f, 0f), new Vector3(2f, 0f), new Vector3(3f, 0f)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testHurtData(1f, 4f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testHurtData(1f, 4f).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = testHurtData(1f, 4f).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = testHurtData(1f, 4f).toJson();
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
    /// Builds the card under test: MoveToBattlefield for playing it from hand, plus
    /// AddPowerHurtCount in the DidEnterBattlefield slot. Its amount and max are passed as strings
    /// in param.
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
        data.components[1].name = "AddPowerHurtCount";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["amount"] = amount.ToString();
        data.components[1].param["max"] = max.ToString();
        return data;
    }

    /// <summary>
    /// Seeds a unit with hp below maxHp so the component sees it as hurt. MoveToBattlefield is its
    /// only component, so it adds no effect of its own.
    /// </summary>
    ChessmanData testHurtData(float hp, float maxHp)
    {
        ChessmanData data = defaultChessmanData();
        data.hp = hp;
        data.maxHp = maxHp;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        return data;
    }
}
