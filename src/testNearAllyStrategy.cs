/*
 * Exercises the NearAllyStrategy dungeon strategy in six scripted scenarios: allies only, enemies
 * only, allies and enemies, an empty board, a board filled with pieces, and a board covered by
 * obstruction enchantments. Each case resets the battlefield with Dungeon or Hero pieces built by
 * defaultData and puts one id "0" unit in the dungeon hand. It then installs a single strategy
 * entry whose chesspieces list names "0" and passes to battleStart. Some checks take the last
 * chessman from sortByOrder and require it to stand on an allowed cell or to keep the seeded
 * maxHp. Others ask the strategy's checkCurrentChessman directly whether the hand card qualifies.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Collections;

public class TestNearAllyStrategy : GamePlayTestScript
{
    /// <summary>
    /// testWithFullBoard and testFullEnchantment share one group. The other groups each wrap a
    /// single case, and every case coroutine is awaited before the next group begins.
    /// </summary>
    public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Test with only friends on field");
		yield return StartCoroutine(testWithFriendsOnField());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with only enemies on field");
		yield return StartCoroutine(testWithEnemiesOnField());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with friends and enemies on field");
		yield return StartCoroutine(testWithFriendsAndEnemiesOnField());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with no unit on field");
		yield return StartCoroutine(testWithNoUnitOnField());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with full board");
		yield return StartCoroutine(testWithFullBoard());
		yield return StartCoroutine(testFullEnchantment());
		endTestCaseGroup();
	}
    
	/// <summary>
	/// Places three Dungeon allies at (0,1), (1,0) and (1,1); their customize data sets id "1".
	/// willBePutPoints lists every empty cell touching an ally, diagonals included. For example,
	/// (2,2) is allowed only because it touches (1,1) diagonally, and (0,0) touches all three
	/// allies.
	/// </summary>
	IEnumerator testWithFriendsOnField()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0, 1),
			new Vector3(1, 0),
			new Vector3(1, 1),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon),
		};
		
		startData[0].customize = defaultData("1", 2, 4, 4).toJson();
		startData[1].customize = defaultData("1", 2, 4, 4).toJson();
		startData[2].customize = defaultData("1", 2, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>
		{
			defaultData("0", 2, 4, 4),
		};
	   
		resetDungeonHand(hand);
		
		var strategy = new DungeonData.StrategyData[]
		{
            new DungeonData.StrategyData()
		};
		
		strategy[0].name = "NearAllyStrategy";
		strategy[0].chesspieces = new string[] {"0"};
		
		resetDungeonStrategy(strategy);
		
		Vector3[] willBePutPoints = new Vector3[]
		{
		    new Vector3(0, 0),
            new Vector3(0, 2),
            new Vector3(1, 2),
            new Vector3(2, 0),
            new Vector3(2, 1),
            new Vector3(2, 2)
		};
		
        yield return pass("battleStart");
		// The check expects the newly summoned unit to be the last entry returned by sortByOrder.
		// Its point must be one of willBePutPoints.
		List<Chessman> chessmanList = gm.bf.unitController.sortByOrder();
		test(isPointValid(chessmanList[chessmanList.Count - 1].point, willBePutPoints), true, "Should put on near allies");
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// Only Hero-camp pieces are seeded, so no Dungeon ally exists for the hand unit to stand next
	/// to.
	/// </summary>
	IEnumerator testWithEnemiesOnField()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0, 1),
			new Vector3(1, 0),
			new Vector3(1, 1),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero),
		};
		
		startData[0].customize = defaultData("1", 2, 4, 4).toJson();
		startData[1].customize = defaultData("1", 2, 4, 4).toJson();
		startData[2].customize = defaultData("1", 2, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>
		{
			defaultData("0", 2, 4, 4),
		};
	   
		resetDungeonHand(hand);
		
		var strategy = new DungeonData.StrategyData[]
		{
            new DungeonData.StrategyData()
		};
		
		strategy[0].name = "NearAllyStrategy";
		strategy[0].chesspieces = new string[] {"0"};
		
		resetDungeonStrategy(strategy);
		
		yield return pass("battleStart");
		// Queries the first installed strategy with the game manager, the dungeon and the first
		// hand card, and expects false.
		test(gm.dungeon.dungeonStrategy[0].checkCurrentChessman(gm, gm.dungeon, gm.dungeon.hand[0]), false, "Dungeon hand doesn't match the strategy");
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// Places Dungeon allies at (0,1) and (1,1) and Hero enemies at (3,1) and (4,1). The allowed
	/// cells are only the empty neighbours of the two allies. (2,1) touches both the ally at (1,1)
	/// and the enemy at (3,1) and is still accepted. A cell such as (4,0), which touches only
	/// enemies, is not in the list.
	/// </summary>
	IEnumerator testWithFriendsAndEnemiesOnField()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0, 1),
			new Vector3(1, 1),
			new Vector3(3, 1),
            new Vector3(4, 1)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero),
            new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero)
		};
		
		startData[0].customize = defaultData("1", 2, 4, 4).toJson();
		startData[1].customize = defaultData("1", 2, 4, 4).toJson();
		startData[2].customize = defaultData("1", 2, 4, 4).toJson();
		startData[3].customize = defaultData("1", 2, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>
		{
			defaultData("0", 2, 4, 4),
		};
	   
		resetDungeonHand(hand);
		
		var strategy = new DungeonData.StrategyData[]
		{
            new DungeonData.StrategyData()
		};
		
		strategy[0].name = "NearAllyStrategy";
		strategy[0].chesspieces = new string[] {"0"};
		
		resetDungeonStrategy(strategy);
		
		Vector3[] willBePutPoints = new Vector3[]
		{
		    new Vector3(0, 0),
            new Vector3(1, 0),
            new Vector3(2, 0),
            new Vector3(2, 1),
            new Vector3(0, 2),
            new Vector3(1, 2),
            new Vector3(2, 2)
		};
		
        yield return pass("battleStart");
		List<Chessman> chessmanList = gm.bf.unitController.sortByOrder();
		test(isPointValid(chessmanList[chessmanList.Count - 1].point, willBePutPoints), true, "Should put on near allies");
		yield return waitForState("heroIdle");
	}

	IEnumerator testWithNoUnitOnField()
	{
		// Calls resetBattlefield with no start data, leaving no chessman for the strategy to place
		// the hand card next to. The strategy is therefore expected to reject the card.
		resetBattlefield();

		List<ChessmanData> hand = new List<ChessmanData>
		{
			defaultData("0", 2, 4, 4),
		};

		resetDungeonHand(hand);

		var strategy = new DungeonData.StrategyData[]
        {
            new DungeonData.StrategyData()
        };

		strategy[0].name = "NearAllyStrategy";
		strategy[0].chesspieces = new string[] { "0" };

		resetDungeonStrategy(strategy);

		yield return pass("battleStart");
		test(gm.dungeon.dungeonStrategy[0].checkCurrentChessman(gm, gm.dungeon, gm.dungeon.hand[0]), false, "Dungeon hand doesn't match the strategy");
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// Fills all 25 cells of a 5 by 5 grid with Dungeon pieces of maxHp 99. Each cell's index is
	/// i*5 + j, so i=2 and j=3 gives index 13 at (2,3).
	/// </summary>
	IEnumerator testWithFullBoard()
	{
		Vector3[] points = new Vector3[25];
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
        for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				int index = i * 5 + j;
				points[index] = new Vector3(i, j);
				startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Dungeon);
				startData[index].customize = defaultData("0", 2, 99, 99).toJson();
			}
		}
		
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>
		{
			defaultData("0", 2, 4, 4),
		};
	   
		resetDungeonHand(hand);
		
		var strategy = new DungeonData.StrategyData[]
		{
            new DungeonData.StrategyData()
		};
		
		strategy[0].name = "NearAllyStrategy";
		strategy[0].chesspieces = new string[] {"0"};
		
		resetDungeonStrategy(strategy);
		
        yield return pass("battleStart");
		List<Chessman> chessmanList = gm.bf.unitController.sortByOrder();
		// The hand card has maxHp 4, unlike every seeded piece. The check relies on the last unit
		// in sortByOrder still reporting 99, which shows the hand card was not placed.
		test(chessmanList[chessmanList.Count - 1].maxHp, 99f, "Should not put if the board is full");
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// Lays an obstruction enchantment on every battlefield cell, owned by the given camp. x runs
	/// over gm.bf.columnNum and y over rowNum.
	/// </summary>
	void createObstructionFull(DCPlayer.Camp camp)
	{
		for (int i = 0; i < gm.bf.columnNum; i++) 
		{
			for (int j = 0; j < gm.bf.rowNum; j++) 
			{
				createEnchantment(obstructionEnchantmentData(), new Vector3(i, j), camp);
			}
		}
	}
	
	/// <summary>
	/// Seeds one Dungeon ally at (1,1) so that neighbouring cells exist, then covers every cell
	/// with a Neutral obstruction, the ally's own cell included.
	/// </summary>
	IEnumerator testFullEnchantment()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(1, 1),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData("1", 2, 4, 4).toJson();
		resetBattlefield(startData);

		createObstructionFull(DCPlayer.Camp.Neutral);
		
		List<ChessmanData> hand = new List<ChessmanData>
		{
			defaultData("0", 2, 4, 4),
		};

		resetDungeonHand(hand);
		
		var strategy = new DungeonData.StrategyData[]
		{
			new DungeonData.StrategyData()
		};
		
		strategy[0].name = "NearAllyStrategy";
		strategy[0].chesspieces = new string[] {"0"};
		resetDungeonStrategy(strategy);

		yield return pass("battleStart");
		// Counts chessmen with the All filter level. A count of 1 means only the seeded ally is on
		// the board, so the hand unit was not summoned anywhere.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "Cannot summon on an obstruction enchantment");
	}
	
	/// <summary>
	/// Builds a unit with the given id, hp and maxHp, stores power as both power and originalPower,
	/// and adds a single MoveToBattlefield action component. Hand cards use id "0", the id listed
	/// in the strategy's chesspieces.
	/// </summary>
	ChessmanData defaultData(string id, float power, float hp, float maxHp)
	{
	    var chessmanData = new ChessmanData();
		chessmanData.id = id;
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = power;
		chessmanData.hp = hp;
		chessmanData.maxHp = maxHp;
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		return chessmanData;
	}
	
	/// <summary>
	/// Starts from the default enchantment data and replaces its conditions with a single
	/// Obstruction condition.
	/// </summary>
	EnchantmentData obstructionEnchantmentData()
	{
		var enchantmentData = defaultEnchantmentData();
		enchantmentData.conditions = new ConditionData[1];
		enchantmentData.conditions[0] = new ConditionData();
		enchantmentData.conditions[0].name = "Obstruction";
		return enchantmentData;
	}
}
