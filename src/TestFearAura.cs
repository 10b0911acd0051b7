/*
 * Checks the FearAura component: which units it affects, that a unit carrying the Mascot condition
 * is skipped, and how several power changes on one dungeon unit combine. Each case resets the
 * board with seeded units, loads the hero hand (plus a leader hand in testMerge1), draws, and
 * plays fear cards beside a target. It then reads the target's power straight after the play,
 * without passing. The merge cases mix fear auras with an ExtraPower condition and leader actions,
 * and their messages track a real power next to the shown one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestFearAura : GamePlayTestScript {
	public TestFearAura() {}

	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("Base test");
		yield return StartCoroutine(testAlliesAndEnemies());
		yield return StartCoroutine(testMascot());
		endTestCaseGroup();

		startTestCaseGroup("Test merge");
		yield return StartCoroutine(testMerge1());
		yield return StartCoroutine(testMerge2());
		yield return StartCoroutine(testMerge3());
		endTestCaseGroup();

		yield break;
	}

	/// <summary>
	/// The fear piece lands at (2, 2), between an ally at (1, 2) and an enemy at (3, 2), both with
	/// power 2. Only the enemy is expected to drop, to 1.
	/// </summary>
	IEnumerator testAlliesAndEnemies() {
		Vector3[] points = new Vector3[3] {
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(2, 2),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon)
		};
		startData[0].customize = defaultData(2).toJson();
		startData[1].customize = defaultData(2).toJson();
		resetBattlefield(startData);

		var heroCards = new List<ChessmanData>();
		heroCards.Add(fearAuraData(1));
		resetHeroHand(heroCards);

		// play
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[2]);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);

		test(c0.power, c0.originalPower, "Fear aura shouldn't affect allies");
		test(c1.power, c1.originalPower - 1, "Fear aura should affect enemies");
	}

	/// <summary>
	/// The Mascot unit at (2, 2) has power 2, and the fear piece is played next to it at (3, 2);
	/// its power is expected to stay 2.
	/// </summary>
	IEnumerator testMascot() {
		Vector3[] points = new Vector3[2] {
			new Vector3(2, 2),
			new Vector3(3, 2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = mascotChessmanData().toJson();
		resetBattlefield(startData);

		var heroCards = new List<ChessmanData>();
		heroCards.Add(fearAuraData(1));
		resetHeroHand(heroCards);

		// play
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1]);

		var c0 = gm.bf.unitController.getChessman(points[0]);

		test(c0.power, c0.originalPower, "Mascot shouldn't be a target");
	}

	/// <summary>
	/// Target power is 1, and the two fear auras are worth 1 each. Expected shown power is 1 - 1 =
	/// 0, then still 0 while the message gives a real value of -1, so the shown power is expected
	/// not to go below zero. Each leader action on an aura cell is then expected to undo one
	/// reduction: -1 back to 0, then 0 back to 1.
	/// </summary>
	IEnumerator testMerge1() {
		Vector3[] points = new Vector3[3] {
			new Vector3(0, 0),
			new Vector3(1, 0),
			new Vector3(0, 1)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		var heroCards = new List<ChessmanData>();
		heroCards.Add(fearAuraData(1));
		heroCards.Add(fearAuraData(1));
		var leaderCards = new List<ChessmanData>();
		leaderCards.Add(leaderData());
		resetHeroHand(heroCards, leaderCards);

		// play
		yield return heroDrawFullHand();
		var c0 = gm.bf.unitController.getChessman(points[0]);

		// The two fear cards go to (1, 0) and (0, 1), each one cell from the target at (0, 0).
		yield return playHandChessmanOn(0, points[1]);
		test(c0.power, 0f, "Power should be 0; (1->0) real power : 0");

		yield return playHandChessmanOn(1, points[2]);
		test(c0.power, 0f, "Power should be 0; (0->0) real power : -1");

		// leader skill reverse this
		yield return useLeaderSkillOn(0, points[1]);
		test(c0.power, 0f, "Power should be 0; (0->0) real power : 0");

		yield return useLeaderSkillOn(0, points[2]);
		test(c0.power, 1f, "Power should be 0; (0->1) real power : 1");
	}

	/// <summary>
	/// Order case: ExtraPower is added first and raises the shown power from 0 to 1, then the fear
	/// aura brings it back to 0.
	/// </summary>
	IEnumerator testMerge2() {
		Vector3[] points = new Vector3[2] {
			new Vector3(0, 0),
			new Vector3(1, 0)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = defaultData(0).toJson();
		resetBattlefield(startData);

		var heroCards = new List<ChessmanData>();
		heroCards.Add(fearAuraData(1));
		resetHeroHand(heroCards);

		// play
		yield return heroDrawFullHand();

		ConditionData extraPowerData = new ConditionData();
		extraPowerData.name = "ExtraPower";
		extraPowerData.param = new Dictionary<string, string>();
		extraPowerData.param["additionPower"] = "1";

		var c0 = gm.bf.unitController.getChessman(points[0]);
		// The condition is added directly with addCondition rather than through a card, and the
		// power check follows at once with no yield.
		c0.cm.addCondition(extraPowerData);

		test(c0.power, 1f, "Power should be 1 (0->1)");
		yield return playHandChessmanOn(0, points[1]);
		test(c0.power, 0f, "Power should be 0 (1->0)");
	}

	/// <summary>
	/// Reverse order of testMerge2. The fear aura takes 0 to a real -1 shown as 0. ExtraPower of 1
	/// then only lifts the real value back to 0, so the shown power is still expected to be 0.
	/// Taken together, the two cases expect the zero floor to apply to the shown value, not to the
	/// running sum.
	/// </summary>
	IEnumerator testMerge3() {
		Vector3[] points = new Vector3[2] {
			new Vector3(0, 0),
			new Vector3(1, 0)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = defaultData(0).toJson();
		resetBattlefield(startData);

		var heroCards = new List<ChessmanData>();
		heroCards.Add(fearAuraData(1));
		resetHeroHand(heroCards);

		// play
		yield return heroDrawFullHand();

		var c0 = gm.bf.unitController.getChessman(points[0]);

		yield return playHandChessmanOn(0, points[1]);
		test(c0.power, 0f, "Power should be 0 (0->0) real power : -1");

		ConditionData extraPowerData = new ConditionData();
		extraPowerData.name = "ExtraPower";
		extraPowerData.param = new Dictionary<string, string>();
		extraPowerData.param["additionPower"] = "1";

		c0.cm.addCondition(extraPowerData);
		test(c0.power, 0f, "Power should be 0 (0->0) real power : 0");
	}

	/// <summary>
	/// Builds a plain unit: power and originalPower both take the argument, hp is 1, and its only
	/// component is a MoveToBattlefield action.
	/// </summary>
	ChessmanData defaultData(float power) {
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = power;
		cd.hp = cd.maxHp = 1;
		cd.components = new ChessmanComponentData[1] {
			new ChessmanComponentData(),
		};
		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cd.components[0].name = "MoveToBattlefield";
		return cd;
	}

	/// <summary>
	/// Builds a zero-power, 1-hp fear unit; reductionPower is stored in string form among the
	/// FearAura component's parameters.
	/// </summary>
	ChessmanData fearAuraData(float reductionPower) {
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = 0;
		cd.hp = cd.maxHp = 1;
		cd.components = new ChessmanComponentData[2] {
			new ChessmanComponentData(),
			new ChessmanComponentData()
		};
		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cd.components[0].name = "MoveToBattlefield";

		cd.components[1].type = ChessmanComponent.Type.Aura;
		cd.components[1].name = "FearAura";
		cd.components[1].param = new Dictionary<string, string>();
		cd.components[1].param.Add("reductionPower", reductionPower.ToString());

		return cd;
	}

	/// <summary>
	/// Builds a dungeon unit with power 2, hp 99 and no components, whose single condition is the
	/// one named Mascot.
	/// </summary>
	ChessmanData mascotChessmanData() {
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = 2;
		cd.hp = cd.maxHp = 99;
		cd.conditions = new ConditionData[1];
		cd.conditions[0] = new ConditionData();
		cd.conditions[0].name = "Mascot";

		return cd;
	}

	/// <summary>
	/// Builds a leader card with sp and maxSp of 99 and one ActionOnPoint component naming
	/// ImpFireball. Its nested param value is a JSON string giving actionSP 1 and power 99;
	/// testMerge1 aims it at the 1-hp fear pieces.
	/// </summary>
	ChessmanData leaderData() {
		ChessmanData cd = new ChessmanData();

		cd.type = Chessman.ChessmanType.Leader;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "head hero mage";
		cd.type = Chessman.ChessmanType.Leader;
		cd.sp = cd.maxSp = 99;

		cd.components = new ChessmanComponentData[1] {
			new ChessmanComponentData()
		};

		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cd.components[0].name = "ActionOnPoint";
		cd.components[0].param = new Dictionary<string, string>();
		cd.components[0].param["name"] = "ImpFireball";
		cd.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"99\"}";

		return cd;
	}
}
