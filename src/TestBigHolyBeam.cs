/*
 * Tests the ImpBigHolyBeam leader skill, which the assertions expect to heal, by its power,
 * hero-camp chessmen that are not mascots, including those with ImmuneLeaderSkill. After waiting
 * for heroIdle, two cases run in order: an area test on a 3x3 grid and a zero-hp test. Each case
 * builds start data with the local builders, resets the battlefield and the hero hand with one
 * leader, casts at a point, then checks hp or the surviving unit count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestBigHolyBeam : GamePlayTestScript {
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("test target");
		yield return StartCoroutine(testTargets());
		yield return StartCoroutine(testZeroHp());
		endTestCaseGroup();
	}

	private IEnumerator testTargets() {
		float power = 3;

		// By row: y=1 holds three plain hero units, y=2 three dungeon units, and y=3 a hero mascot
		// plus two hero units with ImmuneLeaderSkill. Index i of points matches index i of
		// startData.
		Vector3[] points = new Vector3[9] {
			new Vector3(1,1), new Vector3(2,1), new Vector3(3,1),
			new Vector3(1,2), new Vector3(2,2), new Vector3(3,2),
			new Vector3(1,3), new Vector3(2,3), new Vector3(3,3)
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero); // hero
		// Every unit starts at hp 1 of maxHp 5, so a heal of 3 ends at 4 and never reaches the
		// cap.
		startData[0].customize = defaultChessmanData(1, 5).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero); // hero
		startData[1].customize = defaultChessmanData(1, 5).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero); // hero
		startData[2].customize = defaultChessmanData(1, 5).toJson();

		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon); // dungeon
		startData[3].customize = defaultChessmanData(1, 5).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon); // dungeon
		startData[4].customize = defaultChessmanData(1, 5).toJson();
		startData[5] = new DungeonChessmanStartData("0", points[5], DCPlayer.Camp.Dungeon); // dungeon
		startData[5].customize = defaultChessmanData(1, 5).toJson();

		startData[6] = new DungeonChessmanStartData("0", points[6], DCPlayer.Camp.Hero); // mascot
		startData[6].customize = mascotData(1, 5).toJson();
		startData[7] = new DungeonChessmanStartData("0", points[7], DCPlayer.Camp.Hero); // immune skill
		startData[7].customize = immuneSkillData(1, 5).toJson();
		startData[8] = new DungeonChessmanStartData("0", points[8], DCPlayer.Camp.Hero); // immune skill
		startData[8].customize = immuneSkillData(1, 5).toJson();

		resetBattlefield(startData);

		List<ChessmanData> leaderDatas = new List<ChessmanData>();
		leaderDatas.Add(leaderData(power));

		resetHeroHand(null, leaderDatas);

		// The cast targets the centre (2,2); the checks below expect all nine grid cells to be
		// covered.
		yield return useLeaderSkillOn(0, new Vector3(2,2), 0);

		// all hero should be healed
		for (int i = 0; i < 3; ++i) {
			Chessman c = gm.bf.unitController.getChessman(points[i]);
			test(c.hp, 1 + power, "should heal ally");
		}

		// others mustn't be healed
		for (int i = 3; i < 6; ++i) {
			Chessman c = gm.bf.unitController.getChessman(points[i]);
			test(c.hp, 1f, "should not heal enemy");
		}
		test(gm.bf.unitController.getChessman(points[6]).hp, 1f, "cannot heal mascot");
		test(gm.bf.unitController.getChessman(points[7]).hp, 1 + power, "can heal immune skill");
		test(gm.bf.unitController.getChessman(points[8]).hp, 1 + power, "can heal immune skill");
	}

	/// <summary>
	/// A lone hero at (0,0) with hp 1 and a Backfire of 3 is targeted by a heal of power 2. The
	/// test expects no chessman to remain afterwards, so the heal must not keep a zero-hp target
	/// alive.
	/// </summary>
	private IEnumerator testZeroHp() {
		Vector3[] points = new Vector3[1] {
			new Vector3(0, 0)
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero); // zero hp chessman
		startData[0].customize = backfireData(3, 1, 5).toJson();

		resetBattlefield(startData);

		List<ChessmanData> leaderDatas = new List<ChessmanData>();
		leaderDatas.Add(leaderData(2));

		resetHeroHand(null, leaderDatas);

		yield return useLeaderSkillOn(0, points[0], 0);
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "cannot heal zero hp targets");
	}

	private ChessmanData defaultChessmanData(float hp, float maxHp) {
		ChessmanData chessmanData = defaultChessmanData();

		chessmanData.hp = hp;
		chessmanData.maxHp = maxHp;

		return chessmanData;
	}

	private ChessmanData backfireData(float damage, float hp, float maxHp) {
		ChessmanData chessmanData = defaultChessmanData(hp, maxHp);

		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
		chessmanData.components[0].name = "Backfire";
		chessmanData.components[0].param =  new Dictionary<string, string>();
		chessmanData.components[0].param["damage"] = damage.ToString();

		return chessmanData;
	}

	/// <summary>
	/// A parameterless Mascot condition replaces any base conditions.
	/// </summary>
	private ChessmanData mascotData(float hp, float maxHp) {
		ChessmanData chessmanData = defaultChessmanData(hp, maxHp);

		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "Mascot";

		return chessmanData;
	}

	private ChessmanData immuneSkillData(float hp, float maxHp) {
		ChessmanData chessmanData = defaultChessmanData(hp, maxHp);

		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "ImmuneLeaderSkill";

		return chessmanData;
	}

	/// <summary>
	/// Unlike the fireball builder, this sets no sp or maxSp, so the leader keeps whatever
	/// defaultLeaderData provides.
	/// </summary>
	private ChessmanData leaderData(float power) {
		ChessmanData leaderData = defaultLeaderData();
		
		leaderData.components = new ChessmanComponentData[1];
		leaderData.components[0] = new ChessmanComponentData();
		leaderData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		leaderData.components[0].name = "ActionOnPoint";
		leaderData.components[0].param = new Dictionary<string, string>();
		leaderData.components[0].param["name"] = "ImpBigHolyBeam";
		// With power 3 the nested string is {"power":"3"}.
		leaderData.components[0].param["param"] = "{\"power\":\"" + power.ToString() + "\"}";

		return leaderData;
	}
}
