/*
 * Checks the ScienceInvention battle-start component, which receives a JSON list of capability
 * entries and is expected to give its own unit exactly one of them as a condition. Each case
 * resets the board and drives the game with pass to endOfBattleStart. It then inspects the unit's
 * condition manager cm through getConditions for the interfaces those capabilities implement. When
 * two capabilities are listed, the tests accept either and branch on whichever interface came back
 * to check its exact type and stat change. Further cases cover units without the component and a
 * dispel used before battle start, and every case ends back in heroIdle so the next can reset the
 * board.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestScienceInvention : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        // The board and hands are reset only once the hero is idle.
        yield return waitForState("heroIdle");

        // Group one checks which of several differently set up units gain a capability.
        startTestCaseGroup("Test with all units on field");

        yield return StartCoroutine(testWithAllUnitsOnField());

        endTestCaseGroup();

        startTestCaseGroup("Test when dispelled");

        yield return StartCoroutine(testWhenDispelled());

        endTestCaseGroup();

        // Group three runs five single-unit cases that vary only the capabilities string.
        startTestCaseGroup("Test capabilities data");

        yield return StartCoroutine(testCapabilitiesData1());
        yield return StartCoroutine(testCapabilitiesData2());
        yield return StartCoroutine(testCapabilitiesData3());
        yield return StartCoroutine(testCapabilitiesData4());
        yield return StartCoroutine(testCapabilitiesData5());

        endTestCaseGroup();

        // Leaves the game in heroIdle after the last group.
        yield return pass("heroIdle");
    }
    
    private IEnumerator testWithAllUnitsOnField()
    {
        // Units at the four corners: the ScienceInvention unit, a plain hero ally, a dungeon unit,
        // and a hero unit carrying the Mascot condition. Only the first should gain a capability.
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(0, 4), new Vector3(4, 0), new Vector3(4, 4) };
        // After C# unescaping this is the JSON array ["{\"name\" : \"DualStrikeOneTurn\"}",
        // "{\"name\": \"DefenseOneTurn\"}"]. Each element is a string that itself holds a JSON
        // object naming a capability.
        string capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"DefenseOneTurn\\\"}\"]";

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(0, 4, 4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(0, 4, 4).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = mascotData().toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);

        // The conditions are read only once the game has reached endOfBattleStart.
        yield return pass("endOfBattleStart");

		// Either an ICanCombatAgain or an ILateModifyDamage condition is accepted, with exactly
		// one entry, so the test does not fix which of the two listed capabilities is chosen.
		test((c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1)||
                (c0.cm.getConditions<ILateModifyDamage>() != null && c0.cm.getConditions<ILateModifyDamage>().Count == 1), true, "Chessman 0 should be added one of the 2 conditions");
        // These checks take a null list to mean the unit has no condition of that interface. c1 is
        // a hero ally, c2 a dungeon unit and c3 the mascot.
        test((c1.cm.getConditions<ICanCombatAgain>() == null && c1.cm.getConditions<ILateModifyDamage>() == null), true, "Chessman 1 shouldn't be added one of the 2 conditions");
        test((c2.cm.getConditions<ICanCombatAgain>() == null && c2.cm.getConditions<ILateModifyDamage>() == null), true, "Chessman 2 shouldn't be added one of the 2 conditions");
        test((c3.cm.getConditions<ICanCombatAgain>() == null && c3.cm.getConditions<ILateModifyDamage>() == null), true, "Mascot shouldn't be added one of the 2 conditions");

        // Returning to heroIdle lets the next case reset the board.
        yield return waitForState("heroIdle");
    }

    private IEnumerator testWhenDispelled()
    {
        Vector3[] points = new Vector3[] { new Vector3(0, 0) };
        string capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"DefenseOneTurn\\\"}\"]";

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();
        resetBattlefield(startData);

        // The local named defaultData holds the dispel leader data. It is passed as the second
        // argument of resetHeroHand, with null for the first.
        ChessmanData defaultData = dispelLeaderData();
        List<ChessmanData> cardData = new List<ChessmanData>();
        cardData.Add(defaultData);
        resetHeroHand(null, cardData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        // Uses the leader skill on the ScienceInvention unit at (0,0) while the hero is idle,
        // before the pass to endOfBattleStart below.
        yield return useLeaderSkillOn(0, points[0], 0);

        yield return pass("endOfBattleStart");

        // After the dispel the unit is expected to receive neither condition.
        test((c0.cm.getConditions<ICanCombatAgain>() == null && c0.cm.getConditions<ILateModifyDamage>() == null), true, "Chessman 0 shouldn't be added one of the 2 conditions");
        yield return waitForState("heroIdle");
    }

    private IEnumerator testCapabilitiesData1()
    {
        // From here the unit stands alone at (2,2), so each check concerns only the capabilities
        // list.
        Vector3[] points = new Vector3[] { new Vector3(2, 2) };
        // One entry, so the outcome is fixed: exactly one ICanCombatAgain condition of type
        // DualStrikeOneTurn.
        string capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\"]";

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        yield return pass("endOfBattleStart");

        test((c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1), true, "Chessman 0 should be added the condition");
        // GetType checks the concrete class, not just the interface returned by getConditions.
        test(c0.cm.getConditions<ICanCombatAgain>()[0].GetType(), typeof(DualStrikeOneTurn), "Chessman 0 is added DualStrikeOneTurn");
        yield return waitForState("heroIdle");
    }

    private IEnumerator testCapabilitiesData2()
    {
        Vector3[] points = new Vector3[] { new Vector3(2, 2) };
        // The two entries map to different interfaces, so the checks below must query both
        // ICanCombatAgain and IModifyPower.
        string capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"PowerUpOneTurn\\\"}\"]";

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        yield return pass("endOfBattleStart");

        test((c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1) ||
            (c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1), true, "Chessman 0 should be added one of the 2 conditions");

        // Only the branch for the condition actually present checks its exact type. If neither is
        // present, the combined test above has already failed.
        if (c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1)
        {
            test(c0.cm.getConditions<ICanCombatAgain>()[0].GetType(), typeof(DualStrikeOneTurn), "Chessman 0 is added DualStrikeOneTurn");
        }
        else if (c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1)
        {
            test(c0.cm.getConditions<IModifyPower>()[0].GetType(), typeof(PowerUpOneTurn), "Chessman 0 is added PowerUpOneTurn");
        }

        yield return waitForState("heroIdle");
    }

    private IEnumerator testCapabilitiesData3()
    {
        Vector3[] points = new Vector3[] { new Vector3(2, 2) };
        float additionPower = 5;
        // additionPower is written into the nested param object as a quoted string, "5" here,
        // through ToString.
        string capabilities = "[\"{\\\"name\\\": \\\"PowerUpOneTurn\\\", \\\"param\\\": {\\\"additionPower\\\": \\\"" + additionPower.ToString() + "\\\"}}\"]";

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        // Read before battle start. The unit is built with power 0, so with additionPower 5 the
        // expected power afterwards is 0 + 5 = 5.
        float oldPower = c0.power;

        yield return pass("endOfBattleStart");

        test((c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1), true, "Chessman 0 should be added the condition");
        test(c0.cm.getConditions<IModifyPower>()[0].GetType(), typeof(PowerUpOneTurn), "Chessman 0 is added PowerUpOneTurn");
        test(c0.power, oldPower + additionPower, "Chessman 0's power should be increased");

        yield return waitForState("heroIdle");
    }

    private IEnumerator testCapabilitiesData4()
    {
        Vector3[] points = new Vector3[] { new Vector3(2, 2) };
        float additionPower = 5;
        float additionMaxHp = 5;
        // Two entries, each with its own param object. The pieces are joined with + into one JSON
        // array string.
        string capabilities = "[\"{\\\"name\\\": \\\"PowerUpOneTurn\\\", \\\"param\\\": {\\\"additionPower\\\": \\\"" + additionPower.ToString() + "\\\"}}\", " +
            "\"{\\\"name\\\": \\\"HpUpOneTurn\\\", \\\"param\\\": {\\\"additionMaxHp\\\": \\\"" + additionMaxHp.ToString() + "\\\"}}\"]";

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        // All three stats are read before battle start: power 0, maxHp 4 and hp 4 from
        // scienceInventionChessmanData.
        float oldPower = c0.power;
        float oldMaxHp = c0.maxHp;
        float oldHp = c0.hp;

        yield return pass("endOfBattleStart");

        test((c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1) ||
            (c0.cm.getConditions<IModifyMaxHp>() != null && c0.cm.getConditions<IModifyMaxHp>().Count == 1), true, "Chessman 0 should be added one of the 2 conditions");

        if(c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1)
        {
            test(c0.cm.getConditions<IModifyPower>()[0].GetType(), typeof(PowerUpOneTurn), "Chessman 0 is added PowerUpOneTurn");
            // PowerUpOneTurn branch: power is expected to go from 0 to 5.
            test(c0.power, oldPower + additionPower, "Chessman 0's power should be increased");
        }
        else if (c0.cm.getConditions<IModifyMaxHp>() != null && c0.cm.getConditions<IModifyMaxHp>().Count == 1)
        {
            test(c0.cm.getConditions<IModifyMaxHp>()[0].GetType(), typeof(HpUpOneTurn), "Chessman 0 is added HpUpOneTurn");
            // HpUpOneTurn is expected to raise both maxHp and hp by additionMaxHp, so each goes
            // from 4 to 9.
            test(c0.maxHp, oldMaxHp + additionMaxHp, "Chessman 0's max HP should be increased");
            test(c0.hp, oldHp + additionMaxHp, "Chessman 0's HP should be increased");
        }

        yield return waitForState("heroIdle");
    }

    private IEnumerator testCapabilitiesData5()
    {
        Vector3[] points = new Vector3[] { new Vector3(2, 2) };
        float additionPower = 5;
        // Mixes an entry without a param object and one with it, so both forms sit in the same
        // list.
        string capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"PowerUpOneTurn\\\", \\\"param\\\": {\\\"additionPower\\\": \\\"" + additionPower.ToString() + "\\\"}}\"]";

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        // Only power is captured, since only the PowerUpOneTurn branch checks a stat change.
        float oldPower = c0.power;

        yield return pass("endOfBattleStart");

        test((c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1) ||
            (c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1), true, "Chessman 0 should be added one of the 2 conditions");

        if (c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1)
        {
            test(c0.cm.getConditions<ICanCombatAgain>()[0].GetType(), typeof(DualStrikeOneTurn), "Chessman 0 is added DualStrikeOneTurn");
        }
        else if (c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1)
        {
            test(c0.cm.getConditions<IModifyPower>()[0].GetType(), typeof(PowerUpOneTurn), "Chessman 0 is added PowerUpOneTurn");
            test(c0.power, oldPower + additionPower, "Chessman 0's power should be increased");
        }

        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// Plain unit with no components or conditions. power and originalPower both take the given
    /// power.
    /// </summary>
    private ChessmanData defaultData(float power, float hp, float maxHp)
    {
        ChessmanData param = new ChessmanData();
        param.id = "0";
        param.type = Chessman.ChessmanType.Unit;
        param.atlas = "chessman atlas 0";
        param.sprite = "chessman 0";
        param.power = param.originalPower = power;
        param.hp = hp;
        param.maxHp = maxHp;
        return param;
    }

    /// <summary>
    /// Builds a unit whose only component is ScienceInvention of type BattleStart. The capabilities
    /// JSON string is stored unchanged under the capabilities key.
    /// </summary>
    private ChessmanData scienceInventionChessmanData(float power, float hp, float maxHp, string capabilityData)
    {
        ChessmanData param = new ChessmanData();

        param.id = "0";
        param.type = Chessman.ChessmanType.Unit;
        param.atlas = "chessman atlas 0";
        param.sprite = "chessman 0";
        param.power = param.originalPower = power;
        param.hp = hp;
        param.maxHp = maxHp;
        param.components = new ChessmanComponentData[1];

        param.components[0] = new ChessmanComponentData();
        param.components[0].type = ChessmanComponent.Type.BattleStart;
        param.components[0].name = "ScienceInvention";
        param.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
        param.components[0].param["capabilities"] = capabilityData;

        return param;
    }

    /// <summary>
    /// Hero unit with a Mascot condition and 99 hp and maxHp. It has no components.
    /// </summary>
    private ChessmanData mascotData()
    {
        ChessmanData param = new ChessmanData();

        param.id = "0";
        param.type = Chessman.ChessmanType.Unit;
        param.atlas = "chessman atlas 0";
        param.sprite = "chessman 0";
        param.power = param.originalPower = 0;
        param.hp = 99;
        param.maxHp = 99;
        param.conditions = new ConditionData[1];
        param.conditions[0] = new ConditionData();
        param.conditions[0].name = "Mascot";

        return param;
    }

    /// <summary>
    /// Leader data whose single ActionOnPoint action names ImpDispel with an actionSP of 1. sp and
    /// maxSp are 99, well above that cost.
    /// </summary>
    private ChessmanData dispelLeaderData()
    {
        ChessmanData param = new ChessmanData();

        param.type = Chessman.ChessmanType.Leader;
        param.atlas = "chessman atlas 0";
        param.sprite = "head hero mage";
        param.type = Chessman.ChessmanType.Leader;
        param.sp = param.maxSp = 99;

        param.components = new ChessmanComponentData[1];

        param.components[0] = new ChessmanComponentData();
        param.components[0].type = ChessmanComponent.Type.ChessmanAction;
        param.components[0].name = "ActionOnPoint";
        param.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
        param.components[0].param["name"] = "ImpDispel";
        param.components[0].param["param"] = "{\"actionSP\": \"1\"}";

        return param;
    }
}
