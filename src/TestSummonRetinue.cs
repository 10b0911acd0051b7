/*
 * Checks the SummonRetinue component that runs when a hero card enters the battlefield. It covers
 * how many retinue units appear for a given summonData and whether Near placement fills only the
 * eight points around the played card. It also checks that occupied and outside points are skipped
 * and that a retinue placed on a castle point takes the castle. Each case resets the board and
 * puts one card from getChessmanData into the hero hand. It then yields on pass("heroIdle"), plays
 * the card with playHandChessmanOn and counts or looks up chessmen through unitController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class TestSummonRetinue : GamePlayTestScript
{
	public TestSummonRetinue()
	{
	}

	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test summon retinue");

		yield return this.StartCoroutine(this.testSummonRetinue1());
		yield return this.StartCoroutine(this.testSummonRetinue2());
		yield return this.StartCoroutine(this.testSummonRetinue3());
		yield return this.StartCoroutine(this.testSummonRetinue4());

		endTestCaseGroup();

		startTestCaseGroup("Test summon range");

		yield return this.StartCoroutine(this.testSummonRange1());
		yield return this.StartCoroutine(this.testSummonRange2());

		endTestCaseGroup();

		startTestCaseGroup("Test summon on castle");

		yield return this.StartCoroutine(this.testSummonOnCastle());

		endTestCaseGroup();
		yield break;
	}

	private IEnumerator testSummonRetinue1()
	{
		var point = new Vector3(2,2);
		var componentData = getSummonRetinueData("All", "[[\"1\", \"1\"]]");
		var chessmanData = getChessmanData(componentData);

		resetBattlefield();

		var cardList = new List<ChessmanData>();
		cardList.Add(chessmanData);
		resetHeroHand(cardList);

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0,point);

		// The count includes the played card itself, so one entry in summonData gives 1 + 1 = 2
		// chessmen.
		test(this.gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2,"Should summon a unit chessman on battlefield");
	}

	private IEnumerator testSummonRetinue2()
	{
		var point = new Vector3(2,2);
		var componentData = getSummonRetinueData("All", "[[\"1\", \"1\"], [\"1\", \"1\"]]");
		var chessmanData = getChessmanData(componentData);

		resetBattlefield();

		var cardList = new List<ChessmanData>();
		cardList.Add(chessmanData);
		resetHeroHand(cardList);

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0,point);

		// Two entries in summonData give two retinues, so 1 + 2 = 3 chessmen.
		test(this.gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count,3,"Should summon 2 units on battlefield");
	}

	private IEnumerator testSummonRetinue3()
	{
		var point = new Vector3(2,2);
		// The second entry is [null, null]; the test expects it to summon nothing, leaving 1 + 1 =
		// 2 chessmen.
		var componentData = getSummonRetinueData("All", "[[\"1\", \"1\"], [null, null]]");
		var chessmanData = getChessmanData(componentData);

		resetBattlefield();

		var cardList = new List<ChessmanData>();
		cardList.Add(chessmanData);
		resetHeroHand(cardList);

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0,point);

		test(this.gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2,"Should summon a unit on battlefield");
	}

	private IEnumerator testSummonRetinue4()
	{
		var point = new Vector3(2,2);
		// Eight dungeon chessmen fill every neighbour of (2,2), leaving no Near point free for the
		// two requested retinues.
		var enemyPoints = new Vector3[]{
			new Vector3(1,1), new Vector3(2,1), new Vector3(3,1),
			new Vector3(1,2),                   new Vector3(3,2),
			new Vector3(1,3), new Vector3(2,3), new Vector3(3,3)
		};
		var startData = new DungeonChessmanStartData[enemyPoints.Length];
		for( var i = 0; i < enemyPoints.Length; i++ )
		{
			startData[i] = new DungeonChessmanStartData("0",enemyPoints[i],DCPlayer.Camp.Dungeon);
			startData[i].customize = getChessmanData(null,"chessman 3").toJson();
		}

		var componentData = getSummonRetinueData("Near", "[[\"1\", \"1\"], [\"1\", \"1\"]]");
		var chessmanData = getChessmanData(componentData);

		resetBattlefield(startData);

		var cardList = new List<ChessmanData>();
		cardList.Add(chessmanData);
		resetHeroHand(cardList);

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0,point);

		// Only hero chessmen are counted here, so the expected 1 is the played card alone.
		test(this.gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero,UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count,1,"Shouldn't summon any retinue since there is no space.");
	}

	private IEnumerator testSummonRange1()
	{
		var point = new Vector3(2,2);
		// Eight single-entry summons, one for each neighbouring point of the played card.
		var summonData = "[[\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"]]";
		var componentData = getSummonRetinueData("Near", summonData);
		var chessmanData = getChessmanData(componentData);

		resetBattlefield();

		var cardList = new List<ChessmanData>();
		cardList.Add(chessmanData);
		resetHeroHand(cardList);

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0,point);

		test(this.gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count,9,"Should summon 8 units on battlefield");

		// Walks the 3 by 3 block centred on the played point; offset (0,0) is the played card
		// itself, and the other eight points must each hold a retinue.
		for( var r = -1; r < 2; r ++ )
		{
			for( var c = -1; c < 2; c ++ )
			{

				var testPoint = point + new Vector3(c,r);
				Chessman chessman;
				test(gm.bf.unitController.tryGetChessman(testPoint,out chessman),true,string.Format("No chessman on test point {0}",testPoint));
			}
		}
	}

	private IEnumerator testSummonRange2()
	{
		// At the corner (0,0) only (1,0), (0,1) and (1,1) are inside the board, so only three of
		// the eight requested retinues can be placed, giving 1 + 3 = 4.
		var point = new Vector3(0,0);
		var summonData = "[[\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"], [\"1\"]]";
		var componentData = getSummonRetinueData("Near", summonData);
		var chessmanData = getChessmanData(componentData);

		resetBattlefield();

		var cardList = new List<ChessmanData>();
		cardList.Add(chessmanData);
		resetHeroHand(cardList);

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0,point);

		test(this.gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count,4,"Should summon 3 units on battlefield");

		for( var r = -1; r < 2; r ++ )
		{
			for( var c = -1; c < 2; c ++ )
			{

				var testPoint = point + new Vector3(c,r);
				Chessman chessman;
				// Points such as (-1,0) fall outside the board and must stay empty; the four
				// inside points, the played card's included, must each hold a chessman.
				if( gm.bf.isOutside(testPoint) )
				{
					test(gm.bf.unitController.tryGetChessman(testPoint,out chessman),false,string.Format("Shouldn't summon retinue on outside point {0}",testPoint));
				}else
				{
					test(gm.bf.unitController.tryGetChessman(testPoint,out chessman),true,string.Format("No chessman on test point {0}",testPoint));
				}
			}
		}
	}

	private IEnumerator testSummonOnCastle()
	{
		// Hero chessmen fill seven of the eight neighbours of (1,1); the only free neighbour is
		// (0,0), where the castle is placed next.
		var points = new Vector3[] {
			new Vector3(1,0), new Vector3(2,0),
			new Vector3(2,1),
			new Vector3(2,2), new Vector3(1,2),
			new Vector3(0,2), new Vector3(0,1)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		for( var i = 0; i < points.Length; i++ )
		{
			startData[i] = new DungeonChessmanStartData("0",points[i],DCPlayer.Camp.Hero);
			startData[i].customize = getChessmanData(null,"chessman 1").toJson();
		}
		resetBattlefield(startData);

		// init castle
		var castlePoint = Vector3.zero;
		// The castle is built, registered with castleController at (0,0) and moved by hand to that
		// point's local position before the card is played.
		var castle = gm.prefabCenter.createCastle();
		castle.init(0,0,0,0,GamePlayCastle.Style.Castle1,castlePoint);

		gm.bf.castleController.tryAddCastle(castle,castlePoint);
		castle.transform.localPosition = gm.bf.pointToLocalPosition(castlePoint);
		castle.gameObject.transform.localScale = Vector3.one;

		// play card
		var targetPoint = new Vector3(1,1);
		var componentData = getSummonRetinueData("Near", "[[\"1\", \"1\"]]");
		var chessmanData = getChessmanData(componentData);
		var cardList = new List<ChessmanData>();
		cardList.Add(chessmanData);
		resetHeroHand(cardList);

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0,targetPoint);

		// The single retinue can only land on (0,0), so the chessman there must be the one
		// recorded in castle.takenBy.
		var retinue = gm.bf.unitController.getChessman(Vector3.zero);
		test(retinue,castle.takenBy,"Retinue should take the castle");
		yield return null;
	}

	/// <summary>
	/// Every card gets a MoveToBattlefield action with param id "0". A non-null data argument is
	/// appended as a second component, so passing null builds a plain unit, used here for filler
	/// chessmen.
	/// </summary>
	private ChessmanData getChessmanData(ChessmanComponentData data = null, string spriteName = "chessman 0")
	{
		var data1 = new ChessmanData();
		data1.id = "0";
		data1.atlas = "chessman atlas 0";
		data1.sprite = spriteName;
		data1.power = 2;
		data1.hp = 4;
		data1.sp = 0;
		data1.type = Chessman.ChessmanType.Unit;

		var componentDataList = new List<ChessmanComponentData>();
		componentDataList.Add(new ChessmanComponentData());
		componentDataList[0].type = ChessmanComponent.Type.ChessmanAction;
		componentDataList[0].name = "MoveToBattlefield";
		componentDataList[0].param = new Dictionary<string, string>();
		componentDataList[0].param["id"] = "0";
		if( data != null )
		{
			componentDataList.Add(data);
		}
		data1.components = componentDataList.ToArray();
		return data1;
	}

	/// <summary>
	/// Wraps range and summonData as string params of a DidEnterBattlefield component named
	/// SummonRetinue; summonData is passed through as raw JSON text.
	/// </summary>
	private ChessmanComponentData getSummonRetinueData(string range,string summonData)
	{
		var componentData = new ChessmanComponentData();
		componentData.type = ChessmanComponent.Type.DidEnterBattlefield;
		componentData.name = "SummonRetinue";
		componentData.param = new Dictionary<string, string>();
		componentData.param["range"] = range;
		componentData.param["summonData"] = summonData;

		return componentData;
	}
}
