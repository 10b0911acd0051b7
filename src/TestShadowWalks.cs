/*
 * Checks the ShadowWalks component, which is attached as a DidEnterBattlefield component, and the
 * order values units hold after a chessman is played from hand. Each case lays out the board with
 * resetBattlefield and gives the hero a hand holding a single testData chessman. It then draws
 * that chessman, plays it onto an empty square, and reads conditions or the order field of every
 * unit. firstAttackData and lastAttackData give units a FirstAttack or LastAttack condition, so
 * testOrder2 can check how those conditions split the order into tiers.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TestShadowWalks : GamePlayTestScript {
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");
		startTestCaseGroup("test stealth");
		yield return StartCoroutine(testStealth());
		endTestCaseGroup();
		startTestCaseGroup("test order");
		yield return StartCoroutine(testOrder1());
		yield return StartCoroutine(testOrder2());
		endTestCaseGroup();
	}

	/// <summary>
	/// The hero at (1,1) is the ally and the dungeon unit at (3,3) is the enemy; the played unit
	/// lands on (0,0).
	/// </summary>
	private IEnumerator testStealth() {
		Vector3[] points = new Vector3[] {
			new Vector3(1, 1), new Vector3(3, 3)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultChessmanData().toJson();
		resetBattlefield(startData);
		var list = new List<ChessmanData>();
		list.Add(testData());
		// The hand holds exactly one card, the testData chessman carrying ShadowWalks.
		resetHeroHand(list, null);
		yield return heroDrawFullHand();
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		yield return playHandChessmanOn(0, Vector3.zero, 0, null);
		Chessman c2 = gm.bf.unitController.getChessman(Vector3.zero);
		// Only the first IModifyCombatTarget condition is inspected, so StealthOneTurn must head
		// the list for both the ally and the newly placed unit.
		test(c0.cm.getConditions<IModifyCombatTarget>()[0] is StealthOneTurn, true, "should add stealth one turn to ally");
		test(c2.cm.getConditions<IModifyCombatTarget>()[0] is StealthOneTurn, true, "should add stealth one turn to itself");
		// The enemy is expected to have no such conditions at all, which getConditions reports as
		// null.
		test(c1.cm.getConditions<IModifyCombatTarget>(), null, "should not add conditions to enemies");
	}

	/// <summary>
	/// Places five default units on row y=0, from x=0 to x=4, in the camps hero, hero, dungeon,
	/// hero, dungeon.
	/// </summary>
	private IEnumerator testOrder1() {
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0), new Vector3(3, 0),
			new Vector3(4, 0)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData().toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultChessmanData().toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = defaultChessmanData().toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
		startData[4].customize = defaultChessmanData().toJson();
		resetBattlefield(startData);
		var list = new List<ChessmanData>();
		list.Add(testData());
		resetHeroHand(list, null);
		yield return heroDrawFullHand();
		// collect the chessmen
		Chessman a0 = gm.bf.unitController.getChessman(points[0]);
		Chessman a1 = gm.bf.unitController.getChessman(points[1]);
		Chessman e0 = gm.bf.unitController.getChessman(points[2]);
		Chessman a2 = gm.bf.unitController.getChessman(points[3]);
		Chessman e1 = gm.bf.unitController.getChessman(points[4]);
		Vector3 p = new Vector3(2, 2);
		// The played unit goes to (2,2), a square none of the five placed units uses.
		yield return playHandChessmanOn(0, p, 0, null);
		Chessman c5 = gm.bf.unitController.getChessman(p);
		// The expected values put the dungeon units e0 (x=2) and e1 (x=4) at 0 and 1, and the
		// heroes at x=0, 1 and 3 at 2, 3 and 4. The unit just played comes last, at 5.
		test(a0.order, 2, "c0 order error");
		test(a1.order, 3, "c1 order error");
		test(e0.order, 0, "c2 order error");
		test(a2.order, 4, "c3 order error");
		test(e1.order, 1, "c4 order error");
		test(c5.order, 5, "c5 order error");
	}

	/// <summary>
	/// Sets up a FirstAttack pair (hero at (0,0), dungeon at (1,0)), a default pair at (2,0) and
	/// (3,0), and a LastAttack pair (hero at (4,0), dungeon at (0,1)).
	/// </summary>
	private IEnumerator testOrder2() {
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0), new Vector3(3, 0),
			new Vector3(4, 0), new Vector3(0, 1)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = firstAttackData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = firstAttackData().toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultChessmanData().toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultChessmanData().toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
		startData[4].customize = lastAttackData().toJson();
		startData[5] = new DungeonChessmanStartData("0", points[5], DCPlayer.Camp.Dungeon);
		startData[5].customize = lastAttackData().toJson();
		resetBattlefield(startData);
		var list = new List<ChessmanData>();
		list.Add(testData());
		resetHeroHand(list, null);
		yield return heroDrawFullHand();
		// collect the chessmen
		Chessman a0 = gm.bf.unitController.getChessman(points[0]);
		Chessman e0 = gm.bf.unitController.getChessman(points[1]);
		Chessman a1 = gm.bf.unitController.getChessman(points[2]);
		Chessman e1 = gm.bf.unitController.getChessman(points[3]);
		Chessman a2 = gm.bf.unitController.getChessman(points[4]);
		Chessman e2 = gm.bf.unitController.getChessman(points[5]);
		Vector3 p = new Vector3(2, 2);
		yield return playHandChessmanOn(0, p, 0, null);
		Chessman hand = gm.bf.unitController.getChessman(p);
		// The expected order has three tiers: FirstAttack units get 0 and 1, default units 2 to 4,
		// and LastAttack units 5 and 6. Within each tier the dungeon unit comes before the hero,
		// and the played default unit closes its tier at 4, just before e2.
		test(e0.order, 0, "e0 order error");
		test(a0.order, 1, "a0 order error");
		test(e1.order, 2, "e1 order error");
		test(a1.order, 3, "a1 order error");
		test(hand.order, 4, "hand order error");
		test(e2.order, 5, "e2 order error");
		test(a2.order, 6, "a2 order error");
	}

	/// <summary>
	/// Replaces the component array from defaultChessmanData with a single MoveToBattlefield action
	/// and adds one FirstAttack condition.
	/// </summary>
	private ChessmanData firstAttackData() {
		var data = defaultChessmanData();
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "FirstAttack";
		return data;
	}

	/// <summary>
	/// Same as firstAttackData apart from the condition name LastAttack, which testOrder2 expects
	/// to place a unit in the last tier.
	/// </summary>
	private ChessmanData lastAttackData() {
		var data = defaultChessmanData();
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "LastAttack";
		return data;
	}

	/// <summary>
	/// Builds the card under test: a MoveToBattlefield action paired with ShadowWalks as a
	/// DidEnterBattlefield component. The array is sized 2 to hold exactly these two.
	/// </summary>
	private ChessmanData testData() {
		ChessmanData data = defaultChessmanData();
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "ShadowWalks";
		return data;
	}
}
