/*
 * Checks that a dungeon strategy named RandomStrategy places hand chessman "0" on a free board
 * point at each battle start, and places nothing when the board has no free point. Each scenario
 * builds the board with resetBattlefield, fills the dungeon hand and registers the strategy. It
 * then snapshots the empty points and twice yields on pass("battleStart"), taking the last
 * chessman from sortByOrder as the one just placed. startTest runs the three placement scenarios
 * in one test case group and the full-board case in a second group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TestRandomStrategy : GamePlayTestScript {


	public TestRandomStrategy() {
	}

	public override IEnumerator startTest () {
		
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Test random strategy");

		yield return StartCoroutine(testRandomStrategy1());
		yield return StartCoroutine(testRandomStrategy2());
		yield return StartCoroutine(testRandomStrategy3());

		endTestCaseGroup();

		startTestCaseGroup("Test with full board");

		yield return StartCoroutine(testWithFullBoard());

		endTestCaseGroup();
	}

	/// <summary>
	/// Scenario with one hero chessman at (2,2); the other two placement scenarios differ only in
	/// which chessmen start on the board.
	/// </summary>
	private IEnumerator testRandomStrategy1()
	{
		var points = new Vector3[]{
			new Vector3(2,2)
		};
		var startData = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Hero)
		};
		startData[0].customize = defaultData("1",2,4,4).toJson();
		resetBattlefield(startData);

		var chessmanDataList = new List<ChessmanData>();
		chessmanDataList.Add(defaultData("0",2,4,4));
		chessmanDataList.Add(defaultData("1",2,4,4));
		resetDungeonHand(chessmanDataList);

		var strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = new DungeonData.StrategyData();
		strategyData[0].name = "RandomStrategy";
		strategyData[0].chesspieces = new string[]{ "0" };
		resetDungeonStrategy(strategyData);

		// The free points are captured once, before either battle start, so both rounds are
		// checked against this same list rather than a fresh one.
		Vector3[] emptyPoints = null;
		var emptyPointList = gm.bf.unitController.getEmptyPoints();
		if( emptyPointList != null && emptyPointList.Count > 0 )
		{
			emptyPoints = emptyPointList.ToArray();
		}

		yield return pass("battleStart");
		// The newest chessman is taken to be the last one sortByOrder returns, and isPointValid
		// checks that its point is among the snapshot points.
		var chessmanList = gm.bf.unitController.sortByOrder();
		test(isPointValid(chessmanList[chessmanList.Count - 1].point,emptyPoints),true,"Should put on one of emtpy points");
		yield return waitForState("heroIdle");

		// A second round runs after the state returns to heroIdle and checks the next placement
		// the same way.
		yield return pass("battleStart");
		chessmanList = gm.bf.unitController.sortByOrder();
		test(isPointValid(chessmanList[chessmanList.Count - 1].point,emptyPoints),true,"Should put on one of emtpy points");
		yield return waitForState("heroIdle");
	}

	/// <summary>
	/// Same as testRandomStrategy1, except that the chessman at (2,2) belongs to the dungeon camp
	/// instead of the hero camp.
	/// </summary>
	private IEnumerator testRandomStrategy2()
	{
		var points = new Vector3[]{
			new Vector3(2,2)
		};
		var startData = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Dungeon)
		};
		startData[0].customize = defaultData("1",2,4,4).toJson();
		resetBattlefield(startData);

		var chessmanDataList = new List<ChessmanData>();
		chessmanDataList.Add(defaultData("0",2,4,4));
		chessmanDataList.Add(defaultData("1",2,4,4));
		resetDungeonHand(chessmanDataList);

		var strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = new DungeonData.StrategyData();
		strategyData[0].name = "RandomStrategy";
		strategyData[0].chesspieces = new string[]{ "0" };
		resetDungeonStrategy(strategyData);

		Vector3[] emptyPoints = null;
		var emptyPointList = gm.bf.unitController.getEmptyPoints();
		if( emptyPointList != null && emptyPointList.Count > 0 )
		{
			emptyPoints = emptyPointList.ToArray();
		}

		yield return pass("battleStart");
		var chessmanList = gm.bf.unitController.sortByOrder();
		test(isPointValid(chessmanList[chessmanList.Count - 1].point,emptyPoints),true,"Should put on one of emtpy points");
		yield return waitForState("heroIdle");

		yield return pass("battleStart");
		chessmanList = gm.bf.unitController.sortByOrder();
		test(isPointValid(chessmanList[chessmanList.Count - 1].point,emptyPoints),true,"Should put on one of emtpy points");
		yield return waitForState("heroIdle");
	}

	/// <summary>
	/// Two dungeon chessmen built by mascotChessmanData occupy (1,1) and (3,3), so the placement
	/// has to avoid both of them.
	/// </summary>
	private IEnumerator testRandomStrategy3()
	{
		var points = new Vector3[]{
			new Vector3(1,1),
			new Vector3(3,3)
		};
		var startData = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Dungeon)
		};
		startData[0].customize = mascotChessmanData().toJson();
		startData[1].customize = mascotChessmanData().toJson();
		resetBattlefield(startData);

		var chessmanDataList = new List<ChessmanData>();
		chessmanDataList.Add(defaultData("0",2,4,4));
		chessmanDataList.Add(defaultData("1",2,4,4));
		resetDungeonHand(chessmanDataList);

		var strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = new DungeonData.StrategyData();
		strategyData[0].name = "RandomStrategy";
		strategyData[0].chesspieces = new string[]{ "0" };
		resetDungeonStrategy(strategyData);

		Vector3[] emptyPoints = null;
		var emptyPointList = gm.bf.unitController.getEmptyPoints();
		if( emptyPointList != null && emptyPointList.Count > 0 )
		{
			emptyPoints = emptyPointList.ToArray();
		}

		yield return pass("battleStart");
		var chessmanList = gm.bf.unitController.sortByOrder();
		test(isPointValid(chessmanList[chessmanList.Count - 1].point,emptyPoints),true,"Should put on one of emtpy points");
		yield return waitForState("heroIdle");

		yield return pass("battleStart");
		chessmanList = gm.bf.unitController.sortByOrder();
		test(isPointValid(chessmanList[chessmanList.Count - 1].point,emptyPoints),true,"Should put on one of emtpy points");
		yield return waitForState("heroIdle");
	}

	private IEnumerator testWithFullBoard() 
	{
		// The nested loops fill every point from (0,0) to (4,4) with a hero chessman; index = x *
		// 5 + y, so for example (2,3) lands at index 13 and all 25 slots are used.
		var points = new Vector3[25];
		var startData = new DungeonChessmanStartData[25];
		for( int x = 0; x < 5; x++ )
		{
			for( int y = 0; y < 5; y++ )
			{
				var index = x * 5 +y;
				points[index] = new Vector3(x,y);
				startData[index] = new DungeonChessmanStartData("0",points[index],DCPlayer.Camp.Hero);
				startData[index].customize = defaultData("0",2,4,4).toJson();
			}
		}
		resetBattlefield(startData);

		var chessmanDataList = new List<ChessmanData>();
		chessmanDataList.Add(defaultData("0",2,4,4));
		resetDungeonHand(chessmanDataList);

		var strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = new DungeonData.StrategyData();
		strategyData[0].name = "RandomStrategy";
		strategyData[0].chesspieces = new string[]{ "0" };
		resetDungeonStrategy(strategyData);

		yield return pass("battleStart");
		var chessmanList = gm.bf.unitController.sortByOrder();
		// With no free point the strategy should place nothing, so the last chessman in order must
		// still be one of the hero chessmen.
		test(chessmanList[chessmanList.Count-1].camp,DCPlayer.Camp.Hero,"Should not put if the board is full");
		yield return waitForState("heroIdle");
	}

	/// <summary>
	/// Builds a unit card whose only component is the MoveToBattlefield action; power and
	/// originalPower both take the power argument, so defaultData("1",2,4,4) gives power 2, hp 4
	/// and maxHp 4.
	/// </summary>
	private ChessmanData defaultData(string id = "0",float power = 2, float hp = 4, float maxHp = 4)
	{
		var chessmanData = new ChessmanData();
		chessmanData.id = id;
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = power;
		chessmanData.hp = hp;
		chessmanData.maxHp = maxHp;
		chessmanData.components = new ChessmanComponentData[]{
			new ChessmanComponentData()
		};
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
	
		return chessmanData;
	}

	/// <summary>
	/// Builds a unit with power 5, hp and maxHp 99, no components, and a single condition named
	/// Mascot.
	/// </summary>
	private ChessmanData mascotChessmanData()
	{
		var	data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 5;
		data.hp = data.maxHp = 99;
			
		data.conditions = new ConditionData[]{
			new ConditionData()
		};
		data.conditions[0].name = "Mascot";

		return data;
	}
}
