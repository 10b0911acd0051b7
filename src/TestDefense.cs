/*
 * Gameplay test script for damage reduction. A Hero unit with a Defense condition is expected to
 * take an adjacent Dungeon attacker's power minus reduceAmount under each of AttackNearOne,
 * PenetrationAttack and RemoteAttack. Other cases add a Shooter condition to the attacker, check
 * that a leader fireball is not reduced, and check that a BattleStart Protection component reduces
 * an ally's damage for one turn only. defaultData builds units from scratch, and combatData,
 * testData, protectionData and shooterData add components, conditions and string params on top.
 * Most cases let a turn run with pass("heroIdle"), then compare hp with the value derived from
 * power and the reductions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestDefense : GamePlayTestScript {
public TestDefense() {}
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");
		startTestCaseGroup("Test unit combat");
		yield return StartCoroutine(testUnitCombat1());
		yield return StartCoroutine(testUnitCombat2());
		yield return StartCoroutine(testUnitCombat3());
		endTestCaseGroup();

		startTestCaseGroup("Test with shooter");
		yield return StartCoroutine(testWithShooter());
		endTestCaseGroup();

		startTestCaseGroup("Test with other components");
		yield return StartCoroutine(testWithFireball());
		endTestCaseGroup();

		startTestCaseGroup("Test protection");
		yield return StartCoroutine(testProtection1());
		yield return StartCoroutine(testProtection2());
		endTestCaseGroup();
	}//startTest

	// only basic damage
	private IEnumerator testUnitCombat1() {
		var points = new Vector3[]{
			new Vector3(2,2),
			new Vector3(3,2),
		};//points
		// Trace: c0 has 10 hp, the attacker's power is 2 and amount is 1, so the expected hp is 10
		// - 2 + 1 = 9.
		var amount = 1.0f;
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(10, 10, amount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		// The defender has power 0 from testData, so the only hp change checked comes from the
		// attacker.
		startData[1].customize = combatData("AttackNearOne", 2, 4, 4).toJson();
		resetBattlefield(startData);

		// hp is read only after pass("heroIdle") returns, so the turn in between has been played
		// out.
		yield return pass("heroIdle");

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		test(c0.hp, c0.maxHp - c1.power + amount, "Should reduce damage");
	}//testUnitCombat1

	// base damage + other
	private IEnumerator testUnitCombat2() {
		var points = new Vector3[]{
			new Vector3(2,2),
			new Vector3(3,2),
		};//points
		var amount = 1.0f;
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(10, 10, amount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		// PenetrationAttack is expected to be reduced by the same amount as the plain attack,
		// giving 10 - 2 + 1 = 9 again.
		startData[1].customize = combatData("PenetrationAttack", 2, 4, 4).toJson();
		resetBattlefield(startData);

		yield return pass("heroIdle");

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		test(c0.hp, c0.maxHp - c1.power + amount, "Should reduce damage");
	}//testUnitCombat2

	// base damage is zero
	private IEnumerator testUnitCombat3() {
		var points = new Vector3[]{
			new Vector3(2,2),
			new Vector3(3,2),
		};//points
		var amount = 1.0f;
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(10, 10, amount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		// RemoteAttack with range 2 from an adjacent point is expected to give the same 9.
		startData[1].customize = combatData("RemoteAttack", 2, 4, 4).toJson();
		resetBattlefield(startData);

		yield return pass("heroIdle");

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		test(c0.hp, c0.maxHp - c1.power + amount, "Should reduce damage");
	}//testUnitCombat3

	// should work with other defend conditions
	private IEnumerator testWithShooter() {
		var points = new Vector3[]{
			new Vector3(2,2),
			new Vector3(3,2),
		};//points
		var amount = 1.0f;
		var shooterAmount = 1.0f;
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(10, 10, amount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = combatData("RemoteAttack", 2, 4, 4).toJson();
		resetBattlefield(startData);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		// Shooter is added to the attacker, not the defender, after resetBattlefield and before
		// the turn runs.
		c1.cm.addCondition(shooterData(shooterAmount), null);

		yield return pass("heroIdle");

		// Both reductions add up: 10 - 2 + 1 + 1 = 10, so c0 is expected to stay at full hp.
		test(c0.hp, c0.maxHp - c1.power + amount + shooterAmount, "Should reduce damage");
	}//testWithShooter

	// it is expired when use other components (non-combat)
	private IEnumerator testWithFireball() {
		var point = new Vector3(2,2);
		var amount = 1.0f;
		var power = 3.0f;

		var startData = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero),
		};//startData
		startData[0].customize = testData(10, 10, amount).toJson();
		resetBattlefield(startData);

		var leaders = new List<ChessmanData>();
		leaders.Add(fireballLeaderData(power));
		resetHeroHand(null, leaders);
		var c0 = gm.bf.unitController.getChessman(point);

		// The fireball targets the Defense unit's own point, and hp is read right after the skill
		// with no turn passed.
		yield return useLeaderSkillOn(0, point, 0);

		// Expected 10 - 3 = 7: the Defense amount of 1 must not be subtracted.
		test(c0.hp, c0.maxHp - power, "Defense should not work with non-combat components");
	}//testWithFireball

	// should expired at the beginning of next turn
	private IEnumerator testProtection1() {
		var reduceAmount = 2.0f;
		// Layout on one row: (2,2) Hero with Protection and 1 hp, (1,2) Dungeon with power 10 and
		// 1 hp, (3,2) Hero target with power 0 and 10 hp, (4,2) Dungeon attacker with power 3.
		// Only the last two are checked.
		var points = new Vector3[]{
			new Vector3(2,2), new Vector3(1,2),
			new Vector3(3,2), new Vector3(4,2),
		};//points

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = protectionData(reduceAmount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = combatData("AttackNearOne", 10, 1, 1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(0, 10, 10).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = combatData("AttackNearOne", 3, 1, 1).toJson();
		resetBattlefield(startData);

		var c2 = gm.bf.unitController.getChessman(points[2]);
		var c3 = gm.bf.unitController.getChessman(points[3]);
		yield return pass("heroIdle");
		// First turn: 10 - 3 + 2 = 9, with the Protection amount of 2 applied to the ally at
		// (3,2).
		test(c2.hp, c2.maxHp - c3.power + reduceAmount, "Defense should work");
		var lastHp = c2.hp;
		yield return pass("heroIdle");
		// Second turn: 9 - 3 = 6 with no reduction, because the protection is expected to last one
		// turn.
		test(c2.hp, lastHp - c3.power, "Defense should expired");
	}//testProtection1

	// should not affect leader
	private IEnumerator testProtection2() {
		var point = new Vector3(2,2);
		var startData = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero),
		};//startData
		startData[0].customize = protectionData(1).toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");
	}//testProtection2


	private ChessmanData defaultData(float power, float hp, float maxHp) {
		// Builds a Unit from a fresh ChessmanData rather than the base helper; power and
		// originalPower are kept equal, and hp may differ from maxHp.
		var result = new ChessmanData();
		result.id = "0";
		result.type = Chessman.ChessmanType.Unit;
		result.atlas = "chessman atlas 0";
		result.sprite = "chessman 0";
		result.power = result.originalPower = power;
		result.hp = hp;
		result.maxHp = maxHp;
		return result;
	}//defaultData

	private ChessmanData combatData(string combatName, float power, float hp, float maxHp) {
		var result = defaultData(power, hp, maxHp);
		result.components = new ChessmanComponentData[] {
			new ChessmanComponentData(),
		};//components
		result.components[0].type = ChessmanComponent.Type.UnitCombat;
		result.components[0].name = combatName;
		result.components[0].param = new Dictionary<string, string>();
		// range is stored as the string "2", and every combat unit in this file gets the same
		// value.
		result.components[0].param["range"] =       "2";
		return result;
	}//combatData

	private ChessmanData testData(float hp, float maxHp, float amount) {
		// The defender has power 0 and one Defense condition whose reduceAmount is the float as a
		// string, for example "1".
		var result = defaultData(0, hp, maxHp);
		result.conditions = new ConditionData[]{
			new ConditionData(),
		};//conditions
		result.conditions[0].name = "Defense";
		result.conditions[0].param = new Dictionary<string, string>();
		result.conditions[0].param["reduceAmount"] = amount.ToString();
		return result;
	}//testData

	private ChessmanData protectionData(float reduceAmount) {
		// The Protection carrier has power 0 and hp 1, its component runs at BattleStart, and
		// reduceAmount is passed as a string.
		var result = defaultData(0, 1, 1);
		result.components = new ChessmanComponentData[]{
			new ChessmanComponentData(),
		};//components
		result.components[0].type = ChessmanComponent.Type.BattleStart;
		result.components[0].name = "Protection";
		result.components[0].param = new Dictionary<string, string>();
		result.components[0].param["reduceAmount"] = reduceAmount.ToString();
		return result;
	}//protectionData

	private ChessmanData fireballLeaderData(float power) {
		var result = new ChessmanData();
		result.type = Chessman.ChessmanType.Leader;
		result.atlas = "chessman atlas 0";
		result.sprite = "head hero mage";
		result.type = Chessman.ChessmanType.Leader;
		// sp and maxSp are 99, well above the actionSP of 1 in the action param.
		result.sp = result.maxSp = 99;
		result.components = new ChessmanComponentData[]{
			new ChessmanComponentData(),
		};//components
		result.components[0].type = ChessmanComponent.Type.ChessmanAction;
		result.components[0].name = "ActionOnPoint";
		result.components[0].param = new Dictionary<string, string>();
		result.components[0].param["name"] =   "ImpFireball";
		// With power 3 the resulting param string is {"actionSP": "1", "power": "3"}.
		result.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"" +
											  power.ToString() + "\"}";
		return result;
	}//fireballLeaderData

	private ConditionData shooterData(float amount) {
		// Shooter condition carrying a reduceAmount param; testWithShooter adds it at runtime
		// through addCondition.
		var result = new ConditionData();
		result.name = "Shooter";
		result.param = new Dictionary<string, string>();
		result.param["reduceAmount"] = amount.ToString();
		return result;
	}//shooterData

}//class
