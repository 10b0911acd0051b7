/*
 * Checks that a hero unit with the FireBless component gives a Detonation component to a
 * StrikeBack unit played from the hand after it. startTest waits for heroIdle and runs testAddons
 * inside one test case group. testAddons places the blessing unit at the origin, replaces the hero
 * hand with one StrikeBack card, draws, plays card 0 onto (2,2) and inspects the unit found there.
 * Unlike the Taunt case, the result is looked up among components rather than conditions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestFireBless : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("test addon");
        yield return StartCoroutine(testAddons());
        endTestCaseGroup();
    }

    ///////////////// private //////////////////
    private IEnumerator testAddons()
    {
        ///// init /////
        Vector3[] points = new Vector3[] {
            Vector3.zero,
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // The start unit gets its FireBless behaviour only from this customize JSON. Amount 3 is
        // serialized as the string "3".
        startData[0].customize = testChessmanData(3).toJson();
        resetBattlefield(startData);

        // reset hero hand to make strikeBackChessman be the last card
        var checkHand = new List<ChessmanData>();
        checkHand.Add(strikeBackChessman());
        resetHeroHand(checkHand);
        yield return heroDrawFullHand();

        ///// test action /////
        var position = new Vector3(2, 2);
        yield return playHandChessmanOn(0, position);

        var c = gm.bf.unitController.getChessman(position);
        // Detonation is found through the IDidDie interface at index 0, so it is expected to be
        // the played unit's first death-triggered component.
        var component = c.getComponents<IDidDie>()[0] as ChessmanComponent;
        test(component.GetType().Name, "Detonation", "should add detonation on target");
        // The blessing's amount is expected to come back as Detonation's power parameter, and the
        // two are compared as text.
        test(component.getComponentData().param["power"], "3", "Detonation should be 3");
    }

    private ChessmanData strikeBackChessman()
    {
        var checkData = defaultChessmanData();
        checkData.components = new ChessmanComponentData[1];
        checkData.components[0] = new ChessmanComponentData();
        checkData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        checkData.components[0].name = "MoveToBattlefield";
        checkData.conditions = new ConditionData[1];
        checkData.conditions[0] = new ConditionData();
        checkData.conditions[0].name = "StrikeBack";
        return checkData;
    }

    private ChessmanData testChessmanData(float amount)
    {
        var checkData = defaultChessmanData();
        checkData.components = new ChessmanComponentData[1];
        checkData.components[0] = new ChessmanComponentData();
        checkData.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
        checkData.components[0].name = "FireBless";
        checkData.components[0].param = new Dictionary<string, string>();
        // targetAddons names StrikeBack, the only condition on the hand card built by
        // strikeBackChessman.
        checkData.components[0].param["targetAddons"] = "StrikeBack";
        checkData.components[0].param["amount"] = amount.ToString();
        return checkData;
    }
}
