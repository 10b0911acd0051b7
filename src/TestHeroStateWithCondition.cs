using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Coroutine test script for the "UnitCount" behavior condition. Each case lays out a fresh
/// battlefield, gives the dungeon hand a leader whose only action is "ImpFireball", and scripts the
/// dungeon hero to use skill 0 under that one condition. It then compares the summed HP of every
/// placed chessman before and after the "battleStart" state. A drop of exactly the fireball power
/// counts as the skill firing, and an unchanged total counts as it being held back.
/// </summary>
public class TestUnitCountCondition: GamePlayTestScript
{
	/// <summary>
	/// Cases run one after another because each StartCoroutine is yielded. Each helper ends by
	/// waiting for "heroIdle", so every case starts from the same idle state this first wait
	/// establishes.
	/// </summary>
	public override IEnumerator startTest ()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test with all-camp units on field");
		// A null camp is stored as-is in the condition's "camp" param and sends the helper's check
		// to its all-camps branch. The mixed layout has four plain units and two mascots, so with
		// the strict ">" operator 3 sits one below the plain count and 5 one below all six.
		yield return StartCoroutine(testForAllCampUnits(null, "false", "3"));
		yield return StartCoroutine(testForAllCampUnits(null, "true", "5"));
		// In the mixed layout each camp holds two plain units and one mascot. Thresholds 1 and 2
		// therefore sit one below that camp's count without and with mascots, and the Dungeon
		// cases below use the same numbers for the same reason.
		yield return StartCoroutine(testForAllCampUnits("Hero", "false", "1"));
		yield return StartCoroutine(testForAllCampUnits("Hero", "true", "2"));
		yield return StartCoroutine(testForAllCampUnits("Dungeon", "false", "1"));
		yield return StartCoroutine(testForAllCampUnits("Dungeon", "true", "2"));
		endTestCaseGroup();

		startTestCaseGroup("Test with hero-camp units on field");
		// The hero layout has two plain units and two mascots, all in the Hero camp. Thresholds 1
		// and 3 sit one below those counts whenever the counted camp is Hero or all camps.
		yield return StartCoroutine(testForHeroUnits(null, "false", "1"));
		yield return StartCoroutine(testForHeroUnits(null, "true", "3"));
		yield return StartCoroutine(testForHeroUnits("Hero", "false", "1"));
		yield return StartCoroutine(testForHeroUnits("Hero", "true", "3"));
		// With "Dungeon" as the camp, the hero layout has no unit to count, so these two cases
		// expect the condition to fail and total HP to stay unchanged.
		yield return StartCoroutine(testForHeroUnits("Dungeon", "false", "1"));
		yield return StartCoroutine(testForHeroUnits("Dungeon", "true", "3"));
		endTestCaseGroup();

