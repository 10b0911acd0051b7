/*
 * Checks the ImpWrathOfDungeon dungeon-leader skill, which the cases expect to destroy up to
 * amount hero units chosen from the valid candidates. Each case places three hero-camp units at
 * (1, 1), (2, 2) and (3, 3) through start data and puts a leader built by leaderData into the
 * dungeon hand. It then asks the leader's first IChessmanAction whether it can be played. When it
 * can, the case uses the skill and counts all chessman left. Mascot, Elite and LoseMoraleOnLeave
 * units are expected not to count as candidates, which makes the action unplayable.
 */
using UnityEngine;
using System.Collections;

public class TestWrathOfDungeon : GamePlayTestScript {
	public override IEnumerator startTest () {
		yield return waitForState ("heroIdle");
		startTestCaseGroup ("base test");
		yield return StartCoroutine (testValidCandidates ());
		yield return StartCoroutine (testInValidCandidates ());
		yield return StartCoroutine (testAmountLessThanTotal ());
		yield return StartCoroutine (testAmountMoreThanTotal ());
		endTestCaseGroup ();
	}

	IEnumerator testValidCandidates () {
		Vector3[] points = new Vector3[]{
			new Vector3 (1, 1),
			new Vector3 (2, 2),
			new Vector3 (3, 3)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData ("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData ().toJson ();
		startData[1] = new DungeonChessmanStartData ("0", points[1], DCPlayer.Camp.Hero);
		startData [1].customize = defaultChessmanData ().toJson ();
		startData[2] = new DungeonChessmanStartData ("0", points[2], DCPlayer.Camp.Hero);
		startData [2].customize = defaultChessmanData ().toJson ();
		resetBattlefield (startData);

		resetDungeonHand (null, new System.Collections.Generic.List<ChessmanData> (){
			leaderData (3)
		});
		// leaderData gives the leader exactly one component, so index 0 is its ActionOnBattlefield
		// action. canPlay is checked before the skill is used.
		var actions = gm.dungeon.leader [0].getComponents<IChessmanAction> ();
		test (actions [0].canPlay (), true, "there are three valid candidates");

		yield return useDungeonSkillOn (0, Vector3.zero, 0);
		// An amount of 3 equals the number of candidates, so all three units are expected to be
		// gone.
		test (gm.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.All).Count, 0, "should destroy all chessman");
	}

	IEnumerator testInValidCandidates () {
		Vector3[] points = new Vector3[]{
			new Vector3 (1, 1),
			new Vector3 (2, 2),
			new Vector3 (3, 3)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData ("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = mascotChessmanData ().toJson ();
		startData[1] = new DungeonChessmanStartData ("0", points[1], DCPlayer.Camp.Hero);
		startData [1].customize = eliteChessmanData ().toJson ();
		startData[2] = new DungeonChessmanStartData ("0", points[2], DCPlayer.Camp.Hero);
		startData [2].customize = loseMoraleChessmanData ().toJson ();
		resetBattlefield (startData);

		resetDungeonHand (null, new System.Collections.Generic.List<ChessmanData> (){
			leaderData (3)
		});
		var actions = gm.dungeon.leader [0].getComponents<IChessmanAction> ();
		// In this case the skill is never used; the case only waits 0.5 seconds before returning.
		test (actions [0].canPlay (), false, "mascot, elite, and loseMorale cannot be targets");
		yield return new WaitForSeconds (0.5f);
	}

	IEnumerator testAmountLessThanTotal () {
		Vector3[] points = new Vector3[]{
			new Vector3 (1, 1),
			new Vector3 (2, 2),
			new Vector3 (3, 3)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData ("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData ().toJson ();
		startData[1] = new DungeonChessmanStartData ("0", points[1], DCPlayer.Camp.Hero);
		startData [1].customize = defaultChessmanData ().toJson ();
		startData[2] = new DungeonChessmanStartData ("0", points[2], DCPlayer.Camp.Hero);
		startData [2].customize = defaultChessmanData ().toJson ();
		resetBattlefield (startData);
		resetDungeonHand (null, new System.Collections.Generic.List<ChessmanData> (){
			leaderData (points.Length - 1)
		});
		var actions = gm.dungeon.leader [0].getComponents<IChessmanAction> ();
		test (actions [0].canPlay (), true, "there are three valid candidates");

		yield return useDungeonSkillOn (0, Vector3.zero, 0);
		// The amount is 2 of 3 candidates, so 3 - 2 = 1 unit is expected to remain.
		int left = points.Length - (points.Length - 1);
		test (gm.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.All).Count, left, "should left " + left + " unit");
	}

	IEnumerator testAmountMoreThanTotal () {
		Vector3[] points = new Vector3[]{
			new Vector3 (1, 1),
			new Vector3 (2, 2),
			new Vector3 (3, 3)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData ("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData ().toJson ();
		startData[1] = new DungeonChessmanStartData ("0", points[1], DCPlayer.Camp.Hero);
		startData [1].customize = defaultChessmanData ().toJson ();
		startData[2] = new DungeonChessmanStartData ("0", points[2], DCPlayer.Camp.Hero);
		startData [2].customize = defaultChessmanData ().toJson ();
		resetBattlefield (startData);
		resetDungeonHand (null, new System.Collections.Generic.List<ChessmanData> (){
			leaderData (points.Length + 1)
		});
		var actions = gm.dungeon.leader [0].getComponents<IChessmanAction> ();
		test (actions [0].canPlay (), true, "there are three valid candidates");

		yield return useDungeonSkillOn (0, Vector3.zero, 0);
		// An amount of 4 exceeds the 3 candidates. The test still expects the action to be
		// playable and simply to remove every unit, leaving 0.
		test (gm.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.All).Count, 0, "should left no units");
	}

	/// <summary>
	/// Override used for every ordinary unit in this class: power 0, 4 hp, and no components or
	/// conditions, so each one is expected to qualify as a candidate.
	/// </summary>
	protected override ChessmanData defaultChessmanData () {
		ChessmanData _data = new ChessmanData ();
		_data.id = "0";
		_data.atlas = "chessman atlas 0";
		_data.sprite = "chessman 0";
		_data.power = _data.originalPower = 0;
		_data.hp = _data.maxHp = 4;
		return _data;
	}
		
	/// <summary>
	/// Has the same stats as the default unit plus a LeaveBattlefield LoseMoraleOnLeave component,
	/// which is the only thing that sets it apart from a valid candidate.
	/// </summary>
	ChessmanData loseMoraleChessmanData () {
		ChessmanData _data = new ChessmanData ();
		_data.id = "0";
		_data.atlas = "chessman atlas 0";
		_data.sprite = "chessman 0";
		_data.power = _data.originalPower = 0;
		_data.hp = _data.maxHp = 4;
		_data.components = new ChessmanComponentData[]{
			new ChessmanComponentData (){
				type = ChessmanComponent.Type.LeaveBattlefield,
				name = "LoseMoraleOnLeave",
				param = new System.Collections.Generic.Dictionary<string, string> (){
					{"loseScore","1"}
				}
			}
		};
		return _data;
	}

	/// <summary>
	/// Builds a Unit-type chessman with a Mascot condition and 99 hp.
	/// </summary>
	ChessmanData mascotChessmanData () {
		ChessmanData _data = new ChessmanData ();
		_data.id = "0";
		_data.type = Chessman.ChessmanType.Unit;
		_data.atlas = "chessman atlas 0";
		_data.sprite = "chessman 0";
		_data.power = _data.originalPower = 0;
		_data.hp = _data.maxHp = 99;
		_data.conditions = new ConditionData[]{
			new ConditionData (){
				name = "Mascot"
			}
		};
		return _data;
	}

	/// <summary>
	/// Builds a unit with an Elite condition and a MoveToBattlefield action; hp and maxHp are both
	/// 4.
	/// </summary>
	ChessmanData eliteChessmanData () {
		ChessmanData _data = new ChessmanData ();
		_data.id = "0";
		_data.type = Chessman.ChessmanType.Unit;
		_data.atlas = "chessman atlas 0";
		_data.sprite = "chessman 0";
		_data.power = _data.originalPower = 0;
		_data.hp = 4;
		_data.maxHp = 4;
		_data.components = new ChessmanComponentData[]{
			new ChessmanComponentData (){
				type = ChessmanComponent.Type.ChessmanAction,
				name = "MoveToBattlefield"
			}
		};
		_data.conditions = new ConditionData[]{
			new ConditionData (){
				name = "Elite"
			}
		};
		return _data;
	}

	/// <summary>
	/// Builds a leader with sp and maxSp at 99. The amount is passed inside a JSON string, so an
	/// amount of 3 gives {"amount": "3"}.
	/// </summary>
	ChessmanData leaderData (int amount) {
		ChessmanData _data = new ChessmanData ();
		_data.type = Chessman.ChessmanType.Leader;
		_data.atlas = "chessman atlas 0";
		_data.sprite = "head hero mage";
		_data.sp = _data.maxSp = 99;
		_data.components = new ChessmanComponentData[]{
			new ChessmanComponentData (){
				type = ChessmanComponent.Type.ChessmanAction,
				name = "ActionOnBattlefield",
				param = new System.Collections.Generic.Dictionary<string, string> (){
					{"name", "ImpWrathOfDungeon"},
					{"param","{\"amount\": \""+amount.ToString ()+"\"}"}
				}
			}
		};
		return _data;
	}
}
