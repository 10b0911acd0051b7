/*
 * Tests a leader skill that moves an allied unit to another point, built from the
 * SelectThenActionOnPoint component with the "ImpMoveUnit" implementation. startTest waits for
 * heroIdle, then runs ten scenarios in order inside one test case group. In each scenario the unit
 * to move is chosen with setSelectedPoint on the leader's first IChessmanAction, and
 * useLeaderSkillOn supplies only the destination. The scenarios check whether the destination
 * becomes occupied and whether canPlay refuses when no move is possible. They also check castle hp
 * after taking and leaving a castle, aura power as a unit enters or leaves an aura, and that
 * moving does not trigger enter-battlefield effects. Builders produce Unit data with a
 * MoveToBattlefield action and optional aura, alert or resonance components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestMoveUnit : GamePlayTestScript
{
	// -- override --
	public override IEnumerator startTest()
	{
		// Scenarios start only after the game first reaches heroIdle.
		yield return waitForState(GAME_STATE.heroIdle);

		startTestCaseGroup("Base testing");
		yield return StartCoroutine(testBaseMove());
		yield return StartCoroutine(testNoAllies());
		yield return StartCoroutine(testNoEmptyPoint());
		yield return StartCoroutine(testZeroHp());
		yield return StartCoroutine(testTakeCastle());
		yield return StartCoroutine(testLeaveCastle());
		yield return StartCoroutine(testChest());
		yield return StartCoroutine(testEnterAura());
		yield return StartCoroutine(testAuraMove());
		yield return StartCoroutine(testEnterBattlefieldEvent());
		endTestCaseGroup();
	}

	IEnumerator testBaseMove()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(4, 4),
		};
		GamePlayTestScript.DungeonChessmanStartData[] startData = new GamePlayTestScript.DungeonChessmanStartData[1];
		// A single hero unit at (4,4) is selected and moved to the origin. The check is whether
		// any chessman now stands at (0,0).
		startData[0] = new GamePlayTestScript.DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData().toJson();
		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		Vector3 targetPoint = Vector3.zero;
		// The 'as' cast returns null if the leader's first action is another type; leaderData
		// always builds a SelectThenActionOnPoint here.
		SelectThenActionOnPoint action = gm.hero.leader[0].getComponents<IChessmanAction>()[0] as SelectThenActionOnPoint;
		action.setSelectedPoint(points[0]);
		yield return useLeaderSkillOn(0, targetPoint);
		Chessman c = null;
		test(gm.bf.unitController.tryGetChessman(targetPoint, out c), true, "should move chessman to target point");
	}

	IEnumerator testNoAllies()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(4, 4),
		};
		GamePlayTestScript.DungeonChessmanStartData[] startData = new GamePlayTestScript.DungeonChessmanStartData[1];
		// The only unit belongs to the Dungeon, so the hero has no ally to select and canPlay is
		// expected to be false.
		startData[0] = new GamePlayTestScript.DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData().toJson();
		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		SelectThenActionOnPoint action = gm.hero.leader[0].getComponents<IChessmanAction>()[0] as SelectThenActionOnPoint;
		test(action.canPlay(), false, "cannot use skill if there's no valid allies");

		// No cast or state change happens here, so the coroutine only waits one second before
		// returning.
		yield return new WaitForSeconds(1);
	}

	IEnumerator testNoEmptyPoint()
	{
		Vector3[] points = new Vector3[25];
		GamePlayTestScript.DungeonChessmanStartData[] startData = new GamePlayTestScript.DungeonChessmanStartData[25];
		// Fills every point with c and r from 0 to 4 with a hero unit, stored at index c * 5 + r;
		// for example (2,3) goes to index 13. With no empty destination left, canPlay is expected
		// to be false.
		for (int c=0; c<5; ++c)
		{
			for (int r=0; r<5; ++r)
			{
				int index = c * 5 + r;
				Vector3 p = new Vector3(c, r);
				points[index] = p;
				startData[index] = new GamePlayTestScript.DungeonChessmanStartData("0", p, DCPlayer.Camp.Hero);
				startData[index].customize = defaultData().toJson();
			}
		}
		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		SelectThenActionOnPoint action = gm.hero.leader[0].getComponents<IChessmanAction>()[0] as SelectThenActionOnPoint;
		test(action.canPlay(), false, "cannot use skill if there's no empty points");

		yield return new WaitForSeconds(1);
	}

	/// <summary>
	/// 如果目标点上棋子死亡，现有机制会取消移动能力，原始行动策伲会取消
	/// </summary>
	IEnumerator testZeroHp()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(3, 2),
		};
		GamePlayTestScript.DungeonChessmanStartData[] startData = new GamePlayTestScript.DungeonChessmanStartData[2];
		// The selected hero unit has hp 1. Its Dungeon neighbour at (3,2) carries a Resonance
		// reaction to leader skills with power 99. The origin is expected to stay empty after the
		// cast.
		startData[0] = new GamePlayTestScript.DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData().toJson();
		startData[1] = new GamePlayTestScript.DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = resonanceChessmanData(99).toJson();
		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		SelectThenActionOnPoint action = gm.hero.leader[0].getComponents<IChessmanAction>()[0] as SelectThenActionOnPoint;
		action.setSelectedPoint(points[0]);

		yield return useLeaderSkillOn(0, Vector3.zero);
		Chessman c = null;
		test(gm.bf.unitController.tryGetChessman(Vector3.zero, out c), false, "Dont move unit if its hp is zero");
	}

	IEnumerator testTakeCastle()
	{
		// A first resetBattlefield call with no arguments comes before the one with start data.
		resetBattlefield();
		Vector3 castlePoint = new Vector3(4, 4);
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData().toJson();
		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		resetDungeonHand();
		SelectThenActionOnPoint action = gm.hero.leader[0].getComponents<IChessmanAction>()[0] as SelectThenActionOnPoint;
		action.setSelectedPoint(points[0]);
		// The castle at (4,4) is created after the board, hand and selection are set up. The hero
		// unit moves onto it, and dungeon campHp is expected to be 190 once the turn passes to
		// heroIdle.
		createCastle(castlePoint, 10, 10);
		yield return useLeaderSkillOn(0, castlePoint);
		yield return pass(GAME_STATE.heroIdle);
		test(gm.dungeon.campHp, 190, "Should take castle after moved");
	}

	IEnumerator testLeaveCastle()
	{
		resetBattlefield();
		Vector3 castlePoint = Vector3.zero;
		Vector3[] points = new Vector3[]
		{
			Vector3.zero,
		};
		// No start data is used here. The hero unit comes from the deck: it is drawn with
		// heroDrawFullHand and played from hand slot 0 onto the castle at the origin.
		createCastle(castlePoint, 10, 10);

		List<ChessmanData> heroDeck = new List<ChessmanData>();
		heroDeck.Add(defaultData());
		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(heroDeck, heroHand);

		resetDungeonHand();
		SelectThenActionOnPoint action = gm.hero.leader[0].getComponents<IChessmanAction>()[0] as SelectThenActionOnPoint;
		// The selection at the origin is set before any unit stands there; the unit arrives only
		// when the hand card is played.
		action.setSelectedPoint(points[0]);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, castlePoint);
		yield return pass(GAME_STATE.heroIdle);
		test(gm.dungeon.campHp, 190, "Should take castle");

		// The unit then moves from the castle to (4,4), and campHp is read again after passing to
		// heroIdle.
		yield return useLeaderSkillOn(0, new Vector3(4, 4));
		yield return pass(GAME_STATE.heroIdle);
		test(gm.dungeon.campHp, 190, "Shold release castle after moved");
	}

	IEnumerator testChest()
	{
		Vector3[] chestPoints = new Vector3[]
		{
			new Vector3(0, 0),
		};
		
		Vector3 point = new Vector3(2, 2);
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
		startData[0].customize = defaultData().toJson();

		resetBattlefield(startData);
		// The chest map is reset after the battlefield, with one chest at the origin. The unit at
		// (2,2) is then moved onto that chest point.
		resetChestMap(chestPoints);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		SelectThenActionOnPoint action = gm.hero.leader[0].getComponents<IChessmanAction>()[0] as SelectThenActionOnPoint;
		action.setSelectedPoint(point);
		yield return useLeaderSkillOn(0, chestPoints[0]);
	}

	IEnumerator testEnterAura()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0, 0),
			new Vector3(4, 4),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		// The aura unit at (4,4) gives +1 power. Moving the plain unit from the origin to (3,3) is
		// expected to raise its power from 0 to 1.
		startData[1].customize = powerAuraChessmanData(1).toJson();

		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		SelectThenActionOnPoint action = gm.hero.leader[0].getComponents<IChessmanAction>()[0] as SelectThenActionOnPoint;
		Chessman c = gm.bf.unitController.getChessman(points[0]);
	
		action.setSelectedPoint(points[0]);
		yield return useLeaderSkillOn(0, new Vector3(3, 3));
		test(c.power, c.originalPower + 1, "Should have aura effect after moved");

		// The selection must move to (3,3), where the unit now stands, before the move back. Back
		// at the origin its power is expected to return to 0.
		action.setSelectedPoint(new Vector3(3, 3));
		yield return useLeaderSkillOn(0, points[0]);
		test(c.power, c.originalPower, "Should remove aura effect after leave");
	}

	IEnumerator testAuraMove()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0, 0),
			new Vector3(4, 4),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// Here the aura carrier itself moves, from the origin to (3,3) and back, while c2 stays at
		// (4,4). c2's power should be 1 while the aura is near and 0 after it leaves.
		startData[0].customize = powerAuraChessmanData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData().toJson();

		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		SelectThenActionOnPoint action = gm.hero.leader[0].getComponents<IChessmanAction>()[0] as SelectThenActionOnPoint;
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);

		action.setSelectedPoint(points[0]);
		yield return useLeaderSkillOn(0, new Vector3(3, 3));
		test(c2.power, c2.originalPower + 1, "Aura should effect others after moved");

		action.setSelectedPoint(new Vector3(3, 3));
		yield return useLeaderSkillOn(0, points[0]);
		test(c2.power, c2.originalPower, "Should remove aura effect after leave");
	}

	IEnumerator testEnterBattlefieldEvent()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0, 0),
			new Vector3(4, 4),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData().toJson();
		// The Dungeon unit at (4,4) has an Alert reaction to entering the battlefield (percent
		// "100", power "1"). The hero unit with hp 1 is moved next to it at (3,3). Full hp
		// afterwards shows a move does not count as entering the battlefield.
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = alertChessmanData().toJson();
		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		SelectThenActionOnPoint action = gm.hero.leader[0].getComponents<IChessmanAction>()[0] as SelectThenActionOnPoint;
		action.setSelectedPoint(points[0]);

		Chessman c = gm.bf.unitController.getChessman(points[0]);
		yield return useLeaderSkillOn(0, new Vector3(3, 3));
		test(c.hp, c.maxHp, "Should not trigger enter battlefield event");
	}

	// -- private --
	ChessmanData defaultData()
	{
		// Builds a Unit with power 0, hp 1/1 and a MoveToBattlefield action without params. The hp
		// of 1 keeps the hp checks in testZeroHp and testEnterBattlefieldEvent on a single point.
		var chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 0;
		chessmanData.hp = chessmanData.maxHp = 1;
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		return chessmanData;
	}

	/// <summary>
	/// sp 99 against an actionSP of "1" leaves room for the two casts in one turn made by
	/// testEnterAura and testAuraMove.
	/// </summary>
	ChessmanData leaderData()
	{
		ChessmanData cData = new ChessmanData();
		cData.type = Chessman.ChessmanType.Leader;
		cData.atlas = "chessman atlas 0";
		cData.sprite = "head hero mage";
		cData.sp = cData.maxSp = 99;
		cData.components = new ChessmanComponentData[1];

		cData.components[0] = new ChessmanComponentData();
		cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cData.components[0].name = "SelectThenActionOnPoint";
		cData.components[0].param = new Dictionary<string, string>();
		cData.components[0].param["name"] = "ImpMoveUnit";
		cData.components[0].param["param"] = "{\"actionSP\": \"1\"}";
		return cData;
	}

	/// <summary>
	/// Builds a Unit with three components: MoveToBattlefield, a Resonance reaction to leader
	/// skills, and AttackNearOne combat. attackingPower is stored as text through ToString, so 99
	/// becomes "99".
	/// </summary>
	ChessmanData resonanceChessmanData(float attackingPower)
	{
		var chessmanData = new ChessmanData();
		
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 0;
		chessmanData.hp = 4;
		chessmanData.maxHp = 4;
		chessmanData.components = new ChessmanComponentData[3];
		
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.components[1] = new ChessmanComponentData();
		chessmanData.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
		chessmanData.components[1].name = "Resonance";
		chessmanData.components[1].param = new Dictionary<string, string>();
		chessmanData.components[1].param["power"] = attackingPower.ToString();
		chessmanData.components[2] = new ChessmanComponentData();
		chessmanData.components[2].type = ChessmanComponent.Type.UnitCombat;
		chessmanData.components[2].name = "AttackNearOne";
		
		return chessmanData;
	}

	/// <summary>
	/// The aura unit has power 0 and hp 4/4. The additionPower param is power as text, so 1 gives
	/// "1".
	/// </summary>
	ChessmanData powerAuraChessmanData(float power)
	{
		var chessmanData = new ChessmanData();
		
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 0;
		chessmanData.hp = chessmanData.maxHp = 4;
		chessmanData.components = new ChessmanComponentData[2];
		
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.components[0].param = new Dictionary<string, string>();
		chessmanData.components[0].param["id"] = "0";
		chessmanData.components[1] = new ChessmanComponentData();
		chessmanData.components[1].type = ChessmanComponent.Type.Aura;
		chessmanData.components[1].name = "PowerAura";
		chessmanData.components[1].param = new Dictionary<string, string>();
		chessmanData.components[1].param.Add("additionPower", power.ToString());
		
		return chessmanData;
	}

	/// <summary>
	/// Builds a Unit with power 0 and hp 4/4, a MoveToBattlefield action and an "Alert" component
	/// of type DidEnterBattlefield with percent "100" and power "1".
	/// </summary>
	ChessmanData alertChessmanData()
	{
		var chessmanData = new ChessmanData();
		
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 0;
		chessmanData.hp = chessmanData.maxHp = 4;
		chessmanData.components = new ChessmanComponentData[2];
		
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.components[0].param = new Dictionary<string, string>();
		chessmanData.components[0].param["id"] = "0";
		chessmanData.components[1] = new ChessmanComponentData();
		chessmanData.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		chessmanData.components[1].name = "Alert";
		chessmanData.components[1].param = new Dictionary<string, string>();
		chessmanData.components[1].param["percent"] = "100";
		chessmanData.components[1].param["power"] = "1";
		
		return chessmanData;
	}
}
