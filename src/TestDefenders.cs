/*
 * Gameplay test script that checks when a unit carrying the Defenders condition may fight. The
 * unit is expected to have combat disabled until a castle is created on its point or an
 * enchantment covers it, and to stay disabled when that castle's style is None. It also checks
 * that a second Defenders condition merges without adding another condition or notification
 * registration. startTest waits for heroIdle, runs each case as a coroutine inside named case
 * groups, and ends by passing heroIdle. Each case rebuilds the battlefield from its own start
 * data, so no units carry over between cases.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestDefenders : GamePlayTestScript {
public TestDefenders() {}
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");
		startTestCaseGroup("castle");
		yield return StartCoroutine(testCastle());
		yield return StartCoroutine(testNoneStyleCastle());
		endTestCaseGroup();

		startTestCaseGroup("enchantment");
		yield return StartCoroutine(testEnchantment());
		endTestCaseGroup();

		startTestCaseGroup("merge");
		yield return StartCoroutine(testMerge());
		endTestCaseGroup();

		yield return pass("heroIdle");
	}//startTest

	private IEnumerator testCastle() {
		var points = new Vector3[]{
			new Vector3(2,1),
		};//points

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// The Defenders condition comes only from customize, and the unit is in the Dungeon camp;
		// createCastle below is the one change between the two checks.
		startData[0].customize = testData().toJson();
		resetBattlefield(startData);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		test(c0.cm.combatDisabled(), true, "cannot combat without being in a castle");
		createCastle(points[0], 1, 1);
		test(c0.cm.combatDisabled(), false, "can combat since it's in a castle");
		yield return null;
	}//testCastle

	private IEnumerator testNoneStyleCastle() {
		var points = new Vector3[]{
			new Vector3(2,1),
		};//points

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = testData().toJson();
		resetBattlefield(startData);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		test(c0.cm.combatDisabled(), true, "cannot combat without being in a castle");
		createCastle(points[0], 1, 1);
		GamePlayCastle castle;
		gm.bf.castleController.tryGetCastle(points[0], out castle);
		// The castle is first created with its normal style and then switched to None, so the
		// check isolates the style rather than the castle's presence.
		castle.setStyle(GamePlayCastle.Style.None);
		test(c0.cm.combatDisabled(), true, "cannot combat since the castle style is none");
		yield return null;
	}//testNoneStyleCastle

	private IEnumerator testEnchantment() {
		var points = new Vector3[]{
			new Vector3(2,2),
		};//points

		var startData = new DungeonChessmanStartData[points.Length];
		// Unlike the castle cases, the unit is in the Hero camp, and the enchantment created below
		// belongs to the Dungeon camp.
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData().toJson();
		resetBattlefield(startData);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		test(c0.cm.combatDisabled(), true, "cannot combat since it isn't on an enchantment");
		createEnchantment(defaultEnchantmentData(), points[0], DCPlayer.Camp.Dungeon);
		// One second passes before combatDisabled is read again; testMerge waits the same way
		// after its enchantment.
		yield return new WaitForSeconds(1);
		test(c0.cm.combatDisabled(), false, "can combat since it is on an enchantment");
	}//testEnchantment

	private IEnumerator testMerge() {
		var points = new Vector3[]{
			new Vector3(2,2),
		};//points

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData().toJson();
		resetBattlefield(startData);
		var c0 = gm.bf.unitController.getChessman(points[0]);

		createEnchantment(defaultEnchantmentData(), points[0], DCPlayer.Camp.Dungeon);
		yield return new WaitForSeconds(1);
		test(c0.cm.combatDisabled(), false, "can combat since it is on an enchantment");
		// One registration for "on enchantment change" is expected both before and after the
		// duplicate Defenders is added, so adding it must not register the notification a second
		// time.
		test(Quaritix.NotificationCenter.DefaultCenter().getRegisterCount("on enchantment change"), 1,
				"one register before add");

		var defendersData = new ConditionData();
		defendersData.name = "Defenders";
		c0.cm.addCondition(defendersData, null);
		// The second Defenders is expected to merge with the first, so
		// getConditions<IDisableCombat> still returns one entry.
		test(c0.cm.getConditions<IDisableCombat>().Count, 1, "only keep the last one");
		test(Quaritix.NotificationCenter.DefaultCenter().getRegisterCount("on enchantment change"), 1,
				"one register after add");

		var stunnedData = new ConditionData();
		stunnedData.name = "Stunned";
		// Stunned is expected to disable combat even though the enchantment allowed it a moment
		// earlier.
		c0.cm.addCondition(stunnedData, null);
		test(c0.cm.combatDisabled(), true, "cannot combat since it is stunned");
	}//testMerge

	private ChessmanData testData() {
		// Starts from the base script's defaultChessmanData and adds only a Defenders condition,
		// with no params.
		var result = defaultChessmanData();
		result.conditions = new ConditionData[]{
			new ConditionData(),
		};//conditions
		result.conditions[0].name = "Defenders";
		return result;
	}//testData

}//class