		startTestCaseGroup("Test with dungeon-camp units on field");
		// The dungeon layout mirrors the hero layout but passes ">=", so 1 and 3 are met by two
		// plain units and four units in all. The "Hero" cases below find no unit and expect no
		// skill use.
		yield return StartCoroutine(testForDungeonUnits(null, "false", "1"));
		yield return StartCoroutine(testForDungeonUnits(null, "true", "3"));
		yield return StartCoroutine(testForDungeonUnits("Hero", "false", "1"));
		yield return StartCoroutine(testForDungeonUnits("Hero", "true", "3"));
		yield return StartCoroutine(testForDungeonUnits("Dungeon", "false", "1"));
		yield return StartCoroutine(testForDungeonUnits("Dungeon", "true", "3"));
		endTestCaseGroup();
	}

	/// <summary>
	/// Runs one case on a mixed 2x3 layout: Hero units at (0,0) and (1,0) with a mascot at (0,2),
	/// and Dungeon units at (0,1) and (1,1) with a mascot at (1,2). camp, includeMascot and
	/// chessNumber go into the condition as strings, and the same strings drive the check
	/// afterwards. chessNumber must therefore parse with int.Parse, and includeMascot must be
	/// exactly "true" to select filter level All.
	/// </summary>
	IEnumerator testForAllCampUnits (string camp, string includeMascot, string chessNumber)
	{
		Vector3[] points = {new Vector3(0, 0), new Vector3(1, 0), new Vector3(0, 1), new Vector3(1, 1), new Vector3(0, 2), new Vector3(1, 2)};
		string optr = ">";
		// power is used three times: as each plain unit's power, as the fireball's "power" param,
		// and as the exact HP drop the checks expect.
		float power = 2f;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// Plain units get hp and maxHp 4 from defaultData, serialized with toJson into the
		// customize field that overrides the start data.
		startData[0].customize = defaultData("0", power, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData("0", power, 4, 4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData("0", power, 4, 4).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultData("0", power, 4, 4).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
		// Mascot units come from mascotChessmanData, with 99 HP, power 5 and a "Mascot" condition.
		startData[4].customize = mascotChessmanData().toJson();
		startData[5] = new DungeonChessmanStartData("0", points[5], DCPlayer.Camp.Dungeon);
		startData[5].customize = mascotChessmanData().toJson();

		// resetBattlefield places the units the HP loops read. getChessman's result is
		// dereferenced without a check, so every entry in points needs a unit.
		resetBattlefield(startData);
		// Hero Leader
		List<ChessmanData> heroLeader = new List<ChessmanData>();
		heroLeader.Add(fireBallLeaderData(power));
		// The leader list goes in the second argument with null in the first. The leader is built
		// with the same power value the checks later expect as the HP drop.
		resetDungeonHand(null, heroLeader);

		// A single behavior entry uses the AND method over one condition, so UnitCount is the only
		// condition attached to skill 0.
		DungeonBehaviorData[] behaviorData = new DungeonBehaviorData[1];
		behaviorData[0] = new DungeonBehaviorData();
		behaviorData[0].skillIndex = 0;
		behaviorData[0].rate = 1f;
		behaviorData[0].conditionMethod = DungeonBehaviorData.ConditionMethod.AND;
		behaviorData[0].conditions = new ConditionData[1];
		behaviorData[0].conditions[0] = new ConditionData();
		behaviorData[0].conditions[0].name = "UnitCount";
		// All param values are strings, including the operator and count. A null camp is stored as
		// a null value under the "camp" key rather than leaving the key out.
		behaviorData[0].conditions[0].param = new Dictionary<string, string>();
		behaviorData[0].conditions[0].param["camp"] = camp;
		behaviorData[0].conditions[0].param["includeMascot"] = includeMascot;
		behaviorData[0].conditions[0].param["operator"] = optr;
		behaviorData[0].conditions[0].param["value"] = chessNumber;
		behaviorData[0].targetingStrategy = new ConditionData();
		behaviorData[0].targetingStrategy.name = "Random";
		behaviorData[0].orderStrategy = new ConditionData();
		behaviorData[0].orderStrategy.name = "SkillOrderBefore";

		resetDungeonHeroBehavior(behaviorData);

		// Worked numbers: four plain units at 4 HP and two mascots at 99 HP give 214 before the
		// battle starts. A fired skill must leave 212, since the check expects a drop of exactly
		// power = 2.
		float totalOldHp = 0;
		for (int i = 0; i < points.Length; i++) {
			totalOldHp += gm.bf.unitController.getChessman(points[i]).hp;
		}

		yield return pass("battleStart"); // Enemy skill1
		// The second sum is taken right after pass returns, over the same points, so both totals
		// cover the same squares.
		float totalNewHp = 0;
		for (int i = 0; i < points.Length; i++) {
			totalNewHp += gm.bf.unitController.getChessman(points[i]).hp;
		}

		// The branches rebuild the count the condition should have seen. camp picks the per-camp
		// or all-camp getChessmanList overload, and includeMascot "true" picks filter level All
		// while any other value picks ImmuneLeaderSkill. The first check compares that count with
		// chessNumber using '>', and the second checks the HP drop. In this helper every branch
		// expects the skill to fire.
		List<Chessman> validList = new List<Chessman>();
		if (camp == "Hero") {
			if (includeMascot == "true") {
				validList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			} else {
				validList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			}
		} else if (camp == "Dungeon") {
			if (includeMascot == "true") {
				validList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			} else {
				validList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			}
		} else {
			if (includeMascot == "true") {
				validList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			} else {
				validList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			}
		}

		yield return waitForState("heroIdle");
	}

	/// <summary>
	/// Runs one case on a 2x2 layout with all four units in the Hero camp: plain units at (0,0) and
	/// (1,0), mascots at (0,1) and (1,1). Setup otherwise matches testForAllCampUnits, and only the
	/// "Dungeon" branch expects the condition to fail.
	/// </summary>
	IEnumerator testForHeroUnits (string camp, string includeMascot, string chessNumber)
	{
		Vector3[] points = {new Vector3(0, 0), new Vector3(1, 0), new Vector3(0, 1), new Vector3(1, 1)};
		string optr = ">";
		float power = 2f;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData("0", power, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData("0", power, 4, 4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = mascotChessmanData().toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = mascotChessmanData().toJson();

		resetBattlefield(startData);
		// Hero Leader
		List<ChessmanData> heroLeader = new List<ChessmanData>();
		heroLeader.Add(fireBallLeaderData(power));
		resetDungeonHand(null, heroLeader);

		DungeonBehaviorData[] behaviorData = new DungeonBehaviorData[1];
		behaviorData[0] = new DungeonBehaviorData();
		behaviorData[0].skillIndex = 0;
		behaviorData[0].rate = 1f;
		behaviorData[0].conditionMethod = DungeonBehaviorData.ConditionMethod.AND;
		behaviorData[0].conditions = new ConditionData[1];
		behaviorData[0].conditions[0] = new ConditionData();
		behaviorData[0].conditions[0].name = "UnitCount";
		behaviorData[0].conditions[0].param = new Dictionary<string, string>();
		behaviorData[0].conditions[0].param["camp"] = camp;
		behaviorData[0].conditions[0].param["includeMascot"] = includeMascot;
		behaviorData[0].conditions[0].param["operator"] = optr;
		behaviorData[0].conditions[0].param["value"] = chessNumber;
		behaviorData[0].targetingStrategy = new ConditionData();
		behaviorData[0].targetingStrategy.name = "Random";
		behaviorData[0].orderStrategy = new ConditionData();
		behaviorData[0].orderStrategy.name = "SkillOrderBefore";

		resetDungeonHeroBehavior(behaviorData);

		// Here the total before the battle is 4 + 4 + 99 + 99 = 206, so a fired skill must leave
		// 204 and a held-back one 206.
		float totalOldHp = 0;
		for (int i = 0; i < points.Length; i++) {
			totalOldHp += gm.bf.unitController.getChessman(points[i]).hp;
		}

		yield return pass("battleStart"); // Enemy skill1
		float totalNewHp = 0;
		for (int i = 0; i < points.Length; i++) {
			totalNewHp += gm.bf.unitController.getChessman(points[i]).hp;
		}

		List<Chessman> validList = new List<Chessman>();
		// Hero and all-camp branches expect the count to exceed chessNumber and the total to drop
		// by power. The Dungeon branches expect no count above the threshold and an unchanged
		// total, since this layout has no Dungeon-camp unit.
		if (camp == "Hero") {
			if (includeMascot == "true") {
				validList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			} else {
				validList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			}
		} else if (camp == "Dungeon") {
			if (includeMascot == "true") {
				validList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All);
				test(validList.Count > int.Parse(chessNumber), false, "Dungeon hero doesn't match the condition");
				test(totalNewHp, totalOldHp, "Dungeon hero should not use skill");
			} else {
				validList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				test(validList.Count > int.Parse(chessNumber), false, "Dungeon hero doesn't match the condition");
				test(totalNewHp, totalOldHp, "Dungeon hero should not use skill");
			}
		} else {
			if (includeMascot == "true") {
				validList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			} else {
				validList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			}
		}

		yield return waitForState("heroIdle");
	}

	/// <summary>
	/// Mirror of testForHeroUnits with every unit in the Dungeon camp and "&gt;=" passed as the
	/// condition's operator. The checks below still compare with '&gt;'. With two plain units and
	/// four in all, thresholds 1 and 3 satisfy both operators, so the two comparisons agree for
	/// these inputs.
	/// </summary>
	IEnumerator testForDungeonUnits (string camp, string includeMascot, string chessNumber)
	{
		Vector3[] points = {new Vector3(0, 0), new Vector3(1, 0), new Vector3(0, 1), new Vector3(1, 1)};
		string optr = ">=";
		float power = 2f;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData("0", power, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData("0", power, 4, 4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = mascotChessmanData().toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = mascotChessmanData().toJson();

		resetBattlefield(startData);
		// Hero Leader
		List<ChessmanData> heroLeader = new List<ChessmanData>();
		heroLeader.Add(fireBallLeaderData(power));
		resetDungeonHand(null, heroLeader);

		DungeonBehaviorData[] behaviorData = new DungeonBehaviorData[1];
		behaviorData[0] = new DungeonBehaviorData();
		behaviorData[0].skillIndex = 0;
		behaviorData[0].rate = 1f;
		behaviorData[0].conditionMethod = DungeonBehaviorData.ConditionMethod.AND;
		behaviorData[0].conditions = new ConditionData[1];
		behaviorData[0].conditions[0] = new ConditionData();
		behaviorData[0].conditions[0].name = "UnitCount";
		behaviorData[0].conditions[0].param = new Dictionary<string, string>();
		behaviorData[0].conditions[0].param["camp"] = camp;
		behaviorData[0].conditions[0].param["includeMascot"] = includeMascot;
		behaviorData[0].conditions[0].param["operator"] = optr;
		behaviorData[0].conditions[0].param["value"] = chessNumber;
		behaviorData[0].targetingStrategy = new ConditionData();
		behaviorData[0].targetingStrategy.name = "Random";
		behaviorData[0].orderStrategy = new ConditionData();
		behaviorData[0].orderStrategy.name = "SkillOrderBefore";

		resetDungeonHeroBehavior(behaviorData);

		float totalOldHp = 0;
		for (int i = 0; i < points.Length; i++) {
			totalOldHp += gm.bf.unitController.getChessman(points[i]).hp;
		}

		yield return pass("battleStart"); // Enemy skill1
		float totalNewHp = 0;
		for (int i = 0; i < points.Length; i++) {
			totalNewHp += gm.bf.unitController.getChessman(points[i]).hp;
		}

		List<Chessman> validList = new List<Chessman>();
		// The Hero branches expect failure because this layout has no Hero-camp unit. The Dungeon
		// and all-camp branches expect the skill to fire.
		if (camp == "Hero") {
			if (includeMascot == "true") {
				validList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All);
				test(validList.Count > int.Parse(chessNumber), false, "Dungeon hero doesn't match the condition");
				test(totalNewHp, totalOldHp, "Dungeon hero should not use skill");
			} else {
				validList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				test(validList.Count > int.Parse(chessNumber), false, "Dungeon hero doesn't match the condition");
				test(totalNewHp, totalOldHp, "Dungeon hero should not use skill");
			}
		} else if (camp == "Dungeon") {
			if (includeMascot == "true") {
				validList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			} else {
				validList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			}
		} else {
			if (includeMascot == "true") {
				validList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			} else {
				validList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				test(validList.Count > int.Parse(chessNumber), true, "Dungeon hero match the condition");
				test(totalNewHp, totalOldHp - power, "Dungeon hero should use skill");
			}
		}

		yield return waitForState("heroIdle");
	}

	// Helper methods for generating data
	private ChessmanData defaultData (string id, float power, float hp, float maxHp)
	{
		// power is written to both power and originalPower, so they start equal. The id argument
		// is stored as given; every call here passes "0".
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = id;
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = power;
		chessmanData.hp = hp;
		chessmanData.maxHp = maxHp;
		return chessmanData;
	}

	private ChessmanData mascotChessmanData ()
	{    
		// Fixed stats: power 5, hp = maxHp = 99, plus a single "Mascot" condition with no params.
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 5;
		chessmanData.hp = chessmanData.maxHp = 99;
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "Mascot";
		return chessmanData;
	}

	private ChessmanData fireBallLeaderData (float power)
	{    
		// Builds a leader whose single ChessmanAction component runs "ActionOnPoint" with the
		// "ImpFireball" action and 99 SP. The nested "param" is a JSON string built by
		// concatenation, so 2f becomes {"actionSP": "1", "power": "2"}.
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
		chessmanData.components[0].param["name"] = "ImpFireball";
		chessmanData.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"" + power + "\"}";

		return chessmanData;
	}
}

/// <summary>
/// Coroutine tests for HP and power bonuses. The first three cases add and remove "ExtraHp" and
/// "ExtraPower" conditions directly through a chessman's cm and check how hp, maxHp and power
/// follow. The last two cast the "ImpBless" leader action, whose param carries the same
/// additionMaxHp and additionPower keys, from the hero or dungeon hand.
/// </summary>
public class TestBless: GamePlayTestScript
{
	public override IEnumerator startTest ()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test max hp");
		yield return StartCoroutine(testChangeMaxHp1());	
		yield return StartCoroutine(testChangeMaxHp2());	
		yield return StartCoroutine(testChangeMaxHp3());	
		endTestCaseGroup();

		startTestCaseGroup("Test leader skill");
		yield return StartCoroutine(testLeaderSkill());	
		endTestCaseGroup();

		startTestCaseGroup("Test with different camp");
		yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Hero));	
		yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Dungeon));	
		endTestCaseGroup();
	}

	/// <summary>
	/// Case 1 starts at full health: power 1, hp = maxHp = 4, amount 2. Adding both conditions
	/// should give hp 6, maxHp 6 and power 3, and removing them should restore 4, 4 and 1.
	/// </summary>
	IEnumerator testChangeMaxHp1()
	{
		float amount = 2;
		float hp = 4;
		Vector3[] points = {new Vector3(2, 2)};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(1, hp, hp).toJson();
		resetBattlefield(startData);

		yield return pass("heroIdle");
		yield return new WaitForSeconds(1);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		float oldMaxHp = c0.maxHp;
		float oldHp = c0.hp;
		// addCondition returns the Condition instance. Keeping both lets removeCondition take off
		// exactly these two later.
		Condition extraHp = c0.cm.addCondition(extraHpData(amount));
		Condition extraPower = c0.cm.addCondition(extraPowerData(amount));

		// These checks run right after addCondition with no yield, so they expect the bonus to
		// apply at once. Power is compared with originalPower, so ExtraPower is expected to leave
		// originalPower unchanged.
		test(c0.hp, oldHp + amount, "Chessman0's hp should be increased");
		test(c0.maxHp, oldMaxHp + amount, "Chessman0's max hp should be increased");
		test(c0.power, c0.originalPower + amount, "Chessman0's power should be increased");
		yield return new WaitForSeconds(1);

		c0.cm.removeCondition(extraHp);
		c0.cm.removeCondition(extraPower);
		// hp 6 is above the restored maxHp 4 and is expected back at 4, which also equals oldHp
		// here.
		test(c0.hp, oldHp, "Chessman0's hp should be reverted");
		test(c0.maxHp, oldMaxHp, "Chessman0's max hp should be reverted");
		test(c0.power, c0.originalPower, "Chessman0's power should be reverted");

		yield return new WaitForSeconds(1);
	}

	/// <summary>
	/// Case 2 starts wounded: hp 1, maxHp 4, amount 2. Adding gives hp 3 and maxHp 6. After removal
	/// maxHp drops back to 4, but hp 3 is expected to stay because it does not exceed the new max.
	/// </summary>
	IEnumerator testChangeMaxHp2()
	{
		float amount = 2;
		float maxHp = 4;
		float hp = 1;
		Vector3[] points = {new Vector3(2, 2)};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(1, hp, maxHp).toJson();
		resetBattlefield(startData);

		yield return pass("heroIdle");
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		float oldMaxHp = c0.maxHp;
		float oldHp = c0.hp;
		Condition extraHp = c0.cm.addCondition(extraHpData(amount));
		Condition extraPower = c0.cm.addCondition(extraPowerData(amount));
		
		yield return new WaitForSeconds(1);
		test(c0.hp, oldHp + amount, "Chessman0's hp should be increased");
		test(c0.maxHp, oldMaxHp + amount, "Chessman0's max hp should be increased");

		c0.cm.removeCondition(extraHp);
		c0.cm.removeCondition(extraPower);
		test(c0.hp, oldHp + amount, "Keep hp if it isn't larger than max hp");
		yield return new WaitForSeconds(1);
	}

	/// <summary>
	/// Case 3: hp 1, maxHp 4, amount 10. If hp rises with the bonus as in case 2, it reaches 11
	/// against maxHp 14, and after removal 11 exceeds the restored max of 4. The check only
	/// requires hp to equal maxHp; it does not check the value 4 itself.
	/// </summary>
	IEnumerator testChangeMaxHp3()
	{
		float amount = 10;
		float maxHp = 4;
		float hp = 1;
		Vector3[] points = {new Vector3(2, 2)};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(1, hp, maxHp).toJson();
		resetBattlefield(startData);

		yield return pass("heroIdle");
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Condition extraHp = c0.cm.addCondition(extraHpData(amount));
		Condition extraPower = c0.cm.addCondition(extraPowerData(amount));
		
		yield return new WaitForSeconds(1);
		c0.cm.removeCondition(extraHp);
		c0.cm.removeCondition(extraPower);
		test(c0.hp, c0.maxHp, "Clamp hp if it is larger than max hp");
		yield return new WaitForSeconds(1);
	}

	/// <summary>
	/// The unit has power, hp and maxHp all 1, and the hero leader casts ImpBless with amount 5 at
	/// its point. The expected result is hp 6 and power 6, which is originalPower 1 plus 5.
	/// </summary>
	IEnumerator testLeaderSkill ()
	{
		float amount = 5;
		Vector3[] points = {new Vector3(2, 2)};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(1, 1, 1).toJson();
		resetBattlefield(startData);

		List<ChessmanData> leader = new List<ChessmanData>();
		leader.Add(leaderData(amount));
		// The cast gives the null argument the List<ChessmanData> type for overload resolution.
		resetHeroHand((List<ChessmanData>)null, leader);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		float oldHp = c0.hp;
		yield return useLeaderSkillOn(0, points[0], 0);

		test(c0.hp, oldHp + amount, "ImpBless should work");
		test(c0.power, c0.originalPower + amount, "ImpBless should work");
	}

	/// <summary>
	/// Both branches place one unit carrying "ImmuneLeaderSkill" (power 2, hp = maxHp = 4) on the
	/// camp opposite the casting leader. ImpBless from the hero hand is expected to leave that unit
	/// unchanged. The same skill from the dungeon hand is expected to add 2 to both hp and power.
	/// </summary>
	IEnumerator testWithDifferentCamp (DCPlayer.Camp camp)
	{
		float amount = 2;
		Vector3[] points = {new Vector3(2, 2)};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		
		if (camp == DCPlayer.Camp.Hero) {
			startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
			startData[0].customize = immuneSkillChessmanData().toJson();
			resetBattlefield(startData);

			resetDungeonHand(null, null);

			List<ChessmanData> leader = new List<ChessmanData>();
			leader.Add(leaderData(amount));
			resetHeroHand((List<ChessmanData>)null, leader);

			Chessman c0 = gm.bf.unitController.getChessman(points[0]);
			float oldHp = c0.hp;
			float oldPower = c0.power;
			yield return useLeaderSkillOn(0, points[0], 0);

			test(c0.hp, oldHp, "Chessman's HP should not be increased");
			test(c0.power, oldPower, "Chessman's power should not be increased");
		} else {
			startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
			startData[0].customize = immuneSkillChessmanData().toJson();
			resetBattlefield(startData);
			
			// Both casts type the null arguments as List<ChessmanData> for overload resolution,
			// matching the hero-hand calls above.
			resetHeroHand((List<ChessmanData>)null, (List<ChessmanData>)null);
			
			List<ChessmanData> leader = new List<ChessmanData>();
			leader.Add(leaderData(amount));
			resetDungeonHand(null, leader);
			
			Chessman c0 = gm.bf.unitController.getChessman(points[0]);
			float oldHp = c0.hp;
			float oldPower = c0.power;
			yield return useDungeonSkillOn(0, points[0], 0);
			
			test(c0.hp, oldHp + amount, "Chessman's HP should be increased");
			test(c0.power, oldPower + amount, "Chessman's power should be increased");
		}

		// Both branches end by passing "heroIdle", so the next case starts from the same state.
		yield return pass("heroIdle");
	}

	// Helpers
	private ChessmanData defaultData (float power, float hp, float maxHp)
	{
		// Same fields as the other test class's defaultData, but the id is fixed at "0" and power
		// comes first.
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = power;
		chessmanData.hp = hp;
		chessmanData.maxHp = maxHp;
		return chessmanData;
	}

	/// <summary>
	/// Builds a leader whose single ActionOnPoint component runs "ImpBless" with 99 SP.
	/// amount.ToString() fills both additionMaxHp and additionPower, so 5 gives {"actionSP": "1",
	/// "additionMaxHp": "5", "additionPower": "5"}.
	/// </summary>
	private ChessmanData leaderData (float amount)
	{
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.type = Chessman.ChessmanType.Leader;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "head hero mage";
		
		chessmanData.type = Chessman.ChessmanType.Leader;
		chessmanData.sp = chessmanData.maxSp = 99;
		
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "ActionOnPoint";
		chessmanData.components[0].param = new Dictionary<string, string>();
		chessmanData.components[0].param["name"] = "ImpBless";
		chessmanData.components[0].param["param"] = "{\"actionSP\": \"1\", \"additionMaxHp\": \"" + amount.ToString() + "\", \"additionPower\": \"" + amount.ToString() + "\"}";
		return chessmanData;
	}

	private ChessmanData immuneSkillChessmanData ()
	{
		// Fixed stats: power 2, hp = maxHp = 4, and a single "ImmuneLeaderSkill" condition that
		// testWithDifferentCamp relies on in both branches.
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
	/// The only param is additionMaxHp, as text. The tests above expect it to raise maxHp and hp by
	/// the same amount and to clamp hp when it is removed.
	/// </summary>
	private ConditionData extraHpData (float hp)
	{
		ConditionData cd = new ConditionData();
		cd.name = "ExtraHp";
		cd.param = new Dictionary<string, string>();
		cd.param["additionMaxHp"] = hp.ToString();
		return cd;
	}

	/// <summary>
	/// The only param is additionPower, as text. The tests expect power to rise by it over
	/// originalPower and return to originalPower on removal.
	/// </summary>
	private ConditionData extraPowerData (float power)
	{
		ConditionData cd = new ConditionData();
		cd.name = "ExtraPower";
		cd.param = new Dictionary<string, string>();
		cd.param["additionPower"] = power.ToString();
		return cd;
	}
}
