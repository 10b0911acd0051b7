/*
 * Tests the ImpBigFireball leader skill as play-mode coroutines. startTest waits for heroIdle,
 * then runs the cases in order inside two named groups: target rules and SP return. Every case
 * rebuilds the battlefield from DungeonChessmanStartData, resets one hand with a single leader
 * built by leaderData, and casts at one point. It then checks hp, the surviving unit count or
 * leader SP. The private builders start from defaultChessmanData and reach the start data as JSON
 * through toJson into customize.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestBigFireball : GamePlayTestScript {
	public override IEnumerator startTest() {
		// Setup starts only after the game reports heroIdle.
		yield return waitForState("heroIdle");

		startTestCaseGroup("test target");
		// Each case is awaited through StartCoroutine, so cases run one after another and never
		// overlap on the shared battlefield.
		yield return StartCoroutine(testTarget1());
		yield return StartCoroutine(testTarget2());
		yield return StartCoroutine(testTarget3());
		endTestCaseGroup();

		startTestCaseGroup("test return sp");
		yield return StartCoroutine(testShield());
		yield return StartCoroutine(testSPReturn());
		endTestCaseGroup();
	}

	/// <summary>
	/// A hero-camp target with ImmuneLeaderSkill is hit by the dungeon leader. With power 2 and hp
	/// 5, the test expects canPlay to be true and hp to drop from 5 to 3, so the immunity should
	/// not stop this dungeon cast.
	/// </summary>
	private IEnumerator testTarget1() {
		Vector3[] points = new Vector3[1] {
			new Vector3(2, 2)
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero); // immune skill chessman
		startData[0].customize = immuneSkillData(5, 5).toJson();

		resetBattlefield(startData);

		List<ChessmanData> leaderDatas = new List<ChessmanData>();
		leaderDatas.Add(leaderData(2, 1, 5, 5));

		resetDungeonHand(null, leaderDatas);
		// The chessman is fetched before the cast so its hp can still be read afterwards.
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		test(gm.dungeon.leader[0].getComponents<IChessmanAction>()[0].canPlay(), true, "dungeon leader can use skill on immune skill target");

		yield return useDungeonSkillOn(0, points[0], 0);
		test(c0.hp, c0.maxHp - 2, "c0 should take damage"); // c0 taken damage

	}

	/// <summary>
	/// Baseline hero-leader cast on a plain dungeon unit: power 2 against hp 5 should leave 3.
	/// </summary>
	private IEnumerator testTarget2() {
		Vector3[] points = new Vector3[1] {
			new Vector3(2, 2)
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultChessmanData(5, 5).toJson();

		resetBattlefield(startData);

		List<ChessmanData> leaderDatas = new List<ChessmanData>();
		leaderDatas.Add(leaderData(2, 1, 5, 5));

		resetHeroHand(null, leaderDatas);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);

		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.hp, c0.maxHp - 2, "c0 should take damage"); // c0 taken damage
	}

	/// <summary>
	/// A dungeon unit with a Backfire component of damage 5 and hp 5. The cast is expected to leave
	/// no chessman on the field, so no reference is kept.
	/// </summary>
	private IEnumerator testTarget3() {
		Vector3[] points = new Vector3[1] {
			new Vector3(2, 2)
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon); // backfire chessman
		startData[0].customize = backfireData(5, 5, 5).toJson();

		resetBattlefield(startData);

		List<ChessmanData> leaderDatas = new List<ChessmanData>();
		leaderDatas.Add(leaderData(2, 1, 5, 5));

		resetHeroHand(null, leaderDatas);

		yield return useLeaderSkillOn(0, points[0], 0);
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "should kill units"); // backfire kill all units
	}

	/// <summary>
	/// Shield with time 1 meets a power-5 fireball. The test expects hp to stay at 3 and leader SP
	/// to stay at its starting 1, unlike testSPReturn, where the same leader kills its target.
	/// </summary>
	private IEnumerator testShield() {
		Vector3[] points = new Vector3[1] {
			new Vector3(2, 2)
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon); // shield chessman
		startData[0].customize = shieldData(1, 3, 3).toJson();

		resetBattlefield(startData);

		List<ChessmanData> leaderDatas = new List<ChessmanData>();
		leaderDatas.Add(leaderData(5, 3, 1, 5));

		resetHeroHand(null, leaderDatas);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);

		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.hp, c0.maxHp, "shield should work"); // shield so that it doesn't take damages
		test(gm.hero.leader[0].sp, 1f, "no sp return");
	}

	/// <summary>
	/// Same leader as testShield (power 5, returnSP 3, sp 1) against an unshielded hp-3 unit. The
	/// kill should raise SP from 1 to 1 + 3 = 4, still within maxSp 5.
	/// </summary>
	private IEnumerator testSPReturn() {
		Vector3[] points = new Vector3[1] {
			new Vector3(2, 2)
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultChessmanData(3, 3).toJson();

		resetBattlefield(startData);

		List<ChessmanData> leaderDatas = new List<ChessmanData>();
		leaderDatas.Add(leaderData(5, 3, 1, 5));

		resetHeroHand(null, leaderDatas);

		yield return useLeaderSkillOn(0, points[0], 0);
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "should kill unit");
		test(gm.hero.leader[0].sp, 4f, "should return sp");
	}

	/// <summary>
	/// Overload of the base defaultChessmanData that overrides only hp and maxHp; the other
	/// chessman builders here start from it.
	/// </summary>
	private ChessmanData defaultChessmanData(float hp, float maxHp) {
		ChessmanData chessmanData = defaultChessmanData();

		chessmanData.hp = hp;
		chessmanData.maxHp = maxHp;

		return chessmanData;
	}

	private ChessmanData immuneSkillData(float hp, float maxHp) {
		ChessmanData chessmanData = defaultChessmanData(hp, maxHp);

		// Replaces any base conditions with a single parameterless ImmuneLeaderSkill.
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "ImmuneLeaderSkill";

		return chessmanData;
	}

	private ChessmanData backfireData(float damage, float hp, float maxHp) {
		ChessmanData chessmanData = defaultChessmanData(hp, maxHp);

		// Backfire is the only component, of type OnLeaderSkill; damage 5 is stored as "5".
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
		chessmanData.components[0].name = "Backfire";
		chessmanData.components[0].param =  new Dictionary<string, string>();
		chessmanData.components[0].param["damage"] = damage.ToString();

		return chessmanData;
	}

	private ChessmanData shieldData(int times, float hp, float maxHp) {
		ChessmanData chessmanData = defaultChessmanData(hp, maxHp);

		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "Shield";
		chessmanData.conditions[0].param = new Dictionary<string, string>();
		chessmanData.conditions[0].param["time"] = times.ToString();

		return chessmanData;
	}

	/// <summary>
	/// The leader's only component is an ActionOnPoint naming ImpBigFireball; sp and maxSp set the
	/// values that the SP checks compare against.
	/// </summary>
	private ChessmanData leaderData(float power, float returnSP, float sp, float maxSP) {
		ChessmanData leaderData = defaultLeaderData();

		leaderData.sp = sp;
		leaderData.maxSp = maxSP;
		leaderData.components = new ChessmanComponentData[1];
		leaderData.components[0] = new ChessmanComponentData();
		leaderData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		leaderData.components[0].name = "ActionOnPoint";
		leaderData.components[0].param = new Dictionary<string, string>();
		leaderData.components[0].param["name"] = "ImpBigFireball";
		// Both values are quoted strings in the nested JSON, e.g. power 2 and returnSP 1 give
		// {"power":"2","returnSP":"1"}.
		leaderData.components[0].param["param"] = "{\"power\":\"" + power.ToString() + "\",\"returnSP\":\"" + returnSP.ToString() + "\"}";

		return leaderData;
	}
}
