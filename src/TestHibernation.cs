/*
 * Exercises the Hibernation condition, which the tests expect to lower a chessman's power while it
 * is on the battlefield and to be undone once play is back in the heroIdle state. startTest waits
 * for heroIdle, then runs each case as a nested coroutine inside named case groups. Every case
 * rebuilds the battlefield and hero hand, draws, plays hand slot 0 onto a cell, and reads back the
 * placed Chessman to compare power values. testData and firestormData build the ChessmanData used
 * for the hand and for battlefield start data.
 */
using UnityEngine;
using System.Collections;

public class TestHibernation : GamePlayTestScript {
	public override IEnumerator startTest () {
		yield return waitForState ("heroIdle");
		startTestCaseGroup ("test merge");
		yield return StartCoroutine (testMerge ());
		endTestCaseGroup ();

		startTestCaseGroup ("test event");
		yield return StartCoroutine (testBattleEnd ());
		yield return StartCoroutine (testBattleEndZeroHp ());
		endTestCaseGroup ();

		yield return pass ("heroIdle");
	}

	IEnumerator testMerge () {
		resetBattlefield (null);
		resetHeroHand (new System.Collections.Generic.List<ChessmanData> () {
			testData (4, 2)
		}, null);
		yield return heroDrawFullHand ();

		Vector3 p = new Vector3 (2, 2);
		yield return playHandChessmanOn (0, p);

		Chessman c = gm.bf.unitController.getChessman (p);
		// With testData (4, 2) the unit starts at power 4, so the test expects 4 - 2 = 2 after it
		// enters.
		test (c.power, c.originalPower - 2, "should reduce power");

		ConditionData data = new ConditionData (){
			name = "Hibernation",
			param = new System.Collections.Generic.Dictionary<string, string> (){
				{"reductionPower","3"}
			}
		};

		// A second Hibernation of 3 brings the sum to 4 - 2 - 3 = -1. The checks below expect
		// power held at 0 and both Hibernation conditions kept as separate entries.
		c.cm.addCondition (data);
		test (c.power, 0, "power should not be negative");
		test (c.cm.getConditions ().Count, 2, "should keep both conditions");

		ConditionData extra = new ConditionData (){
			name = "PowerUpOneTurn",
			param = new System.Collections.Generic.Dictionary<string, string> (){
				{"additionPower","4"}
			}
		};
		c.cm.addCondition (extra);
		// The expected 3 is 4 - 2 - 3 + 4, so all modifiers are summed before the floor at 0 is
		// applied. Flooring after each step would give 0 + 4 = 4 instead.
		test (c.power, 3, "merge all");

		// Once pass ("heroIdle") completes, the next check expects power back at originalPower,
		// with every modifier added in this case gone.
		yield return pass ("heroIdle");
		test (c.power, c.originalPower, "should revert all");
	}

	IEnumerator testBattleEnd () {
		resetBattlefield (null);
		resetHeroHand (new System.Collections.Generic.List<ChessmanData> () {
			testData (4, 2)
		}, null);
		yield return heroDrawFullHand ();

		Vector3 p = new Vector3 (0, 0);
		yield return playHandChessmanOn (0, p);

		Chessman c = gm.bf.unitController.getChessman (p);
		test (c.power, c.originalPower - 2, "should reduce power");

		yield return pass ("heroIdle");
		test (c.power, c.originalPower, "should revert power");
	}

	IEnumerator testBattleEndZeroHp () {
		Vector3[] points = new Vector3[]{
			new Vector3 (4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData ("0", points[0], DCPlayer.Camp.Dungeon);
		// The dungeon unit at (4, 4) carries a BattleEnd component, so the end of battle has a
		// component to run. The test still expects Hibernation on the hero unit to be reverted.
		startData [0].customize = firestormData (99, 99, 99, 99).toJson ();

		resetBattlefield (startData);
		resetHeroHand (new System.Collections.Generic.List<ChessmanData> () {
			testData (4, 2)
		}, null);
		yield return heroDrawFullHand ();

		Vector3 p = new Vector3 (0, 0);
		yield return playHandChessmanOn (0, p);

		Chessman c = gm.bf.unitController.getChessman (p);
		test (c.power, c.originalPower - 2, "should reduce power");

		yield return pass ("heroIdle");
		test (c.power, c.originalPower, "should revert power");
	}
		
	ChessmanData testData (float power, float reduction) {
		ChessmanData _data = defaultChessmanData ();
		_data.power = _data.originalPower = power;
		_data.components = new ChessmanComponentData[]{
			new ChessmanComponentData (){
				type = ChessmanComponent.Type.ChessmanAction,
				name = "MoveToBattlefield"
			}
		};
		// A reduction of 0 or less leaves conditions unset, giving a plain unit with only the
		// MoveToBattlefield action.
		if (reduction > 0) {
			_data.conditions = new ConditionData[]{
				new ConditionData (){
					name = "Hibernation",
					param = new System.Collections.Generic.Dictionary<string, string> (){
						{"reductionPower",reduction.ToString ()}
					}
				}
			};
		}

		return _data;
	}

	ChessmanData firestormData (float min, float max, float newMin, float newMax) {
		ChessmanData _data = defaultChessmanData ();
		_data.components = new ChessmanComponentData[]{
			new ChessmanComponentData (){
				type = ChessmanComponent.Type.ChessmanAction,
				name = "MoveToBattlefield"
			},
			new ChessmanComponentData (){
				type = ChessmanComponent.Type.BattleEnd,
				name = "KeelungFirestorm",
				param = new System.Collections.Generic.Dictionary<string, string> (){
					{"minPower", min.ToString ()},
					{"maxPower", max.ToString ()},
					{"newMinPower", newMin.ToString ()},
					{"newMaxPower", newMax.ToString ()},
				}
			}
		};
		return _data;
	}
}
