/*
 * Checks that a played unit carrying AddHpHurtCount gains hp according to how many hurt units are
 * already on the battlefield. Each case seeds units with resetBattlefield, gives the hero a
 * one-card hand with the component, plays that card at (2, 2), then looks the new unit up by that
 * position and compares hp with originalHp. startTest runs the cases in order inside one test
 * group. Every case resets the battlefield and the hero hand first rather than building on what
 * the previous case left behind.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestAddHpHurtCount: GamePlayTestScript
{
    override public IEnumerator startTest()
    {    
        // Setup starts only once the game reports heroIdle, since each case plays a card from the
        // hero's hand.
        yield return waitForState("heroIdle");
        
        startTestCaseGroup("base test");
        // yield return StartCoroutine waits for each case to finish before the next one begins, so
        // two cases never touch the shared gm state at once.
        yield return StartCoroutine(testEnemyHurtCount());
        yield return StartCoroutine(testAllyHurtCount());
        yield return StartCoroutine(testTwoCampHurtCount());
        yield return StartCoroutine(testMax());
        endTestCaseGroup();
    }

    IEnumerator testEnemyHurtCount()
    {
        // There are three Dungeon-camp units: hp 1 of 4, hp 2 of 4, and one default unit. The
        // assertion expects only the first two to count as hurt.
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
        // With amount 1 and max 25 the cap is out of reach, so the expected gain is 2 hurt units ×
        // 1 = 2.
        startingDeck.Add(testData(1f, 25f));
        resetHeroHand(startingDeck, null); 

        yield return heroDrawFullHand();

        Vector3 placeTarget = new Vector3(2f, 2f);
        // Plays hand slot 0, the only card, onto (2, 2), a cell none of the seeded units use. The
        // getChessman lookup by the same position therefore returns the new unit.
        yield return playHandChessmanOn(0, placeTarget, 0, null);

        Chessman c = gm.bf.unitController.getChessman(placeTarget);
        test(c.hp, c.originalHp + 2, "add 2 hp since there are 2 hurt units");
    }

    IEnumerator testAllyHurtCount()
    {
        // Same layout as the enemy case, but every unit is in the Hero camp, which is the same
        // side as the played card. Expecting +2 again shows that hurt allies count too.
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
        test(c.hp, c.originalHp + 2, "add 2 hp since there are 2 hurt units");
    }

    IEnumerator testTwoCampHurtCount()
    {
        // One hurt unit and one default unit in each camp. The expected +2 means hurt units are
        // summed across both camps.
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
        test(c.hp, c.originalHp + 2, "add 2 hp since there are 2 hurt units");
    }

    IEnumerator testMax()
    {
        // Four units at hp 1 of 4, two per camp, with max 2. Uncapped, the gain would be 4 × 1 =
        // 4, so expecting originalHp + 2 checks the clamp to max.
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
        test(c.hp, c.originalHp + 2, "max 2");
    }

    /// <summary>
    /// The card under test has MoveToBattlefield so it can be played from hand. AddHpHurtCount sits
    /// in the DidEnterBattlefield slot, with amount and max stored as strings in param.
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
        data.components[1].name = "AddHpHurtCount";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["amount"] = amount.ToString();
        data.components[1].param["max"] = max.ToString();
        return data;
    }

    /// <summary>
    /// Seeds a unit whose hp is set below maxHp so that it counts as hurt. Its only component is
    /// MoveToBattlefield, so it brings no effect of its own.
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
