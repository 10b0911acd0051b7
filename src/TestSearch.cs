/*
 * Tests the Search component, carried by a hero card played from the hand onto (2,2), against a
 * single chessman preset at (0,0). Four test case groups vary that chessman: a stealthed enemy, an
 * enemy with Taunt instead, a stealthed ally, and a stealthed mascot enemy. After the card is
 * played, each case counts the preset chessman's IModifyCombatTarget conditions. The count is
 * expected to drop to 0 only for the stealthed non-mascot enemy. The Taunt case expects 1 for a
 * chessman holding only Taunt, so Taunt is part of that count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestSearch : GamePlayTestScript
{
    public TestSearch()
    {

    }

    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Test with stealth enemies");
        yield return StartCoroutine(testWithStealthEnemies());
        endTestCaseGroup();
        startTestCaseGroup("Test with no stealth enemies");
        yield return StartCoroutine(testWithNoStealthEnemies());
        endTestCaseGroup();
        startTestCaseGroup("Test with stealth friends");
        yield return StartCoroutine(testWithStealthFriends());
        endTestCaseGroup();
        startTestCaseGroup("Test with mascots");
        yield return StartCoroutine(testWithMascots());
        endTestCaseGroup();
    }

    private IEnumerator testWithStealthEnemies()
    {
        var points = new Vector3[] {
            new Vector3(0f, 0f),
            new Vector3(2f, 2f)
        };

        // Only points[0] goes into the start data; points[1] is the empty square the Search card
        // is played onto.
        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // The chessman gets power 2 and hp 4 of 4, and it has Stealth because the last argument is
        // true.
        startData[0].customize = defaultData(2f, 4f, 4f, true).toJson();
        resetBattlefield(startData);
        var handData = new List<ChessmanData>();
        handData.Add(searchChessmanData(2f, 4f, 4f));
        // resetHeroHand gets a single list here, holding only the Search card.
        resetHeroHand(handData);
        var c = gm.bf.unitController.getChessman(points[0]);
        // One step passes before the card is played, and the check runs right after the play
        // returns, with no further step.
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[1], 0, null);
        // Count is read directly, so after the removal the test expects an empty list rather than
        // null.
        test(c.cm.getConditions<IModifyCombatTarget>().Count, 0, "Stealth should be removed");
    }

    private IEnumerator testWithNoStealthEnemies()
    {
        var points = new Vector3[] {
            new Vector3(0f, 0f),
            new Vector3(2f, 2f)
        };

        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // Passing false swaps Stealth for Taunt, which gives one IModifyCombatTarget condition
        // that Search is expected to leave alone.
        startData[0].customize = defaultData(2f, 4f, 4f, false).toJson();
        resetBattlefield(startData);
        var handData = new List<ChessmanData>();
        handData.Add(searchChessmanData(2f, 4f, 4f));
        resetHeroHand(handData);
        var c = gm.bf.unitController.getChessman(points[0]);
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[1], 0, null);
        test(c.cm.getConditions<IModifyCombatTarget>().Count, 1, "Taunt shouldn't be removed");
    }

    private IEnumerator testWithStealthFriends()
    {
        var points = new Vector3[] {
            new Vector3(0f, 0f),
            new Vector3(2f, 2f)
        };

        var startData = new DungeonChessmanStartData[1];
        // This is the same stealthed chessman as in the first case, but in the Hero camp, the same
        // side as the Search card.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2f, 4f, 4f, true).toJson();
        resetBattlefield(startData);
        var handData = new List<ChessmanData>();
        handData.Add(searchChessmanData(2f, 4f, 4f));
        resetHeroHand(handData);
        var c = gm.bf.unitController.getChessman(points[0]);
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[1], 0, null);
        test(c.cm.getConditions<IModifyCombatTarget>().Count, 1, "Friend's stealth shouldn't be removed");
    } 

    private IEnumerator testWithMascots()
    {
        var points = new Vector3[] {
            new Vector3(0f, 0f),
            new Vector3(2f, 2f)
        };

        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // The mascot has both Mascot and Stealth and no components. The expected count stays at 1,
        // in line with the message that its Stealth remains.
        startData[0].customize = mascotChessmanData().toJson();
        resetBattlefield(startData);
        var handData = new List<ChessmanData>();
        handData.Add(searchChessmanData(2f, 4f, 4f));
        resetHeroHand(handData);
        var c = gm.bf.unitController.getChessman(points[0]);
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[1], 0, null);
        test(c.cm.getConditions<IModifyCombatTarget>().Count, 1, "Mascot's stealth shouldn't be removed");
    }

    /// <summary>
    /// Builds the data by hand instead of calling defaultChessmanData. Each preset chessman gets
    /// MoveToBattlefield and exactly one of Stealth or Taunt.
    /// </summary>
    private ChessmanData defaultData(float power, float hp, float maxHp, bool isStealth)
    {
        var d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = power;
        d.hp = hp;
        d.maxHp = maxHp;
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        if (isStealth) {
            d.conditions = new ConditionData[1];
            d.conditions[0] = new ConditionData();
            d.conditions[0].name = "Stealth";
        } else {
            d.conditions = new ConditionData[1];
            d.conditions[0] = new ConditionData();
            d.conditions[0].name = "Taunt";
        }
        return d;
    }

    /// <summary>
    /// MoveToBattlefield lets the card be played onto a square. Search is registered as a
    /// DidEnterBattlefield component.
    /// </summary>
    private ChessmanData searchChessmanData(float power, float hp, float maxHp)
    {
        var d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = power;
        d.hp = hp;
        d.maxHp = maxHp;
        d.components = new ChessmanComponentData[2];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        d.components[1].name = "Search";
        return d;
    }

    /// <summary>
    /// Sets power 0 and hp 99 of 99, and sets no components array at all.
    /// </summary>
    private ChessmanData mascotChessmanData()
    {
        var d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = 0f;
        d.hp = d.maxHp = 99f;
        d.conditions = new ConditionData[2];
        d.conditions[0] = new ConditionData();
        d.conditions[0].name = "Mascot";
        d.conditions[1] = new ConditionData();
        d.conditions[1].name = "Stealth";
        return d;
    }
}
