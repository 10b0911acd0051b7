/*
 * Checks MushroomAlter, which runs when a played chessman enters the battlefield. Each case places
 * Dungeon units on a fresh board and loads a single MushroomAlter card with resetHeroHand and
 * heroDrawFullHand. It then plays the card on (2,2) and checks ids, unit counts and hp. Both cases
 * replace the whole board, so neither depends on the other's units.
 */
using UnityEngine;

public class TestMushroomAlter : GamePlayTestScript
{
    override public System.Collections.IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("base test");
        yield return StartCoroutine(testAmount());
        yield return StartCoroutine(testSummonRetinueAndAlert());
        endTestCaseGroup();
        yield return pass("heroIdle");
    }

    System.Collections.IEnumerator testAmount()
    {
        // Three Dungeon units stand in row y = 3, and the one at (3,3) carries Elite. Even with
        // amount 3, the test expects only the two non-elite units to become id "51"; the elite
        // keeps "0".
        var p0 = new Vector3(1, 3);
        var p1 = new Vector3(2, 3);
        var p2 = new Vector3(3, 3);
        var points = new Vector3[] { p0, p1, p2 };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = eliteData().toJson();
        resetBattlefield(startData);

        var cl = new System.Collections.Generic.List<ChessmanData>();
        cl.Add(testData(3, "51"));
        resetHeroHand(cl, null);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, new Vector3(2, 2));
        // The units are looked up after the play, so the checks read whatever chessman now
        // occupies each point.
        var c0 = gm.bf.unitController.getChessman(p0);
        var c1 = gm.bf.unitController.getChessman(p1);
        var c2 = gm.bf.unitController.getChessman(p2);
        test(c0.id, "51", "should be altered");
        test(c1.id, "51", "should be altered");
        test(c2.id, "0", "cannot alter elite");
    }

    System.Collections.IEnumerator testSummonRetinueAndAlert()
    {
        var p0 = new Vector3(1, 3);
        var p2 = new Vector3(4, 4);
        var points = new Vector3[] { p0, p2 };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = alertData().toJson();
        resetBattlefield(startData);

        var cl = new System.Collections.Generic.List<ChessmanData>();
        // Altering into id "5" is expected to bring a retinue. Two start units plus the played
        // card make 3, so the expected total of 4 means one summoned unit.
        cl.Add(testData(3, "5"));
        resetHeroHand(cl, null);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, new Vector3(2, 2));
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count,
            4, "should summon retinue");

        // Every Dungeon unit, including any summoned one, is expected to sit at maxHp − 1, which
        // matches the Alert unit's power of 1.
        var cl2 = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon,
            UnitController.CapabilityFilterLevel.All);
        for (int i = 0; i < cl2.Count; i++)
        {
            test(cl2[i].hp, cl2[i].maxHp - 1, "should take damage from alert");
        }
    }

    ChessmanData eliteData()
    {
        var data = defaultChessmanData();

        // A single Elite condition is the only difference from defaultChessmanData.
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Elite";

        return data;
    }

    ChessmanData testData(int amount, string alterId)
    {
        var data = defaultChessmanData();

        data.hp = 99;
        data.maxHp = 99;

        // Two components: the ChessmanAction used to play the card, and the DidEnterBattlefield
        // MushroomAlter. Its amount goes in through int.ToString, and alterId is the id that
        // altered units are expected to take.
        data.components = new ChessmanComponentData[2];

        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "MushroomAlter";
        data.components[1].param = new System.Collections.Generic.Dictionary<string, string>();
        data.components[1].param["amount"] = amount.ToString();
        data.components[1].param["alterId"] = alterId;

        return data;
    }

    ChessmanData alertData()
    {
        var data = defaultChessmanData();

        data.components = new ChessmanComponentData[1];

        data.components[0] = new ChessmanComponentData();
        // The Alert unit is placed in the Hero camp and fires on DidEnterBattlefield with power
        // "1" and percent "100".
        data.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[0].name = "Alert";
        data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
        data.components[0].param["power"] = "1";
        data.components[0].param["percent"] = "100";

        return data;
    }
}
