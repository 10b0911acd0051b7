/*
 * Checks that a hero unit with the EarthBless component gives a Defense condition to a Taunt unit
 * played from the hand after it. startTest waits for heroIdle and runs testAddons inside one test
 * case group. testAddons places the blessing unit at the origin, replaces the hero hand with one
 * Taunt card, draws, plays card 0 onto (2,2) and inspects the unit found there. The two private
 * builders supply the ChessmanData for both units.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestEarthBless : GamePlayTestScript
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
        // Only this customize JSON makes the start unit a blesser. testChessmanData(3) stores the
        // amount as the string "3", which the final check expects.
        startData[0].customize = testChessmanData(3).toJson();
        resetBattlefield(startData);

        // reset hero hand to make tauntChessman be the last card
        var checkHand = new List<ChessmanData>();
        checkHand.Add(tauntChessman());
        resetHeroHand(checkHand);
        yield return heroDrawFullHand();

        ///// test action /////
        var position = new Vector3(2, 2);
        yield return playHandChessmanOn(0, position);

        var c = gm.bf.unitController.getChessman(position);
        // Only index 0 is read, so the Defense condition is expected to be the first
        // ILateModifyDamage condition on the played unit.
        var condition = c.cm.getConditions<ILateModifyDamage>()[0] as Condition;
        test(condition.GetType().Name, "Defense", "should add defense on target");
        test(condition.getConditionData().param["reduceAmount"], "3", "defense should be 3");
    }

    private ChessmanData tauntChessman()
    {
        // The hand card enters the field through MoveToBattlefield and carries only a Taunt
        // condition, the name EarthBless lists in targetAddons.
        var checkData = defaultChessmanData();
        checkData.components = new ChessmanComponentData[1];
        checkData.components[0] = new ChessmanComponentData();
        checkData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        checkData.components[0].name = "MoveToBattlefield";
        checkData.conditions = new ConditionData[1];
        checkData.conditions[0] = new ConditionData();
        checkData.conditions[0].name = "Taunt";
        return checkData;
    }

    private ChessmanData testChessmanData(float amount)
    {
        var checkData = defaultChessmanData();
        checkData.components = new ChessmanComponentData[1];
        checkData.components[0] = new ChessmanComponentData();
        checkData.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
        checkData.components[0].name = "EarthBless";
        checkData.components[0].param = new Dictionary<string, string>();
        checkData.components[0].param["targetAddons"] = "Taunt";
        checkData.components[0].param["amount"] = amount.ToString();
        return checkData;
    }
}
