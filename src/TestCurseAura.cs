/*
 * Checks the CurseAura component with two coroutine cases, each in its own test case group. Each
 * case seeds the board with hero and dungeon units built by defaultData and loads curse cards from
 * curseAuraData into the hero hand. It then draws, plays them, and counts the pieces left in each
 * camp. testMerge also counts the IModifyDamage conditions on one dungeon unit to see whether
 * several curses stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestCurseAura : GamePlayTestScript {
	public TestCurseAura() {}

	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("Base test");
		yield return StartCoroutine(testAlliesAndEnemies());
		endTestCaseGroup();

		startTestCaseGroup("Test merge");
		yield return StartCoroutine(testMerge());
		endTestCaseGroup();

		yield break;
	}

	/// <summary>
	/// Both seeded units have power 99, hp 1 and PenetrationAttack range 2. After a 100 percent
	/// curse is played at (2, 1), the case expects two hero pieces, the seeded one and the played
	/// curse unit, to remain and the dungeon unit to be gone.
	/// </summary>
	IEnumerator testAlliesAndEnemies() {
		Vector3[] points = new Vector3[3] {
			new Vector3(3, 2),
			new Vector3(4, 2),
			new Vector3(2, 1),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero)
		};
		startData[0].customize = defaultData("PenetrationAttack", 2).toJson();
		startData[1].customize = defaultData("PenetrationAttack", 2).toJson();
		resetBattlefield(startData);

		var heroCards = new List<ChessmanData>();
		heroCards.Add(curseAuraData(100));
		resetHeroHand(heroCards);

		// play

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[2]);
		yield return pass("heroIdle");

		// test

		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero).Count, 2, "All allies should survive");
		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon).Count, 0, "All enemies should be killed");
	}

	/// <summary>
	/// The dungeon unit in the middle has range 2, and the hero units at either edge have range 1.
	/// The hand holds curses of 0, 100 and 0 percent. After each play the expected hero count rises
	/// by one. In the later checks, the IModifyDamage count on c0 is expected to match the number
	/// of curse pieces played so far, 2 and then 3.
	/// </summary>
	IEnumerator testMerge() {
		Vector3[] points = new Vector3[6] {
			new Vector3(2, 2), new Vector3(0, 2), new Vector3(4, 2),
			new Vector3(1, 1), new Vector3(3, 1),
			new Vector3(1, 3)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero),
		};
		startData[0].customize = defaultData("PenetrationAttack", 2).toJson();
		startData[1].customize = defaultData("PenetrationAttack", 1).toJson();
		startData[2].customize = defaultData("PenetrationAttack", 1).toJson();
		resetBattlefield(startData);

		var heroCards = new List<ChessmanData>();
		heroCards.Add(curseAuraData(0));
		heroCards.Add(curseAuraData(100));
		heroCards.Add(curseAuraData(0));
		resetHeroHand(heroCards);

		// play 1

		yield return heroDrawFullHand();
		// c0 is fetched once, before any play, so every later check reads the conditions of the
		// same dungeon unit.
		var c0 = gm.bf.unitController.getChessman(points[0]);

		yield return playHandChessmanOn(0, points[3]);
		yield return pass("heroIdle");

		// test 1

		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero).Count, 2, "There should be 2 chesspieces");

		// play 2

		yield return playHandChessmanOn(1, points[4]);
		yield return pass("heroIdle");

		// test 2

		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero).Count, 3, "There should be 3 chesspieces");
		test(c0.cm.getConditions<IModifyDamage>().Count, 2, "Should keep all aura effect");

		// play 3

		yield return playHandChessmanOn(0, points[5]);
		yield return pass("heroIdle");

		// test 3

		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero).Count, 4, "There should be 4 chesspieces");
		test(c0.cm.getConditions<IModifyDamage>().Count, 3, "Should keep all aura effect");
	}

	/// <summary>
	/// Builds a unit with power 99 and hp 1, a MoveToBattlefield action, and a UnitCombat component
	/// whose name and integer range come from the arguments.
	/// </summary>
	ChessmanData defaultData(string combatName, int range) {
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = 99;
		cd.hp = cd.maxHp = 1;
		cd.components = new ChessmanComponentData[2] {
			new ChessmanComponentData(),
			new ChessmanComponentData(),
		};
		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cd.components[0].name = "MoveToBattlefield";

		cd.components[1].type = ChessmanComponent.Type.UnitCombat;
		cd.components[1].name = combatName;
		cd.components[1].param = new Dictionary<string, string>();
		cd.components[1].param["range"] = range.ToString();
 
		return cd;
	}

	/// <summary>
	/// Builds a zero-power, 1-hp curse unit; percent is stored in string form among the CurseAura
	/// component's parameters.
	/// </summary>
	ChessmanData curseAuraData(float percent) {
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
		cd.components[1].name = "CurseAura";
		cd.components[1].param = new Dictionary<string, string>();
		cd.components[1].param.Add("percent", percent.ToString());

		return cd;
	}
}
