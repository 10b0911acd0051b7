/*
 * Gameplay test for a RecoverMechanism component that reacts to leader skills. One hero unit at
 * (2,2) starts at 1 of 99 hp with a recovery amount of 2. Two identical ImpHolyBeam leader entries
 * are cast on it one after the other. After each cast the test checks the unit's hp, and after the
 * second it also checks that the unit's first condition is StealthOneTurn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestRecoverMechanism : GamePlayTestScript
{
    public TestRecoverMechanism() { }

    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        yield return StartCoroutine(testHeal());
        endTestCaseGroup();
    }

    private IEnumerator testHeal()
    {
        var points = new Vector3[]{ new Vector3(2,2) };     // attacker
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // Setting hp and maxHp separately leaves plenty of room to heal, so no expected value
        // below is capped by maxHp.
        startData[0].customize = testData(1, 99, 2).toJson();   // hp, maxHp, amount
        resetBattlefield(startData);

        resetHeroHand(null, new List<ChessmanData>() { healLeader(), healLeader() });

        // The same chessman reference is read after both casts.
        var c = gm.bf.unitController.getChessman(points[0]);
        // The two casts pass 0 and then 1 as the first argument, matching the two healLeader
        // entries handed to resetHeroHand.
        yield return useLeaderSkillOn(0, points[0], 0);   // cast heal on the test chessman
        // The unit is expected to go from hp 1 to 3 after the first cast.
        test(c.hp, 3f, "do nothing");

        yield return useLeaderSkillOn(1, points[0], 0);   // cast heal on the test chessman
        // After the second cast, hp is expected at 7, and the condition list must hold a
        // StealthOneTurn at index 0.
        test(c.hp, 7f, "heal");
        test(c.cm.getConditions()[0] is StealthOneTurn, true, "should get stealth one turn");
    }


    private ChessmanData defaultChessmanData(float hp)
    {
        var data = defaultChessmanData();
        data.hp = data.maxHp = hp;
        return data;
    }

    /// <summary>
    /// The component type is OnLeaderSkill, and amount is stored as its string form, so 2 becomes
    /// "2".
    /// </summary>
    private ChessmanData testData(float hp, float maxHp, float amount)
    {
        ChessmanData data = defaultChessmanData();
        data.hp = hp;
        data.maxHp = maxHp;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
        data.components[0].name = "RecoverMechanism";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["amount"] = amount.ToString();
        return data;
    }

    private ChessmanData healLeader()
    {
        var data = defaultLeaderData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpHolyBeam";
        data.components[0].param["param"] = "{\"actionSP\": \"1\"}";  // cast through point
        return data;
    }
}
