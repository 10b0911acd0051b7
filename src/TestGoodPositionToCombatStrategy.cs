/*
 * Checks that GoodPositionToCombatStrategy places no hand chessman once all 25 cells of the 5x5
 * board hold a Hero chessman. The single case fills the board and gives the dungeon one hand
 * chessman with the id the strategy lists in chesspieces. It then advances to battleStart and
 * checks the camp of the last chessman in sortByOrder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestGoodPositionToCombatStrategy : GamePlayTestScript
{
	public override IEnumerator startTest ()
	{
		yield return waitForState ("heroIdle");
		startTestCaseGroup ("Test with full board");
		yield return StartCoroutine (testWithFullBoard ());
		endTestCaseGroup ();
	}

	IEnumerator testWithFullBoard ()
	{
		Vector3 [] points = new Vector3 [25];
		DungeonChessmanStartData [] startData = new DungeonChessmanStartData [25];

		for (int x = 0; x < 5; x++) {
			for (int y = 0; y < 5; y++) {
				// x = 1, y = 2 gives index 7 and point (1, 2); the two loops together fill all 25
				// cells.
				int index = (x * 5 + y);
				points [index] = new Vector3 (x, y);
				startData [index] = new DungeonChessmanStartData ("0", points [index], DCPlayer.Camp.Hero);
				// Each board chessman's customize field holds the JSON of the same data used for
				// the hand chessman.
				startData [index].customize = defaultData ("0", 2, 4, 4).toJson ();
			}
		}

		resetBattlefield (startData);
		List<ChessmanData> handList = new List<ChessmanData> ();
		handList.Add (defaultData ("0", 2, 4, 4));
		resetDungeonHand (handList, null);
		DungeonData.StrategyData[] ss = new DungeonData.StrategyData [1];
		ss [0] = new DungeonData.StrategyData ();
		ss [0].name = "GoodPositionToCombatStrategy";
		ss [0].chesspieces = new string[] { "0" };
		resetDungeonStrategy (ss);
		yield return pass ("battleStart");

		List<Chessman> chessmanList = gm.bf.unitController.sortByOrder ();
		// Reads only the last chessman in the sortByOrder list and expects its camp to be Hero.
		test (chessmanList [chessmanList.Count - 1].camp, DCPlayer.Camp.Hero, "Should not put if the board is full");
		yield return waitForState ("heroIdle");
	}

	ChessmanData defaultData (string id, float power, float hp, float maxHp)
	{
		ChessmanData data = new ChessmanData ();
		data.id = id;
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[1];
		data.components [0] = new ChessmanComponentData ();
		data.components [0].type = ChessmanComponent.Type.ChessmanAction;
		data.components [0].name = "MoveToBattlefield";
		return data;
	}
}
