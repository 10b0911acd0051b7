/*
 * Runs scripted game scenarios against the dungeon strategy "NearRarityStrategy", which is
 * configured with a camp, a rarity and a strict flag. Each case follows the same steps. It
 * rebuilds the battlefield from start data, installs that one strategy, and fills the dungeon hand
 * with cards whose only component is the MoveToBattlefield action. It then yields pass("heroIdle")
 * once per card in the hand and counts the units around a reference point. startTest runs the
 * cases one after another, grouped as camp, rarity and strict, and each case's reset calls replace
 * the board, strategy and hand set up by the case before it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestNearRarityStrategy : GamePlayTestScript
{
	/// <summary>
	/// Setup starts only after the game reports heroIdle, and every case below also advances the
	/// game with pass("heroIdle").
	/// </summary>
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("camp");
		yield return StartCoroutine(testCamp1());
		yield return StartCoroutine(testCamp2());
		endTestCaseGroup();

		startTestCaseGroup("rarity");
		yield return StartCoroutine(testRarity1());
		endTestCaseGroup();

		startTestCaseGroup("strict");
		yield return StartCoroutine(testStrict1());
		yield return StartCoroutine(testStrict2());
		endTestCaseGroup();
	}

	/// <summary>
	/// A hero unit sits at 0,0 and a dungeon unit at 4,4, both with rarity 3, and the strategy asks
	/// for Hero camp at rarity 3. With one card in hand, the single play is expected to land beside
	/// the hero unit.
	/// </summary>
	IEnumerator testCamp1()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0,0),
			new Vector3(4,4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData(3).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultChessmanData(3).toJson();
		resetBattlefield(startData);

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = getStrategyData(DCPlayer.Camp.Hero, 3, false);
		resetDungeonStrategy(strategyData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultChessmanData());
		resetDungeonHand(ls);

		yield return pass("heroIdle");

		// 4,4 is far from 0,0, so before the play nothing is near 0,0; a count of 1 can only come
		// from the card the strategy placed.
		List<Chessman> chessmanList = gm.bf.unitController.getNearChessman(points[0]);
		test(chessmanList.Count, 1, "should play near by 0,0");
	}

	/// <summary>
	/// Same board as testCamp1, but the strategy accepts Camp.All, so both rarity-3 units qualify.
	/// Six cards and six passes are expected to split 3 and 3 between the two points, which
	/// accounts for every card.
	/// </summary>
	IEnumerator testCamp2()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0,0),
			new Vector3(4,4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData(3).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultChessmanData(3).toJson();
		resetBattlefield(startData);

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = getStrategyData(DCPlayer.Camp.All, 3, false);
		resetDungeonStrategy(strategyData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultChessmanData());
		ls.Add(defaultChessmanData());
		ls.Add(defaultChessmanData());
		ls.Add(defaultChessmanData());
		ls.Add(defaultChessmanData());
		ls.Add(defaultChessmanData());
		resetDungeonHand(ls);

		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");

		List<Chessman> chessmanList = gm.bf.unitController.getNearChessman(points[0]);
		test(chessmanList.Count, 3, "should play near by 0,0");

		chessmanList = gm.bf.unitController.getNearChessman(points[1]);
		test(chessmanList.Count, 3, "should play near by 4,4");
	}

	/// <summary>
	/// Both units are hero camp but differ in rarity: 1 at 0,0 and 3 at 4,4. With the strategy
	/// asking for rarity 3, all three cards are expected beside 4,4, and none beside the rarity-1
	/// unit.
	/// </summary>
	IEnumerator testRarity1()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0,0),
			new Vector3(4,4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData(3).toJson();
		resetBattlefield(startData);

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = getStrategyData(DCPlayer.Camp.Hero, 3, false);
		resetDungeonStrategy(strategyData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultChessmanData());
		ls.Add(defaultChessmanData());
		ls.Add(defaultChessmanData());
		resetDungeonHand(ls);

		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");

		List<Chessman> chessmanList = gm.bf.unitController.getNearChessman(points[1]);
		test(chessmanList.Count, 3, "should play near by 4,4");
	}

	/// <summary>
	/// Hero units sit at 0,0 (rarity 3) and 1,1 (rarity 1), so they touch diagonally. The strict
	/// flag is false here, and this is the only difference from testStrict2. Both played cards are
	/// expected next to 0,0.
	/// </summary>
	IEnumerator testStrict1()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0,0),
			new Vector3(1,1)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData(3).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData(1).toJson();
		resetBattlefield(startData);

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = getStrategyData(DCPlayer.Camp.Hero, 3, false);
		resetDungeonStrategy(strategyData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultChessmanData());
		ls.Add(defaultChessmanData());
		resetDungeonHand(ls);

		yield return pass("heroIdle");
		yield return pass("heroIdle");

		// getNearAllies with Camp.Dungeon counts only dungeon-side units around 0,0, so the hero
		// unit at 1,1 is not part of the expected 2.
		List<Chessman> chessmanList = gm.bf.unitController.getNearAllies(DCPlayer.Camp.Dungeon, points[0]);
		test(chessmanList.Count, 2, "should play near by 0,0");
	}

	/// <summary>
	/// Identical to testStrict1 except that strict is true. The expected count near 0,0 drops from
	/// 2 to 0, so this pair of cases isolates the effect of that one flag.
	/// </summary>
	IEnumerator testStrict2()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0,0),
			new Vector3(1,1)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData(3).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData(1).toJson();
		resetBattlefield(startData);

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = getStrategyData(DCPlayer.Camp.Hero, 3, true);
		resetDungeonStrategy(strategyData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultChessmanData());
		ls.Add(defaultChessmanData());
		resetDungeonHand(ls);

		yield return pass("heroIdle");
		yield return pass("heroIdle");

		List<Chessman> chessmanList = gm.bf.unitController.getNearAllies(DCPlayer.Camp.Dungeon, points[0]);
		test(chessmanList.Count, 0, "should not play since strict is on");
	}

	/// <summary>
	/// Builds on the override below and changes only rarity. The board units get their rarity
	/// through this overload and are serialized with toJson into customize; hand cards use the
	/// no-argument version.
	/// </summary>
	ChessmanData defaultChessmanData(int rarity)
	{
		ChessmanData chessmanData = defaultChessmanData();
		chessmanData.rarity = rarity;
		return chessmanData;
	}

	/// <summary>
	/// Replaces whatever components the base data had with a single MoveToBattlefield action and
	/// sets hp and maxHp to 99, so board units and hand cards share the same shape.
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

	/// <summary>
	/// Every parameter is stored as a string through ToString. Camp.Hero becomes "Hero", rarity 3
	/// becomes "3", and true becomes "True", since bool.ToString capitalizes.
	/// </summary>
	DungeonData.StrategyData getStrategyData(DCPlayer.Camp camp, int rarity, bool strict)
	{
		DungeonData.StrategyData ret = new DungeonData.StrategyData();
		ret.name = "NearRarityStrategy";
		ret.param = new Dictionary<string, string>();
		ret.param["camp"] = camp.ToString();
		ret.param["rarity"] = rarity.ToString();
		ret.param["strict"] = strict.ToString();
		return ret;
	}
}
