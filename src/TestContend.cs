/*
 * Checks the "Contend" play condition on a hand card against the number of units already on the
 * board. Each case builds a fresh board with two plain units at (2,2) and (3,2), gives one side a
 * single card whose Contend amount is set, and reads checkActionConditions on it. With two
 * Dungeon-camp units, a hero card needing 2 is expected to be playable and one needing 3 is not.
 * With two Hero-camp units, a Dungeon card needing 3 is still expected to be playable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestContend : GamePlayTestScript {
    public TestContend() {}

    /// <summary>
    /// The three cases run in order in one group, each rebuilding the board and hand, so no case
    /// depends on the board an earlier one left.
    /// </summary>
    public override IEnumerator startTest () {
        // wait for game start
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base Test");
        yield return StartCoroutine(testCanPlay());
        yield return StartCoroutine(testCannotPlay());
        yield return StartCoroutine(testDungeon());
        endTestCaseGroup();
    }

    private IEnumerator testCanPlay() {
        // Two units, so the hero card's amount of 2 equals the board count and is expected to
        // pass.
        Vector3[] points = new Vector3[]{new Vector3(2, 2), new Vector3(3, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> heroCards = new List<ChessmanData>();
        heroCards.Add(contendData(2));
        resetHeroHand(heroCards);

        // The card has to be drawn into the hand before gm.hero.hand[0] exists to be checked.
        yield return heroDrawFullHand();

        test(gm.hero.hand[0].cm.checkActionConditions(), true, "Should be able to play");

        yield return null;
    }

    private IEnumerator testCannotPlay() {
        Vector3[] points = new Vector3[]{new Vector3(2, 2), new Vector3(3, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> heroCards = new List<ChessmanData>();
        // Amount 3 is one more than the two units placed above, so the condition is expected to
        // fail.
        heroCards.Add(contendData(3));
        resetHeroHand(heroCards);

        yield return heroDrawFullHand();

        test(gm.hero.hand[0].cm.checkActionConditions(), false, "Should be able to play");
        // When the condition fails, the test also expects a non-empty reason text for the player.
        string desc = gm.hero.hand[0].cm.getCannotDoActionDesc();
        test(string.IsNullOrEmpty(desc), false, "Should show cannot play description");

        yield return null;
    }

    private IEnumerator testDungeon() {
        Vector3[] points = new Vector3[]{new Vector3(2, 2), new Vector3(3, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        // Both units belong to the Hero camp here, and the card goes to the Dungeon hand instead.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> dungeonCards = new List<ChessmanData>();
        dungeonCards.Add(contendData(3));
        resetDungeonHand(dungeonCards);

        // The turn is passed back to "heroIdle" before the Dungeon card's conditions are read.
        yield return pass("heroIdle");

        test(gm.dungeon.hand[0].cm.checkActionConditions(), true, "Dungeon can always play");

        yield return null;
    }

    private IEnumerator testMascot() {
        Vector3[] points = new Vector3[]{new Vector3(2, 2), new Vector3(3, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = mascotData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = mascotData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> heroCards = new List<ChessmanData>();
        heroCards.Add(contendData(2));
        resetHeroHand(heroCards);

        yield return heroDrawFullHand();

        test(gm.hero.hand[0].cm.checkActionConditions(), false, "Cannot play since mascot units are not counted in");

        yield return null;
    }

    /// <summary>
    /// Builds a zero-power, one-hp unit with a move-onto-board action and a near-target attack; it
    /// serves both as board filler and as the base card.
    /// </summary>
    private ChessmanData defaultData() {
        ChessmanData data = new ChessmanData();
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
        data.components[1].type = ChessmanComponent.Type.UnitCombat;
        data.components[1].name = "AttackNearOne";
        return data;
    }

    /// <summary>
    /// Adds one Contend condition to the base unit; the amount is stored as a string under the
    /// "amount" key, e.g. 2 becomes "2".
    /// </summary>
    private ChessmanData contendData(int amount) {
        ChessmanData data = defaultData();
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Contend";
        data.conditions[0].param = new Dictionary<string, string>();
        data.conditions[0].param.Add("amount", amount.ToString());
        return data;
    }

    private ChessmanData mascotData() {
        ChessmanData data = defaultData();
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Mascot";
        return data;
    }
}
