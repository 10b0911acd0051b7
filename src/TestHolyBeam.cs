/*
 * Tests a point-targeted leader card whose action is "ImpHolyBeam". The cases cover healing a hero
 * unit, healing a dungeon unit, a unit with 1 hp whose "Backfire" component reacts to leader
 * skills, and the "ImmuneLeaderSkill" condition with each camp as caster. Each case rebuilds the
 * board and hands, uses the skill on (2, 2) and checks hp afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestHolyBeam : GamePlayTestScript 
{
	override public IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test heal ally");
		yield return StartCoroutine(testHealAlly());
		endTestCaseGroup();

		startTestCaseGroup("Test heal enemy");
		yield return StartCoroutine(testHealEnemy());
		endTestCaseGroup();

		startTestCaseGroup("Test heal 0 hp");
		yield return StartCoroutine(testHealZeroHp());
		endTestCaseGroup();

		startTestCaseGroup("Test with different camp");
		yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Hero));
		yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Dungeon));
		endTestCaseGroup();	
	}

	private IEnumerator testHealAlly()
	{
		// A power of 10 on a unit with hp 3 of 4 would overshoot, so the check expects hp to be
		// capped at maxHp, which is 4.
		float power = 10;
		Vector3[] points = new Vector3[]{new Vector3(2, 2)};

		// reset battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(3, 4).toJson();
		resetBattlefield(startData);

		// hero hand
		List<ChessmanData> newHeroHandCards = new List<ChessmanData>();
		newHeroHandCards.Add(leaderData(power));
		resetHeroHand(null, newHeroHandCards);

		// store old data
		Chessman chessman0 = gm.bf.unitController.getChessman(points[0]);

		// use leader skill
		yield return useLeaderSkillOn(0, points[0], 0);
		test(chessman0.hp, chessman0.maxHp, "Holy beam should be able heal ally");
	}

	private IEnumerator testHealEnemy()
	{
		float power = 10;
		Vector3[] points = new Vector3[]{new Vector3(2, 2)};

		// reset battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		// The same unit sits in the Dungeon camp, and the hero's beam is still expected to heal it
		// to full.
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(3, 4).toJson();
		resetBattlefield(startData);

		// hero hand
		List<ChessmanData> newHeroHandCards = new List<ChessmanData>();
		newHeroHandCards.Add(leaderData(power));
		resetHeroHand(null, newHeroHandCards);

		// store old data
		Chessman chessman0 = gm.bf.unitController.getChessman(points[0]);

		// use leader skill
		yield return useLeaderSkillOn(0, points[0], 0);
		test(chessman0.hp, chessman0.maxHp, "Holy beam should be able to heal enemies");
	}

	private IEnumerator testHealZeroHp()
	{
		Vector3[] points = new Vector3[]{new Vector3(2, 2)};

		// reset battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// backfireData gives the unit hp 1 of 1 and a Backfire component that fires on leader
		// skills with damage "99". After a beam of power 1, the unit is expected to end at hp 0
		// and to be gone from the board.
		startData[0].customize = backfireData().toJson();
		resetBattlefield(startData);

		// hero hand
		List<ChessmanData> newHeroHandCards = new List<ChessmanData>();
		newHeroHandCards.Add(leaderData(1));
		resetHeroHand(null, newHeroHandCards);

		// store old data
		Chessman chessman0 = gm.bf.unitController.getChessman(points[0]);

		// use leader skill
		yield return useLeaderSkillOn(0, points[0], 0);
		// The test reads hp 0 from the reference taken before the skill, so the reaction damage
		// outweighs the 1-point heal.
		test(chessman0.hp, 0f, "Should not heal a unit who has zero hp");
		// getChessmanList with CapabilityFilterLevel.All must return an empty list, which shows
		// the zero-hp unit was removed.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "C0 should be dead");
	}

	private IEnumerator testWithDifferentCamp(DCPlayer.Camp camp)
	{
		Vector3[] points = new Vector3[]{new Vector3(2, 2)};
		// The immune unit starts at hp 2 of 4. The hero branch expects hp to stay at 2, and the
		// dungeon branch expects 2 + 1 = 3, below the cap.
		float amount = 1;

		if (camp == DCPlayer.Camp.Hero)
		{
			// reset battlefield
			DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
			startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
			startData[0].customize = immuneSkillChessmanData().toJson();
			resetBattlefield(startData);

			// dungeon hand
			resetDungeonHand(null, null);

			// hero hand
			List<ChessmanData> newHeroHandCards = new List<ChessmanData>();
			newHeroHandCards.Add(leaderData(amount));
			resetHeroHand(null, newHeroHandCards);

			// store old data
			Chessman chessman = gm.bf.unitController.getChessman(points[0]);
			float oldHp = chessman.hp;

			// use leader skill
			yield return useLeaderSkillOn(0, points[0], 0);
			test(chessman.hp, oldHp, "Chessman's HP should not be reverted");
		}
		else
		{
			// reset battlefield
			DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
			startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
			startData[0].customize = immuneSkillChessmanData().toJson();
			resetBattlefield(startData);

			// hero hand
			resetHeroHand(null, null);

			// dungeon hand
			List<ChessmanData> newDungeonHandCards = new List<ChessmanData>();
			newDungeonHandCards.Add(leaderData(amount));
			resetDungeonHand(null, newDungeonHandCards);

			// store old data
			Chessman chessman = gm.bf.unitController.getChessman(points[0]);
			float oldHp = chessman.hp;

			// use leader skill
			yield return useDungeonSkillOn(0, points[0], 0);
			// An amount of 1 leaves the immune hero unit at 3, under maxHp 4, so the uncapped sum
			// is the right expectation.
			test(chessman.hp, oldHp + amount, "Chessman's HP should be reverted");
		}

		yield return pass("heroIdle");
	}

	/// <summary>
	/// Power is fixed at 1; only hp and maxHp vary between callers.
	/// </summary>
	private ChessmanData defaultData(float hp, float maxHp)
	{
		ChessmanData cmd = new ChessmanData();
		cmd.id = "0";
		cmd.type = Chessman.ChessmanType.Unit;
		cmd.atlas = "chessman atlas 0";
		cmd.sprite  = "chessman 0";
		cmd.power = cmd.originalPower = 1;
		cmd.hp = hp;
		cmd.maxHp = maxHp;

		return cmd;
	}

	private ChessmanData backfireData()
	{
		ChessmanData cmd = new ChessmanData();
		cmd.id = "0";
		cmd.type = Chessman.ChessmanType.Unit;
		cmd.atlas = "chessman atlas 0";
		cmd.sprite  = "chessman 0";
		cmd.power = cmd.originalPower = 0;
		cmd.hp = cmd.maxHp = 1;
		cmd.components = new ChessmanComponentData[1];
		cmd.components[0] = new ChessmanComponentData();
		cmd.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
		cmd.components[0].name = "Backfire";
		cmd.components[0].param = new Dictionary<string, string>();
		// The damage value is a string, like the other component parameters.
		cmd.components[0].param.Add("damage", "99");

		return cmd;
	}

	private ChessmanData immuneSkillChessmanData()
	{
		ChessmanData cmd = new ChessmanData();
		cmd.id = "0";
		cmd.type = Chessman.ChessmanType.Unit;
		cmd.atlas = "chessman atlas 0";
		cmd.sprite  = "chessman 0";
		cmd.power = cmd.originalPower = 2;
		cmd.hp = 2;
		cmd.maxHp = 4;

		cmd.conditions = new ConditionData[1];
		cmd.conditions[0] = new ConditionData();
		cmd.conditions[0].name = "ImmuneLeaderSkill";

		return cmd;
	}

	private ChessmanData leaderData(float power)
	{
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = data.maxSp = 99;

		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpHolyBeam";
		// The JSON values are strings, and float.ToString writes 10 as "10".
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"" + power.ToString() + "\"}";

		return data;
	}
}
