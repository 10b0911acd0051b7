/*
 * Checks the "CreateObstruction" effect, which fires when a unit enters the board and places
 * enchantments along its row or column. Each case resets the board, gives a hand a card built by
 * testData, plays it on a chosen square, then reads enchantments back from the board's enchantment
 * controller. Eternal Neutral enchantments placed beforehand are expected to survive, while the
 * remaining squares in the line still receive new ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TestCreateObstruction : GamePlayTestScript {

    public TestCreateObstruction() {}
	
    public override IEnumerator startTest () {
        // wait for game start
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        yield return StartCoroutine(testRowColumn ());
        yield return StartCoroutine(testTwoEternal());
        yield return StartCoroutine(testNoValidPoint());
        endTestCaseGroup();
        yield return pass("heroIdle");// getting weird.. need this to finish gameplayertestscript
    }

    private IEnumerator testRowColumn() {
        resetBattlefield();

        List<ChessmanData> dungeonCards = new List<ChessmanData>();
        // The Dungeon card fills a column and the hero card fills a row, so the two lines cross.
        dungeonCards.Add(testData(Battlefield.SpecialAddonRange.Column));
        resetDungeonHand(dungeonCards);

        List<ChessmanData> heroCards = new List<ChessmanData>();
        heroCards.Add(testData(Battlefield.SpecialAddonRange.Row));
        resetHeroHand(heroCards);

        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, new Vector3(1, 3));
        // A hero card played at (1,3) is expected to leave enchantments on every square of row 3,
        // x from 0 to 4.
        for(int i = 0; i < 5; i++) {
            Vector3 p = new Vector3(i, 3);
            test(gm.bf.enchantmentController.getEnchantment(p) != null, true, "should create enchantment on " + p);
        }

        yield return playDungeonHandOn(0, new Vector3(3, 1));
        // Column 3 includes (3,3), which the hero's row has just covered, so every square
        // including that one is expected to end up in the Dungeon camp.
        for(int i = 0; i < 5; i++) {
            Vector3 p = new Vector3(3, i);
            test(gm.bf.enchantmentController.getEnchantment(p).camp, DCPlayer.Camp.Dungeon, "should create enchantment on " + p);
        }
    }

    private IEnumerator testTwoEternal() {
        resetBattlefield();

        List<ChessmanData> heroCards = new List<ChessmanData>();
        heroCards.Add(testData(Battlefield.SpecialAddonRange.Row));
        resetHeroHand(heroCards);

        yield return heroDrawFullHand();

        Vector3 ePoint0 = new Vector3(2, 2);
        Vector3 ePoint1 = new Vector3(3, 2);
        // Two eternal Neutral enchantments are placed in row 2 before the card is played there.
        createEnchantment(eternalEnchantment(), ePoint0, DCPlayer.Camp.Neutral);
        createEnchantment(eternalEnchantment(), ePoint1, DCPlayer.Camp.Neutral);

        yield return new WaitForSeconds(1);

        yield return playHandChessmanOn(0, new Vector3(2, 2));

        test(gm.bf.enchantmentController.getEnchantment(ePoint0).camp, DCPlayer.Camp.Neutral, "cannot replace eternal");
        test(gm.bf.enchantmentController.getEnchantment(ePoint1).camp, DCPlayer.Camp.Neutral, "cannot replace eternal");
        // Two eternal ones kept plus three new ones gives 5 across the five checked columns.
        test(gm.bf.enchantmentController.getEnchantments().Count, 5, "should create other 3 enchantments");
    }

    private IEnumerator testNoValidPoint() {
        resetBattlefield();
        List<ChessmanData> heroCards = new List<ChessmanData>();
        heroCards.Add(testData(Battlefield.SpecialAddonRange.Row));
        resetHeroHand(heroCards);

        yield return heroDrawFullHand();

        // All five squares of row 1 hold eternal enchantments, so the row has no square that can
        // take a new one.
        Vector3[] points = new Vector3[]{new Vector3(0, 1), new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1), new Vector3(4, 1)};
        for(int i = 0; i < points.Length; i++) {
            createEnchantment(eternalEnchantment(), points[i], DCPlayer.Camp.Neutral);
        }

        yield return new WaitForSeconds(1);

        yield return playHandChessmanOn(0, points[0]);

        for(int i = 0; i < points.Length; i++) {
            test(gm.bf.enchantmentController.getEnchantment(points[i]).camp, DCPlayer.Camp.Neutral, "cannot not replace eternal");
        }
    }

    /// <summary>
    /// The effect runs when the unit enters the board, and the range enum is stored by name, e.g.
    /// "Row" or "Column".
    /// </summary>
    private ChessmanData testData(Battlefield.SpecialAddonRange range) {
        ChessmanData data = defaultChessmanData();
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["id"] = "0";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "CreateObstruction";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["range"] = range.ToString();
        return data;
    }

    /// <summary>
    /// Starts from the default enchantment data and changes only the replace rule to Eternal.
    /// </summary>
    private EnchantmentData eternalEnchantment() {
        EnchantmentData data = defaultEnchantmentData();
        data.replaceMethod = Enchantment.ReplaceMethod.Eternal;
        return data;
    }
}
