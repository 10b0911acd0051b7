/*
 * Runs a NearAddonStrategy dungeon strategy through four scripted battles and checks which board
 * cells end up occupied. Each case builds a fresh battlefield with two seeded chessmen, installs
 * one strategy entry from getStrategyData, fills the dungeon hand with plain movable units, then
 * passes turns and probes the cells next to the seeded pieces with tryGetChessman. startTest runs
 * the cases in order, and each case relies on the reset helpers to replace the previous case's
 * board, strategy and hand. The seeded pieces carry either an ExtraPower condition or a Backfire
 * leader-skill component. The expectations show which camp and which addon names the strategy's
 * params let through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class TestNearAddonStrategy : GamePlayTestScript
{
	
	/// <summary>
	/// The first setup waits for heroIdle. Each case coroutine is awaited before the next starts,
	/// so cases never overlap on the shared battlefield.
	/// </summary>
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("camp");
		yield return StartCoroutine(testCampHero());
		yield return StartCoroutine(testCampAll());
		endTestCaseGroup();
		
		startTestCaseGroup("addons");
		yield return StartCoroutine(testAddons1());
		yield return StartCoroutine(testAddons2());
		endTestCaseGroup();
	}
	
	/// <summary>
	/// Tests the Hero camp filter. Both seeded pieces carry ExtraPower, a Hero piece at (0,0) and a
	/// Dungeon piece at (3,3), but the strategy is limited to Camp.Hero. Three hand cards are used
	/// over three passes. The test expects the three neighbours of (0,0) with non-negative
	/// coordinates, (1,0), (1,1) and (0,1), to be filled. Cells around the Dungeon piece are not
	/// probed.
	/// </summary>
	IEnumerator testCampHero()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0,0),
			new Vector3(3,3),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = extraPowerChessman().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = extraPowerChessman().toJson();
		
		resetBattlefield(startData);
		
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[]
		{
			getStrategyData(DCPlayer.Camp.Hero, "ExtraPower"),
		};
		
		resetDungeonStrategy(strategyData);
		
		List<ChessmanData> hand = new List<ChessmanData>
		{
			defaultChessmanData(),
			defaultChessmanData(),
			defaultChessmanData(),
		};
		
		resetDungeonHand(hand);
		// Makes one pass per card in hand, so the number of passes matches the three placements
		// the checks below expect.
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		
		Chessman outChessman;
		
		// tryGetChessman returning true only shows that some chessman occupies the cell.
		// outChessman itself is never inspected.
		test(gm.bf.unitController.tryGetChessman(new Vector3(1,0), out outChessman), true, "should place on 1,0");
		test(gm.bf.unitController.tryGetChessman(new Vector3(1,1), out outChessman), true, "should place on 1,1");
		test(gm.bf.unitController.tryGetChessman(new Vector3(0,1), out outChessman), true, "should place on 0,0");
	}
	
	/// <summary>
	/// Tests Camp.All with the same kind of setup, but the Dungeon piece moves to (4,4) and six
	/// cards are used. The expected cells are the three neighbours of (0,0) plus the three of
	/// (4,4): (4,3), (3,4) and (3,3).
	/// </summary>
	IEnumerator testCampAll()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0,0),	// Hero
			new Vector3(4,4),	// Dungeon
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = extraPowerChessman().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = extraPowerChessman().toJson();
		
		resetBattlefield(startData);
		
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[]
		{
			getStrategyData(DCPlayer.Camp.All, "ExtraPower"),
		};
		
		resetDungeonStrategy(strategyData);
		
		List<ChessmanData> hand = new List<ChessmanData>
		{
			defaultChessmanData(),
			defaultChessmanData(),
			defaultChessmanData(),
			defaultChessmanData(),
			defaultChessmanData(),
			defaultChessmanData(),
		};
		
		resetDungeonHand(hand);
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		
		Chessman outChessman;
		
		test(gm.bf.unitController.tryGetChessman(new Vector3(1,0), out outChessman), true, "should place on 1,0");
		test(gm.bf.unitController.tryGetChessman(new Vector3(1,1), out outChessman), true, "should place on 1,1");
		test(gm.bf.unitController.tryGetChessman(new Vector3(0,1), out outChessman), true, "should place on 0,0");
		test(gm.bf.unitController.tryGetChessman(new Vector3(4,3), out outChessman), true, "should place on 4,3");
		test(gm.bf.unitController.tryGetChessman(new Vector3(3,4), out outChessman), true, "should place on 3,4");
		test(gm.bf.unitController.tryGetChessman(new Vector3(3,3), out outChessman), true, "should place on 3,3");
	}
	
	/// <summary>
	/// Both seeded pieces are Hero camp: (0,0) with ExtraPower and (4,4) with Backfire. With the
	/// comma-joined addons "ExtraPower,Backfire", neighbours of both pieces are expected to fill,
	/// so either addon alone is enough for a piece to qualify.
	/// </summary>
	IEnumerator testAddons1()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0,0),
			new Vector3(4,4),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = extraPowerChessman().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = backfireChessman().toJson();
		
		resetBattlefield(startData);
		
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[]
		{
			getStrategyData(DCPlayer.Camp.Hero, "ExtraPower,Backfire"),
		};
		
		resetDungeonStrategy(strategyData);
		
		List<ChessmanData> hand = new List<ChessmanData>
		{
			defaultChessmanData(),
			defaultChessmanData(),
			defaultChessmanData(),
			defaultChessmanData(),
			defaultChessmanData(),
			defaultChessmanData(),
		};
		
		resetDungeonHand(hand);
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		
		Chessman outChessman;
		
		test(gm.bf.unitController.tryGetChessman(new Vector3(1,0), out outChessman), true, "should place on 1,0");
		test(gm.bf.unitController.tryGetChessman(new Vector3(1,1), out outChessman), true, "should place on 1,1");
		test(gm.bf.unitController.tryGetChessman(new Vector3(0,1), out outChessman), true, "should place on 0,0");
		test(gm.bf.unitController.tryGetChessman(new Vector3(4,3), out outChessman), true, "should place on 4,3");
		test(gm.bf.unitController.tryGetChessman(new Vector3(3,4), out outChessman), true, "should place on 3,4");
		test(gm.bf.unitController.tryGetChessman(new Vector3(3,3), out outChessman), true, "should place on 3,3");
	}
	
	/// <summary>
	/// Uses the same board as testAddons1, but only "Backfire" is listed. The ExtraPower piece at
	/// (0,0) no longer qualifies, so its three neighbours must stay empty while the three cells
	/// around the Backfire piece at (4,4) are filled.
	/// </summary>
	IEnumerator testAddons2()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0,0),
			new Vector3(4,4),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = extraPowerChessman().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = backfireChessman().toJson();
		
		resetBattlefield(startData);
		
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[]
		{
			getStrategyData(DCPlayer.Camp.Hero, "Backfire"),
		};
		
		resetDungeonStrategy(strategyData);
		
		List<ChessmanData> hand = new List<ChessmanData>
		{
			defaultChessmanData(),
			defaultChessmanData(),
			defaultChessmanData(),
			defaultChessmanData(),
			defaultChessmanData(),
			defaultChessmanData(),
		};
		
		resetDungeonHand(hand);
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		
		Chessman outChessman;
		
		test(gm.bf.unitController.tryGetChessman(new Vector3(1,0), out outChessman), false, "should not place on 1,0");
		test(gm.bf.unitController.tryGetChessman(new Vector3(1,1), out outChessman), false, "should not place on 1,1");
		test(gm.bf.unitController.tryGetChessman(new Vector3(0,1), out outChessman), false, "should not place on 0,0");
		test(gm.bf.unitController.tryGetChessman(new Vector3(4,3), out outChessman), true, "should place on 4,3");
		test(gm.bf.unitController.tryGetChessman(new Vector3(3,4), out outChessman), true, "should place on 3,4");
		test(gm.bf.unitController.tryGetChessman(new Vector3(3,3), out outChessman), true, "should place on 3,3");
	}
	
	/// <summary>
	/// Adds a single ExtraPower condition to a default piece. It keeps the MoveToBattlefield
	/// component that defaultChessmanData sets.
	/// </summary>
	ChessmanData extraPowerChessman()
	{
		var chessmanData = defaultChessmanData();
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "ExtraPower";
		return chessmanData;
	}
	
	ChessmanData backfireChessman()
	{
		var chessmanData = defaultChessmanData();
		// Replaces the whole components array that defaultChessmanData set. The result is that
		// this piece carries only the Backfire OnLeaderSkill component and no MoveToBattlefield
		// action.
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
		chessmanData.components[0].name = "Backfire";
		return chessmanData;
	}
	
	/// <summary>
	/// Builds the strategy entry only from its name and string params. camp is stored through the
	/// enum's ToString, so Camp.Hero becomes "Hero" and Camp.All becomes "All". addons is passed
	/// through unchanged, so a list stays one comma-joined string such as "ExtraPower,Backfire".
	/// </summary>
	DungeonData.StrategyData getStrategyData(DCPlayer.Camp camp, string addons)
	{
		DungeonData.StrategyData strategyData = new DungeonData.StrategyData();
		strategyData.name = "NearAddonStrategy";
		strategyData.param = new Dictionary<string, string>();
		strategyData.param["camp"] = camp.ToString();
		strategyData.param["addons"] = addons;
		return strategyData;
	}
	
	/// <summary>
	/// Every hand card and every seeded piece in these tests starts from this data. The chained
	/// assignment sets both hp and maxHp to 99. The components array from the base data is replaced
	/// by a single ChessmanAction component named MoveToBattlefield.
	/// </summary>
	protected override ChessmanData defaultChessmanData()
	{
		var chessmanData = base.defaultChessmanData();
		chessmanData.hp = chessmanData.maxHp = 99;
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		return chessmanData;
	}
	
}
