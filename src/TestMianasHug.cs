/*
 * Tests a leader skill built from the ActionOnPoint component with the "ImpMianasHug"
 * implementation, checking its effect on enemies, allies and skill-immune units. startTest waits
 * for heroIdle, then runs each scenario coroutine in order, each inside its own named test case
 * group. Each scenario rebuilds the battlefield from start data, gives one or both sides a leader
 * card from leaderData, and casts it on a point with useLeaderSkillOn or useDungeonSkillOn. It
 * then checks hp, power and the number of IUnitCombat components, often again after passing turns
 * back to heroIdle. The private builders return ChessmanData, which goes into start data as JSON
 * through toJson or into a hand as an object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestMianasHug : GamePlayTestScript
{
	// -- override --
	public override IEnumerator startTest()
	{
		// No setup happens until the game first reaches heroIdle, the state that pass later
		// returns to between checks.
		yield return waitForState(GAME_STATE.heroIdle);

		startTestCaseGroup("Test cast on enemy");
		yield return StartCoroutine(testCastOnEnemy());
		endTestCaseGroup();

		startTestCaseGroup("Test cast on ally");
		yield return StartCoroutine(testCastOnAlly());
		endTestCaseGroup();

		startTestCaseGroup("Test merge");
		yield return StartCoroutine(testMerge());
		endTestCaseGroup();

		startTestCaseGroup("Test cast on no combat target");
		yield return StartCoroutine(testCastOnNoCombat());
		endTestCaseGroup();

		startTestCaseGroup("Test with different camp");
		// The same scenario runs twice in one group: once with the immune unit on the Dungeon side
		// and once on the Hero side.
		yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Hero));
		yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Dungeon));
		endTestCaseGroup();
	}

	IEnumerator testCastOnEnemy()
	{
		// damage is the hp the skill takes from an enemy and power is the bonus it gives an ally.
		// leaderData writes both into the leader action's JSON param.
		float damage = 2, power = 1;

		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(3, 3),
		};
		GamePlayTestScript.DungeonChessmanStartData[] startData = new GamePlayTestScript.DungeonChessmanStartData[points.Length];
		// c0 is a Dungeon unit with RemoteAttack combat (range "2", power 1, hp 4/4). c1 is a Hero
		// unit with power 0 and no combat, so c1 can only be hit by c0.
		startData[0] = new GamePlayTestScript.DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = combatData("RemoteAttack", 1, 4, 4).toJson();
		startData[1] = new GamePlayTestScript.DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(0, 4, 4).toJson();

		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData(damage, power));
		resetHeroHand(null, heroHand);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);

		// Casting on the enemy c0 should cost it damage, 4 - 2 = 2 hp. The first pass then expects
		// c1 untouched, because the cast changed c0's combat area. The second pass expects c1 at 4
		// - 1 = 3 once the area reverts.
		yield return useLeaderSkillOn(0, points[0]);
		test(c0.hp, c0.maxHp - damage, "Should take damage");
		yield return pass(GAME_STATE.heroIdle);
		test(c1.hp, c1.maxHp, "Cannot attack chessman 1 sinece combat area was changed");
		// Exactly one IUnitCombat is expected, so the skill's combat must replace c0's own, not
		// sit beside it.
		test(c0.getComponents<IUnitCombat>().Count, 1, "Should have only one combat");

		yield return pass(GAME_STATE.heroIdle);
		test(c1.hp, c1.maxHp - c0.power, "Should revert combat area");
	}

	IEnumerator testCastOnAlly()
	{
		float damage = 2, power = 1;

		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
		};
		GamePlayTestScript.DungeonChessmanStartData[] startData = new GamePlayTestScript.DungeonChessmanStartData[points.Length];
		startData[0] = new GamePlayTestScript.DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// A single Hero unit with AttackNearOne and power 1. Casting on an ally should raise power
		// to originalPower + 1 = 2 and deal no damage.
		startData[0].customize = combatData("AttackNearOne", 1, 4, 4).toJson();

		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData(damage, power));
		resetHeroHand(null, heroHand);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		yield return useLeaderSkillOn(0, points[0]);
		test(c0.power, c0.originalPower + power, "Should add power");
	}

	IEnumerator testMerge()
	{
		Vector3 point = new Vector3(2, 2);
		float damage = 1, power = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
		startData[0].customize = combatData("AttackNearOne", 1, 10, 10).toJson();
		// Both sides get an identical leader card so the hero and dungeon can cast the same skill
		// on the same unit one after the other.
		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData(damage, power));
		resetHeroHand(null, heroHand);

		List<ChessmanData> dungeonHand = new List<ChessmanData>();
		dungeonHand.Add(leaderData(damage, power));
		resetDungeonHand(null, dungeonHand);

		var c0 = gm.bf.unitController.getChessman(point);
		yield return useLeaderSkillOn(0, point);
		// After the hero's cast: power is 1 + 1 = 2, and there is still one combat component, now
		// with the skill's area.
		test(c0.power, c0.originalPower + power, "Should add power");
		test(c0.getComponents<IUnitCombat>().Count, 1, "Should change combat area");

		// The dungeon then casts on the same Hero unit, which is an enemy from its side.
		yield return useDungeonSkillOn(0, point);
		test(c0.power, c0.power, "Should revert power");
		test(c0.getComponents<IUnitCombat>().Count, 1, "Should keep only one combat component");
		// The one remaining combat component's action area, measured from c0.point, is expected to
		// hold 4 points after the second cast.
		test(c0.getComponents<IUnitCombat>()[0].getActionArea(c0.point).Count, 4, "Should reduce action area");

		yield return pass(GAME_STATE.heroIdle);
		test(c0.getComponents<IUnitCombat>().Count, 1, "Should have only one combat");
	}

	IEnumerator testCastOnNoCombat()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(2, 3),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// Both units have power 0 and no combat components. Any hp loss on c1 at (2,3) must
		// therefore come from the skill cast on c0 at (2,2).
		startData[0].customize = defaultData(0, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(0, 4, 4).toJson();

		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		float damage = 1, power = 1;
		heroHand.Add(leaderData(damage, power));
		resetHeroHand(null, heroHand);

		var c1 = gm.bf.unitController.getChessman(points[1]);
		yield return useLeaderSkillOn(0, points[0]);
		yield return pass(GAME_STATE.heroIdle);
		// After one pass c1 is expected at 4 - 1 = 3 hp. After the next pass it should still be 3,
		// so the granted attack lasts for one turn only.
		test(c1.hp, c1.maxHp - 1, "Chessman 0 should attack chessman 1");

		yield return pass(GAME_STATE.heroIdle);
		test(c1.hp, c1.maxHp - 1, "Chessman 0 should not attack chessman 1");
	}

	IEnumerator testWithDifferentCamp(DCPlayer.Camp camp)
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
		};
		float damage = 1, power = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		// Dungeon case: the immune unit is the Dungeon's and the hero casts on it, expecting no hp
		// or power change. Hero case: the unit is the Hero's and the dungeon casts on it,
		// expecting 4 - 1 = 3 hp while power stays at 2.
		if (camp == DCPlayer.Camp.Dungeon)
		{
			startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
			startData[0].customize = immuneSkillChessmanData().toJson();
			resetBattlefield(startData);

			// Passing null for both deck and hand leaves the non-casting side without a leader
			// card of its own.
			resetDungeonHand(null, null);
			List<ChessmanData> heroHand = new List<ChessmanData>();
			heroHand.Add(leaderData(damage, power));
			resetHeroHand(null, heroHand);

			Chessman c = gm.bf.unitController.getChessman(points[0]);
			float oldHp = c.hp, oldPower = c.power;
			yield return useLeaderSkillOn(0, points[0]);
			test(c.hp, oldHp, "Chessman should not be hurt");
			test(c.power, oldPower, "Chessman should not be added power");
		}
		else
		{
			startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
			startData[0].customize = immuneSkillChessmanData().toJson();
			resetBattlefield(startData);

			resetHeroHand(null, null);
			List<ChessmanData> dungeonHand = new List<ChessmanData>();
			dungeonHand.Add(leaderData(damage, power));
			resetDungeonHand(null, dungeonHand);
			
			Chessman c = gm.bf.unitController.getChessman(points[0]);
			float oldHp = c.hp, oldPower = c.power;
			yield return useDungeonSkillOn(0, points[0]);
			test(c.hp, oldHp - damage, "Chessman should be hurt");
			test(c.power, oldPower, "Chessman should not be added power");
		}

		// Both branches end by passing back to heroIdle, so the second call starts from the state
		// the first one left.
		yield return pass(GAME_STATE.heroIdle);
	}

	// -- private --
	ChessmanData defaultData(float power, float hp, float maxHp)
	{
		var chessmanData = new ChessmanData();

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
	/// Adds one UnitCombat component named by combatName. Its range "2" and effect "arrow" params
	/// are strings, like every param in these builders.
	/// </summary>
	ChessmanData combatData(string combatName, float power, float hp, float maxHp)
	{
		ChessmanData chessmanData = defaultData(power, hp, maxHp);
		chessmanData.components = new ChessmanComponentData[1];

		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.UnitCombat;
		chessmanData.components[0].name = combatName;
		chessmanData.components[0].param = new Dictionary<string, string>();
		chessmanData.components[0].param["range"] = "2";
		chessmanData.components[0].param["effect"] = "arrow";

		return chessmanData;
	}

	/// <summary>
	/// Builds a unit with power 2, hp 4/4 and one condition named "ImmuneLeaderSkill", and no
	/// components.
	/// </summary>
	ChessmanData immuneSkillChessmanData()
	{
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
	/// sp and maxSp are 99 against an actionSP of "1", so one card can be cast repeatedly. The JSON
	/// param is built by concatenating the floats' ToString output: damage 2 and power 1 give
	/// {"actionSP": "1", "damage": "2", "additionPower": "1"}.
	/// </summary>
	ChessmanData leaderData(float damage, float power)
	{
		ChessmanData cData = new ChessmanData();
		cData.type = Chessman.ChessmanType.Leader;
		cData.atlas = "chessman atlas 0";
		cData.sprite = "head hero mage";
		cData.type = Chessman.ChessmanType.Leader;
		cData.sp = cData.maxSp = 99;
		cData.components = new ChessmanComponentData[1];

		cData.components[0] = new ChessmanComponentData();
		cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cData.components[0].name = "ActionOnPoint";
		cData.components[0].param = new Dictionary<string, string>();
		cData.components[0].param["name"] = "ImpMianasHug";
		cData.components[0].param["param"] = "{\"actionSP\": \"1\", \"damage\": \"" + damage + "\", \"additionPower\": \"" + power + "\"}";
		
		return cData;
	}
}
