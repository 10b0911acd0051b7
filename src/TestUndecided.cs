/*
 * Exercises the Undecided component, which is expected on entering the battlefield to add either 5
 * hp and FirstAttack (checks labelled holy) or 5 power and Stealth (labelled dark). Each case
 * rebuilds the battlefield with tagged units, puts one Undecided card in the hero hand, plays it
 * onto the origin and asserts on the unit there. Across the cases, the dark result is expected
 * only when hero-side units tagged tag2 outnumber those tagged tag1, counting the played card.
 * Ties, no tags at all and tags on dungeon units all expect the holy result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestUndecided: GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        yield return StartCoroutine(testSelfTag1());
        yield return StartCoroutine(testSelfTag2());
        yield return StartCoroutine(testTwoTagsInOneUnit());
        yield return StartCoroutine(testNoTags());
        yield return StartCoroutine(testCamp());
        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    ////////// private ////////////
    private IEnumerator testSelfTag1()
    {
        ///// init /////
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // The hero field holds tag2 = 1 and the tag1 card adds tag1 = 1. That 1-to-1 tie expects
        // the holy result.
        startData[0].customize = defaultChessmanData(1, 1 , "tag2").toJson();
        resetBattlefield(startData);

        // reset hand
        var hand = new List<ChessmanData>();
        // Amount 5 is the value each check adds to originalHp or originalPower.
        hand.Add(testData(1, 1, 5, "tag1"));
        resetHeroHand(hand);
        yield return pass("heroIdle");

        ///// test action /////
        yield return playHandChessmanOn(0, Vector3.zero);

        Chessman c = gm.bf.unitController.getChessman(Vector3.zero);
        // Both checks read the unit at the origin, where the card was played, not the tagged units
        // already on the field.
        test(c.hp, c.originalHp + 5, "holy type, increase hp");
        test(c.cm.getConditions<IModifyBattleOrder>()[0] is FirstAttack, true, "should add FirstAttack");
    }

    private IEnumerator testSelfTag2()
    {
        ///// init /////
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // The field holds tag1 = 1 and tag2 = 1. The tag2 card raises tag2 to 2 against 1, so the
        // dark result is expected.
        startData[0].customize = defaultChessmanData(1, 1 , "tag1").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultChessmanData(1, 1 , "tag2").toJson();
        resetBattlefield(startData);

        // reset hand
        var hand = new List<ChessmanData>();
        hand.Add(testData(1, 1, 5, "tag2"));
        resetHeroHand(hand);
        yield return pass("heroIdle");

        ///// test action /////
        yield return playHandChessmanOn(0, Vector3.zero);

        Chessman c = gm.bf.unitController.getChessman(Vector3.zero);
        test(c.power, c.originalPower + 5, "dark type, increase power");
        test(c.cm.getConditions<IModifyCombatTarget>()[0] is Stealth, true, "should add Stealth");
    }

    private IEnumerator testTwoTagsInOneUnit()
    {
        ///// init /////
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultChessmanData(1, 1 , "tag2").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        // A unit with both tags counts toward each, giving tag2 = 2 and tag1 = 1. The untagged
        // card changes neither count, so dark is expected.
        startData[1].customize = defaultChessmanData(1, 1 , "tag1", "tag2").toJson();
        resetBattlefield(startData);

        // reset hand
        var hand = new List<ChessmanData>();
        hand.Add(testData(1, 1, 5));
        resetHeroHand(hand);
        yield return pass("heroIdle");

        ///// test action /////
        yield return playHandChessmanOn(0, Vector3.zero);

        Chessman c = gm.bf.unitController.getChessman(Vector3.zero);
        test(c.power, c.originalPower + 5, "dark type, increase power");
        test(c.cm.getConditions<IModifyCombatTarget>()[0] is Stealth, true, "should add Stealth");
    }

    private IEnumerator testNoTags()
    {
        ///// init /////
        resetBattlefield(null);

        // reset hand
        var hand = new List<ChessmanData>();
        hand.Add(testData(1, 1, 5));
        resetHeroHand(hand);
        yield return pass("heroIdle");

        ///// test action /////
        yield return playHandChessmanOn(0, Vector3.zero);

        Chessman c = gm.bf.unitController.getChessman(Vector3.zero);
        test(c.hp, c.originalHp + 5, "holy type, increase hp");
        test(c.cm.getConditions<IModifyBattleOrder>()[0] is FirstAttack, true, "should add FirstAttack");
    }

    private IEnumerator testCamp()
    {
        ///// init /////
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        // The only tag2 unit belongs to the dungeon camp. Holy is still expected, so tags on enemy
        // units must not be counted.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData(1, 1 , "tag2").toJson();
        resetBattlefield(startData);

        // reset hand
        var hand = new List<ChessmanData>();
        hand.Add(testData(1, 1, 5));
        resetHeroHand(hand);
        yield return pass("heroIdle");

        ///// test action /////
        yield return playHandChessmanOn(0, Vector3.zero);

        Chessman c = gm.bf.unitController.getChessman(Vector3.zero);
        test(c.hp, c.originalHp + 5, "holy type, increase hp");
        test(c.cm.getConditions<IModifyBattleOrder>()[0] is FirstAttack, true, "should add FirstAttack");
    }

    /// <summary>
    /// This overload of the inherited defaultChessmanData sets power, hp (also as maxHp) and the
    /// tag list. It gives board units only MoveToBattlefield, so they bring no effect of their own.
    /// </summary>
    private ChessmanData defaultChessmanData(float power, float hp, params string[] tags)
    {
        ChessmanData data = defaultChessmanData();
        data.power = data.originalPower = power;
        data.hp = data.maxHp = hp;
        data.tag = tags;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        return data;
    }

    /// <summary>
    /// Builds the hand card on the same base, plus an Undecided DidEnterBattlefield component. Its
    /// amount param is the stat bonus, and its tag1 and tag2 params carry the same tag strings the
    /// board units use.
    /// </summary>
    private ChessmanData testData(float power, float hp, float amount, params string[] tags)
    {
        ChessmanData data = defaultChessmanData();
        data.power = data.originalPower = power;
        data.hp = data.maxHp = hp;
        data.tag = tags;
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "Undecided";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["amount"] = amount.ToString();
        data.components[1].param["tag1"] = "tag1";
        data.components[1].param["tag2"] = "tag2";
        return data;
    }
}
