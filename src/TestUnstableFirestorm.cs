/*
 * Checks which units the ImpUnstableFirestorm leader skill damages. Three units with 4 hp each are
 * placed in a row: a hero-camp unit, a dungeon-camp unit and a dungeon-camp Mascot. The skill is
 * then used from the hero leader slot. The test expects both ordinary units to lose exactly the
 * skill's power in hp and the Mascot to keep full hp.
 */
using UnityEngine;
using System.Collections;

public class TestUnstableFirestorm : GamePlayTestScript {
	public override IEnumerator startTest () {
		yield return waitForState ("heroIdle");
		startTestCaseGroup ("test targets");
		yield return StartCoroutine (testTargetList ());
		endTestCaseGroup ();
	}

	protected IEnumerator testTargetList () {
		float power = 2;
		Vector3[] points = new Vector3[]{
			new Vector3 (2, 2),
			new Vector3 (3, 2),
			new Vector3 (4, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData ("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData (4).toJson ();
		startData[1] = new DungeonChessmanStartData ("0", points[1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultChessmanData (4).toJson ();
		startData[2] = new DungeonChessmanStartData ("0", points[2], DCPlayer.Camp.Dungeon);
		startData [2].customize = mascotData ().toJson ();
		resetBattlefield (startData);

		resetHeroHand (null, new System.Collections.Generic.List<ChessmanData> (){
			leaderData (power)
		});
		// Chessman references are fetched before the skill runs. With power 2 the first two units
		// are expected to go from 4 hp to 2.
		Chessman c0 = gm.bf.unitController.getChessman (points [0]);
		Chessman c1 = gm.bf.unitController.getChessman (points [1]);
		Chessman c2 = gm.bf.unitController.getChessman (points [2]);

		yield return useLeaderSkillOn (0, Vector3.zero, 0);
		test (c0.hp, c0.maxHp - power, "should attack Hero");
		test (c1.hp, c1.maxHp - power, "should attack DUngeon");
		test (c2.hp, c2.maxHp, "Should not attack mascot");
	}

	/// <summary>
	/// Overload of the inherited defaultChessmanData that sets hp and maxHp to the same value, so
	/// the unit starts at full health.
	/// </summary>
	protected ChessmanData defaultChessmanData (float hp) {
		ChessmanData _data = defaultChessmanData ();
		_data.hp = _data.maxHp = hp;
		return _data;
	}

	protected ChessmanData mascotData () {
		ChessmanData _data = defaultChessmanData (4);
		_data.conditions = new ConditionData[]{
			new ConditionData (){
				name = "Mascot"
			}
		};
		return _data;
	}

	protected ChessmanData leaderData (float power) {
		ChessmanData _data = defaultLeaderData ();
		_data.components = new ChessmanComponentData[]{
			new ChessmanComponentData (){
				type = ChessmanComponent.Type.ChessmanAction,
				name = "ActionOnBattlefield",
				param = new System.Collections.Generic.Dictionary<string, string> (){
					{"name", "ImpUnstableFirestorm"},
					{"param","{\"power\":\""+power.ToString()+"\"}"}
				}
			}
		};
		return _data;
	}
}
