/*
 * Checks, as a coroutine-driven gameplay test, that a card with the GivePartyCard component gives
 * a condition only to allied units when it enters the board. It waits for the heroIdle state and
 * lays out two hero units and one dungeon unit. It gives the hero a one-card hand, plays that card
 * on the origin, and then asserts which units gained conditions. The hero unit at (4,4) carries a
 * LoseMoraleOnLeave component, and the test expects that unit to receive a Shield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Test script.
/// </summary>
public class TestGivePartyCard : GamePlayTestScript {

	public TestGivePartyCard() {
	}

	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("test targets");
		yield return this.StartCoroutine( testTargets() );
		endTestCaseGroup();
	}

	IEnumerator testTargets() {
		Vector3[] points = new Vector3[] {
			new Vector3(1, 1), new Vector3(3, 3), new Vector3(4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		// Every start entry uses id "0"; only the camp and the customize JSON differ between the
		// three units.
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData().toJson();

		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultChessmanData().toJson();
		
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = keyData().toJson();

		resetBattlefield(startData);

		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(testData(2, 2));
		resetHeroHand(data, null);

		yield return this.heroDrawFullHand();
		yield return this.playHandChessmanOn(0, Vector3.zero);
		// Units are looked up by position after the play, so each lookup sees the board once the
		// card has entered at Vector3.zero; notTarget2 is the played card itself.
		Chessman target1 = gm.bf.unitController.getChessman(points[0]);
		Chessman notTarget = gm.bf.unitController.getChessman(points[1]);
		Chessman target2 = gm.bf.unitController.getChessman(points[2]);
		Chessman notTarget2 = gm.bf.unitController.getChessman(Vector3.zero);

		test( target1.cm.getConditions().Count, 1, "give an ally party card" );
		// A unit without conditions is expected to return null from getConditions, not an empty
		// list.
		test( notTarget.cm.getConditions(), null, "do not give an enemy party card" );
		test( target2.cm.getConditions().Count, 1, "shield instead of absolute protection" );
		Shield shieldObj = target2.cm.getConditions()[0] as Shield;
		// The shield value 2 passed to testData(2, 2) is what the test expects as the Shield's
		// available times.
		test( shieldObj.getAvailableTimes(), 2, "should add shield to a key target. " + shieldObj.getAvailableTimes() );
		test( notTarget2.cm.getConditions(), null, "do not give self party card" );
	}

	ChessmanData keyData() {
		ChessmanData data = defaultChessmanData();
		data.components = new ChessmanComponentData[] {
			new ChessmanComponentData()
		};
		data.components[0].type = ChessmanComponent.Type.LeaveBattlefield;
		data.components[0].name = "LoseMoraleOnLeave";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["loseScore"] = "5";
		return data;
	}

	ChessmanData testData(float damage, float shield) {
		ChessmanData data = defaultChessmanData();
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";

		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "GivePartyCard";
		data.components[1].param = new Dictionary<string, string>();
		// Both values are stored as float.ToString(), so testData(2, 2) writes "2" for damage and
		// "2" for shield.
		data.components[1].param["damage"] = damage.ToString();
		data.components[1].param["shield"] = shield.ToString();

		return data;
	}
}
