/*
 * Runs coroutine test cases for a dungeon strategy named FindEnchantmentStrategy. Each case resets
 * the battlefield and installs one strategy built by getStrategyData. It then places enchantments
 * at fixed grid points, fills the dungeon hand, advances play with pass and checks which cells
 * hold a chessman. startTest awaits each case through StartCoroutine, so the cases run strictly in
 * order, and each case's own resetBattlefield call clears the board left by the one before it. The
 * helpers at the end build the enchantment, obstruction and chessman data that the cases share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestFindEnchantmentStrategy : GamePlayTestScript
{
	public override IEnumerator startTest ()
	{
		// No case starts until the game reaches the heroIdle state.
		yield return waitForState ("heroIdle");
		startTestCaseGroup ("test id list");
		yield return StartCoroutine (testIdList ());
		endTestCaseGroup ();
		startTestCaseGroup ("test camp");
		yield return StartCoroutine (testCampDungeon ());
		yield return StartCoroutine (testCampHero ());
		yield return StartCoroutine (testCampHeroInvalid ());
		yield return StartCoroutine (testCampAll ());
		endTestCaseGroup ();
		yield return pass ("heroIdle");
	}

	IEnumerator testIdList ()
	{
		// The nine points cover every cell of the 3x3 block from (1,1) to (3,3): points[0] and
		// points[1] get the listed ids e_1 and e_2, and the other seven cells all get e_3.
		Vector3[] points = new Vector3[] {
			new Vector3 (1, 1),
			new Vector3 (3, 3),
			new Vector3 (2, 1),
			new Vector3 (3, 1),
			new Vector3 (1, 2),
			new Vector3 (2, 2),
			new Vector3 (3, 2),
			new Vector3 (1, 3),
			new Vector3 (2, 3),
		};

		resetBattlefield (null);
		// The enchantments param is a comma-separated id list, so this strategy is given two ids
		// and both matching cells are expected to end up occupied.
		resetDungeonStrategy (new DungeonData.StrategyData [] { getStrategyData (DCPlayer.Camp.Dungeon, "e_1,e_2") });
		// Every enchantment in this case carries the Obstruction condition, including the two
		// targeted ones, and all belong to the Dungeon camp, so only the id separates them.
		createEnchantment (obstructionData ("e_1"), points [0], DCPlayer.Camp.Dungeon);
		createEnchantment (obstructionData ("e_2"), points [1], DCPlayer.Camp.Dungeon);
		createEnchantment (obstructionData ("e_3"), points [2], DCPlayer.Camp.Dungeon);
		createEnchantment (obstructionData ("e_3"), points [3], DCPlayer.Camp.Dungeon);
		createEnchantment (obstructionData ("e_3"), points [4], DCPlayer.Camp.Dungeon);
		createEnchantment (obstructionData ("e_3"), points [5], DCPlayer.Camp.Dungeon);
		createEnchantment (obstructionData ("e_3"), points [6], DCPlayer.Camp.Dungeon);
		createEnchantment (obstructionData ("e_3"), points [7], DCPlayer.Camp.Dungeon);
		createEnchantment (obstructionData ("e_3"), points [8], DCPlayer.Camp.Dungeon);

		// WaitForSeconds suspends this coroutine for one second of scaled game time before the
		// hand is set.
		yield return new WaitForSeconds (1f);
		// Two hand chessmen are followed by two passes through heroIdle, matching the two cells
		// the assertions below expect to be occupied.
		resetDungeonHand (new List<ChessmanData> () { defaultChessmanData (), defaultChessmanData () }, null);
		yield return pass ("heroIdle");
		yield return pass ("heroIdle");

		Chessman unit = null;
		// Only the bool from tryGetChessman is checked; unit is filled as an out value and never
		// inspected.
		test (gm.bf.unitController.tryGetChessman (points [0], out unit), true, "should play on point[0]");
		test (gm.bf.unitController.tryGetChessman (points [1], out unit), true, "should play on point[1]");
	}

	IEnumerator testCampDungeon ()
	{
		// One e_1 enchantment per camp: Dungeon at (1,1), Hero at (3,3), Neutral at (2,1).
		// testCampHero and testCampAll reuse this layout and differ only in the camp passed to the
		// strategy.
		Vector3[] points = new Vector3[] { new Vector3 (1, 1), new Vector3 (3, 3), new Vector3 (2, 1) };

		resetBattlefield (null);
		resetDungeonStrategy (new DungeonData.StrategyData [] { getStrategyData (DCPlayer.Camp.Dungeon, "e_1") });
		createEnchantment (defaultEnchantmentData ("e_1"), points [0], DCPlayer.Camp.Dungeon);
		createEnchantment (defaultEnchantmentData ("e_1"), points [1], DCPlayer.Camp.Hero);
		createEnchantment (defaultEnchantmentData ("e_1"), points [2], DCPlayer.Camp.Neutral);

		yield return new WaitForSeconds (1f);
		resetDungeonHand (new List<ChessmanData> () { defaultChessmanData () }, null);
		yield return pass ("heroIdle");

		Chessman unit = null;
		// With camp Dungeon, the single hand chessman is expected on points[0], the cell whose
		// enchantment is Dungeon-owned.
		test (gm.bf.unitController.tryGetChessman (points [0], out unit), true, "should play on point[0]");
	}

	IEnumerator testCampHero ()
	{
		Vector3[] points = new Vector3[] { new Vector3 (1, 1), new Vector3 (3, 3), new Vector3 (2, 1) };

		resetBattlefield (null);
		resetDungeonStrategy (new DungeonData.StrategyData [] { getStrategyData (DCPlayer.Camp.Hero, "e_1") });
		createEnchantment (defaultEnchantmentData ("e_1"), points [0], DCPlayer.Camp.Dungeon);
		createEnchantment (defaultEnchantmentData ("e_1"), points [1], DCPlayer.Camp.Hero);
		createEnchantment (defaultEnchantmentData ("e_1"), points [2], DCPlayer.Camp.Neutral);

		yield return new WaitForSeconds (1f);
		resetDungeonHand (new List<ChessmanData> () { defaultChessmanData () }, null);
		yield return pass ("heroIdle");

		Chessman unit = null;
		// With camp Hero, the expected cell moves to points[1], the Hero-owned enchantment at
		// (3,3).
		test (gm.bf.unitController.tryGetChessman (points [1], out unit), true, "should play on point[1]");
	}

	IEnumerator testCampHeroInvalid ()
	{
		// Covers the whole 5x5 grid, so every cell carries an e_1 obstruction.
		Vector3[] points = new Vector3[25];

		resetBattlefield (null);
		resetDungeonStrategy (new DungeonData.StrategyData [] { getStrategyData (DCPlayer.Camp.Hero, "e_1") });

		for (int row = 0; row < 5; row++) {
			for (int col = 0; col < 5; col++) {
				// Row-major index with x as the column: row 2, col 3 gives i = 13 and point (3,
				// 2).
				int i = row * 5 + col;
				points [i] = new Vector3 (col, row);
				// Only (0,0), at i = 0, goes to the Dungeon camp; the other 24 cells belong to
				// Hero, the camp the strategy asks for.
				if (points [i] == Vector3.zero) {
					createEnchantment (obstructionData ("e_1"), points [i], DCPlayer.Camp.Dungeon);
				} else {
					createEnchantment (obstructionData ("e_1"), points [i], DCPlayer.Camp.Hero);
				}
			}
		}

		yield return new WaitForSeconds (1f);
		resetDungeonHand (new List<ChessmanData> () { defaultChessmanData () }, null);
		yield return pass ("heroIdle");
		// Counts every chessman on the battlefield; zero means the hand chessman was not placed on
		// any cell.
		test (gm.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.All).Count, 0, "do not play hand chessman since no valid points");
	}

	IEnumerator testCampAll ()
	{
		Vector3[] points = new Vector3[] { new Vector3 (1, 1), new Vector3 (3, 3), new Vector3 (2, 1) };

		resetBattlefield (null);
		// Camp All is expected to match all three owners, so three hand chessmen and three passes
		// should fill every point.
		resetDungeonStrategy (new DungeonData.StrategyData [] { getStrategyData (DCPlayer.Camp.All, "e_1") });
		createEnchantment (defaultEnchantmentData ("e_1"), points [0], DCPlayer.Camp.Dungeon);
		createEnchantment (defaultEnchantmentData ("e_1"), points [1], DCPlayer.Camp.Hero);
		createEnchantment (defaultEnchantmentData ("e_1"), points [2], DCPlayer.Camp.Neutral);

		yield return new WaitForSeconds (1f);
		resetDungeonHand (new List<ChessmanData> () { defaultChessmanData (), defaultChessmanData (), defaultChessmanData () }, null);
		yield return pass ("heroIdle");
		yield return pass ("heroIdle");
		yield return pass ("heroIdle");

		Chessman unit = null;
		test (gm.bf.unitController.tryGetChessman (points [0], out unit), true, "should play on point[0]");
		test (gm.bf.unitController.tryGetChessman (points [1], out unit), true, "should play on point[1]");
		test (gm.bf.unitController.tryGetChessman (points [2], out unit), true, "should play on point[2]");
	}

	DungeonData.StrategyData getStrategyData (DCPlayer.Camp camp, string ids)
	{
		DungeonData.StrategyData strategy = new DungeonData.StrategyData ();
		// The camp is stored as the enum member's name, so DCPlayer.Camp.Hero becomes "Hero".
		strategy.name = "FindEnchantmentStrategy";
		strategy.param = new Dictionary<string, string> ();
		strategy.param ["camp"] = camp.ToString ();
		strategy.param ["enchantments"] = ids;
		return strategy;
	}

	EnchantmentData defaultEnchantmentData (string id)
	{
		// Overloads rather than overrides: it calls the parameterless base version and only sets
		// the id.
		EnchantmentData enchantment = base.defaultEnchantmentData ();
		enchantment.id = id;
		return enchantment;
	}

	EnchantmentData obstructionData (string id)
	{
		// The parameterless call resolves to the base method, since this class's overload takes a
		// string; the new conditions array replaces any conditions the base data had.
		EnchantmentData enchantment = defaultEnchantmentData ();
		enchantment.id = id;
		enchantment.conditions = new ConditionData[1];
		enchantment.conditions [0] = new ConditionData ();
		enchantment.conditions [0].name = "Obstruction";
		return enchantment;
	}

	protected override ChessmanData defaultChessmanData ()
	{
		ChessmanData data = base.defaultChessmanData ();
		// As an override, this supplies the data for every hand chessman in these cases; the
		// components array replaces whatever the base supplied with a single MoveToBattlefield
		// action.
		data.hp = data.maxHp = 99;
		data.components = new ChessmanComponentData[1];
		data.components [0] = new ChessmanComponentData ();
		data.components [0].type = ChessmanComponent.Type.ChessmanAction;
		data.components [0].name = "MoveToBattlefield";
		return data;
	}
}
