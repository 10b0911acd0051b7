/*
 * Runs a scripted gameplay test of the dungeon-side leader skill built by leaderData. Once the
 * game reaches heroIdle, startTest runs testTargets and then testWithResonance inside one
 * test-case group. Each of them calls resetBattlefield and resetDungeonHand before casting, so
 * neither reads state left by the other. testTargets casts twice at the centre of a ring of
 * dungeon units and counts the conditions each unit gets. testWithResonance puts a hero unit in
 * that centre and counts the survivors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestDungeonUltKeelung : GamePlayTestScript {

	public TestDungeonUltKeelung() : base() {
	}

	public override IEnumerator startTest() {

		yield return waitForState("heroIdle");

		// target test
		startTestCaseGroup("Base test");
		yield return StartCoroutine(testTargets());
		yield return StartCoroutine(testWithResonance());
		endTestCaseGroup();
	}
	
	/// <summary>
	/// The 16 points are the border squares of the 5x5 area from (0,0) to (4,4), so the centre
	/// (2,2) stays empty. Every unit is dungeon-side, with 0 power and 4 of 4 HP from defaultData.
	/// </summary>
	IEnumerator testTargets() {
		// prepare lots of tiny chessmen
		Vector3[] points = new[] {
			new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0), new Vector3(3, 0), new Vector3(4, 0),
			new Vector3(4, 1), new Vector3(4, 2), new Vector3(4, 3), new Vector3(4, 4),
			new Vector3(3, 4), new Vector3(2, 4), new Vector3(1, 4), new Vector3(0, 4),
			new Vector3(0, 3), new Vector3(0, 2), new Vector3(0, 1)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		for (int i = 0; i < points.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(4).toJson();
		}
		resetBattlefield(startData);
		resetDungeonHand(skills: new List<ChessmanData>() {leaderData()});
		
		// test skill
		yield return useDungeonSkillOn(0, new Vector3(2, 2), 0);
		// The cast targets the empty centre, which none of the 16 units occupies, yet each unit is
		// expected to hold exactly one ILateModifyDamage condition.
		for (int i = 0; i < points.Length; i++) {
			Chessman c = gm.bf.unitController.getChessman(points[i]);
			test(c.cm.getConditions<ILateModifyDamage>().Count, 1, "Should add conditions to allies");
		}
		
		// test merge
		yield return useDungeonSkillOn(0, new Vector3(2, 2), 0);
		// After a second identical cast the count per unit must still be 1. A repeat application
		// is expected to merge into the existing condition, not add a second one.
		for (int i = 0; i < points.Length; i++) {
			Chessman c = gm.bf.unitController.getChessman(points[i]);
			test(c.cm.getConditions<ILateModifyDamage>().Count, 1, "Conditions should merge into one");
		}
	}

	/// <summary>
	/// This uses the same ring as testTargets, plus a hero-side unit at (2,2) stored as points[0],
	/// which is why the setup loop starts at index 1.
	/// </summary>
	IEnumerator testWithResonance() {
		// prepare lots of tiny chessmen
		Vector3[] points = new[] {
			new Vector3(2, 2), // target 
			// super resonance
			new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0), new Vector3(3, 0), new Vector3(4, 0),
			new Vector3(4, 1), new Vector3(4, 2), new Vector3(4, 3), new Vector3(4, 4),
			new Vector3(3, 4), new Vector3(2, 4), new Vector3(1, 4), new Vector3(0, 4),
			new Vector3(0, 3), new Vector3(0, 2), new Vector3(0, 1)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		// The centre unit is the only hero-side, superResonanceData unit on the field; all 16
		// others are dungeon-side.
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = superResonanceData(99).toJson();
		for (int i = 1; i < points.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(4).toJson();
		}
		resetBattlefield(startData);
		resetDungeonHand(skills: new List<ChessmanData>() {leaderData()});
		
		// test skill
		yield return useDungeonSkillOn(0, new Vector3(2, 2), 0);
		// Of the 17 units placed, only one may remain after the cast. The resonance power of 99
		// far exceeds the 4 HP of each border unit.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1,
			"All units got killed by resonance since adding protection runs after resonance");
	}

	/// <summary>
	/// Builds a unit at full health, because hp and maxHp are both set to the argument, with no
	/// attack power. Its only component is the MoveToBattlefield action.
	/// </summary>
	ChessmanData defaultData(float hp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = hp;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// Builds a 1-HP unit with three components. The OnLeaderSkill component receives damage as
	/// text, so 99 becomes "99".
	/// </summary>
	ChessmanData superResonanceData(float damage) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = 1;
		data.maxHp = 1;
		data.components = new ChessmanComponentData[3];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
		data.components[1].name = "SuperResonance";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["power"] = damage.ToString();
		data.components[2] = new ChessmanComponentData();
		data.components[2].type = ChessmanComponent.Type.UnitCombat;
		data.components[2].name = "RemoteAttack";
		data.components[2].param = new Dictionary<string, string>();
		// The range is passed as the string "4", like every other component parameter here.
		data.components[2].param["range"] = "4";
		return data;
	}

	/// <summary>
	/// Builds a leader card with 99 SP and no id. Its single ActionOnBattlefield component names
	/// ImpDungeonUltKeelung as the action to run.
	/// </summary>
	ChessmanData leaderData() {
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = data.maxSp = 99;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnBattlefield";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpDungeonUltKeelung";
		return data;
	}
}
