/*
 * Tests the ImpCastDefense leader skill, which the checks expect to give its target a damage
 * reduction. Most cases place a target next to an attacker, cast the skill with reduceAmount 1 and
 * call pass("heroIdle"). They then compare hp with maxHp minus the attacker's power plus the
 * expected total reduction. Other cases check that a mascot is not a valid target and that
 * ImmuneLeaderSkill blocks the hero leader's cast but not the dungeon leader's. Each ChessmanData
 * here, leader included, is built field by field rather than from shared defaults.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestCastDefense : GamePlayTestScript {
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");
		
		// Groups run in order after heroIdle, and each case resets the battlefield and hands
		// itself.
		startTestCaseGroup("Test with friends");
		yield return StartCoroutine(testWithFriends());
		endTestCaseGroup();

		startTestCaseGroup("Test with enemies");
		yield return StartCoroutine(testWithEnemies());
		endTestCaseGroup();

		startTestCaseGroup("Test with mascots");
		yield return StartCoroutine(testWithMascots());
		endTestCaseGroup();

		startTestCaseGroup("Test with defense");
		yield return StartCoroutine(testWithDefense());
		yield return StartCoroutine(testWithDefenseOneTurn());
		endTestCaseGroup();

		startTestCaseGroup("Test with different camp");
		yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Hero));
		yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Dungeon));
		endTestCaseGroup();
	}

	/// <summary>
	/// Hero c1 (power 0, hp 4) stands beside dungeon c2 (power 2, AttackNearOne), and the hero
	/// leader casts on its own unit. Expected hp after one pass: 4 - 2 + 1 = 3.
	/// </summary>
	private IEnumerator testWithFriends() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};

		float reduceAmount = 1;
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(0, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(2, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> leaderDatas = new List<ChessmanData>();
		leaderDatas.Add(castDefenseLeaderData(reduceAmount));
		resetHeroHand(null, leaderDatas);
		
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		
		yield return useLeaderSkillOn(0, points[0], 0);
		// c1's hp is read only after pass returns to heroIdle, because the expected value counts
		// c2's damage from that round.
		yield return pass("heroIdle");
		
		test(c1.hp, c1.maxHp - c2.power + reduceAmount, "Chessman 1 should reduce damage");
	}

	/// <summary>
	/// Mirror of testWithFriends with the camps swapped: the hero leader casts on a dungeon unit
	/// and the same 3 is expected, so the skill should also work on enemies.
	/// </summary>
	private IEnumerator testWithEnemies() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};

		float reduceAmount = 1;
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(0, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(2, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> leaderDatas = new List<ChessmanData>();
		leaderDatas.Add(castDefenseLeaderData(reduceAmount));
		resetHeroHand(null, leaderDatas);
		
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		
		yield return useLeaderSkillOn(0, points[0], 0);
		yield return pass("heroIdle");
		
		test(c1.hp, c1.maxHp - c2.power + reduceAmount, "Chessman 1 should reduce damage");
	}

	/// <summary>
	/// A single mascot at hp 99; only the action's valid points are checked, so no cast or pass is
	/// needed.
	/// </summary>
	private IEnumerator testWithMascots() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
		};

		float reduceAmount = 1;
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = mascotChessmanData().toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> leaderDatas = new List<ChessmanData>();
		leaderDatas.Add(castDefenseLeaderData(reduceAmount));
		resetHeroHand(null, leaderDatas);

		IChessmanAction action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
		test(action.getValidPoints().Contains(points[0]), false, "Mascot shouldn't be the target of leader skill");

		// A yield is needed for this method to compile as an iterator; null waits one frame.
		yield return null;
	}

	/// <summary>
	/// c1 already holds a Defense of 1 and has no combat component, so only c2 (power 4) deals
	/// damage. The cast adds a second reduction: 10 - 4 + 1 * 2 = 8.
	/// </summary>
	private IEnumerator testWithDefense() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
				new Vector3(3, 2)
		};
		
		float reduceAmount = 1;
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defenseChessmanData(1, 10, 10, reduceAmount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> leaderDatas = new List<ChessmanData>();
		leaderDatas.Add(castDefenseLeaderData(reduceAmount));
		resetHeroHand(null, leaderDatas);
		
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		
		yield return useLeaderSkillOn(0, points[0], 0);
		yield return pass("heroIdle");
		
		test(c1.hp, c1.maxHp - c2.power + reduceAmount * 2, "Chessman 1 should reduce damage with 2 defense");
		
		// A second pass without recasting checks that both reductions last: 8 - 4 + 2 = 6.
		float oldHp = c1.hp;
		yield return pass("heroIdle");
		test(c1.hp, oldHp - c2.power + reduceAmount * 2, "Chessman 1 should reduce damage with 2 defense");
	}

	/// <summary>
	/// Same as testWithDefense, except that c1 starts with DefenseOneTurn; the first pass still
	/// expects 8.
	/// </summary>
	private IEnumerator testWithDefenseOneTurn() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};
		
		float reduceAmount = 1;
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defenseOneTurnChessmanData(1, 10, 10, reduceAmount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> leaderDatas = new List<ChessmanData>();
		leaderDatas.Add(castDefenseLeaderData(reduceAmount));
		resetHeroHand(null, leaderDatas);
		
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		
		yield return useLeaderSkillOn(0, points[0], 0);
		yield return pass("heroIdle");
		
		test(c1.hp, c1.maxHp - c2.power + reduceAmount * 2, "Chessman 1 should reduce damage with 2 defense");
		
		float oldHp = c1.hp;
		// After the next pass only one reduction is expected to remain: 8 - 4 + 1 = 5.
		yield return pass("heroIdle");
		test(c1.hp, oldHp - c2.power + reduceAmount, "Chessman 1 should reduce damage with 1 defense");
	}

	/// <summary>
	/// camp names the side whose leader casts; the target is always on the other side and carries
	/// ImmuneLeaderSkill (power 2, hp 4).
	/// </summary>
	private IEnumerator testWithDifferentCamp(DCPlayer.Camp camp) {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2)
		};
		
		float reduceAmount = 1;
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		if (camp == DCPlayer.Camp.Hero) {
			startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
			startData[0].customize = immuneSkillChessmanData().toJson();
			
			resetBattlefield(startData);
			
			// The dungeon hand is reset with null for both lists, and only the hero hand gets the
			// casting leader.
			resetDungeonHand(null, null);
			
			List<ChessmanData> leaderDatas = new List<ChessmanData>();
			leaderDatas.Add(castDefenseLeaderData(reduceAmount));
			resetHeroHand(null, leaderDatas);
			yield return useLeaderSkillOn(0, points[0], 0);
			
			Chessman c = gm.bf.unitController.getChessman(points[0]);
			// Accepts either a null result or an empty list, so the check passes whichever way
			// getConditions reports that no ILateModifyDamage condition was added.
			test(c.cm.getConditions<ILateModifyDamage>() == null || c.cm.getConditions<ILateModifyDamage>().Count == 0, true, "Chessman should not be defensed");
		}
		else {
			startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
			startData[0].customize = immuneSkillChessmanData().toJson();
			
			resetBattlefield(startData);

			// The roles swap here: the hero hand is reset with nulls and the dungeon hand gets the
			// caster.
			resetHeroHand(null, null);
			
			List<ChessmanData> leaderDatas = new List<ChessmanData>();
			leaderDatas.Add(castDefenseLeaderData(reduceAmount));
			resetDungeonHand(null, leaderDatas);
			yield return useDungeonSkillOn(0, points[0], 0);
			
			Chessman c = gm.bf.unitController.getChessman(points[0]);
			// The dungeon cast is expected to add exactly one ILateModifyDamage condition despite
			// the target's immunity.
			test(c.cm.getConditions<ILateModifyDamage>().Count, 1, "Chessman should be defensed");
		}
		
		// Both branches end by passing back to heroIdle before the next case starts.
		yield return pass("heroIdle");
	}

	/// <summary>
	/// power and originalPower get the same value. The only component is AttackNearOne of type
	/// UnitCombat, which this class gives only to units built here.
	/// </summary>
	private ChessmanData defaultData(float power, float hp, float maxHp) {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = power;
		chessmanData.hp = hp;
		chessmanData.maxHp = maxHp;
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.UnitCombat;
		chessmanData.components[0].name = "AttackNearOne";

		return chessmanData;
	}

	/// <summary>
	/// No components are set. The Defense condition takes reduceAmount as a string under the
	/// "reduceAmount" key, e.g. 1 becomes "1".
	/// </summary>
	private ChessmanData defenseChessmanData(float power, float hp, float maxHp, float reduceAmount) {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = power;
		chessmanData.hp = hp;
		chessmanData.maxHp = maxHp;
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "Defense";
		chessmanData.conditions[0].param = new Dictionary<string, string>();
		chessmanData.conditions[0].param["reduceAmount"] = reduceAmount.ToString();

		return chessmanData;
	}

	/// <summary>
	/// Identical to defenseChessmanData except for the condition name DefenseOneTurn.
	/// </summary>
	private ChessmanData defenseOneTurnChessmanData(float power, float hp, float maxHp, float reduceAmount) {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = power;
		chessmanData.hp = hp;
		chessmanData.maxHp = maxHp;
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "DefenseOneTurn";
		chessmanData.conditions[0].param = new Dictionary<string, string>();
		chessmanData.conditions[0].param["reduceAmount"] = reduceAmount.ToString();
		
		return chessmanData;
	}

	/// <summary>
	/// hp and maxHp are both 99 and power is 0, with a single parameterless Mascot condition.
	/// </summary>
	private ChessmanData mascotChessmanData() {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 0;
		chessmanData.hp = chessmanData.maxHp = 99;
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "Mascot";
		
		return chessmanData;
	}

	/// <summary>
	/// power 2 and hp 4 with a single ImmuneLeaderSkill condition; used as the target on both sides
	/// of testWithDifferentCamp.
	/// </summary>
	private ChessmanData immuneSkillChessmanData() {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 2;
		chessmanData.hp = chessmanData.maxHp = 4;
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "ImmuneLeaderSkill";
		
		return chessmanData;
	}
	
	/// <summary>
	/// sp and maxSp are both 99, well above the actionSP of 1 in the nested JSON. For reduceAmount
	/// 1 the string is {"actionSP": "1", "reduceAmount": "1"}.
	/// </summary>
	private ChessmanData castDefenseLeaderData(float reduceAmount) {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.type = Chessman.ChessmanType.Leader;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "head hero mage";
		chessmanData.sp = chessmanData.maxSp = 99;
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "ActionOnPoint";
		chessmanData.components[0].param = new Dictionary<string, string>();
		chessmanData.components[0].param["name"] = "ImpCastDefense";
		chessmanData.components[0].param["param"] = "{\"actionSP\": \"1\", \"reduceAmount\": \"" + reduceAmount.ToString() + "\"}";

		return chessmanData;
	}
}
