/*
 * Checks healing components attached at runtime: Heal and Regeneration run at BattleEnd, and
 * FastHeal runs at BattleStart. Each case lays out chessmen through DungeonChessmanStartData with
 * JSON customization and resets the battlefield. It fetches the chessmen back by grid point and
 * attaches the component with addComponent, then lowers hp directly. Next it calls
 * pass("heroIdle") to advance the game until the hero is idle again, and compares hp afterwards.
 * The cases cover healing an ally, capping at maxHp, not healing the other camp, and
 * self-regeneration over two passes with a cap.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TestHeal : GamePlayTestScript {
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test heal");
			yield return StartCoroutine(testHealAllise());
			yield return StartCoroutine(testHealMaxHp());
			yield return StartCoroutine(testHealEnemies());
		endTestCaseGroup();

		startTestCaseGroup("Test regeneration");
			yield return StartCoroutine(testRegeneration());
		endTestCaseGroup();

		startTestCaseGroup("Test fast heal");
			yield return StartCoroutine(testFastHeal());	
		endTestCaseGroup();
	}

	/// <summary>
	/// Two hero chessmen sit side by side at (2,2) and (3,2). With maxHp 4 and heal power 1, c2
	/// starts at 3 and should be back at 4 after one pass.
	/// </summary>
	IEnumerator testHealAllise() {
		var points = new[]{new Vector3(2, 2), new Vector3(3, 2)};
		var startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chessmanData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = chessmanData(2, 4, 4).toJson();
		resetBattlefield(startData);

		// Chessmen are looked up by the same points used to place them. The points array is
		// therefore the only link between setup and the objects under test.
		var c1 = gm.bf.unitController.getChessman(points[0]);
		var c2 = gm.bf.unitController.getChessman(points[1]);

		int healPower = 1;
		c1.addComponent(healData(healPower), null);
		c2.hp = c2.maxHp - healPower;
		yield return pass("heroIdle");

		test(c2.hp, c2.maxHp, "Chessman 1 should heal Chessman 2");

		// Yields one frame after the assertion before the next case resets the battlefield.
		yield return null;
	}

	IEnumerator testHealMaxHp() {
		var points = new[]{new Vector3(2, 2), new Vector3(3, 2)};
		var startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chessmanData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = chessmanData(2, 4, 4).toJson();
		resetBattlefield(startData);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var c2 = gm.bf.unitController.getChessman(points[1]);

		int healPower = 10;
		c1.addComponent(healData(healPower), null);
		// Hp 3 of 4 with heal power 10 would reach 13 uncapped. The test expects exactly 4.
		c2.hp = c2.maxHp - 1;
		yield return pass("heroIdle");

		test(c2.hp, c2.maxHp, "Hp of Chessman 2 should not larger than its max hp");

		yield return null;
	}

	/// <summary>
	/// Same layout, but c2 belongs to the Dungeon camp and both sides have power 0 instead of 2. c2
	/// starts at 3 and must still be 3 after the pass.
	/// </summary>
	IEnumerator testHealEnemies() {
		var points = new[]{new Vector3(2, 2), new Vector3(3, 2)};
		var startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chessmanData(0, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = chessmanData(0, 4, 4).toJson();
		resetBattlefield(startData);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var c2 = gm.bf.unitController.getChessman(points[1]);

		int healPower = 1;

		c1.addComponent(healData(healPower), null);
		c2.hp = c2.maxHp - healPower;
		var oldHp = c2.hp;
		yield return pass("heroIdle");
		
		test(c2.hp, oldHp, "Chessman 1 should not heal Chessman 2");

		yield return null;
	}

	/// <summary>
	/// Places nine hero chessmen on the 3x3 block from (1,1) to (3,3). The centre chessman at (2,2)
	/// is index 0 and receives Regeneration. Every chessman starts at hp 1 of 4 with power 0.
	/// </summary>
	IEnumerator testRegeneration() {
		var points = new[]{new Vector3(2, 2), new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1),
			new Vector3(1, 2), new Vector3(3, 2), new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 3)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chessmanData(0, 1, 4).toJson();
		for (int i = 1; i < points.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
			startData[i].customize = chessmanData(0, 1, 4).toJson();
		}
		resetBattlefield(startData);

		int amount = 2;
		var c0 = gm.bf.unitController.getChessman(points[0]);

		c0.addComponent(regenerationData(amount), null);
		yield return pass("heroIdle");
		// After one pass, hp should be 1 + 2 = 3. The int sum is cast to float because hp is
		// compared as a float.
		test(c0.hp, (float)(1 + amount), "Should regeneration self. " + c0.hp + " " + (1 + amount));

		yield return pass("heroIdle");
		// A second pass would give 3 + 2 = 5 uncapped, so this checks the clamp to maxHp 4.
		test(c0.hp, c0.maxHp, "Hp should not larger than max hp");
	}

	/// <summary>
	/// Same setup as the ally heal case, but the component is FastHeal on the BattleStart hook. It
	/// still restores c2 from 3 to 4 within one pass.
	/// </summary>
	IEnumerator testFastHeal() {
		var points = new[]{new Vector3(2, 2), new Vector3(3, 2)};
		var startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chessmanData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = chessmanData(2, 4, 4).toJson();
		resetBattlefield(startData);
		
		var c1 = gm.bf.unitController.getChessman(points[0]);
		var c2 = gm.bf.unitController.getChessman(points[1]);
		
		int healPower = 1;
		c1.addComponent(fastHealData(healPower), null);
		c2.hp = c2.maxHp - healPower;

		yield return pass("heroIdle");

		test(c2.hp, c2.maxHp, "Chessman 1 should heal Chessman 2");
	}

	/// <summary>
	/// Builds the customization for each placed chessman: id "0" matching the start data, sp 0, and
	/// a single UnitCombat component named AttackNearOne. Defaults are power 2 and hp and maxHp 4,
	/// and the cases override power and hp.
	/// </summary>
	private ChessmanData chessmanData(float power = 2, float hp = 4, float maxHp = 4) {
		var data = new ChessmanData();
		data.id = "0";
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.sp = 0;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		data.components[0].name = "AttackNearOne";

		return data;
	}

	/// <summary>
	/// Heal on the BattleEnd hook, with the amount stored as a string parameter. Convert.ToString
	/// and the ToString used by the two builders below give the same text for an int.
	/// </summary>
	private ChessmanComponentData healData(int amount) {
		var data = new ChessmanComponentData();
		data.type = ChessmanComponent.Type.BattleEnd;
		data.name = "Heal";
		data.param = new Dictionary<string, string>();
		data.param["amount"] = Convert.ToString(amount);
		return data;
	}

	/// <summary>
	/// Regeneration shares the BattleEnd hook and parameter layout with Heal. Only the component
	/// name differs.
	/// </summary>
	private ChessmanComponentData regenerationData(int amount) {
		var data = new ChessmanComponentData();
		data.type = ChessmanComponent.Type.BattleEnd;
		data.name = "Regeneration";
		data.param = new Dictionary<string, string>();
		data.param["amount"] = amount.ToString();
		return data;
	}

	/// <summary>
	/// FastHeal is the only builder here that uses the BattleStart hook.
	/// </summary>
	private ChessmanComponentData fastHealData(int amount) {
		var data = new ChessmanComponentData();
		data.type = ChessmanComponent.Type.BattleStart;
		data.name = "FastHeal";
		data.param = new Dictionary<string, string>();
		data.param["amount"] = amount.ToString();
		return data;
	}
}
