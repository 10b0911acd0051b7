/*
 * Checks a leader skill built from an "ActionOnBattlefield" component named
 * "ImpSacredMagicAllSeal", whose param JSON carries a shield count. Each coroutine rebuilds the
 * battlefield and a leader hand, and may first place an enchantment. It then fires the skill at
 * the origin and asserts two things: which chessmen hold a Shield as their first ILateModifyDamage
 * condition, and how many enchantments exist. startTest waits for "heroIdle", runs the groups one
 * after another (each coroutine finishes before the next starts) and ends with a pass.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TestSacredMagicAllSeal : GamePlayTestScript {

	public override IEnumerator startTest() {
		// Each case calls resetBattlefield and resets a hand before acting, so a later group does
		// not read the chessmen placed by an earlier one.
		yield return waitForState("heroIdle"); 
		startTestCaseGroup("test animation");
		yield return StartCoroutine(testAnimation());
		endTestCaseGroup();
		
		startTestCaseGroup("base test");
		yield return StartCoroutine(testBase());
		endTestCaseGroup();
		
		startTestCaseGroup("test no shield");
		yield return StartCoroutine(testNoShield());
		endTestCaseGroup();

		yield return pass("heroIdle");
	}

	/// <summary>
	/// Two hero units and one dungeon unit, all default. The hero leader's shield of 5 is expected
	/// to show as 5 available times on each hero unit and to be absent on the dungeon unit, with
	/// the enchantment count reaching 25.
	/// </summary>
	private IEnumerator testAnimation() {
		int shield = 5;
		Vector3[] points = new Vector3[] { 
			new Vector3(1, 1), // hero point 0
			new Vector3(2, 1), // hero point 1
			new Vector3(1, 3), // dungeon point 0
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData().toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultChessmanData().toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(shield));
		resetHeroHand(null, leader);

		yield return useLeaderSkillOn(0, Vector3.zero, 0);

		Chessman hero0Chessman = gm.bf.unitController.getChessman(points[0]);
		Chessman hero1Chessman = gm.bf.unitController.getChessman(points[1]);
		Chessman dungeon0Chessman = gm.bf.unitController.getChessman(points[2]);
		
		// The first ILateModifyDamage condition is taken to be the shield; because of the as cast,
		// any other type in that slot becomes null before getAvailableTimes is called.
		test((hero0Chessman.cm.getConditions<ILateModifyDamage>()[0] as Shield).getAvailableTimes(), shield, "should cast shield on allies");
		test((hero1Chessman.cm.getConditions<ILateModifyDamage>()[0] as Shield).getAvailableTimes(), shield, "should cast shield on allies");
		test(dungeon0Chessman.cm.getConditions<ILateModifyDamage>(), null, "should not cast shield on enemies");
		test(gm.bf.enchantmentController.getEnchantments().Count, 25, "Should create full enchantment");
	}

	/// <summary>
	/// Same layout as testAnimation, but hero 0 carries ImmuneLeaderSkill and hero 1 carries
	/// Mascot. Expected: only hero 0 is shielded, the total stays 25, and the origin enchantment
	/// keeps its Neutral camp.
	/// </summary>
	private IEnumerator testBase() {
		int shield = 5;
		Vector3[] points = new Vector3[] { 
			new Vector3(1, 1), // hero point 0
			new Vector3(2, 1), // hero point 1
			new Vector3(1, 3), // dungeon point 0
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = immuneSkillChessmanData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = mascotChessmanData().toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultChessmanData().toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(shield));
		resetHeroHand(null, leader);

		// Placed before useLeaderSkillOn so that the skill meets an existing Eternal, neutral-camp
		// enchantment at the origin; the camp check at the end shows it was not replaced.
		createEnchantment(getEnchantmentData(Enchantment.ReplaceMethod.Eternal), Vector3.zero, DCPlayer.Camp.Neutral);
		yield return useLeaderSkillOn(0, Vector3.zero, 0);

		Chessman hero0Chessman = gm.bf.unitController.getChessman(points[0]);
		Chessman hero1Chessman = gm.bf.unitController.getChessman(points[1]);
		Chessman dungeon0Chessman = gm.bf.unitController.getChessman(points[2]);
		
		test((hero0Chessman.cm.getConditions<ILateModifyDamage>()[0] as Shield).getAvailableTimes(), shield, "should cast shield on allies");
		test(hero1Chessman.cm.getConditions<ILateModifyDamage>(), null, "should not cast shield on mascot allies");
		test(dungeon0Chessman.cm.getConditions<ILateModifyDamage>(), null, "should not cast shield on enemies");
		test(gm.bf.enchantmentController.getEnchantments().Count, 25, "Should create full enchantment");
		test(gm.bf.enchantmentController.getEnchantment(Vector3.zero).camp, DCPlayer.Camp.Neutral, "Cannot replace eternal enchantment");
	}

	/// <summary>
	/// Dungeon-side case: the dungeon leader gets shield 0 and a different title key. Its own unit
	/// at (2,2) should end with no ILateModifyDamage condition, while the enchantment count still
	/// reaches 25.
	/// </summary>
	private IEnumerator testNoShield() {
		Vector3[] points = new Vector3[] { 
			new Vector3(2, 2), // dungeon point 0
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultChessmanData().toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(0, "battleinfo_all_seal_title"));
		resetDungeonHand(null, leader);
		
		// Looked up before the skill fires; the same reference is inspected afterwards.
		Chessman dungeon0Chessman = gm.bf.unitController.getChessman(points[0]);

		yield return useDungeonSkillOn(0, Vector3.zero, 0);
		test(dungeon0Chessman.cm.getConditions<ILateModifyDamage>(), null, "no shield");
		test(gm.bf.enchantmentController.getEnchantments().Count, 25, "Should create full enchantment");
	}

	/// <summary>
	/// Replaces whatever conditions the default data had with one Mascot condition.
	/// </summary>
	private ChessmanData mascotChessmanData() {
		ChessmanData ret = defaultChessmanData();
		ret.conditions = new ConditionData[] {
			new ConditionData()
		};
		ret.conditions[0].name = "Mascot";
		return ret;
	}

	/// <summary>
	/// Same as mascotChessmanData, but the single condition is ImmuneLeaderSkill.
	/// </summary>
	private ChessmanData immuneSkillChessmanData() {
		ChessmanData ret = defaultChessmanData();
		ret.conditions = new ConditionData[] {
			new ConditionData()
		};
		ret.conditions[0].name = "ImmuneLeaderSkill";
		return ret;
	}

	/// <summary>
	/// The single component replaces any components from defaultLeaderData. The shield value is
	/// spliced into the param JSON as a quoted string, so shield 5 gives {"shield": "5"}.
	/// </summary>
	private ChessmanData leaderData(int shield, string titleKey = "battleinfo_sacred_magic_all_seal_title") {
		ChessmanData ret = defaultLeaderData();
		ret.components = new ChessmanComponentData[] {
			new ChessmanComponentData()
		};
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "ActionOnBattlefield";
		ret.components[0].param = new Dictionary<string, string> {
			{"name", "ImpSacredMagicAllSeal"},
			{"param", "{\"shield\": \"" + shield + "\"}"},
		};
		return ret;
	}

	/// <summary>
	/// Default enchantment data, changed only in how it may be replaced.
	/// </summary>
	private EnchantmentData getEnchantmentData(Enchantment.ReplaceMethod replace) {
		EnchantmentData ret = defaultEnchantmentData();
		ret.replaceMethod = replace;
		return ret;
	}
}
