/*
 * Tests the SeaSavior component on a hero chessman already on the battlefield against chessmen
 * played onto (2,2) afterwards. Three cases run in turn: a hero card with the matching tag, a hero
 * card with a different tag, and the matching card played from the dungeon hand. Each case resets
 * the battlefield and the hand, plays the card, then inspects the IBattleStart components of
 * whatever stands on the move point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestSeaSavior : GamePlayTestScript
{
    public TestSeaSavior()
    {

    }

    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("base test");
        yield return StartCoroutine(testCorrectTag());
        yield return StartCoroutine(testIncorrectTag());
        yield return StartCoroutine(testEnemy());
        endTestCaseGroup();
        yield return pass("heroIdle");
    }

    private IEnumerator testCorrectTag()
    {
        var movePoint = new Vector3(2f, 2f);

        var points = new Vector3[] {
            new Vector3(1f, 1f)
        };

        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // The SeaSavior holder at (1,1) is set up with amount 1 and the tag "tag_test" that the
        // played card has to carry.
        startData[0].customize = testData(1, "tag_test").toJson();
        resetBattlefield(startData);

        var handData = new List<ChessmanData>();
        handData.Add(moveData(new string[] { "tag_test" }));
        // null is passed for the second list, so only the playable hand is set; the hero draws the
        // full hand before slot 0 is played.
        resetHeroHand(handData, null);
        yield return heroDrawFullHand();

        // Hand slot 0 is played on movePoint and the chessman is looked up there afterwards, so
        // the played card needs MoveToBattlefield to land on the square.
        yield return playHandChessmanOn(0, movePoint, 0, null);
        var c = gm.bf.unitController.getChessman(movePoint);
        // The played card carries no IBattleStart component of its own, so a match is expected to
        // leave exactly one.
        test(c.getComponents<IBattleStart>().Count, 1, "should add water cannon to ally");
    }

    private IEnumerator testIncorrectTag()
    {
        var movePoint = new Vector3(2f, 2f);

        var points = new Vector3[] {
            new Vector3(1f, 1f)
        };

        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(1, "tag_test").toJson();
        resetBattlefield(startData);

        var handData = new List<ChessmanData>();
        handData.Add(moveData(new string[] { "tag_incorrect" }));
        resetHeroHand(handData, null);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, movePoint, 0, null);
        var c = gm.bf.unitController.getChessman(movePoint);
        // With no match the check expects null from getComponents, not an empty list.
        test(c.getComponents<IBattleStart>(), null, "should not add water cannon to ally who doesn't have correct tag");
    }

    private IEnumerator testEnemy()
    {
        var movePoint = new Vector3(2f, 2f);

        var points = new Vector3[] {
            new Vector3(1f, 1f)
        };

        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(1, "tag_test").toJson();
        resetBattlefield(startData);

        var handData = new List<ChessmanData>();
        handData.Add(moveData(new string[] { "tag_test" }));
        // The card goes into the dungeon hand and is played only after the pass step, whereas the
        // hero cases play right after drawing.
        resetDungeonHand(handData, null);

        yield return pass("heroIdle");
        yield return playDungeonHandOn(0, movePoint, 0, null);
        var c = gm.bf.unitController.getChessman(movePoint);
        // The tag is the same as in the passing case, so the camp that plays the card is the only
        // difference.
        test(c.getComponents<IBattleStart>(), null, "should not add to enemy");
    }

    /// <summary>
    /// params would let callers pass tags one by one, but the tests hand in an array, which is
    /// assigned to tag unchanged.
    /// </summary>
    private ChessmanData moveData(params string[] tags)
    {
        var d = defaultChessmanData();
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.tag = tags;
        return d;
    }

    /// <summary>
    /// The component is of type DidEnterBattlefield. The integer amount and the tag are both stored
    /// as string params.
    /// </summary>
    private ChessmanData testData(int amount, string tagName)
    {
        var d = defaultChessmanData();
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
        d.components[0].name = "SeaSavior";
        d.components[0].param = new Dictionary<string,string>();
        d.components[0].param["amount"] = amount.ToString();
        d.components[0].param["tag"] = tagName;
        return d;
    }
}
