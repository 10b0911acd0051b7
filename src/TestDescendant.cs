/*
 * Gameplay tests for a DidDie component named "Descendant", which is expected to put new units on
 * the board when its owner dies. Each case builds a board from DungeonChessmanStartData whose
 * customize field holds JSON from one of the ChessmanData builders at the bottom. It then causes
 * deaths, either by passing game states so combat runs or by casting a leader skill from a reset
 * hand. Finally it checks hp values and unit counts through gm.bf.unitController. startTest runs
 * the cases one after another in named groups. Every case calls resetBattlefield itself, so cases
 * share only the game manager and the state the previous case left the flow in.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class TestDescendant : GamePlayTestScript {
	/// <summary>
	/// Entry point: waits for "heroIdle" once, then runs each case as a nested coroutine so they
	/// execute strictly in sequence. The later cases rely on the flow having settled where the
	/// earlier one stopped, so reordering them can change what state a case starts from.
	/// </summary>
	public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

		startTestCaseGroup("Base test");
		yield return StartCoroutine(testWhileHeroIdle());
		endTestCaseGroup();

		startTestCaseGroup("Test battle order");
		yield return StartCoroutine(testBattleOrder1());
		yield return StartCoroutine(testBattleOrder2());
		yield return StartCoroutine(testBattleOrder3());
        yield return StartCoroutine(testBattleOrder4());
		endTestCaseGroup();

		startTestCaseGroup("Test events");
		yield return StartCoroutine(testInsertingEventListener());
        yield return StartCoroutine(testDidEnterBattlefield());
        yield return StartCoroutine(testSummonFuneralSongs());
		endTestCaseGroup();

		startTestCaseGroup("Test many units");
        yield return StartCoroutine(testSummonTwice());
		endTestCaseGroup();

		startTestCaseGroup("Test summon data");
		yield return StartCoroutine(testRangeNear());
		yield return StartCoroutine(testRangeAll());
		endTestCaseGroup();

        startTestCaseGroup("test self rebirth");
        yield return StartCoroutine(testSelfRebirth1());
        yield return StartCoroutine(testSelfRebirth2());
        endTestCaseGroup();
    }

	/// <summary>
	/// One hero descendant at (2,2) is killed by the leader skill during heroIdle, with no combat
	/// involved, to check that a summon happens outside battle.
	/// </summary>
	IEnumerator testWhileHeroIdle() {
		Vector3[] points = {
			new Vector3(2, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// The descendant has 1 hp and 0 power (see descendantChessman), so the 99-power fireball
		// from leaderData is enough to kill it.
		startData[0].customize = descendantChessman("Self", "[[\"1\"]]").toJson();
		resetBattlefield(startData);

		List<ChessmanData> handList = new List<ChessmanData>();
		handList.Add(leaderData());
		resetHeroHand(null, handList);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);

		// Casts hand slot 0 on the descendant's own cell.
		yield return useLeaderSkillOn(0, points[0]);

		// c0 still refers to the chessman captured before the cast, so its hp shows the original
		// unit died. The cell is then read again to get whatever now stands there.
		test(c0.hp, 0f, "C0 should be killed");
		c0 = gm.bf.unitController.getChessman(points[0]);
		test(c0.hp, c0.maxHp, "Should summon a descendant");
	}

	/// <summary>
	/// Layout: a dungeon RemoteAttack with range 2 at the origin, the hero descendant at (2,2), and
	/// a dungeon AttackNearOne with range 1 at (1,1). The assertions expect no hero units and both
	/// dungeon units alive once heroIdle has passed, so the summoned unit must not get to strike.
	/// </summary>
	IEnumerator testBattleOrder1() {
		Vector3[] points = {
			Vector3.zero,
			new Vector3(2, 2),
			new Vector3(1, 1),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData("RemoteAttack", 2).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = descendantChessman("Self", "[[\"1\"]]").toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData("AttackNearOne", 1).toJson();
		resetBattlefield(startData);

		yield return pass("heroIdle");
		List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All);
		test(chessmanList.Count, 0, "All Hero chesspieces should be killed since the order of descendant will be late");
        chessmanList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All);
        test(chessmanList.Count, 2, "All dungeon chesspiece should be alive");
	}

	/// <summary>
	/// Same layout as testBattleOrder1, except that the unit at (1,1) has no combat component. The
	/// assertions expect one surviving hero unit and one dungeon unit.
	/// </summary>
	IEnumerator testBattleOrder2() {
		Vector3[] points = {
			Vector3.zero,
			new Vector3(2, 2),
			new Vector3(1, 1),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData("RemoteAttack", 2).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = descendantChessman("Self", "[[\"1\"]]").toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		// A null combatName takes the branch in defaultData that gives only MoveToBattlefield and
		// sets power to 0, so this unit cannot damage the summoned unit.
		startData[2].customize = defaultData(null, 1).toJson();
		resetBattlefield(startData);

		yield return pass("heroIdle");
		List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All);
		test(chessmanList.Count, 1, "Descendant should be alive");
		chessmanList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All);
		test(chessmanList.Count, 1, "Descendant should kill an enemy");
	}

	/// <summary>
	/// A dungeon PenetrationAttack with range 2 at (0,0) faces the descendant at (1,0), which has
	/// summon entry "6". A separate pair of AttackNearOne units sits at (4,4) (dungeon) and (4,3)
	/// (hero). The assertions expect c0 and c3 dead and the unit at (1,0) untouched, leaving one
	/// unit per camp.
	/// </summary>
	IEnumerator testBattleOrder3() {
		Vector3[] points = {
			new Vector3(0, 0),
			new Vector3(1, 0),
			new Vector3(4, 4),
			new Vector3(4, 3),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData("PenetrationAttack", 2).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = descendantChessman("Self", "[[\"6\"]]").toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData("AttackNearOne", 1).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData("AttackNearOne", 1).toJson();
        resetBattlefield(startData);
		// References are taken before the battle so their hp can be read after the units die,
		// since getChessman on a cell afterwards may return a different unit or none.
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c3 = gm.bf.unitController.getChessman(points[3]);

		yield return pass("heroIdle");
		test(c0.hp, 0f, "C0 should be killed by D");
		// Read again after the battle because the descendant at this cell was replaced by its
		// summon.
		Chessman c1_1 = gm.bf.unitController.getChessman(points[1]);
		test(c1_1.hp, c1_1.maxHp, "C1_1 should not be hurted since C0 cannot attack again");
		test(c3.hp, 0f, "C3 should be killed by C");

        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 1, "There should be only a Hero chessman");
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 1, "There should be only a Dungeon chessman");
	}

    /// <summary>
    /// Same layout and assertions as testBattleOrder3. The unit at the origin is built from
    /// start-data argument "6" with no customize JSON, so its stats and components come from
    /// whatever that argument loads rather than from defaultData.
    /// </summary>
    IEnumerator testBattleOrder4() {
        Vector3[] points = {
            new Vector3(0, 0),
            new Vector3(1, 0),
            new Vector3(4, 4),
            new Vector3(4, 3),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("6", points[0], DCPlayer.Camp.Dungeon);
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = descendantChessman("Self", "[[\"6\"]]").toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData("AttackNearOne", 1).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData("AttackNearOne", 1).toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);

        yield return pass("heroIdle");
        test(c0.hp, 0f, "C0 should be killed by D");
        Chessman c1_1 = gm.bf.unitController.getChessman(points[1]);
        test(c1_1.hp, c1_1.maxHp, "C1_1 should not be hurted since C0 cannot attack again");
        test(c3.hp, 0f, "C3 should be killed by C");

        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 1, "There should be only a Hero chessman");
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 1, "There should be only a Dungeon chessman");
    }

    /// <summary>
    /// A dungeon unit whose only component is a BattleStart SneakAttack with power 99 sits at
    /// (0,0), and a hero descendant sits at (4,4). The summon entry is the text "1:" followed by a
    /// JSON object listing a BattleStart SneakAttack component. The C# escapes leave \" inside the
    /// outer JSON string, so after one JSON parse that entry reads 1:{"components": [...]}.
    /// </summary>
    IEnumerator testInsertingEventListener() {
		Vector3[] points = {
			new Vector3(0, 0),
			new Vector3(4, 4),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = sneakAttackData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = descendantChessman("Self", "[[\"1:{\\\"components\\\": [{\\\"type\\\":\\\"BattleStart\\\",\\\"name\\\":\\\"SneakAttack\\\"}]}\"]]").toJson();
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        // Stops at "endOfBattleStart" so the checks run before any later phase could change hp.
        yield return pass("endOfBattleStart");
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		test(c1.hp, c1.maxHp, "B should create C1");
		// If the summoned unit's SneakAttack had fired during this BattleStart, c0 (1 hp) would
		// not be at full hp.
		test(c0.hp, c0.maxHp, "C1 should not receive BattleStart event");
        // The case stopped mid-turn, so it advances to heroIdle here; the next case casts a leader
        // skill, which is cast in every other case only after reaching heroIdle.
        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// A dungeon Alert unit (power 99, AttackNearOne, Alert with percent 100 and power 1) at (0,0)
    /// faces a hero descendant at (1,1). The descendant's summon carries a DidEnterBattlefield
    /// Assault component and power 0.
    /// </summary>
    IEnumerator testDidEnterBattlefield() {
        Vector3[] points = {
            new Vector3(0, 0),
            new Vector3(1, 1),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = alertData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        // The same escaping scheme as testInsertingEventListener: one summon entry holding a
        // components list plus a power field.
        string summonData = "[[\"1:{\\\"components\\\":[{\\\"type\\\":\\\"DidEnterBattlefield\\\",\\\"name\\\":\\\"Assault\\\"}],\\\"power\\\":0}\"]]";
        startData[1].customize = descendantChessman("Self", summonData).toJson();
        resetBattlefield(startData);

        List<ChessmanData> handList = new List<ChessmanData>();
        handList.Add(leaderData());
        resetHeroHand(null, handList);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        // The fireball kills the descendant at (1,1). The assertions then expect Assault from the
        // new unit to kill c0 before Alert can hurt the new unit.
        yield return useLeaderSkillOn(0, points[1]);

        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        test(c0.hp, 0f, "C0 should be killed by Assault");
        test(c1.hp, c1.maxHp, "Should not trigger Alert since C0 was dead");
    }

    /// <summary>
    /// The hero descendant at the origin summons a unit with a DidDie FuneralSongs component and
    /// power 0. A dungeon AttackNearOne unit stands at (4,4) as the unit whose hp is checked.
    /// </summary>
    IEnumerator testSummonFuneralSongs() {
        Vector3[] points = {
            Vector3.zero,
            new Vector3(4, 4),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        string summonData = "[[\"1:{\\\"components\\\":[{\\\"type\\\":\\\"DidDie\\\",\\\"name\\\":\\\"FuneralSongs\\\"}],\\\"power\\\":0}\"]]";
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = descendantChessman("Self", summonData).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData("AttackNearOne", 1).toJson();
        resetBattlefield(startData);

        List<ChessmanData> handList = new List<ChessmanData>();
        handList.Add(leaderData());
        resetHeroHand(null, handList);
        // Captured before the cast; its hp starts at maxHp (1 from defaultData), so any damage at
        // all satisfies the check below.
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        yield return useLeaderSkillOn(0, points[0]);

        // Passes only if FuneralSongs on the newly summoned unit fired during the same chain of
        // events that created it.
        test(c1.hp < c1.maxHp, true, "Should trigger funeral songs since new event listener will be triggered");
    }

    /// <summary>
    /// A dungeon PenetrationAttack with range 4 at (0,0) lines up with two hero descendants at
    /// (2,0) and (3,0) on the same row. The assertion expects both to die and each to leave one
    /// summon, so the hero count is 2.
    /// </summary>
    IEnumerator testSummonTwice() {
        Vector3[] points = {
            new Vector3(0, 0),
            new Vector3(2, 0),
            new Vector3(3, 0),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData("PenetrationAttack", 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = descendantChessman("Self", "[[\"1\"]]").toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = descendantChessman("Self", "[[\"1\"]]").toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 2, "Should summon twice");
    }

    /// <summary>
    /// A dungeon descendant at the origin with range "Near" and five summon entries is killed by
    /// the fireball.
    /// </summary>
    IEnumerator testRangeNear() {
        Vector3[] points = {
            Vector3.zero
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = descendantChessman("Near", "[[\"1\"],[\"1\"],[\"1\"],[\"1\"],[\"1\"]]").toJson();
        resetBattlefield(startData);
        List<ChessmanData> handList = new List<ChessmanData>();
        handList.Add(leaderData());
        resetHeroHand(null, handList);

        // Only the bool result of tryGetChessman is checked, so c is reused as a throwaway out
        // value. The four cells checked are the origin and its neighbours at (1,0), (0,1) and
        // (1,1).
        yield return useLeaderSkillOn(0, points[0]);
        Chessman c = null;
        test(gm.bf.unitController.tryGetChessman(new Vector3(0, 0), out c), true, "Should summon on correct position");
        test(gm.bf.unitController.tryGetChessman(new Vector3(1, 0), out c), true, "Should summon on correct position");
        test(gm.bf.unitController.tryGetChessman(new Vector3(0, 1), out c), true, "Should summon on correct position");
        test(gm.bf.unitController.tryGetChessman(new Vector3(1, 1), out c), true, "Should summon on correct position");
    }

    /// <summary>
    /// Same setup as testRangeNear but with range "All". The count uses the camp-less
    /// getChessmanList overload, so units of both camps are counted together; the assertion expects
    /// exactly 5.
    /// </summary>
    IEnumerator testRangeAll() {
        Vector3[] points = {
            Vector3.zero
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = descendantChessman("All", "[[\"1\"],[\"1\"],[\"1\"],[\"1\"],[\"1\"]]").toJson();
        resetBattlefield(startData);
        List<ChessmanData> handList = new List<ChessmanData>();
        handList.Add(leaderData());
        resetHeroHand(null, handList);

        yield return useLeaderSkillOn(0, points[0]);
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 5, "Should summon 5 units");
    }

    /// <summary>
    /// A dungeon Alert unit with power 99 stands at the origin, and the hero plays the unit loaded
    /// by selfRebirthData onto (2,2). The assertion expects that cell to be empty right after the
    /// play.
    /// </summary>
    IEnumerator testSelfRebirth1() {
        Vector3[] points = {
            new Vector3(0, 0),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = alertData(power: 99).toJson();
        resetBattlefield(startData);

        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(selfRebirthData());
        // The card goes in the first argument here, while the leader-skill cases pass the leader
        // in the second. After heroDrawFullHand, slot 0 is the played card.
        resetHeroHand(hand, null);

        yield return heroDrawFullHand();

        Vector3 targetPoint = new Vector3(2, 2);
        Chessman c = null;
        yield return playHandChessmanOn(0, targetPoint);
        test(gm.bf.unitController.tryGetChessman(targetPoint, out c), false, "rebirth over limit");
        yield return pass("heroIdle");
    }

    /// <summary>
    /// Three dungeon AttackNearOne units with range 2 and 99 hp surround the hero unit from
    /// selfRebirthData at (2,2), so it keeps being killed during combat.
    /// </summary>
    IEnumerator testSelfRebirth2() {
        Vector3[] points = {
            new Vector3(1, 1),
            new Vector3(2, 1),
            new Vector3(3, 1),
            new Vector3(2, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData("AttackNearOne", range: 2, hp: 99).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData("AttackNearOne", range: 2, hp: 99).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData("AttackNearOne", range: 2, hp: 99).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = selfRebirthData().toJson();
        resetBattlefield(startData);

        Vector3 targetPoint = points[3];
        yield return pass("battleEnd");
        Chessman c = gm.bf.unitController.getChessman(targetPoint);
        // Takes the first IDidDie component. If that is not a SelfRebirth, the as cast yields null
        // and the next line throws a NullReferenceException.
        SelfRebirth rebirth = c.getComponents<IDidDie>()[0] as SelfRebirth;
        // The counter is read at "battleEnd", before later states can change it; the test expects
        // 3.
        test(rebirth.getCurrent(), 3, "should die 3 times. " + rebirth.getCurrent());

        yield return waitForState("heroIdle");
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 1, "should exists");
        // The same component instance captured at battleEnd is read again after heroIdle, where
        // the test expects the counter back at 0 with the unit still on the board.
        test(rebirth.getCurrent(), 0, "should reset counter. " + rebirth.getCurrent());

        // One more turn passes to check that the unit is still present after the counter has
        // reset.
        yield return pass("heroIdle");
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 1, "should exists");
    }

    /// <summary>
    /// Builds a plain unit with 99 power and the given hp (default 1). A null or empty combatName
    /// gives only MoveToBattlefield and drops power to 0. Otherwise a UnitCombat component named
    /// combatName is added with param "range". Example: defaultData("AttackNearOne", 1) gives
    /// MoveToBattlefield plus AttackNearOne with range "1", power 99 and hp 1.
    /// </summary>
    ChessmanData defaultData(string combatName, int range, float hp = 1) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 99;
		data.hp = data.maxHp = hp;
        if(string.IsNullOrEmpty(combatName)) {
            data.components = new ChessmanComponentData[1];
            data.components[0] = new ChessmanComponentData();
            data.components[0].type = ChessmanComponent.Type.ChessmanAction;
            data.components[0].name = "MoveToBattlefield";
            // This power reset overrides the 99 set above, so in this branch the unit can deal no
            // damage.
            data.power = data.originalPower = 0;
        } else {
            data.components = new ChessmanComponentData[2];
            data.components[0] = new ChessmanComponentData();
            data.components[0].type = ChessmanComponent.Type.ChessmanAction;
            data.components[0].name = "MoveToBattlefield";
            data.components[1] = new ChessmanComponentData();
            data.components[1].type = ChessmanComponent.Type.UnitCombat;
            data.components[1].name = combatName;
            data.components[1].param = new Dictionary<string, string>();
            data.components[1].param["range"] = range.ToString();
        }
        return data;
    }

	/// <summary>
	/// Builds the unit under test: 0 power and 1 hp, so any hit kills it and it cannot kill
	/// anything itself. It has MoveToBattlefield plus a DidDie "Descendant" component. range and
	/// summonData are copied into params as given, without any check here, so malformed summon text
	/// only surfaces when the component runs.
	/// </summary>
	ChessmanData descendantChessman(string range, string summonData) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidDie;
        data.components[1].name = "Descendant";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["range"] = range;
		data.components[1].param["summonData"] = summonData;
        return data;
	}

	/// <summary>
	/// Has a single BattleStart SneakAttack component with power "99" and no MoveToBattlefield, 0
	/// power and 1 hp.
	/// </summary>
	ChessmanData sneakAttackData() {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.BattleStart;
		data.components[0].name = "SneakAttack";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["power"] = "99";
        return data;
	}

    /// <summary>
    /// A 99-power AttackNearOne unit with 1 hp and a DidEnterBattlefield Alert component whose
    /// percent is "100". The power parameter sets only Alert's power param, not the unit's own
    /// power.
    /// </summary>
    ChessmanData alertData(float power=1) {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 99;
        data.hp = data.maxHp = 1;
        data.components = new ChessmanComponentData[3];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.UnitCombat;
        data.components[1].name = "AttackNearOne";
        data.components[2] = new ChessmanComponentData();
        data.components[2].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[2].name = "Alert";
        data.components[2].param = new Dictionary<string, string>();
        data.components[2].param["percent"] = "100";
        data.components[2].param["power"] = power.ToString();
        return data;
    }

    /// <summary>
    /// Leader card whose ActionOnPoint casts ImpFireball with actionSP 1 and power 99. It has 99
    /// sp, enough for many casts, and is cast through useLeaderSkillOn with hand index 0.
    /// </summary>
    ChessmanData leaderData() {
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = data.maxSp = 99;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpFireball";
		// The param value is itself a JSON string, so its inner quotes are escaped once for C#.
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";
        return data;
	}

    /// <summary>
    /// Both self-rebirth cases load the same resource entry through the ResourceLoader singleton,
    /// so changing that entry changes both tests.
    /// </summary>
    ChessmanData selfRebirthData() {
        return ResourceLoader.instance.getChessmanData("222");
    }
}
