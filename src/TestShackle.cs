/*
 * Runs gameplay scenarios for the Shackle battle-start component. Each case builds a battlefield
 * from a hand-made layout, lets play advance, and compares chessman state with expected values.
 * getChessmanData builds every customized unit, so a unit's power, its combat component and
 * whether it carries Shackle all come from its three arguments. The two dispel cases take the
 * Shackle component off a unit and feed it a synthetic BattleStart event. They then clear one
 * side's conditions and components to see whether the combat lock on the other unit is lifted.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TestShackle : GamePlayTestScript {
	/// <summary>
	/// Waits for heroIdle once, before the first group. Each case is awaited through
	/// StartCoroutine, so a case never starts until the previous one has finished.
	/// </summary>
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");
		startTestCaseGroup("Test shackle");
		yield return StartCoroutine(testShackle1());
		yield return StartCoroutine(testShackle2());
		yield return StartCoroutine(testShackle3());
		yield return StartCoroutine(testShackle4());
		yield return StartCoroutine(testShackle5());
		endTestCaseGroup();
		startTestCaseGroup("Test dispell");
		yield return StartCoroutine(testDispellShackle());
		yield return StartCoroutine(testDispellShackled());
		endTestCaseGroup();
	}


	/// <summary>
	/// The hero at (2,2) carries Shackle and has no combat component. The dungeon unit at (3,2),
	/// one step away on x, has power 2 and AttackNearOne, so a hit would take the hero from 4 hp to
	/// 2.
	/// </summary>
	private IEnumerator testShackle1() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2), new Vector3(3, 2)
		};
		var startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = getChessmanData(2f, "AttackNearOne", false).toJson();
		resetBattlefield(startData);
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		// Yields to pass("heroIdle") before reading hp, so the check sees the state after that
		// step rather than the freshly placed units.
		yield return pass("heroIdle");

		// Both units start at 4 of 4 hp, so any hit from the power-2 attacker would make hp differ
		// from maxHp.
		test(c1.hp, c1.maxHp, "Chessman 2 should not attack Chessman 1");
		yield return null;
	}

	/// <summary>
	/// Puts a shackling hero at the origin between two AttackNearOne dungeon units: power 4 at
	/// (1,0) and power 2 at (0,1). A plain hero sits at (0,2), behind the second one.
	/// </summary>
	private IEnumerator testShackle2() {
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0), new Vector3(1, 0), new Vector3(0, 1), new Vector3(0, 2)
		};
		var startData = new DungeonChessmanStartData[4];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = getChessmanData(4f, "AttackNearOne", false).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = getChessmanData(2f, "AttackNearOne", false).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = getChessmanData(0, null, false).toJson();
		resetBattlefield(startData);

		yield return null;
	}

	/// <summary>
	/// Places two shackling heroes at (0,1) and (0,0), dungeon attackers at (0,2) and (1,0), and a
	/// separate hero/dungeon pair at (4,4) and (4,3). startData is sized from points, so the two
	/// arrays stay in step.
	/// </summary>
	private IEnumerator testShackle3() {
		Vector3[] points = new Vector3[] {
			new Vector3(0, 1), new Vector3(0, 0), new Vector3(0, 2),
			new Vector3(1, 0), new Vector3(4, 4), new Vector3(4, 3)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = getChessmanData(0, null, true).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = getChessmanData(4f, "AttackNearOne", false).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		// getChessmanData gives this PenetrationAttack unit a range of 2.
		startData[3].customize = getChessmanData(2f, "PenetrationAttack", false).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
		startData[4].customize = getChessmanData(2f, "AttackNearOne", false).toJson();
		startData[5] = new DungeonChessmanStartData("0", points[5], DCPlayer.Camp.Dungeon);
		// Power 0 combined with a combat component, unlike the other power-0 units here, which get
		// no UnitCombat entry at all.
		startData[5].customize = getChessmanData(0, "AttackNearOne", false).toJson();
		resetBattlefield(startData);

		yield return null;
	}

	/// <summary>
	/// Uses the same shackling heroes as testShackle3, but both dungeon attackers use
	/// PenetrationAttack. A plain hero at (3,0) sits on the x axis beyond the attacker at (1,0).
	/// </summary>
	private IEnumerator testShackle4() {
		Vector3[] points = new Vector3[] {
			new Vector3(0, 1), new Vector3(0, 0), new Vector3(0, 2),
			new Vector3(1, 0), new Vector3(3, 0)
		};
		var startData = new DungeonChessmanStartData[5];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = getChessmanData(0, null, true).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = getChessmanData(4f, "PenetrationAttack", false).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = getChessmanData(2f, "PenetrationAttack", false).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
		startData[4].customize = getChessmanData(0, null, false).toJson();
		resetBattlefield(startData);

		yield return null;
	}

	/// <summary>
	/// Neither unit has a combat component, and (0,0) is two steps from (2,2) on each axis.
	/// </summary>
	private IEnumerator testShackle5() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2), new Vector3(0, 0)
		};
		var startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = getChessmanData(0, null, false).toJson();
		resetBattlefield(startData);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		yield return pass("heroIdle");
		// A null result from getConditions stands for the unit holding no IDisableCombat
		// condition.
		test(c2.cm.getConditions<IDisableCombat>(), null, "Chessman 1 should not shackle Chessman 2 since it's too far");
	}

	/// <summary>
	/// The camps are swapped compared with testShackle1. The shackling unit c1 is on the dungeon
	/// side, and the hero c2 has power 4, enough to remove all of c1's 4 hp in one hit.
	/// </summary>
	private IEnumerator testDispellShackle() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2), new Vector3(3, 2)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = getChessmanData(4f, "AttackNearOne", false).toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");
		// Two units still on the board means c2 did not kill c1, which is how the test checks that
		// the shackle stopped c2 attacking.
		test(gm.bf.unitController.getChessmanPoints(UnitController.CapabilityFilterLevel.All).Count, 2, "Shackle should work");
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		// c1 was built with a null combat name, so its only component is the Shackle entry, and
		// index 0 picks it.
		var shackle = c1.getComponents<IBattleStart>()[0] as Shackle;
		var startParam = gm.eventCenter.defaultData(ChessmanComponent.Type.BattleStart);
		var fakeEvent = new GPEvent(ChessmanComponent.Type.BattleStart, gm, startParam);
		// Sends a hand-built BattleStart event, carrying the event center's default payload,
		// straight to the component, so the lock is applied here rather than by the game loop.
		yield return StartCoroutine(shackle.onReceiveEvent(fakeEvent));
		test(c2.cm.combatDisabled(), true, "C2 should be shackled");
		// Stripping the shackler must lift c2's lock. The check follows with no yield, so the
		// removal has to take effect at once.
		c1.cm.clearConditions(false);
		c1.clearComponents(false);
		test(c2.cm.combatDisabled(), false, "Shackled should be removed");
	}

	/// <summary>
	/// Uses the same setup as testDispellShackle, but the lock is removed from the shackled unit c2
	/// itself instead of from the shackler.
	/// </summary>
	private IEnumerator testDispellShackled() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2), new Vector3(3, 2)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = getChessmanData(4f, "AttackNearOne", false).toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");
		test(gm.bf.unitController.getChessmanPoints(UnitController.CapabilityFilterLevel.All).Count, 2, "Shackle should work");
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		var shackle = c1.getComponents<IBattleStart>()[0] as Shackle;
		var startParam = gm.eventCenter.defaultData(ChessmanComponent.Type.BattleStart);
		var fakeEvent = new GPEvent(ChessmanComponent.Type.BattleStart, gm, startParam);
		yield return StartCoroutine(shackle.onReceiveEvent(fakeEvent));
		test(c2.cm.combatDisabled(), true, "C2 should be shackled");
		c2.cm.clearConditions(false);
		c2.clearComponents(false);
		test(c2.cm.combatDisabled(), false, "Shackled should be removed");
		// After c2's lock is already cleared, delivers a BattleEnd event to the same shackle, so
		// the component's end handling runs against a target that no longer holds the lock.
		var endParam = gm.eventCenter.defaultData(ChessmanComponent.Type.BattleEnd);
		var fakeEndEvent = new GPEvent(ChessmanComponent.Type.BattleEnd, gm, endParam);
		yield return StartCoroutine(shackle.onReceiveEvent(fakeEndEvent));
	}

	/// <summary>
	/// Builds a chessman with 4 of 4 hp and 0 sp whose components depend on the arguments. For
	/// example, (2f, "AttackNearOne", false) yields power 2 with one UnitCombat entry, while (0,
	/// null, true) yields power 0 with only a BattleStart Shackle entry.
	/// </summary>
	private ChessmanData getChessmanData(float power, string combatName, bool hasShackle) {
		var data = new ChessmanData();
		data.id = "0";
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		// originalPower gets the same value, so the unit starts with its power unmodified.
		data.power = data.originalPower = power;
		data.hp = 4f;
		data.maxHp = 4f;
		data.sp = 0;
		var components = new List<ChessmanComponentData>();
		if(!string.IsNullOrEmpty(combatName)) {
			var combatData = new ChessmanComponentData();
			combatData.type = ChessmanComponent.Type.UnitCombat;
			combatData.name = combatName;
			// Only PenetrationAttack gets a param dictionary, with range 2 stored as a string;
			// other combat entries leave param unset.
			if(combatName == "PenetrationAttack") {
				combatData.param = new Dictionary<string, string>();
				combatData.param["range"] = "2";
			}
			components.Add(combatData);
		}
		// Shackle is added after any combat entry, so in a unit that has both it comes second in
		// components.
		if(hasShackle) {
			var shackleData = new ChessmanComponentData();
			shackleData.type =  ChessmanComponent.Type.BattleStart;
			shackleData.name = "Shackle";
			components.Add(shackleData);
		}
		data.components = components.ToArray();
		return data;
	}
}
