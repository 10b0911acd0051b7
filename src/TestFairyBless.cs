/*
 * Runs gameplay test coroutines for a leader card whose single battlefield action is
 * "ImpFairyBless", each against a freshly rebuilt board. startTest waits for "heroIdle" and then
 * runs three groups in order: hero-camp units, dungeon-camp units, and dungeon-camp units carrying
 * a "Mascot" condition. Every case follows the same order: rebuild the board from start data, put
 * one leader card in the hero hand, record each unit's hp and power, use the skill on points[0],
 * then compare the new values with test. Each case calls pass("heroIdle") before and after using
 * the skill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestFairyBless : GamePlayTestScript
{
	override public IEnumerator startTest()
	{
		// Nothing starts until the game reports "heroIdle". Each case is awaited through
		// StartCoroutine, so cases and groups run one after another and never overlap on the
		// shared battlefield.
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test with friends");
		yield return StartCoroutine(testWithFriends1());
		yield return StartCoroutine(testWithFriends2());
		yield return StartCoroutine(testWithFriends3());
		endTestCaseGroup();

		startTestCaseGroup("Test with enemies");
		yield return StartCoroutine(testWithEnemies());
		endTestCaseGroup();

		startTestCaseGroup("Test with mascots");
		yield return StartCoroutine(testWithMascots());
		endTestCaseGroup();	
	}

	private IEnumerator testWithFriends1()
	{
		// Three units sit in one column. The skill targets only points[0], so the checks on the
		// other two points show whether the effect reaches units it was not aimed at.
		Vector3[] points = new Vector3[]{new Vector3(0, 0), new Vector3(0, 1), new Vector3(0, 2)};
		float amount = 1;
		float additionPower = 1;

		// reset battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// defaultData takes power, hp and maxHp in that order. The units start at power 0 and hp
		// 1, power 1 and hp 2, and power 3 and hp 3, all with maxHp 4. With an amount of 1 they
		// reach 2, 3 and 4, so none passes the cap and the uncapped old + amount expectation
		// holds.
		startData[0].customize = defaultData(0, 1, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(1, 2, 4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(3, 3, 4).toJson();
		resetBattlefield(startData);

		// hero hand
		List<ChessmanData> newHeroHandCards = new List<ChessmanData>();
		newHeroHandCards.Add(fairyBlessLeaderData(amount, additionPower));
		resetHeroHand(null, newHeroHandCards);

		// store old data
		Chessman chessman1 = gm.bf.unitController.getChessman(points[0]);
		float oldHp1 = chessman1.hp;
		float oldPower1 = chessman1.power;

		Chessman chessman2 = gm.bf.unitController.getChessman(points[1]);
		float oldHp2 = chessman2.hp;
		float oldPower2 = chessman2.power;

		Chessman chessman3 = gm.bf.unitController.getChessman(points[2]);
		float oldHp3 = chessman3.hp;
		float oldPower3 = chessman3.power;

		// use leader skill
		yield return pass("heroIdle");
		// The skill is aimed only at points[0]; the other arguments stay the same in every case.
		yield return useLeaderSkillOn(0, points[0], 0);

		// Worked example for unit 1: hp goes from 1 to 1 + 1 = 2 and power from 0 to 0 + 1 = 1.
		// The same addition is expected for the other two units.
		test(chessman1.hp, oldHp1 + amount, "Chessman 1 should be added HP");
		test(chessman1.power, oldPower1 + additionPower, "Chessman 1 should be added power");

		test(chessman2.hp, oldHp2 + amount, "Chessman 2 should be added HP");
		test(chessman2.power, oldPower2 + additionPower, "Chessman 2 should be added power");

		test(chessman3.hp, oldHp3 + amount, "Chessman 3 should be added HP");
		test(chessman3.power, oldPower3 + additionPower, "Chessman 3 should be added power");
		yield return pass("heroIdle");
	}

	private IEnumerator testWithFriends2()
	{
		Vector3[] points = new Vector3[]{new Vector3(0, 0)};
		// An amount of 5 on a unit with hp 1 and maxHp 4 would give 6 without a cap, so the check
		// expects hp to stop at maxHp, which is 4.
		float amount = 5;
		float additionPower = 1;

		// reset battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 1, 4).toJson();
		resetBattlefield(startData);

		// hero hand
		List<ChessmanData> newHeroHandCards = new List<ChessmanData>();
		newHeroHandCards.Add(fairyBlessLeaderData(amount, additionPower));
		resetHeroHand(null, newHeroHandCards);

		// store old data
		Chessman chessman = gm.bf.unitController.getChessman(points[0]);
		float oldPower = chessman.power;

		// use leader skill
		yield return pass("heroIdle");
		yield return useLeaderSkillOn(0, points[0], 0);

		// maxHp is read after the skill, so the check passes only if hp equals the unit's current
		// cap.
		test(chessman.hp, chessman.maxHp, "Chessman should be added HP and HP is equal to max HP");
		test(chessman.power, oldPower + additionPower, "Chessman should be added power");

		yield return pass("heroIdle");
	}

	private IEnumerator testWithFriends3()
	{
		Vector3[] points = new Vector3[]{new Vector3(0, 0)};
		float amount = 1;
		float additionPower = 1;

		// reset battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// The unit starts at full health (hp 4 of 4), so healing by 1 must leave hp at 4 while
		// power still rises by 1. This shows the power boost applies even when the heal has no
		// room.
		startData[0].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);

		// hero hand
		List<ChessmanData> newHeroHandCards = new List<ChessmanData>();
		newHeroHandCards.Add(fairyBlessLeaderData(amount, additionPower));
		resetHeroHand(null, newHeroHandCards);

		// store old data
		Chessman chessman = gm.bf.unitController.getChessman(points[0]);
		float oldPower = chessman.power;

		// use leader skill
		yield return pass("heroIdle");
		yield return useLeaderSkillOn(0, points[0], 0);

		test(chessman.hp, chessman.maxHp, "Chessman's HP shouldn't be larger than max HP");
		test(chessman.power, oldPower + additionPower, "Chessman should be added power");

		yield return pass("heroIdle");
	}

	private IEnumerator testWithEnemies()
	{
		Vector3[] points = new Vector3[]{new Vector3(0, 0), new Vector3(0, 1), new Vector3(0, 2)};
		float amount = 1;
		float additionPower = 1;

		// reset battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
		// The layout and stats match testWithFriends1, but the units belong to the Dungeon camp.
		// The hero's skill is expected to change neither their hp nor their power.
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(0, 1, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(1, 2, 4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(3, 3, 4).toJson();
		resetBattlefield(startData);

		// hero hand
		List<ChessmanData> newHeroHandCards = new List<ChessmanData>();
		newHeroHandCards.Add(fairyBlessLeaderData(amount, additionPower));
		resetHeroHand(null, newHeroHandCards);

		// store old data
		Chessman chessman1 = gm.bf.unitController.getChessman(points[0]);
		float oldHp1 = chessman1.hp;
		float oldPower1 = chessman1.power;

		Chessman chessman2 = gm.bf.unitController.getChessman(points[1]);
		float oldHp2 = chessman2.hp;
		float oldPower2 = chessman2.power;

		Chessman chessman3 = gm.bf.unitController.getChessman(points[2]);
		float oldHp3 = chessman3.hp;
		float oldPower3 = chessman3.power;

		// use leader skill
		yield return pass("heroIdle");
		yield return useLeaderSkillOn(0, points[0], 0);

		// Every value must equal its recorded value exactly; any heal or boost on an enemy fails
		// the case.
		test(chessman1.hp, oldHp1, "Chessman 1 shouldn't be added HP");
		test(chessman1.power, oldPower1, "Chessman 1 shouldn't be added power");

		test(chessman2.hp, oldHp2, "Chessman 2 shouldn't be added HP");
		test(chessman2.power, oldPower2, "Chessman 2 shouldn't be added power");

		test(chessman3.hp, oldHp3, "Chessman 3 shouldn't be added HP");
		test(chessman3.power, oldPower3, "Chessman 3 shouldn't be added power");
		yield return pass("heroIdle");
	}	

	private IEnumerator testWithMascots()
	{
		Vector3[] points = new Vector3[]{new Vector3(0, 0), new Vector3(0, 1), new Vector3(0, 2)};
		float amount = 1;
		float additionPower = 1;

		// reset battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// Each mascot unit has power 0, hp 10 and maxHp 99, leaving plenty of room below the cap.
		// An unchanged hp therefore cannot come from clamping; it must come from the skill
		// skipping the unit.
		startData[0].customize = mascotChessmanData(0, 10, 99).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = mascotChessmanData(0, 10, 99).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = mascotChessmanData(0, 10, 99).toJson();
		resetBattlefield(startData);

		// hero hand
		List<ChessmanData> newHeroHandCards = new List<ChessmanData>();
		newHeroHandCards.Add(fairyBlessLeaderData(amount, additionPower));
		resetHeroHand(null, newHeroHandCards);

		// store old data
		Chessman chessman1 = gm.bf.unitController.getChessman(points[0]);
		float oldHp1 = chessman1.hp;
		float oldPower1 = chessman1.power;

		Chessman chessman2 = gm.bf.unitController.getChessman(points[1]);
		float oldHp2 = chessman2.hp;
		float oldPower2 = chessman2.power;

		Chessman chessman3 = gm.bf.unitController.getChessman(points[2]);
		float oldHp3 = chessman3.hp;
		float oldPower3 = chessman3.power;

		// use leader skill
		yield return pass("heroIdle");
		yield return useLeaderSkillOn(0, points[0], 0);

		test(chessman1.hp, oldHp1, "Chessman 1 shouldn't be added HP");
		test(chessman1.power, oldPower1, "Chessman 1 shouldn't be added power");

		test(chessman2.hp, oldHp2, "Chessman 2 shouldn't be added HP");
		test(chessman2.power, oldPower2, "Chessman 2 shouldn't be added power");

		test(chessman3.hp, oldHp3, "Chessman 3 shouldn't be added HP");
		test(chessman3.power, oldPower3, "Chessman 3 shouldn't be added power");
		yield return pass("heroIdle");
	}

	/// <summary>
	/// power and originalPower are given the same value. Callers serialize the result with toJson
	/// into the customize field of the start data.
	/// </summary>
	private ChessmanData defaultData(float power, float hp, float maxHp)
	{
		ChessmanData cmd = new ChessmanData();
		cmd.id = "0";
		cmd.type = Chessman.ChessmanType.Unit;
		cmd.atlas = "chessman atlas 0";
		cmd.sprite  = "chessman 0";
		cmd.power = cmd.originalPower = power;
		cmd.hp = hp;
		cmd.maxHp = maxHp;


		return cmd;
	}

	private ChessmanData mascotChessmanData(float power, float hp, float maxHp)
	{
		ChessmanData cmd = new ChessmanData();
		cmd.id = "0";
		cmd.type = Chessman.ChessmanType.Unit;
		cmd.atlas = "chessman atlas 0";
		cmd.sprite  = "chessman 0";
		cmd.power = cmd.originalPower = power;
		cmd.hp = hp;
		cmd.maxHp = maxHp;
		cmd.conditions = new ConditionData[1];
		cmd.conditions[0] = new ConditionData();
		// The condition carries only a name; no other condition fields are set.
		cmd.conditions[0].name = "Mascot";

		return cmd;
	}

	/// <summary>
	/// Builds a leader card with sp and maxSp at 99 and one ChessmanAction component named
	/// "ActionOnBattlefield". The component's param dictionary holds the action name and a JSON
	/// parameter string.
	/// </summary>
	private ChessmanData fairyBlessLeaderData(float amount, float additionPower)
	{
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.sp = data.maxSp = 99;

		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnBattlefield";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpFairyBless";
		// Every JSON value is written as a string. float.ToString formats the whole numbers used
		// here without decimals, so an amount of 5 becomes "5".
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"amount\": \"" + amount.ToString() + "\", \"additionPower\": \"" + additionPower.ToString() + "\"}";

		return data;
	}
}
