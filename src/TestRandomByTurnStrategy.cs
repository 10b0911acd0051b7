/*
 * Fills every cell of the 5x5 board with a hero unit and gives the dungeon one card plus a
 * "RandomByTurnStrategy" set to turns "1" and to the chess piece id "0". After passing until
 * battleStart, it asserts that the last unit in sortByOrder is still hero camp. This checks that a
 * full board leaves the strategy with nowhere to play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestRandomByTurnStrategy : GamePlayTestScript {
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test with full board");
		yield return StartCoroutine(testWithFullBoard());
		endTestCaseGroup();
	}

	IEnumerator testWithFullBoard() {
		Vector3[] points = new Vector3[25];
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
		for(int x = 0; x < 5; x++) {
			for(int y = 0; y < 5; y++) {
				// Maps each cell to its own slot from 0 to 24. For example, x=2, y=3 gives 2*5+3 =
				// 13, so all 25 entries are filled exactly once.
				int index = x * 5 + y;
				points[index] = new Vector3(x, y);
				startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Hero);
				startData[index].customize = defaultData("0", 2, 4, 4).toJson();
			}
		}
		resetBattlefield(startData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultData("0", 2, 4, 4));
		resetDungeonHand(ls);

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = new DungeonData.StrategyData();
		strategyData[0].name = "RandomByTurnStrategy";
		// The strategy's chesspieces list holds "0", the same id that defaultData gives to every
		// board unit and to the hand card.
		strategyData[0].chesspieces = new string[]{"0"};
		strategyData[0].param = new Dictionary<string, string>();
		strategyData[0].param["turns"] = "1";
		resetDungeonStrategy(strategyData);

		yield return pass("battleStart");

		List<Chessman> chessmanList = gm.bf.unitController.sortByOrder();
		test(chessmanList[chessmanList.Count - 1].camp, DCPlayer.Camp.Hero, "Should not put if the board is full");

		// Waits for heroIdle again before the coroutine ends, the same state that startTest waited
		// for before it began.
		yield return waitForState("heroIdle");
	}

	/// <summary>
	/// Builds the data from scratch instead of from the base default. power and originalPower get
	/// the same value, and the single component is the MoveToBattlefield action; the board units
	/// and the hand card both use power 2 with 4 of 4 hp.
	/// </summary>
	ChessmanData defaultData(string id, float power, float hp, float maxHp) {
		ChessmanData ret = new ChessmanData();
		ret.id = id;
		ret.type = Chessman.ChessmanType.Unit;
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = ret.originalPower = power;
		ret.hp = hp;
		ret.maxHp = maxHp;
		ret.components = new ChessmanComponentData[1];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "MoveToBattlefield";
		return ret;
	}
}
