/*
 * Gameplay test script for a unit built with an AttackNearOne combat component, a
 * DefendingMechanism component run on leader skills, and a LastAttack condition. In these cases
 * only the hero hand's first leader skill, aimed at a Hero-camp unit, changes anything: its order
 * drops to 0, and it hits the adjacent enemy but not the adjacent ally. Dungeon skills leave
 * everything as it was, including on a Dungeon-camp unit. Further cases expect no damage when the
 * only enemy is out of reach or when the unit has no combat component. Each case resets the
 * battlefield and hands, then compares order and hp before and after the skill.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestDefendingMechanism : GamePlayTestScript {
public TestDefendingMechanism() {}
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");
		startTestCaseGroup("test camp");
		yield return StartCoroutine(testPlayerCamp());
		yield return StartCoroutine(testDungeonCamp());
		endTestCaseGroup();

		startTestCaseGroup("combat area");
		yield return StartCoroutine(testOutofRang());
		yield return StartCoroutine(testNoCombat());
		endTestCaseGroup();
	}//startTest

	private IEnumerator testPlayerCamp() {

		var points = new Vector3[]{
			new Vector3(2,2),
			new Vector3(3,2),
			new Vector3(1,2),
		};//points

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// Three units on one row: the test unit at (2,2), a Hero ally at (3,2) and a Dungeon enemy
		// at (1,2), both at 4 hp, so the attack has one neighbour of each side to choose from.
		startData[0].customize = testData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData(4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultChessmanData(4).toJson();
		resetBattlefield(startData);

		var leaders = new List<ChessmanData>();
		leaders.Add(tauntLeader());
		// The dungeon hand gets one taunt leader and the hero hand two, so skills can be tried
		// from both sides and from more than one hero slot.
		resetDungeonHand(null, leaders);
		leaders = new List<ChessmanData>();
		leaders.Add(tauntLeader());
		leaders.Add(tauntLeader());
		resetHeroHand(null, leaders);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		var c2 = gm.bf.unitController.getChessman(points[2]);
		// With LastAttack the starting order is expected to be 2 here, with three units, and 1 in
		// the two-unit cases below.
		test(c0.order, 2, "last attack : order 2");

		// A dungeon skill on the Hero-camp unit must leave the order and both hp values unchanged.
		yield return useDungeonSkillOn(0, points[0], 0);
		test(c0.order, 2, "nothing happened");
		test(c1.hp, c1.maxHp, "nothing happened");
		test(c2.hp, c2.maxHp, "nothing happened");

		// Hero slot 1 is expected to change nothing, unlike slot 0, which is used next.
		yield return useLeaderSkillOn(1, points[0], 0);
		test(c0.order, 2, "nothing happened");
		test(c1.hp, c1.maxHp, "nothing happened");
		test(c2.hp, c2.maxHp, "nothing happened");

		// Expected trace: order goes from 2 to 0, the ally at (3,2) keeps 4 hp, and the enemy at
		// (1,2) drops from 4 to 3.
		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.order, 0, "first attack once : order 0");
		test(c1.hp, c1.maxHp, "should not attack an ally");
		test(c2.hp, c2.maxHp - 1, "should choose an enemy to attack");
	}//testPlayerCamp

	private IEnumerator testDungeonCamp() {

		var points = new Vector3[]{
			new Vector3(2,2),
			new Vector3(3,2),
			new Vector3(1,2),
		};//points

		var startData = new DungeonChessmanStartData[points.Length];
		// This mirrors testPlayerCamp: the test unit and its ally are Dungeon and the enemy is
		// Hero, and only the dungeon hand is reset.
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = testData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultChessmanData(4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultChessmanData(4).toJson();
		resetBattlefield(startData);

		var leaders = new List<ChessmanData>();
		leaders.Add(tauntLeader());
		resetDungeonHand(null, leaders);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		var c2 = gm.bf.unitController.getChessman(points[2]);
		test(c0.order, 2, "last attack : order 2");

		// A dungeon skill on the Dungeon-camp unit is still expected to change neither order nor
		// hp.
		yield return useDungeonSkillOn(0, points[0], 0);
		test(c0.order, 2, "nothing happened");
		test(c1.hp, c1.maxHp, "nothing happened");
		test(c2.hp, c2.maxHp, "nothing happened");
	}//testDungeonCamp

	private IEnumerator testOutofRang() {

		var points = new Vector3[]{
			new Vector3(2,2),
			new Vector3(4,4),
		};//points

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// The enemy at (4,4) is two steps off on each axis from (2,2), and the test expects it to
		// take no damage.
		startData[0].customize = testData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultChessmanData(4).toJson();
		resetBattlefield(startData);

		var leaders = new List<ChessmanData>();
		leaders.Add(tauntLeader());
		resetHeroHand(null, leaders);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		test(c0.order, 1, "last attack : order 1");

		yield return useLeaderSkillOn(0, points[0], 0);
		// The order still drops to 0 although nothing is hit, so the order change and the damage
		// are checked separately.
		test(c0.order, 0, "first attack once : order 0");
		test(c1.hp, c1.maxHp, "no damage, out of range");
	}//testOutofRang

	private IEnumerator testNoCombat() {

		var points = new Vector3[]{
			new Vector3(2,2),
			new Vector3(3,2),
		};//points

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// noCombatTestData lacks the UnitCombat component while the enemy at (3,2) is adjacent, so
		// the missing damage cannot come from range.
		startData[0].customize = noCombatTestData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultChessmanData(4).toJson();
		resetBattlefield(startData);

		var leaders = new List<ChessmanData>();
		leaders.Add(tauntLeader());
		resetHeroHand(null, leaders);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		test(c0.order, 1, "last attack : order 1");

		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.order, 0, "first attack once : order 0");
		test(c1.hp, c1.maxHp, "no damage, on combat component");
	}//testNoCombat

	private ChessmanData defaultChessmanData(float hp) {
		var result = defaultChessmanData();
		// Sets hp and maxHp to the same value, so hp == maxHp in the checks means the unit was not
		// hit.
		result.hp = result.maxHp = hp;
		return result;
	}//defaultChessmanData

	/// <summary>
	/// Component 0 attacks with AttackNearOne, component 1 runs DefendingMechanism on leader skills
	/// with amount as a string param, and the unit carries a LastAttack condition; every caller
	/// here passes 1.
	/// </summary>
	private ChessmanData testData(float amount) {
		var result = defaultChessmanData();
		result.components = new ChessmanComponentData[]{
			new ChessmanComponentData(),
			new ChessmanComponentData(),
		};//components

		result.components[0].type = ChessmanComponent.Type.UnitCombat;
		result.components[0].name = "AttackNearOne";

		result.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
		result.components[1].name = "DefendingMechanism";
		result.components[1].param = new Dictionary<string, string>();
		result.components[1].param["amount"] =               amount.ToString();

		result.conditions = new ConditionData[]{
			new ConditionData(),
		};//conditions
		result.conditions[0].name = "LastAttack";
		return result;
	}//testData

	/// <summary>
	/// Same as testData but without the AttackNearOne component, so DefendingMechanism is the only
	/// component.
	/// </summary>
	private ChessmanData noCombatTestData(float amount) {
		var result = defaultChessmanData();
		result.components = new ChessmanComponentData[]{
			new ChessmanComponentData(),
		};//components

		result.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
		result.components[0].name = "DefendingMechanism";
		result.components[0].param = new Dictionary<string, string>();
		result.components[0].param["amount"] = amount.ToString();

		result.conditions = new ConditionData[]{
			new ConditionData(),
		};//conditions
		result.conditions[0].name = "LastAttack";
		return result;
	}//noCombatTestData

	/// <summary>
	/// Leader whose single ActionOnPoint component runs ImpCastTaunt; its param is a nested JSON
	/// string that sets actionSP to 1.
	/// </summary>
	private ChessmanData tauntLeader() {
		var result = defaultLeaderData();
		result.components = new ChessmanComponentData[]{
			new ChessmanComponentData(),
		};//components
		result.components[0].type = ChessmanComponent.Type.ChessmanAction;
		result.components[0].name = "ActionOnPoint";
		result.components[0].param = new Dictionary<string, string>();
		result.components[0].param["name"] =   "ImpCastTaunt";
		result.components[0].param["param"] = "{\"actionSP\": \"1\"}";
		return result;
	}//tauntLeader

}//class
