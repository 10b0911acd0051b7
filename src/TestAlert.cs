/*
 * Exercises the Alert component: units carrying Alert are seeded with resetBattlefield, then a
 * card is played next to them from the hero's or the dungeon's hand. The outcome is read from the
 * placed unit's hp or from the number of units left. startTest awaits four groups in order: basic
 * hit, miss and camp filtering, many Alert units against one play, Alert against a SummonRetinue
 * play, and Alert against a Trample play. Both KillChessman cases make no assertion and only
 * bracket the play with Debug.LogWarning messages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestAlert : GamePlayTestScript {
    public TestAlert() : base() {}

    override public IEnumerator startTest()
    {    
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test alert");
        yield return StartCoroutine(testAlert());
        endTestCaseGroup();

        startTestCaseGroup("Test alert skill chessman");
        yield return StartCoroutine(testAlertKillChessman1());
        yield return StartCoroutine(testAlertKillChessman2());
        endTestCaseGroup();

        startTestCaseGroup("Test alert with SummonRetinue");
        yield return StartCoroutine(testWithRetinue1());
        endTestCaseGroup();

        startTestCaseGroup("Test alert with Trample");
        yield return StartCoroutine(testWithTrample());
        endTestCaseGroup();
    }

    IEnumerator testAlert()
    {
        // percent 100 and power 2 configure the Alert unit. An enemy card with 4 hp is then
        // expected to end at 4 − 2 = 2.
        float percent = 100;
        float power = 2;
        Vector3[] points = new Vector3[] {Vector3.zero, new Vector3(2f, 2f), new Vector3(4f, 4f), new Vector3(1, 1)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        // Only one unit, the Hero-camp Alert unit, is seeded at the origin. points[1] to points[3]
        // are the cells the hands play into.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(percent, power).toJson();
        resetBattlefield(startData);

        List<ChessmanData> startingDeck = new List<ChessmanData>();
        startingDeck.Add(defaultData(0f, 4f, 4f));
        resetHeroHand(startingDeck);
        startingDeck = new List<ChessmanData>();
        startingDeck.Add(defaultData(0f, 4f, 4f));
        startingDeck.Add(defaultData(0f, 4f, 4f));
        // The dungeon hand holds two plain 4-hp cards: one for the hit check and one for the miss
        // check after the battlefield is rebuilt.
        resetDungeonHand(startingDeck, null);

        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[1], 0, null);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        // This card is on the same side as the Alert unit and is expected to keep full hp.
        test(c1.hp, c1.maxHp, "Should not attack allies");

        // playDungeonHandOn plays for the opposing side, so this unit is an enemy of the Alert
        // unit and should lose exactly power.
        yield return playDungeonHandOn(0, points[2], 0, null);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        test(c2.hp, c2.maxHp - power, "Should attack enemies");

        // Changing startData[0] and calling resetBattlefield again rebuilds the Alert unit with
        // percent 0, and the next enemy card is then expected to take no damage.
        startData[0].customize = testData(0, power).toJson();
        resetBattlefield(startData);

        yield return playDungeonHandOn(1, points[3], 0, null);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);
        test(c3.hp, c3.maxHp, "Should miss");
    }

    IEnumerator testAlertKillChessman1()
    {
        float percent = 100;
        // power 99 is far above the 4 hp the placed unit starts with. The case checks only that
        // the play completes, logging before and after it.
        float power = 99;
        Vector3 point = new Vector3(2f, 2f);
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Dungeon);
        startData[0].customize = testData(percent, power).toJson();
        resetBattlefield(startData);

        List<ChessmanData> startingDeck = new List<ChessmanData>();
        startingDeck.Add (defaultData(0f, 4f, 4f));
        resetHeroHand(startingDeck);

        Debug.LogWarning("Waiting");
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, Vector3.zero, 0, null);
        Debug.LogWarning("Done");
    }

    IEnumerator testAlertKillChessman2()
    {
        float percent = 100;
        float power = 2;
        // Four Dungeon Alert units sit at the corners of a square centred on the play cell (2, 2).
        // If all four strike, they deal 4 × 2 = 8 against the placed unit's 4 hp.
        Vector3[] points = new Vector3[] {Vector3.zero, new Vector3(4f, 0f), new Vector3(4f, 4f), new Vector3(0f, 4f)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = testData(percent, power).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = testData(percent, power).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = testData(percent, power).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = testData(percent, power).toJson();
        resetBattlefield(startData);

        List<ChessmanData> startingDeck = new List<ChessmanData>();
        startingDeck.Add (defaultData(0f, 4f, 4f));
        resetHeroHand(startingDeck);

        Debug.LogWarning("Waiting");
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, new Vector3(2f, 2f), 0,  null);
        Debug.LogWarning("Done");
    }

    IEnumerator testWithRetinue1()
    {
        float percent = 100;
        float power = 2;
        Vector3[] points = new Vector3[] {Vector3.zero, new Vector3(4f, 0f), new Vector3(4f, 4f), new Vector3(0f, 4f)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = testData(percent, power).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = testData(percent, power).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = testData(percent, power).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = testData(percent, power).toJson();
        resetBattlefield(startData);

        List<ChessmanData> startingDeck = new List<ChessmanData>();
        // The played unit has 2 hp and a SummonRetinue component, so more units can enter the
        // board beside the four Alert units.
        startingDeck.Add (summonRetinueData());
        resetHeroHand(startingDeck);

        Debug.LogWarning("Waiting");
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, new Vector3(2f, 2f), 0,  null);
        Debug.LogWarning("Done");

        // The expected count of 4 equals the four seeded Alert units. The played unit and
        // everything it summoned must therefore be gone. The list is taken with the
        // ImmuneLeaderSkill filter level.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 4, "All chessman entered battlefield should be killed");
    }

    IEnumerator testWithTrample()
    {
        float percent = 100;
        float power = 99;
        // The Alert unit at (2, 2) starts with 4 hp and the Trample card has power 4, so 4 − 4 = 0
        // is the case the assertion message names. There, the placed unit must keep full hp
        // despite the Alert power of 99.
        Vector3[] points = new Vector3[] {new Vector3(2f, 2f), new Vector3(1, 1)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = testData(percent, power).toJson();
        resetBattlefield(startData);

        List<ChessmanData> startingDeck = new List<ChessmanData>();
        startingDeck.Add (trampleChessmanData(4f, 4f, 4f));
        resetHeroHand(startingDeck);

        Debug.LogWarning("Waiting");
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[1], 0, null);
        Chessman c = gm.bf.unitController.getChessman(points[1]);
        test(c.hp, c.maxHp, "Shouldn't attack when self HP is 0");
    }

    /// <summary>
    /// Builds a unit from scratch, setting power and originalPower together. MoveToBattlefield is
    /// its only component, which lets it be played from either hand.
    /// </summary>
    ChessmanData defaultData(float power, float hp, float maxHp)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        return data;
    }

    /// <summary>
    /// Drops MoveToBattlefield and keeps only the Alert entry, with percent and power stored as
    /// strings. These units are only seeded through resetBattlefield and are never played from
    /// hand. Each one also carries the Taunt condition.
    /// </summary>
    ChessmanData testData(float percent, float power)
    {
        ChessmanData data = defaultData(0f, 4f, 4f);
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[0].name = "Alert";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["percent"] = percent.ToString();
        data.components[0].param["power"] = power.ToString();
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Taunt";
        return data;
    }

    /// <summary>
    /// A 2-hp card with MoveToBattlefield plus SummonRetinue. Its range and summonData are handed
    /// to the component as raw strings in param.
    /// </summary>
    ChessmanData summonRetinueData()
    {
        ChessmanData data = defaultData(0f, 2f, 2f);
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "SummonRetinue";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["range"] = "Near";
        data.components[1].param["summonData"] = "[[\"0\"], [\"0\"]]";
        return data;
    }

    /// <summary>
    /// Same fields as defaultData, but with a second DidEnterBattlefield component, Trample, which
    /// takes effect once the card lands on the battlefield.
    /// </summary>
    ChessmanData trampleChessmanData(float power, float hp, float maxHp)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "Trample";
        return data;
    }
}
