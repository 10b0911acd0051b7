/*
 * Exercises NetherSwap, a DidEnterBattlefield component on a played card that is expected to trade
 * squares with a Dungeon unit and stun it. Each case resets the board, puts one NetherSwap card in
 * the hero hand and plays it. It then checks what occupies each point, the camp hp or the power
 * values. The first group covers enemy and ally targets; the second repeats the swap with a chest,
 * with castles on both squares, and with power auras around the target. The three data builders
 * set the same base fields (power 0, 1 hp) and differ only in their components.
 */
using UnityEngine;

public class TestNetherSwap : GamePlayTestScript
{
    override public System.Collections.IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Base test");
        yield return StartCoroutine(testEnemy());
        yield return StartCoroutine(testAlly());
        endTestCaseGroup();
        startTestCaseGroup("Test battlefield");
        yield return StartCoroutine(testChest());
        yield return StartCoroutine(testCastle());
        yield return StartCoroutine(testAuraState());
        endTestCaseGroup();
    }

    System.Collections.IEnumerator testEnemy()
    {
        // After the card is played on point1, point0 is expected to hold a Hero unit and point1
        // the former Dungeon unit, which should carry exactly one IDisableCombat condition.
        var point0 = new Vector3(2, 2);
        var point1 = new Vector3(3, 2);
        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", point0, DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData().toJson();
        resetBattlefield(startData);

        var cl = new System.Collections.Generic.List<ChessmanData>();
        cl.Add(netherSwapData());
        resetHeroHand(cl, null);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, point1);

        var c0 = gm.bf.unitController.getChessman(point0);
        var c1 = gm.bf.unitController.getChessman(point1);
        test(c0.camp, DCPlayer.Camp.Hero, "Should move to enemy's position");
        test(c1.camp, DCPlayer.Camp.Dungeon, "Position should be swapped");
        test(c1.cm.getConditions<IDisableCombat>().Count, 1,
            "Should add stunned to enemy");
    }

    System.Collections.IEnumerator testAlly()
    {
        var point0 = new Vector3(2, 2);
        var point1 = new Vector3(3, 2);
        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", point0, DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        resetBattlefield(startData);

        var cl = new System.Collections.Generic.List<ChessmanData>();
        cl.Add(netherSwapData());
        resetHeroHand(cl, null);
        yield return heroDrawFullHand();

        // c0 is captured before the play and compared by reference afterwards, so the check fails
        // if any chessman has replaced the ally at point0.
        var c0 = gm.bf.unitController.getChessman(point0);
        yield return playHandChessmanOn(0, point1);

        var c00 = gm.bf.unitController.getChessman(point0);
        test(c0, c00, "Shouldn't swap position with an ally");
    }

    System.Collections.IEnumerator testChest()
    {
        // No assertion follows. This case only requires that playing NetherSwap onto a chest point
        // lets the coroutine finish.
        var chestPoints = new Vector3[] { new Vector3(3, 2) };
        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", new Vector3(2, 2), DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData().toJson();
        resetBattlefield(startData);
        resetChestMap(chestPoints);

        var cl = new System.Collections.Generic.List<ChessmanData>();
        cl.Add(netherSwapData());
        resetHeroHand(cl);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, chestPoints[0]);
    }

    System.Collections.IEnumerator testCastle()
    {
        // Different castle scores show who ended on which castle. The Dungeon unit is expected on
        // points[1], so the hero camp should lose 30; the hero unit on points[0] should cost the
        // dungeon camp 10.
        var castleScore0 = 10f;
        var castleScore1 = 30f;
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(3, 2) };
        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData().toJson();
        resetBattlefield(startData);
        createCastle(points[0], castleScore0, castleScore0);
        createCastle(points[1], castleScore1, castleScore1);

        var cl = new System.Collections.Generic.List<ChessmanData>();
        cl.Add(netherSwapData());
        resetHeroHand(cl, null);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, points[1]);
        yield return pass("heroIdle");
        test(gm.hero.campHp, gm.hero.maxCampHp - castleScore1,
            "Dungeon's chessman should take castle 1");
        test(gm.dungeon.campHp, gm.dungeon.maxCampHp - castleScore0,
            "Player's chessman should take castle 0");
    }

    System.Collections.IEnumerator testAuraState()
    {
        // Both aura units sit diagonally next to (2,2), and (3,2) is two columns from each. The
        // test expects the bonus to follow the square: c0 should lose it at (3,2), and the hero
        // unit arriving at (2,2) should gain it.
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(1, 1), new Vector3(1, 3) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = powerAuraChessmanData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = powerAuraChessmanData().toJson();
        resetBattlefield(startData);

        var cl = new System.Collections.Generic.List<ChessmanData>();
        cl.Add(netherSwapData());
        resetHeroHand(cl, null);
        yield return heroDrawFullHand();

        var c0 = gm.bf.unitController.getChessman(points[0]);
        // Every builder sets power equal to originalPower at 0, so power > originalPower is enough
        // to show that an aura bonus is applied.
        test(c0.power > c0.originalPower, true,
            "C0 should have power aura effect before nether swap enter battlefield");

        yield return playHandChessmanOn(0, new Vector3(3, 2));

        // Re-reading points[0] after the play returns the unit that was swapped in; c0 still
        // refers to the moved Dungeon unit.
        var newChessman = gm.bf.unitController.getChessman(points[0]);
        test(c0 != newChessman, true, "Position should be swapped");
        test(c0.power, c0.originalPower, "C0 should lose power aura effect");
        test(newChessman.power > newChessman.originalPower, true,
            "New chessman should get power aura effect");
    }

    /// <summary>
    /// A plain unit with only the MoveToBattlefield action component.
    /// </summary>
    ChessmanData defaultData()
    {
        var data = new ChessmanData();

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
    /// Same fields as defaultData, plus a NetherSwap DidEnterBattlefield component that has no
    /// parameters.
    /// </summary>
    ChessmanData netherSwapData()
    {
        var data = new ChessmanData();

        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;

        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "NetherSwap";

        return data;
    }

    ChessmanData powerAuraChessmanData()
    {
        var data = new ChessmanData();

        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;

        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.Aura;
        data.components[1].name = "PowerAura";
        data.components[1].param = new System.Collections.Generic.Dictionary<string, string>();
        // param.Add throws on a duplicate key, unlike the indexer used in the other files'
        // builders.
        data.components[1].param.Add("additionPower", "1");

        return data;
    }
}
