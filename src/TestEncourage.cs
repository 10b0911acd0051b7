/*
 * Tests a targeted leader skill built by encourageLeaderData. When it succeeds, the skill is
 * expected to heal the unit on the chosen square and give it order 0 in the battle order. After
 * heroIdle, startTest runs seven scenarios in a fixed sequence, each inside its own test-case
 * group. Each scenario resets the battlefield and a hand, records orders and HP, casts with
 * useLeaderSkillOn or useDungeonSkillOn, and compares the results. The private builders return
 * ChessmanData whose JSON becomes each start entry's customize field; they differ in stats and in
 * one condition name. Only testWithDifferentCamp calls pass to end the turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestEncourage : GamePlayTestScript {

	public TestEncourage() : base() {
	}

	public override IEnumerator startTest() {
		
		yield return waitForState("heroIdle");
		
		// battle test with friends
		startTestCaseGroup("Test with fiends");
		yield return StartCoroutine(testWithFriends());
		endTestCaseGroup();
		
		// battle test with enemies
		startTestCaseGroup("Test with enemies");
		yield return StartCoroutine(testWithEnemies());
		endTestCaseGroup();

		// battle test with mascots
		startTestCaseGroup("Test with mascots");
		yield return StartCoroutine(testWithMascots());
		endTestCaseGroup();

		// battle test with last attack
		startTestCaseGroup("Test with last attack");
		yield return StartCoroutine(testWithLastAttack());
		endTestCaseGroup();

		// battle test with first attack
		startTestCaseGroup("Test with first attack");
		yield return StartCoroutine(testWithFirstAttack());
		endTestCaseGroup();

		// battle test when target full-HP
		startTestCaseGroup("Test when target full-HP");
		yield return StartCoroutine(testWhenTargetFullHp());
		endTestCaseGroup();

		// battle test with different camp
		startTestCaseGroup("Test with different camp");
		// The argument is the camp of the target unit, and the caster is always the opposite side,
		// so both directions of the immunity check are run.
		yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Hero));
		yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Dungeon));
		endTestCaseGroup();
	}
	
	/// <summary>
	/// The unit at (0,0) is expected to start at order 0 and the target at (0,1) at order 1. The
	/// target has 2 of 4 HP, so a heal of 1 should give 3 without reaching the cap.
	/// </summary>
	IEnumerator testWithFriends() {
		// prepare two units
		Vector3[] points = new[] {new Vector3(0, 0), new Vector3(0, 1)};
		// amount serves twice: it is the power given to encourageLeaderData and the HP gain the
		// test expects.
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(2, 2, 4).toJson();
		resetBattlefield(startData);
		resetHeroHand(skills: new List<ChessmanData>() {encourageLeaderData(amount)});
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		int oldOrder1 = c1.order;
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		int oldOrder2 = c2.order;
		float oldHp2 = c2.hp;

		// test skill
		yield return useLeaderSkillOn(0, points[1], 0);
		// Each check also asserts the recorded starting order, so a different initial ordering
		// fails the test just as a wrong result does. Casting on points[1] should swap the two
		// orders.
		test((c1.order == 1 && oldOrder1 == 0), true, "Chessman 1 should change order");
		test((c2.order == 0 && oldOrder2 == 1), true, "Chessman 2 should be first attack");
		test(c2.hp, oldHp2 + amount, "Chessman 2 should recover HP");
	}

	/// <summary>
	/// Matches testWithFriends except that both units are dungeon-side. The hero's skill is
	/// expected to reorder and heal enemy units exactly as it does allies.
	/// </summary>
	IEnumerator testWithEnemies() {
		// prepare two units
		Vector3[] points = new[] {new Vector3(0, 0), new Vector3(0, 1)};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(2, 2, 4).toJson();
		resetBattlefield(startData);
		resetHeroHand(skills: new List<ChessmanData>() {encourageLeaderData(amount)});
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		int oldOrder1 = c1.order;
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		int oldOrder2 = c2.order;
		float oldHp2 = c2.hp;

		// test skill
		yield return useLeaderSkillOn(0, points[1], 0);
		test((c1.order == 1 && oldOrder1 == 0), true, "Chessman 1 should change order");
		test((c2.order == 0 && oldOrder2 == 1), true, "Chessman 2 should be first attack");
		test(c2.hp, oldHp2 + amount, "Chessman 2 should recover HP");
	}

	/// <summary>
	/// The mascot targets have 99/99 and 90/99 HP. The target at 90 HP has 9 HP of room, so an
	/// unchanged HP shows the heal was blocked, not capped. Both orders must stay at 0 and 1.
	/// </summary>
	IEnumerator testWithMascots() {
		// prepare two units
		Vector3[] points = new[] {new Vector3(0, 0), new Vector3(0, 1)};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = mascotChessmanData(99).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = mascotChessmanData(90).toJson();
		resetBattlefield(startData);
		resetHeroHand(skills: new List<ChessmanData>() {encourageLeaderData(amount)});
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		int oldOrder1 = c1.order;
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		int oldOrder2 = c2.order;
		float oldHp2 = c2.hp;

		// test skill
		yield return useLeaderSkillOn(0, points[1], 0);
		test((c1.order == 0 && oldOrder1 == 0), true, "Chessman 1 shouldn't change order");
		test((c2.order == 1 && oldOrder2 == 1), true, "Chessman 2 shouldn't change order");
		test(c2.hp, oldHp2, "Chessman 2 shouldn't recover HP");
	}
	
	/// <summary>
	/// The middle unit carries LastAttack, so the starting orders for the three points are expected
	/// to be 0, 2, 1. After the cast on it they must be 1, 0, 2: the target moves to the front and
	/// the other two keep their relative order.
	/// </summary>
	IEnumerator testWithLastAttack() {
		// prepare three units
		Vector3[] points = new[] {new Vector3(0, 0), new Vector3(0, 1), new Vector3(0, 2)};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = lastAttackChessmanData(2, 2, 4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);
		resetHeroHand(skills: new List<ChessmanData>() {encourageLeaderData(amount)});
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		int oldOrder1 = c1.order;
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		int oldOrder2 = c2.order;
		float oldHp2 = c2.hp;
		Chessman c3 = gm.bf.unitController.getChessman(points[2]);
		int oldOrder3 = c3.order;
		
		// test skill
		yield return useLeaderSkillOn(0, points[1], 0);
		test((c1.order == 1 && oldOrder1 == 0), true, "Chessman 1 should change order");
		test((c2.order == 0 && oldOrder2 == 2), true, "Chessman 2 should be first attack");
		test((c3.order == 2 && oldOrder3 == 1), true, "Chessman 3 should change order");
		test(c2.hp, oldHp2 + amount, "Chessman 2 should revert HP");
	}

	/// <summary>
	/// With FirstAttack on the middle unit, the starting orders are expected to be 1, 0, 2 already.
	/// The cast must leave them unchanged while still healing the target from 2 to 3.
	/// </summary>
	IEnumerator testWithFirstAttack() {
		// prepare three units
		Vector3[] points = new[] {new Vector3(0, 0), new Vector3(0, 1), new Vector3(0, 2)};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = firstAttackChessmanData(2, 2, 4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);
		resetHeroHand(skills: new List<ChessmanData>() {encourageLeaderData(amount)});
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		int oldOrder1 = c1.order;
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		int oldOrder2 = c2.order;
		float oldHp2 = c2.hp;
		Chessman c3 = gm.bf.unitController.getChessman(points[2]);
		int oldOrder3 = c3.order;

		// test skill
		yield return useLeaderSkillOn(0, points[1], 0);
		test((c1.order == 1 && oldOrder1 == 1), true, "Chessman 1 should change order");
		test((c2.order == 0 && oldOrder2 == 0), true, "Chessman 2 should be first attack");
		test((c3.order == 2 && oldOrder3 == 2), true, "Chessman 3 should change order");
		test(c2.hp, oldHp2 + amount, "Chessman 2 should revert HP");
	}

	/// <summary>
	/// The single target starts at 4 of 4 HP, so a heal of 1 would exceed maxHp. HP must stay at 4,
	/// but an IModifyBattleOrder condition must still be attached, which shows the order effect
	/// does not depend on the heal.
	/// </summary>
	IEnumerator testWhenTargetFullHp() {
		// prepare one unit
		Vector3[] points = new[] {new Vector3(2, 2)};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);
		resetHeroHand(skills: new List<ChessmanData>() {encourageLeaderData(amount)});
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		float oldHp = c.hp;
		
		// test skill
		yield return useLeaderSkillOn(0, points[0], 0);
		List<IModifyBattleOrder> cList = c.cm.getConditions<IModifyBattleOrder>();
		test(c.hp, oldHp, "Chessman 2 shouldn't add HP when HP is full");
		test(cList != null && cList.Count > 0, true, "Chessman should have charge");
	}

	/// <summary>
	/// Both branches place one ImmuneLeaderSkill unit with 2 of 4 HP. The asserted outcomes differ
	/// by side. A hero cast on a dungeon unit must neither heal it nor add IModifyBattleOrder. A
	/// dungeon cast on a hero unit must heal it from 2 to 3 and add exactly one such condition.
	/// Either branch then passes the turn and waits for heroIdle.
	/// </summary>
	IEnumerator testWithDifferentCamp(DCPlayer.Camp camp) {
		// prepare one unit
		Vector3[] points = new[] {new Vector3(2, 2)};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		if (camp == DCPlayer.Camp.Dungeon) {
			startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
			startData[0].customize = immuneSkillChessmanData().toJson();
			resetBattlefield(startData);
			// The hand that does not cast is reset with no skills, and the encourage card goes
			// only to the casting side.
			resetDungeonHand();
			resetHeroHand(skills: new List<ChessmanData>() {encourageLeaderData(amount)});
			Chessman c = gm.bf.unitController.getChessman(points[0]);
			float oldHp = c.hp;
		
			// test skill
			yield return useLeaderSkillOn(0, points[0], 0);
			test(c.hp, oldHp, "Chessman's HP should not be reverted");
			// Here either null or an empty list counts as having no condition. The hero branch
			// below reads Count directly, so it needs a non-null list.
			test(c.cm.getConditions<IModifyBattleOrder>() == null || c.cm.getConditions<IModifyBattleOrder>().Count == 0,
				true, "Chessman should not be first attack");
		} else {
			startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
			startData[0].customize = immuneSkillChessmanData().toJson();
			resetBattlefield(startData);
			resetHeroHand();
			// The skill goes into the dungeon hand here, so the cast below uses useDungeonSkillOn,
			// not useLeaderSkillOn.
			resetDungeonHand(skills: new List<ChessmanData>() {encourageLeaderData(amount)});
			Chessman c = gm.bf.unitController.getChessman(points[0]);
			float oldHp = c.hp;
		
			// test skill
			yield return useDungeonSkillOn(0, points[0], 0);
			test(c.hp, oldHp + amount, "Chessman's HP should be reverted");
			test(c.cm.getConditions<IModifyBattleOrder>().Count == 1, true, "Chessman should be first attack");
		}

		// end turn
		yield return pass("heroIdle");
	}

	/// <summary>
	/// Builds a unit with no components and no conditions. power is copied into originalPower, and
	/// hp may sit below maxHp, which leaves room to heal.
	/// </summary>
	ChessmanData defaultData(float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		return data;
	}

	/// <summary>
	/// Same stats layout as defaultData plus one condition named FirstAttack. testWithFirstAttack
	/// expects this unit to start at order 0 before any cast.
	/// </summary>
	ChessmanData firstAttackChessmanData(float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "FirstAttack";
		return data;
	}

	/// <summary>
	/// Same stats layout as defaultData plus one condition named LastAttack. testWithLastAttack
	/// expects this unit to start last, at order 2 of three.
	/// </summary>
	ChessmanData lastAttackChessmanData(float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "LastAttack";
		return data;
	}

	/// <summary>
	/// Builds a unit with power 0 and a fixed maxHp of 99. The caller chooses the current HP, so a
	/// Mascot unit can be placed below full health.
	/// </summary>
	ChessmanData mascotChessmanData(float currentHp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = currentHp;
		data.maxHp = 99;
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Mascot";
		return data;
	}

	/// <summary>
	/// Fixed at 2 power and 2 of 4 HP, so a heal of 1 shows as exactly 3.
	/// </summary>
	ChessmanData immuneSkillChessmanData() {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 2;
		data.hp = 2;
		data.maxHp = 4;
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "ImmuneLeaderSkill";
		return data;
	}

	/// <summary>
	/// Builds a leader card with 99 SP and no id. Its single ActionOnPoint component names
	/// ImpEncourage as the action, and the action's settings go in a nested JSON string.
	/// </summary>
	ChessmanData encourageLeaderData(float amount) {
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.sp = data.maxSp = 99;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpEncourage";
		// The value is JSON text built by string concatenation. With amount 1 it reads
		// {"actionSP": "1", "power": "1"}, so the heal size reaches the action as a string.
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"" + amount.ToString() + "\"}";
		return data;
	}
}
