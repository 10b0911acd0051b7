/*
 * Runs a scripted series of gameplay tests for a leader skill that puts a unit onto the
 * battlefield and may send the leader back to its place when that unit leaves or the battle ends.
 * startTest waits for "heroIdle", then runs each case coroutine in turn, inside named test case
 * groups. Most cases follow the same path: rebuild the board with resetBattlefield and the hand
 * with resetHeroHand, then add a skill component from getRushData or getFirstRushData to the
 * hero's first leader. They then fire it with useLeaderSkillOn, usually advance with
 * pass("heroIdle"), and check the outcome with test. The builders at the end make the ChessmanData
 * and ChessmanComponentData the cases use, some serialized with toJson into start-data customize
 * fields.
 */
using UnityEngine;
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestRushToBattlefield : GamePlayTestScript { 

	public TestRushToBattlefield(){
	}

	public override IEnumerator startTest(){
		// The cases fire the leader skill right after setting up, so the run begins only once the
		// game has reached the same "heroIdle" state that most cases pass back into at their end.
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("test cannot summon");
		yield return StartCoroutine(testCannotSummon1());
		endTestCaseGroup();

		startTestCaseGroup("Test die on battle start");
		yield return StartCoroutine(testBattleStart());
		endTestCaseGroup();

		startTestCaseGroup("Test die on battle end");
		yield return StartCoroutine(testBattleEnd());
		endTestCaseGroup();

		startTestCaseGroup("Test rush to battlefield");
		yield return StartCoroutine(testRush1());
		yield return StartCoroutine(testRush2());
		endTestCaseGroup();

		startTestCaseGroup("Test return to leader position");
		yield return StartCoroutine(testReturn1());
		yield return StartCoroutine(testReturn2());
		yield return StartCoroutine(testReturn3());
		yield return StartCoroutine(testReturn4());
		endTestCaseGroup();

		startTestCaseGroup("Test camp hp");
		yield return StartCoroutine(testCampHP1());
		yield return StartCoroutine(testCampHP2());
		endTestCaseGroup();

		startTestCaseGroup("Test battle order");
		yield return StartCoroutine(testBattleOrder1());
		yield return StartCoroutine(testBattleOrder2());
		endTestCaseGroup();

		startTestCaseGroup("Test dispell");
		yield return StartCoroutine(testDispell());
		endTestCaseGroup();

		startTestCaseGroup("Test castle animation");
		// The same castle case runs twice: first with the start unit on the dungeon side, then on
		// the hero side.
		yield return StartCoroutine(testCastleAnimation(DCPlayer.Camp.Dungeon));
		yield return StartCoroutine(testCastleAnimation(DCPlayer.Camp.Hero));
		endTestCaseGroup();
	}

	/// <summary>
	/// Puts a hero-side unit with a Conscription component that reacts OnLeaderSkill at the origin.
	/// The test then asserts only that the rush action is playable and that (1,1) is a valid target
	/// before using it. Nothing is checked after the round.
	/// </summary>
	protected IEnumerator testCannotSummon1(){

		Vector3 targetPoint = new Vector3(1,1);
		Vector3[] points = new Vector3[]{
			Vector3.zero
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero),
		};
		startData[0].customize = conscriptionData().toJson();
		
		resetBattlefield(startData);

        List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(getTestLeaderData(6,6));

		resetHeroHand(null, hand);
		
		// Both return flags are set, so the placed unit carries both the leave and battle-end
		// return components.
		gm.hero.leader[0].addComponent(getRushData(true, true), null);

		// The leader built by getTestLeaderData has only a StageStart GenerateSP component, so the
		// first IChessmanAction here is the rush component added just above.
		IChessmanAction action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
		test(action.canPlay(), true, "can play action");
		test(action.getValidPoints().Contains(targetPoint), true, "can play on 1,1");
		yield return useLeaderSkillOn(0, targetPoint, 0);
		
		yield return pass("heroIdle");		
	}

	/// <summary>
	/// A dungeon unit with a BattleStart SneakAttack of power 99 stands at the origin, and the
	/// rushed unit lands at (2,2).
	/// </summary>
	protected IEnumerator testBattleStart(){
		Vector3 targetPoint = new Vector3(2,2);
		Vector3[] points = new Vector3[]{
			Vector3.zero
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = sneakAttackData().toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(getTestLeaderData(6,6));
		
		resetHeroHand(null, hand);
		
		gm.hero.leader[0].addComponent(getRushData(true, true), null);
		yield return useLeaderSkillOn(0, targetPoint, 0);
		yield return pass("heroIdle");

		// A count of 1 means only the dungeon unit is left, so the rushed unit must be gone after
		// the round.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "Should kill rush unit");
	}

	/// <summary>
	/// Same shape as testBattleStart, but the killing effect is a BattleEnd KeelungFirestorm whose
	/// four power bounds are all 99.
	/// </summary>
	protected IEnumerator testBattleEnd(){
		Vector3 targetPoint = new Vector3(2,2);
		Vector3[] points = new Vector3[]{
			Vector3.zero
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = firestormData(99,99,99,99).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(getTestLeaderData(6,6));
		
		resetHeroHand(null, hand);
		
		gm.hero.leader[0].addComponent(getRushData(true, true), null);
		yield return useLeaderSkillOn(0, targetPoint, 0);
		yield return pass("heroIdle");
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "Should kill rush unit");
	}

	/*************************************
	 * Test Leader Rush action
	 *************************************/
	protected IEnumerator testRush1(){
		// The board is emptied so that the target (0,0) is free. MoveToBattlefield is put in the
		// first hand slot next to the leader.
		resetBattlefield(null);
		Vector3 targetPoint = new Vector3(0,0);

		ChessmanData leaderData = getTestLeaderData(6,6);
		List<ChessmanData> fd = new List<ChessmanData>(); 
        fd.Add(getHandData("MoveToBattlefield"));
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData);

		resetHeroHand(fd, hand);
		
		gm.hero.leader[0].addComponent(getRushData(), null);
		yield return useLeaderSkillOn(0, targetPoint, 0);
		// The case does not pass the round, so it checks the board right after the skill. The
		// expected count of 1 is the placed unit alone.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, 
		     "Leader should rush to battlefield");
	}

	protected IEnumerator testRush2(){
		resetBattlefield(null);
		Vector3 targetPoint = new Vector3(0,0);
		
		ChessmanData leaderData = getTestLeaderData(6,6);
		List<ChessmanData> fd = new List<ChessmanData>(); 
        fd.Add(getHandData("MoveToBattlefield"));
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData);
		
		resetHeroHand(fd, hand);
		
		// No return flags, so the id is the plain "1". The effect "smack" adds an extra "effect"
		// key to the action parameters.
		gm.hero.leader[0].addComponent(getRushData(false, false, "smack"), null);
		yield return useLeaderSkillOn(0, targetPoint, 0);
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, 
		     "Leader should rush to battlefield");
	}

	/*************************************
	 * Test die or battle end, return to leader position
	 *************************************/
	protected IEnumerator testReturn1(){
		// The two dungeon units at (1,0) and (0,1) border the target (0,0). Each is built by
		// getHandData with power 2 and hp 4 and fights with AttackNearOne.
		Vector3[] points = new Vector3[]{
			new Vector3(1,0),
			new Vector3(0,1),
			new Vector3(0,0)
		};
		
		DungeonChessmanStartData[] startPoints = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon)
		};
		
		startPoints[0].customize = getHandData("MoveToBattlefield").toJson();
		startPoints[1].customize = getHandData("MoveToBattlefield").toJson();
		
		resetBattlefield(startPoints);
		
		ChessmanData leaderData = getTestLeaderData(6,6);
		List<ChessmanData> fd = new List<ChessmanData>(); 
		fd.Add(getHandData("MoveToBattlefield"));
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(leaderData);
		
		resetHeroHand(fd, hand);
		
		// Only the return-on-leave component is attached, so the leader is expected back once the
		// placed unit leaves the board during the round.
		gm.hero.leader[0].addComponent(getRushData(true, false), null);
		yield return useLeaderSkillOn(0, points[2], 0);
		yield return pass("heroIdle");
		test(gm.hero.leader[0].inBattle, true, "Leader should return to its position");
		yield return null;
	}
	
	/// <summary>
	/// One dungeon unit at (1,0) faces the rushed unit at (0,0). Only the battle-end return is
	/// attached, and it has maxRecoverSP set to 3.
	/// </summary>
	protected IEnumerator testReturn2(){
		Vector3[] points = new Vector3[]{
			new Vector3(1,0),
			new Vector3(0,0)
		};
		
		DungeonChessmanStartData[] startPoints = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon)
		};
		
		startPoints[0].customize = getHandData("MoveToBattlefield").toJson();
		
		resetBattlefield(startPoints);
		
		ChessmanData leaderData = getTestLeaderData(6,6);
		List<ChessmanData> fd = new List<ChessmanData>(); 
		fd.Add(getHandData("MoveToBattlefield"));
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(leaderData);
		
		resetHeroHand(fd, hand);
		
		gm.hero.leader[0].addComponent(getRushData(false, true), null);
		yield return useLeaderSkillOn(0, points[1], 0);
		
		// Both units are fetched before the round is passed, while both still stand on the board.
		// After the round only one is expected to remain.
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		Chessman leader = gm.hero.leader[0];
		
		// remainHp is the rushed unit's max hp less one hit from the dungeon unit. For example, a
		// max hp of 4 against power 2 gives 2.
		float remainHp = c2.maxHp - c1.power;
		
		yield return pass("heroIdle");
		test(leader.inBattle, true, "Leader should return to its position");
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, "There should be only one chessman on battlefield");
		// Expected SP is 6 max, minus the 3 actionSP, plus the hp left, plus 1. With remainHp of 2
		// that is 6 - 3 + 2 + 1 = 6.
		test(leader.sp, leader.maxSP - 3 + remainHp + 1, "Leader should recover SP");
		
		yield return null;
	}
	
	/// <summary>
	/// Two power-2 dungeon units border the target and both return components are attached. The
	/// expectations differ from testReturn2: both enemies remain and no hp-based SP is recovered.
	/// </summary>
	protected IEnumerator testReturn3(){
		Vector3[] points = new Vector3[]{
			new Vector3(1,0),
			new Vector3(0,1),
			new Vector3(0,0)
		};
		
		DungeonChessmanStartData[] startPoints = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon)
		};
		
		startPoints[0].customize = getHandData("MoveToBattlefield").toJson();
		startPoints[1].customize = getHandData("MoveToBattlefield").toJson();
		
		resetBattlefield(startPoints);
		
		ChessmanData leaderData = getTestLeaderData(6,6);
		List<ChessmanData> fd = new List<ChessmanData>(); 
		fd.Add(getHandData("MoveToBattlefield"));
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(leaderData);
		
		resetHeroHand(fd, hand);
		
		gm.hero.leader[0].addComponent(getRushData(true, true), null);
		yield return useLeaderSkillOn(0, points[2], 0);
		
		Chessman leader = gm.hero.leader[0];
		
		yield return pass("heroIdle");
		test(leader.inBattle, true, "Leader should return to its position");
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2, "There should be two chessman on battlefield");
		// Only the extra 1 is added back after paying the 3 actionSP: 6 - 3 + 1 = 4.
		test(leader.sp, leader.maxSP - 3 + 1, "Leader should not recover SP");
		
		yield return null;
	}

	/// <summary>
	/// The hand card is a SacrificeAndMoveToBattlefield unit, and only the return-on-leave
	/// component is attached. The leader must leave its place on the skill and come back once the
	/// placed unit is sacrificed.
	/// </summary>
	protected IEnumerator testReturn4(){
		resetBattlefield(null);
		Vector3 point = new Vector3(2,2);
		
		ChessmanData leaderData = getTestLeaderData(6,6);
		List<ChessmanData> fd = new List<ChessmanData>(); 
		fd.Add(getHandData("SacrificeAndMoveToBattlefield"));
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(leaderData);
		
		resetHeroHand(fd, hand);
		
		gm.hero.leader[0].addComponent(getRushData(true, false), null);
		// Here the round is passed before the skill is used, unlike the other cases, which use the
		// skill first.
		yield return pass("heroIdle");
		yield return useLeaderSkillOn(0, point, 0);
		test(gm.hero.leader[0].inBattle, false, "Leader should leave his position");
		
		// The hand card's first action is cast to its concrete type to reach addOblation and
		// getSacrificeList. The oblation must be added before the list is read for
		// playHandChessmanOn.
		SacrificeAndMoveToBattlefield sacrifice = gm.hero.hand[0].getComponents<IChessmanAction>()[0] as SacrificeAndMoveToBattlefield;
		sacrifice.addOblation(gm.bf.unitController.getChessman(point));
		
		yield return playHandChessmanOn(0, point, 0, sacrifice.getSacrificeList());
		// The sacrificed unit is replaced by the played hand unit at (2,2), which leaves one
		// chessman on the board.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, "There should be only one Chessman in the battlefield");
		test(gm.hero.leader[0].inBattle, true, "Leader should return to his position");
	}

	/*************************************
	 * Test being attacked on Camps
	 *************************************/
	protected IEnumerator testCampHP1(){
		// Builds a castle by hand. Existing castles are cleared, then the new one is created,
		// initialized and registered at the origin. After that it is placed and scaled so it sits
		// on that board point.
		Vector3 point = Vector3.zero;
		resetBattlefield(null);
		gm.bf.castleController.clearCastles();
		GamePlayCastle castle = gm.prefabCenter.createCastle();
		castle.init(10, -10, 10, -10, GamePlayCastle.Style.Castle1, point);
		gm.bf.castleController.tryAddCastle(castle, point);
		castle.transform.localPosition = gm.bf.pointToLocalPosition(point, 0f);
		castle.transform.localScale = Vector3.one;

		ChessmanData leaderData = getTestLeaderData(6,6);
		List<ChessmanData> fd = new List<ChessmanData>(); 
		fd.Add(getHandData("MoveToBattlefield"));
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(leaderData);
		
		resetHeroHand(fd, hand);
		
		gm.hero.leader[0].addComponent(getRushData(true, true), null);
		yield return useLeaderSkillOn(0, point, 0);
		yield return pass("heroIdle");
		// The castle at the rush target should have no taker after the rushed unit returns at the
		// end of the round.
		test(gm.bf.castleController.getCastles()[0].takenBy, null, "Should release castle");
	}

	/// <summary>
	/// Same castle setup as testCampHP1, but with two power-2 dungeon units next to the castle
	/// point, so the rushed unit also fights during the round.
	/// </summary>
	protected IEnumerator testCampHP2(){
		Vector3[] points = new Vector3[]{
			new Vector3(0,0),
			new Vector3(1,0),
			new Vector3(0,1)
		};
		
		DungeonChessmanStartData[] startPoints = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon)
		};
		
		startPoints[0].customize = getHandData("MoveToBattlefield").toJson();
		startPoints[1].customize = getHandData("MoveToBattlefield").toJson();
		
		resetBattlefield(startPoints);
		
		gm.bf.castleController.clearCastles();
		GamePlayCastle castle = gm.prefabCenter.createCastle();
		castle.init(10, -10, 10, -10, GamePlayCastle.Style.Castle1, points[0]);
		gm.bf.castleController.tryAddCastle(castle, points[0]);
		castle.transform.localPosition = gm.bf.pointToLocalPosition(points[0], 0f);
		castle.transform.localScale = Vector3.one;
		
		ChessmanData leaderData = getTestLeaderData(6,6);
		List<ChessmanData> fd = new List<ChessmanData>(); 
		fd.Add(getHandData("MoveToBattlefield"));
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(leaderData);
		
		resetHeroHand(fd, hand);
		
		gm.hero.leader[0].addComponent(getRushData(true, true), null);
		yield return useLeaderSkillOn(0, points[0], 0);
		yield return pass("heroIdle");
		test(gm.bf.castleController.getCastles()[0].takenBy, null, "Should release castle");
	}

	/*************************************
	 * Test chessmen return before all chessmen are summoned 
	 * After all chessmen are summoned, regular round handling
	 *************************************/
	protected IEnumerator testBattleOrder1(){
		// Two hero-side units stand in a row and the leader rushes to (3,2), the end of the row.
		// getFirstRushData gives the rushed unit a FirstAttack condition.
		Vector3[] points = new Vector3[]{
			new Vector3(1,2),
			new Vector3(2,2),
			new Vector3(3,2)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero)
		};
		startData[0].customize = getHandData("MoveToBattlefield").toJson();
		startData[1].customize = getHandData("MoveToBattlefield").toJson();
		
		resetBattlefield(startData);
		
		ChessmanData leaderData = getTestLeaderData(6,6);
		List<ChessmanData> fd = new List<ChessmanData>(); 
		fd.Add(getHandData("MoveToBattlefield"));
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(leaderData);
		
		resetHeroHand(fd, hand);
		
		gm.hero.leader[0].addComponent(getFirstRushData(), null);
		
		ConditionData firstAttackData = new ConditionData();
		firstAttackData.name = "FirstAttack";

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		// c2 gets FirstAttack too, so two units now carry the condition and c1 does not.
		c2.cm.addCondition(firstAttackData, null);

		yield return useLeaderSkillOn(0, points[2], 0);
		// Before the round, c2 is expected at order 0 and c1 at 2, behind the rushed unit.
		test(c2.order, 0, "Order of c2 should be 0 "); 	
		test(c1.order, 2, "Order of c1 should be 2 "); 
		yield return pass("heroIdle");
		// After the round, c1 is expected to move up to 1, which matches the rushed unit no longer
		// being on the board.
		test(c2.order, 0, "Order of c2 should be 0 "); 	
		test(c1.order, 1, "Order of c1 should be 1 "); 
	}

	/// <summary>
	/// Same ordering checks as testBattleOrder1, with both pre-placed units on the dungeon side
	/// instead.
	/// </summary>
	protected IEnumerator testBattleOrder2(){
		Vector3[] points = new Vector3[]{
			new Vector3(1,2),
			new Vector3(2,2),
			new Vector3(3,2)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon)
		};
		startData[0].customize = getHandData("MoveToBattlefield").toJson();
		startData[1].customize = getHandData("MoveToBattlefield").toJson();

		resetBattlefield(startData);
		
		ChessmanData leaderData = getTestLeaderData(6,6);
		List<ChessmanData> fd = new List<ChessmanData>(); 
		fd.Add(getHandData("MoveToBattlefield"));
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(leaderData);
		
		resetHeroHand(fd, hand);

		gm.hero.leader[0].addComponent(getFirstRushData(), null);

		ConditionData firstAttackData = new ConditionData();
		firstAttackData.name = "FirstAttack";
		
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		c2.cm.addCondition(firstAttackData, null);
		
		yield return useLeaderSkillOn(0, points[2], 0);
		test(c2.order, 0, "Order of c2 should be 0 "); 	
		test(c1.order, 2, "Order of c1 should be 2 "); 
		yield return pass("heroIdle");
		test(c2.order, 0, "Order of c2 should be 0 "); 	
		test(c1.order, 1, "Order of c1 should be 1 "); 
	}

	/*************************************
	 * Test dispell
	 *************************************/
	private IEnumerator testDispell(){	
		// Rushes onto an empty board, then strips the placed unit of all components and conditions
		// before the round. The test expects the board to be empty afterwards anyway.
		Vector3 targetPoint = Vector3.zero;
		resetBattlefield(null);
			
		ChessmanData leaderData = getTestLeaderData(6,6);
        List<ChessmanData> fd = new List<ChessmanData>(); 
        fd.Add(getHandData("MoveToBattlefield"));
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData);
		
		resetHeroHand(fd, hand);
		
		gm.hero.leader[0].addComponent(getFirstRushData(), null);
		yield return useLeaderSkillOn(0, targetPoint, 0);
		
		test(gm.bf.unitController.getChessmanPoints(UnitController.CapabilityFilterLevel.All).Count, 1, 
		     "Leader should be in battlefield");

		// The placed unit is looked up at the target point, because gm.hero.leader[0] is the
		// leader object, not the unit on the board.
		Chessman leader = gm.bf.unitController.getChessman(targetPoint);
		leader.clearComponents(false);
		leader.cm.clearConditions(false);

		yield return pass("heroIdle");

		test(gm.bf.unitController.getChessmanPoints(UnitController.CapabilityFilterLevel.All).Count, 0,
		     "Leader should return");
	}
	
	/*************************************
	 * Test camp animation
	 *************************************/
	private IEnumerator testCastleAnimation(DCPlayer.Camp camp){
		// One start unit of the given camp stands at the origin on a 10,10 castle made by
		// createCastle. The leader rushes next to it at (1,0). The case makes no assertions; it
		// only runs the round.
		Vector3[] points = new Vector3[]{
			new Vector3(0,0),
			new Vector3(1,0)
		};
		
		DungeonChessmanStartData[] startPoints = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0", points[0], camp)
		};
		
		startPoints[0].customize = getHandData("MoveToBattlefield").toJson();
		
		resetBattlefield(startPoints);

		createCastle(points[0], 10, 10);
		
		ChessmanData leaderData = getTestLeaderData(6,6);
		List<ChessmanData> fd = new List<ChessmanData>(); 
		fd.Add(getHandData("MoveToBattlefield"));
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(leaderData);
		
		resetHeroHand(fd, hand);
		
		gm.hero.leader[0].addComponent(getRushData(true, true), null);
		yield return useLeaderSkillOn(0, points[1], 0);
		yield return pass("heroIdle");
	}

	/// <summary>
	/// A 0-power, 1-hp unit whose only component is a BattleStart SneakAttack. Its "power"
	/// parameter is passed as the string "99".
	/// </summary>
	private ChessmanData sneakAttackData(){
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = 0;
		cd.hp = cd.maxHp = 1;
        cd.components = new ChessmanComponentData[1];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.BattleStart;
        cd.components[0].name = "SneakAttack";
        cd.components[0].param = new Dictionary<string, string>();
        cd.components[0].param["power"] = "99";
        return cd;
	}

	/// <summary>
	/// Pairs a MoveToBattlefield action with a BattleEnd KeelungFirestorm. The four float bounds
	/// become string parameters through ToString, so 99 becomes "99".
	/// </summary>
	private ChessmanData firestormData(float min, float max, float newMin, float newMax){
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = 0;
		cd.hp = cd.maxHp = 1;
        cd.components = new ChessmanComponentData[2];
        cd.components[0] = new ChessmanComponentData();
		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "MoveToBattlefield";
        cd.components[1] = new ChessmanComponentData();
        cd.components[1].type = ChessmanComponent.Type.BattleEnd;
        cd.components[1].name = "KeelungFirestorm";
        cd.components[1].param = new Dictionary<string, string>();
        cd.components[1].param["minPower"] = min.ToString();
        cd.components[1].param["maxPower"] = max.ToString();
		cd.components[1].param["newMinPower"] = newMin.ToString();
        cd.components[1].param["newMaxPower"] = newMax.ToString();
        return cd;
	}

	/// <summary>
	/// Same as calling the three-argument overload with both flags false, so no return components
	/// are attached.
	/// </summary>
	public ChessmanComponentData getRushData(){
		return getRushData(false, false);
	}
	
	/// <summary>
	/// Builds an ActionOnPoint component that runs ImpRushToBattlefield for 3 actionSP. Its "id"
	/// holds a whole unit description as JSON text nested inside the parameter JSON, or the plain
	/// "1" when neither flag is set.
	/// </summary>
	public ChessmanComponentData getRushData(bool returnOnDie, bool returnOnBattleEnd, string effect = null){
		ChessmanComponentData cd = new ChessmanComponentData();

		string id = null;
		if(returnOnDie && returnOnBattleEnd){
			// The C# escapes \\\" produce \" in the string. The description therefore survives as
			// an escaped string value inside the outer parameter JSON. Both flags give a
			// LeaveBattlefield return and a BattleEnd return with maxRecoverSP 3.
			id = "{\\\"id\\\": \\\"1\\\", \\\"components\\\": [{ \\\"type\\\" : \\\"LeaveBattlefield\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnLeave\\\" }, { \\\"type\\\" : \\\"BattleEnd\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnBattleEnd\\\", \\\"param\\\" : { \\\"maxRecoverSP\\\" : \\\"3\\\" }}]}";
		}else if(returnOnDie){
			id = "{\\\"id\\\": \\\"1\\\", \\\"components\\\": [{ \\\"type\\\" : \\\"LeaveBattlefield\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnLeave\\\" }]}";
		}else if(returnOnBattleEnd){
			id = "{\\\"id\\\": \\\"1\\\", \\\"components\\\": [{ \\\"type\\\" : \\\"BattleEnd\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnBattleEnd\\\", \\\"param\\\" : { \\\"maxRecoverSP\\\": \\\"3\\\" }}]}";
		}else{
			id = "1";
		}

		cd.type = ChessmanComponent.Type.ChessmanAction;
		cd.name = "ActionOnPoint";
		cd.param = new Dictionary<string, string>();
		cd.param["name"] = "ImpRushToBattlefield";
		// effect is spliced into the JSON text as it is. It should be a plain name such as
		// "smack", with no quote characters.
		if(effect == null)
			cd.param["param"] = "{\"actionSP\": \"3\", \"iconSprite\": \"action_fireball\", \"id\": \"" + id + "\"}";
		else
			cd.param["param"] = "{\"actionSP\": \"3\", \"iconSprite\": \"action_fireball\", \"id\": \"" + id + "\", \"effect\": \"" + effect + "\"}";

		return cd;
	}

	/// <summary>
	/// Like getRushData(true, true), but the placed unit has hp and maxHp 2 and a FirstAttack
	/// condition, and its BattleEnd return has no maxRecoverSP parameter.
	/// </summary>
	public ChessmanComponentData getFirstRushData(){
		ChessmanComponentData cd = new ChessmanComponentData();
		
		string id = null;
		id = "{\\\"id\\\": \\\"1\\\", \\\"hp\\\":\\\"2\\\", \\\"maxHp\\\":\\\"2\\\", \\\"components\\\": [{ \\\"type\\\" : \\\"LeaveBattlefield\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnLeave\\\"}, { \\\"type\\\" : \\\"BattleEnd\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnBattleEnd\\\"}], \\\"conditions\\\" : [{\\\"name\\\" : \\\"FirstAttack\\\"} ]}";
		cd.type = ChessmanComponent.Type.ChessmanAction;
		cd.name = "ActionOnPoint";
		cd.param = new Dictionary<string, string>();
		cd.param["name"] = "ImpRushToBattlefield";
		cd.param["param"] = "{\"actionSP\": \"3\", \"iconSprite\": \"action_fireball\", \"id\": \"" + id + "\"}";
		
		return cd;
	}

	/// <summary>
	/// A power-2, hp-4 unit. Its first component is the given action, and its second is an
	/// AttackNearOne combat component. Most cases use it for both the hand card and the pre-placed
	/// board units.
	/// </summary>
	public ChessmanData getHandData(string actionName = "MoveToBattlefield"){
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = 2;
		cd.hp = cd.maxHp = 4;
		cd.components = new ChessmanComponentData[2];
		cd.components[0] = new ChessmanComponentData();
		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cd.components[0].name = actionName;
		cd.components[1] = new ChessmanComponentData();
		cd.components[1].type = ChessmanComponent.Type.UnitCombat;
		cd.components[1].name = "AttackNearOne";
		return cd;
	}

	/// <summary>
	/// A leader with the given sp and maxSp and a StageStart GenerateSP component. Every case here
	/// calls it with 6 and 6.
	/// </summary>
	public ChessmanData getTestLeaderData(float sp, float maxSp){
		ChessmanData cd = new ChessmanData();
		cd.type = Chessman.ChessmanType.Leader;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "head hero warrior";
		cd.type = Chessman.ChessmanType.Leader;
		cd.sp = sp;
		cd.maxSp = maxSp;
		cd.components = new ChessmanComponentData[1];
		cd.components[0] = new ChessmanComponentData();
		cd.components[0].type = ChessmanComponent.Type.StageStart;
		cd.components[0].name = "GenerateSP";
		return cd;
	}

	/// <summary>
	/// Starts from defaultChessmanData and replaces its components with a single OnLeaderSkill
	/// Conscription. It has a "Near" range, and summonData is a JSON array of three one-element
	/// arrays, each holding "0".
	/// </summary>
	private ChessmanData conscriptionData(){
		ChessmanData cd = defaultChessmanData();
		cd.components = new ChessmanComponentData[1];
		cd.components[0] = new ChessmanComponentData();
		cd.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
		cd.components[0].name = "Conscription";
		cd.components[0].param = new Dictionary<string, string>();
		cd.components[0].param["range"] = "Near";
		cd.components[0].param["summonData"] = "[[\"0\"],[\"0\"],[\"0\"]]";
		return cd;
	}
}
