/*
 * Checks the dungeon strategy "PositionNearMostUnitStrategy", which is configured with a camp and
 * a threshold. Most cases place a dungeon unit at 0,0 and a hero unit at 4,0, then close cells
 * around them with Neutral obstruction enchantments so that exactly one open cell touches each
 * unit. The assertion then names the cell that must have been played. The threshold group checks
 * that an empty board leads to no play, and that threshold 3 picks the one cell touching three
 * dungeon units. Each case passes at heroIdle after installing the strategy and a hand of
 * MoveToBattlefield cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestPositionNearMostUnitStrategy : GamePlayTestScript {
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("test camp");
		yield return StartCoroutine(testDungeonCamp());
		yield return StartCoroutine(testHeroCamp());
		yield return StartCoroutine(testAllCamp());
		endTestCaseGroup();

		startTestCaseGroup("test threshold");
		yield return StartCoroutine(testNoUnits());
		yield return StartCoroutine(testThreshold());
		endTestCaseGroup();

		yield return pass("heroIdle");
	}

	/// <summary>
	/// The strategy asks for Camp.Dungeon, so the card is expected on 1,1, the open cell diagonal
	/// to the dungeon unit at 0,0.
	/// </summary>
	IEnumerator testDungeonCamp() {
		Vector3[] points = new Vector3[] {
			new Vector3(0,0),
			new Vector3(4,0)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultChessmanData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData().toJson();
		resetBattlefield(startData);

		// Obstructions at 1,0 and 0,1 close the straight neighbours of 0,0, and 3,0 and 4,1 close
		// those of 4,0. That leaves 1,1 and 3,1 as the open cells touching each unit.
		createEnchantment(obstructionData(), new Vector3(1,0), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(0,1), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(3,0), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(4,1), DCPlayer.Camp.Neutral);

		// A second of game time passes after the obstructions are created and before the strategy
		// and hand are installed; every case that creates obstructions does the same.
		yield return new WaitForSeconds(1f);

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = getStrategyData(DCPlayer.Camp.Dungeon, 1);
		resetDungeonStrategy(strategyData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultChessmanData());
		resetDungeonHand(ls);

		yield return pass("heroIdle");

		Chessman chessman = null;
		test(gm.bf.unitController.tryGetChessman(new Vector3(1,1), out chessman), true, "should play on 1,1");
	}

	/// <summary>
	/// Same layout as testDungeonCamp, but the strategy asks for Camp.Hero. The expected cell moves
	/// to 3,1, the open diagonal beside the hero unit at 4,0.
	/// </summary>
	IEnumerator testHeroCamp() {
		Vector3[] points = new Vector3[] {
			new Vector3(0,0),
			new Vector3(4,0)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultChessmanData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData().toJson();
		resetBattlefield(startData);

		createEnchantment(obstructionData(), new Vector3(1,0), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(0,1), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(3,0), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(4,1), DCPlayer.Camp.Neutral);

		yield return new WaitForSeconds(1f);

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = getStrategyData(DCPlayer.Camp.Hero, 1);
		resetDungeonStrategy(strategyData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultChessmanData());
		resetDungeonHand(ls);

		yield return pass("heroIdle");

		Chessman chessman = null;
		test(gm.bf.unitController.tryGetChessman(new Vector3(3,1), out chessman), true, "should play on 3,1");
	}

	/// <summary>
	/// The strategy accepts Camp.All and two cards are played, so both 1,1 and 3,1 are expected to
	/// be filled.
	/// </summary>
	IEnumerator testAllCamp() {
		Vector3[] points = new Vector3[] {
			new Vector3(0,0),
			new Vector3(4,0)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultChessmanData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData().toJson();
		resetBattlefield(startData);

		createEnchantment(obstructionData(), new Vector3(1,0), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(0,1), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(3,0), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(4,1), DCPlayer.Camp.Neutral);
		// The extra obstructions close column 2 in rows 0 and 1 and all of row 2. Among rows 0 to
		// 2, only 1,1 and 3,1 stay open, each touching a single unit.
		createEnchantment(obstructionData(), new Vector3(2,0), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(2,1), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(0,2), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(1,2), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(2,2), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(3,2), DCPlayer.Camp.Neutral);
		createEnchantment(obstructionData(), new Vector3(4,2), DCPlayer.Camp.Neutral);

		yield return new WaitForSeconds(1f);

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = getStrategyData(DCPlayer.Camp.All, 1);
		resetDungeonStrategy(strategyData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultChessmanData());
		ls.Add(defaultChessmanData());
		resetDungeonHand(ls);

		yield return pass("heroIdle");
		yield return pass("heroIdle");

		Chessman chessman = null;
		test(gm.bf.unitController.tryGetChessman(new Vector3(1,1), out chessman), true, "should play on 1,1");
		test(gm.bf.unitController.tryGetChessman(new Vector3(3,1), out chessman), true, "should play on 3,1");
	}

	/// <summary>
	/// The board is empty and the threshold is 1, so no cell touches any unit. After two passes the
	/// unit list is expected to stay empty.
	/// </summary>
	IEnumerator testNoUnits() {
		resetBattlefield(null);

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = getStrategyData(DCPlayer.Camp.All, 1);
		resetDungeonStrategy(strategyData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultChessmanData());
		resetDungeonHand(ls);

		yield return pass("heroIdle");

		yield return pass("heroIdle");
		test(gm.bf.unitController.getChessmanList().Count, 0, "should pass strategy");
	}

	/// <summary>
	/// Four dungeon units are placed: three clustered at 0,0, 1,0 and 0,1, and one alone at 3,3.
	/// The threshold is 3.
	/// </summary>
	IEnumerator testThreshold() {
		Vector3[] points = new Vector3[] {
			new Vector3(0,0),
			new Vector3(1,0),
			new Vector3(0,1),
			new Vector3(3,3)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultChessmanData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultChessmanData().toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultChessmanData().toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultChessmanData().toJson();
		resetBattlefield(startData);

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = getStrategyData(DCPlayer.Camp.Dungeon, 3);
		resetDungeonStrategy(strategyData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultChessmanData());
		resetDungeonHand(ls);

		yield return pass("heroIdle");

		Chessman chessman = null;
		// 1,1 touches 1,0 and 0,1 along its sides and 0,0 at a corner, which makes 3 units and
		// meets the threshold. Cells near 3,3 touch at most that one unit.
		test(gm.bf.unitController.tryGetChessman(new Vector3(1,1), out chessman), true, "should play on 1,1");
	}

	/// <summary>
	/// The camp enum name and the threshold number are stored as strings. For example, Camp.All
	/// with threshold 1 gives "All" and "1".
	/// </summary>
	DungeonData.StrategyData getStrategyData(DCPlayer.Camp camp, int threshold) {
		DungeonData.StrategyData ret = new DungeonData.StrategyData();
		ret.name = "PositionNearMostUnitStrategy";
		ret.param = new Dictionary<string, string>();
		ret.param["camp"] = camp.ToString();
		ret.param["threshold"] = threshold.ToString();
		return ret;
	}

	EnchantmentData obstructionData()
	{
		EnchantmentData ret = defaultEnchantmentData();
		ret.conditions = new ConditionData[1];
		ret.conditions[0] = new ConditionData();
		ret.conditions[0].name = "Obstruction";
		return ret;
	}

	/// <summary>
	/// Replaces the base components with a single MoveToBattlefield action and sets hp and maxHp to
	/// 99; both the board units and the hand cards use this data.
	/// </summary>
	protected override ChessmanData defaultChessmanData()
	{
		ChessmanData ret = base.defaultChessmanData();
		ret.hp = ret.maxHp = 99;
		ret.components = new ChessmanComponentData[1];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "MoveToBattlefield";
		return ret;
	}
}
