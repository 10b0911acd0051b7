/*
 * Checks the dungeon strategy "PointsStrategy", whose only parameter is a string of
 * semicolon-separated "x,y" points such as "2,2;4,4". Each case resets the board, installs the
 * strategy, fills the dungeon hand with MoveToBattlefield cards and passes at heroIdle. It then
 * checks which cells are occupied. The last case covers every listed point with an obstruction and
 * expects no play at all.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestPointsStrategy : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("base test");
		yield return StartCoroutine(testPoints1());
		yield return StartCoroutine(testPoints2());
		yield return StartCoroutine(testNoValidPoints());
		endTestCaseGroup();

		yield return pass("heroIdle");
	}

	/// <summary>
	/// Two points and two cards; after two passes both 2,2 and 4,4 are expected to hold a unit.
	/// </summary>
	IEnumerator testPoints1()
	{
		resetBattlefield();

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = getStrategyData("2,2;4,4");
		resetDungeonStrategy(strategyData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultChessmanData());
		ls.Add(defaultChessmanData());
		resetDungeonHand(ls);

		yield return pass("heroIdle");
		yield return pass("heroIdle");

		Chessman chessman;
		test(gm.bf.unitController.tryGetChessman(new Vector3(2,2), out chessman), true, "should place on 2,2");
		test(gm.bf.unitController.tryGetChessman(new Vector3(4,4), out chessman), true, "should place on 4,4");
	}

	/// <summary>
	/// One point but two cards. Only 3,3 is asserted, so where the second card goes is not checked
	/// here.
	/// </summary>
	IEnumerator testPoints2()
	{
		resetBattlefield();

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = getStrategyData("3,3");
		resetDungeonStrategy(strategyData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultChessmanData());
		ls.Add(defaultChessmanData());
		resetDungeonHand(ls);

		yield return pass("heroIdle");
		yield return pass("heroIdle");

		Chessman chessman;
		test(gm.bf.unitController.tryGetChessman(new Vector3(3,3), out chessman), true, "should place on 3,3");
	}

	IEnumerator testNoValidPoints()
	{
		resetBattlefield(null);

		// Covers every cell from 0,0 to 4,4 except the origin, creating 24 obstruction
		// enchantments.
		for(int x = 0; x < 5; x++) {
			for(int z = 0; z < 5; z++) {
				// The two-argument Vector3 constructor fills x and y, so the loop variable named z
				// ends up in the y component.
				Vector3 p = new Vector3(x, z);
				// The origin stays open but is not in the strategy's point list "1,0", so a count
				// of 0 shows the strategy does not play on a free cell it was not given.
				if(p == Vector3.zero) {
					continue;
				}
				createEnchantment(obstructionData(), p);
			}
		}

		yield return new WaitForSeconds(1);

		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = getStrategyData("1,0");
		resetDungeonStrategy(strategyData);

		List<ChessmanData> ls = new List<ChessmanData>();
		ls.Add(defaultChessmanData());
		resetDungeonHand(ls);

		yield return pass("heroIdle");

		test(gm.bf.unitController.getChessmanList().Count, 0, "no valid points to play");
	}

	DungeonData.StrategyData getStrategyData(string points)
	{
		DungeonData.StrategyData ret = new DungeonData.StrategyData();
		ret.name = "PointsStrategy";
		ret.param = new Dictionary<string, string>();
		ret.param["points"] = points;
		return ret;
	}

	/// <summary>
	/// An enchantment whose single condition is named "Obstruction"; the cases here use it to close
	/// cells.
	/// </summary>
	EnchantmentData obstructionData()
	{
		EnchantmentData ret = defaultEnchantmentData();
		ret.conditions = new ConditionData[1];
		ret.conditions[0] = new ConditionData();
		ret.conditions[0].name = "Obstruction";
		return ret;
	}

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
