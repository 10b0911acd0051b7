/*
 * Exercises a leader skill built from an "ActionOnPoint" component named
 * "ImpSacredMagicSevenKeys", whose param JSON sets the SP cost, the power per sword and the sword
 * count. Each case rebuilds the battlefield from DungeonChessmanStartData and gives a hero or
 * dungeon leader hand. It then either queries the leader's IChessmanAction for valid targets, or
 * fires the skill at a point and checks hit points or how many chessmen remain. Cases come in
 * hero/dungeon pairs that mirror the camps. Power 1 with 7 swords is used throughout, so 7 total
 * damage is the arithmetic base of the assertions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestSacredMagicSevenKeys : GamePlayTestScript {
	public override IEnumerator startTest() {
		// The animation groups repeat one case at the centre, the corners and some edge cells, so
		// the sword paths are checked from several board positions. Each coroutine completes
		// before the next is started.
		yield return waitForState("heroIdle"); 
		startTestCaseGroup("test targets");
		yield return StartCoroutine(testTargets1());
		yield return StartCoroutine(testTargets2());
		endTestCaseGroup();

		startTestCaseGroup("test animation of player leader");
		yield return StartCoroutine(testAnimation1(new Vector3(2, 2)));
		yield return StartCoroutine(testAnimation1(new Vector3(0, 0)));
		yield return StartCoroutine(testAnimation1(new Vector3(0, 4)));
		yield return StartCoroutine(testAnimation1(new Vector3(3, 0)));
		yield return StartCoroutine(testAnimation1(new Vector3(4, 0)));
		yield return StartCoroutine(testAnimation1(new Vector3(4, 1)));
		yield return StartCoroutine(testAnimation1(new Vector3(4, 4)));
		endTestCaseGroup();
		
		startTestCaseGroup("test animation of dungeon leader");
		yield return StartCoroutine(testAnimation2(new Vector3(2, 2)));
		yield return StartCoroutine(testAnimation2(new Vector3(0, 0)));
		yield return StartCoroutine(testAnimation2(new Vector3(0, 4)));
		yield return StartCoroutine(testAnimation2(new Vector3(4, 0)));
		yield return StartCoroutine(testAnimation2(new Vector3(4, 4)));
		endTestCaseGroup();

		startTestCaseGroup("test animation of player attacking others");
		yield return StartCoroutine(testAttackOnOther1(new Vector3(0, 0)));
		yield return StartCoroutine(testAttackOnOther1(new Vector3(4, 0)));
		yield return StartCoroutine(testAttackOnOther1(new Vector3(0, 4)));
		yield return StartCoroutine(testAttackOnOther1(new Vector3(4, 4)));
		endTestCaseGroup();
		
		startTestCaseGroup("test animation of dungeon attacking others");
		yield return StartCoroutine(testAttackOnOther2(new Vector3(0, 0)));
		yield return StartCoroutine(testAttackOnOther2(new Vector3(4, 0)));
		yield return StartCoroutine(testAttackOnOther2(new Vector3(0, 4)));
		yield return StartCoroutine(testAttackOnOther2(new Vector3(4, 4)));
		endTestCaseGroup();

		startTestCaseGroup("Test hit others");
		yield return StartCoroutine(testHitOthers1());
		yield return StartCoroutine(testHitOthers2());
		endTestCaseGroup();
		
		startTestCaseGroup("Test no enemies");
		yield return StartCoroutine(testNoEnemies1());
		yield return StartCoroutine(testNoEnemies2());
		yield return StartCoroutine(testNoEnemies3());
		endTestCaseGroup();
		
		yield return pass("heroIdle");
	}

	/// <summary>
	/// The hero leader faces three enemies: a mascot, an ImmuneLeaderSkill unit and a plain unit.
	/// Only the plain one at (3,3) is expected among the valid points, so the hero ally at (4,4)
	/// and both special enemies must all be left out.
	/// </summary>
	private IEnumerator testTargets1() {
		Vector3[] points = new Vector3[] { 
			new Vector3(1, 1), // dungeon point 0
			new Vector3(2, 2), // dungeon point 1
			new Vector3(3, 3), // dungeon point 2
			new Vector3(4, 4), // hero point 3
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = mascotChessmanData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = immuneSkillChessmanData(4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(4).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = defaultData(4).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(1, 7));
		resetHeroHand(null, leader);
		
		yield return heroDrawFullHand();

		// The action is read straight from the leader's components and never played, so only
		// target selection is checked here, not the skill's effect.
		IChessmanAction action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
		var validPoints = action.getValidPoints();
		test(action.canPlay(), true, "should be able to use skill since there's a valid target");
		test(validPoints.Count, 1, "an enemy without mascot nor immune skill can be a target");
		test(validPoints[0], points[2], "the correct target should be on points[2]");
	}

	/// <summary>
	/// Mirror of testTargets1 for the dungeon leader. Here the ImmuneLeaderSkill unit is also
	/// expected to be a valid target, so two points come back, and the assertions fix their order
	/// as points[1] then points[2].
	/// </summary>
	private IEnumerator testTargets2() {
		Vector3[] points = new Vector3[] { 
			new Vector3(1, 1), // dungeon point 0
			new Vector3(2, 2), // dungeon point 1
			new Vector3(3, 3), // dungeon point 2
			new Vector3(4, 4), // hero point 3
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = mascotChessmanData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = immuneSkillChessmanData(4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(4).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultData(4).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(1, 7));
		resetDungeonHand(null, leader);

		// Yields on pass("heroIdle") before the dungeon leader's action is queried, where the hero
		// case drew a full hand instead.
		yield return pass("heroIdle");		

		IChessmanAction action = gm.dungeon.leader[0].getComponents<IChessmanAction>()[0];
		var validPoints = action.getValidPoints();
		test(action.canPlay(), true, "should be able to use skill since there's a valid target");
		test(validPoints.Count, 2, "an enemy with Regular or ImmuneSkill filter could be a target");
		test(validPoints[0], points[1], "ImmuneSkill can be a target for dungeon player");
		test(validPoints[1], points[2], "Regular can be a target for dungeon player");
	}

	/// <summary>
	/// One 99-hp dungeon unit sits at the given cell, enough to survive every sword. Two leader
	/// entries are added, and the skill is used with index 1.
	/// </summary>
	private IEnumerator testAnimation1(Vector3 point) {
		Vector3[] points = new Vector3[] { 
			point
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(99).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(1, 7));
		leader.Add(leaderData(1, 7));
		resetHeroHand(null, leader);
		
		Chessman dChessman0 = gm.bf.unitController.getChessman(points[0]);
		
		yield return useLeaderSkillOn(1, points[0], 0);
		
		// Expected damage is swords × power = 7 × 1, so hp 99 should end at 92.
		test(dChessman0.hp, dChessman0.maxHp - 7, "All swords should attack the enemy");
	}

	/// <summary>
	/// Dungeon-leader mirror of testAnimation1, with a single leader entry and a 99-hp hero unit as
	/// the target.
	/// </summary>
	private IEnumerator testAnimation2(Vector3 point) {
		Vector3[] points = new Vector3[] { 
			point
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(99).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(1, 7));
		resetDungeonHand(null, leader);
		
		Chessman dChessman0 = gm.bf.unitController.getChessman(points[0]);
		
		yield return useDungeonSkillOn(0, points[0], 0);
		
		test(dChessman0.hp, dChessman0.maxHp - 7, "All swords should attack the enemy");
	}

	/// <summary>
	/// Fills all 25 cells with 1-hp dungeon units and fires at one cell. One damage point kills a
	/// unit, so the expected count of 18 = 25 − 7 holds only if each of the seven swords kills a
	/// different unit, rather than several landing on the target after it is already dead.
	/// </summary>
	private IEnumerator testAttackOnOther1(Vector3 point) {
		Vector3[] points = new Vector3[5 * 5];
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[5 * 5];

		for(int c = 0; c < 5; c++) {
			for(int r = 0; r < 5; r++) {
				// Cell (c, r) goes to index c * 5 + r; for example, (3, 2) → 17. Every cell of the
				// 5 × 5 grid gets exactly one entry.
				int index = c * 5 + r;
				points[index] = new Vector3(c, r);
				startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Dungeon);
				startData[index].customize = defaultData(1).toJson();
			}
		}
		resetBattlefield(startData);
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(1, 7));
		leader.Add(leaderData(1, 7));
		resetHeroHand(null, leader);
		// Fetched before firing, so the reference can still be checked after the unit reaches 0
		// hp.
		Chessman dChessman0 = gm.bf.unitController.getChessman(point);
		yield return useLeaderSkillOn(1, point, 0);
		test(dChessman0.hp, 0f, "Should kill the target");
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 18, "Incorrect sword pre-calculate damage");
	}

	/// <summary>
	/// Dungeon-leader mirror of testAttackOnOther1, with the grid filled by 1-hp hero units and the
	/// same 25 − 7 = 18 expectation.
	/// </summary>
	private IEnumerator testAttackOnOther2(Vector3 point) {
		Vector3[] points = new Vector3[5 * 5];
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[5 * 5];

		for(int c = 0; c < 5; c++) {
			for(int r = 0; r < 5; r++) {
				int index = c * 5 + r;
				points[index] = new Vector3(c, r);
				startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Hero);
				startData[index].customize = defaultData(1).toJson();
			}
		}
		resetBattlefield(startData);
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(1, 7));
		resetDungeonHand(null, leader);
		Chessman dChessman0 = gm.bf.unitController.getChessman(point);
		yield return useDungeonSkillOn(0, point, 0);
		test(dChessman0.hp, 0f, "Should kill the target");
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 18, "Incorrect sword pre-calculate damage");
	}

	/// <summary>
	/// The target at (2,2) has 2 hp and the two other enemies 1 hp each, so 4 of the 7 damage
	/// points clear all three. The remaining 3 must not land on the hero unit at (0,0), which
	/// leaves exactly one chessman.
	/// </summary>
	private IEnumerator testHitOthers1() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),  // dungeon 0
			new Vector3(1, 1),  // dungeon 1
			new Vector3(3, 3),  // dungeon 2
			new Vector3(0, 0),   // hero 0
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(1).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = defaultData(1).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(1, 7));
		resetHeroHand(null, leader);

		yield return useLeaderSkillOn(0, points[0], 0);

		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "Should kill all enemies but cannot hit ally");
	}

	/// <summary>
	/// Same as testHitOthers1, except that the two secondary enemies carry ImmuneLeaderSkill. They
	/// are still expected to die, so the count is again 1.
	/// </summary>
	private IEnumerator testHitOthers2() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),  // dungeon 0
			new Vector3(1, 1),  // dungeon 1
			new Vector3(3, 3),  // dungeon 2
			new Vector3(0, 0),   // hero 0
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = immuneSkillChessmanData(1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = immuneSkillChessmanData(1).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = defaultData(1).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(1, 7));
		resetHeroHand(null, leader);

		yield return useLeaderSkillOn(0, points[0], 0);

		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "Should kill all enemies but cannot hit ally");
	}

	/// <summary>
	/// The hero ally at (1,1) carries a Resonance OnLeaderSkill component and an AttackNearOne
	/// combat component; the lone 1-hp enemy is the target. Only one chessman is expected to
	/// remain.
	/// </summary>
	private IEnumerator testNoEnemies1() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),  // dungeon 0
			new Vector3(1, 1),  // hero 0
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = resonanceChessmanData(1).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(1, 7));
		resetHeroHand(null, leader);
		
		yield return useLeaderSkillOn(0, points[0], 0);
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "Should kill all enemies but cannot hit ally");
	}

	/// <summary>
	/// Adds a 99-hp enemy at (3,2). The assertion expects all 7 damage points on that unit, which
	/// means none of the swords count against the 1-hp target at (2,2) once it is down.
	/// </summary>
	private IEnumerator testNoEnemies2() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),  // dungeon 0
			new Vector3(1, 1),  // hero 0
			new Vector3(3, 2),  // dungeon 1
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = resonanceChessmanData(1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(99).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(1, 7));
		resetHeroHand(null, leader);

		// Fetched before the skill fires, so its hp can be read afterwards.
		Chessman dChessman2 = gm.bf.unitController.getChessman(points[2]);
		
		yield return useLeaderSkillOn(0, points[0], 0);
		test(dChessman2.hp, dChessman2.maxHp - 7, "All sword should hit c2 since original target was down");
	}

	/// <summary>
	/// Two 1-hp enemies and two Resonance allies. Both enemies are expected to go, and the count of
	/// 2 matches the two hero units remaining.
	/// </summary>
	private IEnumerator testNoEnemies3() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),  // dungeon 0
			new Vector3(1, 1),  // hero 0
			new Vector3(3, 2),  // dungeon 1
			new Vector3(4, 2),  // hero 1
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = resonanceChessmanData(1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(1).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = resonanceChessmanData(1).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(1, 7));
		resetHeroHand(null, leader);
		
		yield return useLeaderSkillOn(0, points[0], 0);
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 2, "Should kill all enemies but cannot hit ally");
	}

	/// <summary>
	/// hp sets both current and max hp, so cases can compare hp against maxHp minus the expected
	/// damage. The single MoveToBattlefield action component is the only component the unit has.
	/// </summary>
	private ChessmanData defaultData(float hp) {
		ChessmanData ret = new ChessmanData {
			id = "0",
			type = Chessman.ChessmanType.Unit,
			atlas = "chessman atlas 0",
			sprite = "chessman 0",
			power = 0,
			originalPower = 0,
			hp = hp,
			maxHp = hp,
		};
		
		ret.components = new ChessmanComponentData[1];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "MoveToBattlefield";
		return ret;
	}

	/// <summary>
	/// Unlike defaultData, this has no components at all, only the Mascot condition and a fixed 4
	/// hp.
	/// </summary>
	private ChessmanData mascotChessmanData() {
		ChessmanData ret = new ChessmanData {
			id = "0",
			type = Chessman.ChessmanType.Unit,
			atlas = "chessman atlas 0",
			sprite = "chessman 0",
			power = 0,
			originalPower = 0,
			hp = 4,
			maxHp = 4,
		};
		
		ret.conditions = new ConditionData[] {
			new ConditionData()
		};
		ret.conditions[0].name = "Mascot";
		return ret;
	}

	/// <summary>
	/// The default of 4 hp matches the mascot; callers pass 1 where the unit should die from a
	/// single damage point.
	/// </summary>
	private ChessmanData immuneSkillChessmanData(float hp = 4f) {
		ChessmanData ret = new ChessmanData {
			id = "0",
			type = Chessman.ChessmanType.Unit,
			atlas = "chessman atlas 0",
			sprite = "chessman 0",
			power = 0,
			originalPower = 0,
			hp = hp,
			maxHp = hp,
		};
		
		ret.conditions = new ConditionData[] {
			new ConditionData()
		};
		ret.conditions[0].name = "ImmuneLeaderSkill";
		return ret;
	}

	/// <summary>
	/// sp and maxSp of 99 leave far more than the actionSP of 1 set in the param below.
	/// </summary>
	private ChessmanData leaderData(float power, float swordNumber) {
		ChessmanData ret = new ChessmanData {
			type = Chessman.ChessmanType.Leader,
			atlas = "chessman atlas 0",
			sprite = "head hero mage",
			sp = 99,
			maxSp = 99,
		};

		ret.components = new ChessmanComponentData[] {
			new ChessmanComponentData()
		};
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "ActionOnPoint";
		// power is written as a quoted string and sword as a bare number, so leaderData(1, 7)
		// yields {"actionSP": "1", "power":"1", "sword":7}. Both values use the current culture's
		// float formatting, which prints the whole numbers used here without decimals.
		ret.components[0].param = new Dictionary<string, string> {
			{"name", "ImpSacredMagicSevenKeys"},
			{"param", "{\"actionSP\": \"1\", \"power\":\"" + power.ToString() + "\", \"sword\":" + swordNumber + "}"}
		};
		return ret;
	}

	/// <summary>
	/// Builds a 1-hp ally with three components: the MoveToBattlefield action, a Resonance
	/// OnLeaderSkill component whose power comes from attackingPower, and a combat component named
	/// by combatName.
	/// </summary>
	private ChessmanData resonanceChessmanData(float attackingPower, string combatName = "AttackNearOne") {
		ChessmanData ret = new ChessmanData {
			id = "0",
			type = Chessman.ChessmanType.Unit,
			atlas = "chessman atlas 0",
			sprite = "chessman 0",
			power = 0,
			originalPower = 0,
			hp = 1,
			maxHp = 1,
		};
		
		ret.components = new ChessmanComponentData[3];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "MoveToBattlefield";
		
		ret.components[1] = new ChessmanComponentData();
		ret.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
		ret.components[1].name = "Resonance";
		ret.components[1].param = new Dictionary<string, string>{
			{"power", attackingPower.ToString()},
		};
		
		ret.components[2] = new ChessmanComponentData();
		ret.components[2].type = ChessmanComponent.Type.UnitCombat;
		ret.components[2].name = combatName;
		// Only PenetrationAttack receives a param dictionary, with range 4; every other combat
		// name, including the default AttackNearOne, gets none.
		if(combatName == "PenetrationAttack") {
			ret.components[2].param = new Dictionary<string, string>{
				{"range", "4"},
			};
		}
		return ret;
	}
}
