/*
 * Checks the PenetrationAttack combat component, both with the hit and lightning effects and with
 * the StrikeBack condition. Each case lays out pieces through a data builder, resets the
 * battlefield, looks up the placed chessmen, then passes to heroIdle so combat plays out before hp
 * is compared. Every piece built here has power 2 and hp 20, so the expected values are simple
 * multiples: one hit leaves 18, two leave 16. The area and counter cases each run once with effect
 * hit and once with lightning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestPenetration : GamePlayTestScript {

	override public IEnumerator startTest() {
		yield return waitForState("heroIdle");
		startTestCaseGroup("Lightning Effect Test");
		yield return StartCoroutine(lightningEffectTest());
		endTestCaseGroup();
		startTestCaseGroup("Dead Flow Test 1");
		yield return StartCoroutine(deadFlowTest1());
		endTestCaseGroup();
		startTestCaseGroup("Attack Area Test 1");
		yield return StartCoroutine(attackAreaTest1("hit"));
		yield return StartCoroutine(attackAreaTest1("lightning"));
		endTestCaseGroup();
		startTestCaseGroup("Counter Test 1");
		yield return StartCoroutine(counterTest1("hit"));
		yield return StartCoroutine(counterTest1("lightning"));
		endTestCaseGroup();
		startTestCaseGroup("Counter Test 2");
		yield return StartCoroutine(counterTest2("hit"));
		yield return StartCoroutine(counterTest2("lightning"));
		endTestCaseGroup();
		startTestCaseGroup("Counter Test 3");
		yield return StartCoroutine(counterTest3("hit"));
		yield return StartCoroutine(counterTest3("lightning"));
		endTestCaseGroup();
	}

	/// <summary>
	/// Places a hero lightning attacker at (2,2) and a dungeon punching bag two cells to the right,
	/// above, left and below in turn. No asserts are made; each layout only has to play through
	/// back to heroIdle.
	/// </summary>
	IEnumerator lightningEffectTest() {
		var p1 = new Vector3(2, 2);
		var p2 = new Vector3(4, 2);
		var data = lightningEffectTestData(p1, p2);
		resetBattlefield(data);
		yield return pass("heroIdle");
		p2 = new Vector3(2, 4);
		data = lightningEffectTestData(p1, p2);
		resetBattlefield(data);
		yield return pass("heroIdle");
		p2 = new Vector3(0, 2);
		data = lightningEffectTestData(p1, p2);
		resetBattlefield(data);
		yield return pass("heroIdle");
		p2 = new Vector3(2, 0);
		data = lightningEffectTestData(p1, p2);
		resetBattlefield(data);
		yield return pass("heroIdle");
	}

	/// <summary>
	/// Heroes stand at (2,2) and (4,4), with 2-hp dungeon bags at (3,2), (4,2) and (3,4). A single
	/// 2-power hit kills a bag, so after combat the filtered list is expected to hold just the two
	/// heroes.
	/// </summary>
	IEnumerator deadFlowTest1() {
		var points = new [] {
			new Vector3(2, 2),
			new Vector3(3, 2),
			new Vector3(4, 2),
			new Vector3(4, 4),
			new Vector3(3, 4)
		};
		var data = deadTest1Data(points);
		resetBattlefield(data);
		yield return pass("heroIdle");
		test(GamePlayManager.instance.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2, "Should kill all enemies");
	}

	/// <summary>
	/// The hero at (0,0) is built without StrikeBack, and the four bags at x 1 to 4 lie within its
	/// range of 4. Each bag is expected to take exactly one hit: 20 - 2 = 18.
	/// </summary>
	IEnumerator attackAreaTest1(string effect) {
		var p0 = new Vector3(0, 0);
		var p1 = new Vector3(1, 0);
		var p2 = new Vector3(2, 0);
		var p3 = new Vector3(3, 0);
		var p4 = new Vector3(4, 0);
		var data = attackAreaTest1Data(effect, p0, p1, p2, p3, p4);
		resetBattlefield(data);
		var c0 = gm.bf.unitController.getChessman(p0);
		var c1 = gm.bf.unitController.getChessman(p1);
		var c2 = gm.bf.unitController.getChessman(p2);
		var c3 = gm.bf.unitController.getChessman(p3);
		var c4 = gm.bf.unitController.getChessman(p4);
		yield return pass("heroIdle");
		test((c1.hp == c1.maxHp - c0.power), true, "Chessman 0 doesn't hit Chessman 1");
		test((c2.hp == c2.maxHp - c0.power), true, "Chessman 0 doesn't hit Chessman 2");
		test((c3.hp == c3.maxHp - c0.power), true, "Chessman 0 doesn't hit Chessman 3");
		test((c4.hp == c4.maxHp - c0.power), true, "Chessman 0 doesn't hit Chessman 4");
		yield return null;
	}

	/// <summary>
	/// The dungeon attacker at (4,1) has range 2 and stands 4 cells from the hero. The hero is
	/// expected to stay at 20 hp, while the enemy takes one hit and drops to 18.
	/// </summary>
	IEnumerator counterTest1(string effect) {
		var p1 = new Vector3(0, 1);
		var p2 = new Vector3(4, 1);
		var data = counterTest1Data(effect, p1, p2);
		resetBattlefield(data);
		var c1 = gm.bf.unitController.getChessman(p1);
		var c2 = gm.bf.unitController.getChessman(p2);
		yield return pass("heroIdle");
		test((c1.hp == c1.maxHp), true, string.Format("Chessman 1 should be full hp. current hp: {0}/{1}", c1.hp, c1.maxHp));
		test((c2.hp == c2.maxHp - c1.power), true, string.Format("Chessman 1 should attack Chessman 2. Chessman 2 hp: {0}/{1}", c2.hp, c2.maxHp));
		yield return null;
	}

	/// <summary>
	/// Reuses counterTest1Data with the pieces only 2 cells apart, inside the dungeon piece's range
	/// 2. Each side is expected to be struck twice by the other, by its attack and its StrikeBack:
	/// 20 - 2 * 2 = 16.
	/// </summary>
	IEnumerator counterTest2(string effect) {
		var p1 = new Vector3(0, 2);
		var p2 = new Vector3(2, 2);
		var data = counterTest1Data(effect, p1, p2);
		resetBattlefield(data);
		var c1 = gm.bf.unitController.getChessman(p1);
		var c2 = gm.bf.unitController.getChessman(p2);
		yield return pass("heroIdle");
		test((c2.hp == c2.maxHp - (c1.power * 2)), true, string.Format("[Effect {0}] Chessman 1 should hit Chessman 2", effect));
		test((c1.hp == c1.maxHp - (c2.power * 2)), true, string.Format("[Effect {0}] Chessman 2 should counter attack Chessman 1", effect));
		yield return null;
	}

	/// <summary>
	/// A hero attacker at (0,3) and a hero bag at (1,3) face dungeon attackers at (3,3) and (4,3).
	/// Each hero piece is expected to take 2 from each enemy twice, 20 - 4 - 4 = 12. Each enemy is
	/// expected to take 2 three times from the hero attacker, 20 - 6 = 14.
	/// </summary>
	IEnumerator counterTest3(string effect) {
		var p0 = new Vector3(0, 3);
		var p1 = new Vector3(1, 3);
		var p2 = new Vector3(3, 3);
		var p3 = new Vector3(4, 3);
		var data = counterTest3Data(effect, p0, p1, p2, p3);
		resetBattlefield(data);
		var c0 = gm.bf.unitController.getChessman(p0);
		var c1 = gm.bf.unitController.getChessman(p1);
		var c2 = gm.bf.unitController.getChessman(p2);
		var c3 = gm.bf.unitController.getChessman(p3);
		yield return pass("heroIdle");
		test(
			(c0.hp == c0.maxHp - (c2.power * 2) - (c3.power * 2)), 
			true, 
			string.Format(
				"[Effect {0}] Chessman 0 should be attacked by Chessman 2 and Chessman 3 twice", 
				effect
				)
			);
		test(
			(c1.hp == c1.maxHp - (c2.power * 2) - (c3.power * 2)), 
			true, 
			string.Format(
				"[Effect {0}] Chessman 1 should be attacked by Chessman 2 and Chessman 3 twice", 
				effect
				)
			);
		test(
			(c2.hp == c2.maxHp - (c0.power * 3)), 
			true, 
			string.Format(
				"[Effect {0}] Chessman 2 should be attacked by Chessman 0 once and be counter attacked by Chessman 0 twice", 
				effect
				)
			);
		test(
			(c3.hp == c3.maxHp - (c0.power * 3)), 
			true, 
			string.Format(
				"[Effect {0}] Chessman 3 should be attacked by Chessman 0 once and be counter attacked by Chessman 0 twice", 
				effect
				)
			);
		yield return null;
	}

	/// <summary>
	/// The hero attacker always uses the lightning effect with StrikeBack, and its target is a
	/// punchingData bag.
	/// </summary>
	DungeonChessmanStartData[] lightningEffectTestData(Vector3 p1, Vector3 p2) {
		var data = new DungeonChessmanStartData[2];
		data[0] = new DungeonChessmanStartData(
			"0",
			p1,
			DCPlayer.Camp.Hero
		);
		data[0].customize = defaultData("lightning").toJson();
		data[1] = new DungeonChessmanStartData(
			"0",
			p2,
			DCPlayer.Camp.Dungeon
		);
		data[1].customize = punchingData().toJson();
		return data;
	}

	/// <summary>
	/// One hero object and one bag object are serialized into every slot. The bag's hp is cut to 2,
	/// so one 2-power hit is lethal.
	/// </summary>
	DungeonChessmanStartData[] deadTest1Data(Vector3[] points) {
		var hero = defaultData("hit");
		var punching = punchingData();
		punching.hp = punching.maxHp = 2;
		var data = new DungeonChessmanStartData[points.Length];
		data[0] = new DungeonChessmanStartData(
			"0",
			points[0],
			DCPlayer.Camp.Hero
		);
		data[0].customize = hero.toJson();
		data[1] = new DungeonChessmanStartData(
			"0",
			points[1],
			DCPlayer.Camp.Dungeon
		);
		data[1].customize = punching.toJson();
		data[2] = new DungeonChessmanStartData(
			"0",
			points[2],
			DCPlayer.Camp.Dungeon
		);
		data[2].customize = punching.toJson();
		data[3] = new DungeonChessmanStartData(
			"0",
			points[3],
			DCPlayer.Camp.Hero
		);
		data[3].customize = hero.toJson();
		data[4] = new DungeonChessmanStartData(
			"0",
			points[4],
			DCPlayer.Camp.Dungeon
		);
		data[4].customize = punching.toJson();
		return data;
	}

	/// <summary>
	/// Only the hero at p0 is built with counter false; the other four are plain bags.
	/// </summary>
	DungeonChessmanStartData[] attackAreaTest1Data(string effect, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4) {
		var data = new DungeonChessmanStartData[5];
		data[0] = new DungeonChessmanStartData(
			"0",
			p0,
			DCPlayer.Camp.Hero
		);
		data[0].customize = defaultData(effect, false).toJson();
		data[1] = new DungeonChessmanStartData(
			"0",
			p1,
			DCPlayer.Camp.Dungeon
		);
		data[1].customize = punchingData().toJson();
		data[2] = new DungeonChessmanStartData(
			"0",
			p2,
			DCPlayer.Camp.Dungeon
		);
		data[2].customize = punchingData().toJson();
		data[3] = new DungeonChessmanStartData(
			"0",
			p3,
			DCPlayer.Camp.Dungeon
		);
		data[3].customize = punchingData().toJson();
		data[4] = new DungeonChessmanStartData(
			"0",
			p4,
			DCPlayer.Camp.Dungeon
		);
		data[4].customize = punchingData().toJson();
		return data;
	}

	/// <summary>
	/// Both sides use the same effect and StrikeBack, but the dungeon piece's range is overwritten
	/// to 2 after defaultData sets 4. Because of this, counterTest1 and counterTest2 differ only by
	/// distance.
	/// </summary>
	DungeonChessmanStartData[] counterTest1Data(string effect, Vector3 p1, Vector3 p2) {
		var data = new DungeonChessmanStartData[2];
		data[0] = new DungeonChessmanStartData(
			"0",
			p1,
			DCPlayer.Camp.Hero
		);
		data[0].customize = defaultData(effect).toJson();
		data[1] = new DungeonChessmanStartData(
			"0",
			p2,
			DCPlayer.Camp.Dungeon
		);
		var p2data = defaultData(effect);
		p2data.components[0].param["range"] = "2";
		data[1].customize = p2data.toJson();
		return data;
	}


	/// <summary>
	/// p3 arrives as a Vector2 and is widened back to a Vector3 with z 0; the caller's points all
	/// have z 0, so the position is unchanged.
	/// </summary>
	DungeonChessmanStartData[] counterTest3Data(string effect, Vector3 p0, Vector3 p1, Vector3 p2, Vector2 p3) {
		var data = new DungeonChessmanStartData[4];
		data[0] = new DungeonChessmanStartData(
			"0",
			p0,
			DCPlayer.Camp.Hero
		);
		data[0].customize = defaultData(effect).toJson();
		data[1] = new DungeonChessmanStartData(
			"0",
			p1,
			DCPlayer.Camp.Hero
		);
		data[1].customize = punchingData().toJson();
		data[2] = new DungeonChessmanStartData(
			"0",
			p2,
			DCPlayer.Camp.Dungeon
		);
		data[2].customize = defaultData(effect).toJson();
		data[3] = new DungeonChessmanStartData(
			"0",
			p3,
			DCPlayer.Camp.Dungeon
		);
		data[3].customize = defaultData(effect).toJson();
		return data;
	}

	/// <summary>
	/// Builds an attacker with power 2, hp 20 and sp 0 whose single UnitCombat component is
	/// PenetrationAttack, with the given effect and range 4. counter true adds StrikeBack; false
	/// leaves conditions unset.
	/// </summary>
	ChessmanData defaultData(string effect = "hit", bool counter = true) {
		var res = new ChessmanData();
		res.id = "0";
		res.atlas = "chessman atlas 0";
		res.sprite = "chessman 0";
		res.power = res.originalPower = 2;
		res.hp = res.maxHp = 20;
		res.sp = res.maxSp = 0;
		res.components = new ChessmanComponentData[1];
		res.components[0] = new ChessmanComponentData();
		res.components[0].type = ChessmanComponent.Type.UnitCombat;
		res.components[0].name = "PenetrationAttack";
		res.components[0].param = new Dictionary<string, string>();
		res.components[0].param["effect"] = effect;
		res.components[0].param["range"] = "4";
		if (counter) {
			res.conditions = new ConditionData[1];
			res.conditions[0] = new ConditionData();
			res.conditions[0].name = "StrikeBack";
		}
		return res;
	}

	/// <summary>
	/// Has the same stats as defaultData but no components or conditions, serving as a target whose
	/// hp shows how many hits landed.
	/// </summary>
	ChessmanData punchingData() {
		var res = new ChessmanData();
		res.id = "0";
		res.atlas = "chessman atlas 0";
		res.sprite = "chessman 0";
		res.power = res.originalPower = 2;
		res.hp = res.maxHp = 20;
		res.sp = res.maxSp = 0;
		return res;
	}
}
