/*
 * Checks that the GoblinSavior component boosts only allied units tagged tag_goblin. Each of the
 * three coroutines rebuilds the board with one hero GoblinSavior unit at (0,0) and resets a hand
 * with two tagged cards. It plays those cards at (2,2) and (4,4) and compares the placed units'
 * power with their originalPower. The first case uses no tags or only tag_puppet and expects no
 * change. The second uses tag_goblin, alone or with tag_puppet, and expects a boost plus a
 * battle-order condition. The third has the dungeon play tagged cards and expects no change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Test script.
/// </summary>
public class TestGoblinSavior : GamePlayTestScript {

	public TestGoblinSavior() {
	}

	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		// All three cases share one test case group; each calls resetBattlefield and resets a hand
		// of its own instead of reusing the board the previous case leaves.
		startTestCaseGroup("Base test");
		yield return this.StartCoroutine( testNoTags() );
		yield return this.StartCoroutine( testTags() );
		yield return this.StartCoroutine( testEnemiesWithTags() );
		endTestCaseGroup();
	}

	IEnumerator testNoTags() {
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0), new Vector3(2, 2), new Vector3(4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = goblinSaviorData().toJson();
		resetBattlefield(startData);

		// defaultData stores this null as is, so the first card enters with no tag array at all
		// rather than an empty one.
		string[] tags0 = null;
		string[] tags1 = new string[] { "tag_puppet" };

		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(defaultData(tags0));
		data.Add(defaultData(tags1));
		resetHeroHand(data, null);

		yield return this.heroDrawFullHand();
		yield return this.playHandChessmanOn(0, points[1]);
		yield return this.playHandChessmanOn(1, points[2]);
		Chessman target1 = gm.bf.unitController.getChessman(points[1]);
		Chessman target2 = gm.bf.unitController.getChessman(points[2]);
		// Equal power and originalPower means no boost was applied; both start at 0 in
		// defaultData.
		test( target1.power, target1.originalPower, "Should not apply to chesspieces who don't have tags" );
		test( target2.power, target2.originalPower, "Should not apply to chesspieces who don't contain the right tag" );
	}

	IEnumerator testTags() {
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0), new Vector3(2, 2), new Vector3(4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = goblinSaviorData().toJson();
		resetBattlefield(startData);

		string[] tags0 = new string[] { "tag_goblin" };
		string[] tags1 = new string[] { "tag_goblin", "tag_puppet" };

		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(defaultData(tags0));
		data.Add(defaultData(tags1));
		resetHeroHand(data, null);

		yield return this.heroDrawFullHand();
		yield return this.playHandChessmanOn(0, points[1]);
		yield return this.playHandChessmanOn(1, points[2]);
		Chessman target1 = gm.bf.unitController.getChessman(points[1]);
		Chessman target2 = gm.bf.unitController.getChessman(points[2]);
		// Only a rise above originalPower is checked, not the exact amount; with both at 0 and
		// additionPower "1", a boost of 1 would give power 1.
		test( target1.power > target1.originalPower, true, "Should apply to chesspieces who have the right tag" );
		test( target2.power > target2.originalPower, true, "Should apply to chesspieces who have the right tag" );
		// Only target1 is checked for a battle-order condition; the expected count of one means
		// the boost brings exactly one IModifyBattleOrder condition.
		test( target1.cm.getConditions<IModifyBattleOrder>().Count, 1, "Should apply first attack to targets" );
	}

	IEnumerator testEnemiesWithTags() {
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0), new Vector3(2, 2), new Vector3(4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = goblinSaviorData().toJson();
		resetBattlefield(startData);

		string[] tags0 = new string[] { "tag_puppet" };
		string[] tags1 = new string[] { "tag_goblin", "tag_puppet" };

		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(defaultData(tags0));
		data.Add(defaultData(tags1));
		// The cards go into the dungeon hand, so they enter on the side opposite the hero-camp
		// GoblinSavior even though tags1 includes tag_goblin.
		resetDungeonHand(data, null);

		// The hero passes before the dungeon plays, the same order TestGluttony uses between a
		// hero play and a dungeon play.
		yield return this.pass("heroIdle");

		yield return this.playDungeonHandOn(0, points[1]);
		yield return this.playDungeonHandOn(1, points[2]);
		Chessman target1 = gm.bf.unitController.getChessman(points[1]);
		Chessman target2 = gm.bf.unitController.getChessman(points[2]);
		test( target1.power, target1.originalPower, "Should not apply to enemies" );
		test( target2.power, target2.originalPower, "Should not apply to enemies" );
	}

	/// <summary>
	/// Both power and originalPower start at 0, so any boost shows as power greater than
	/// originalPower.
	/// </summary>
	ChessmanData defaultData(string[] tags) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;
		data.tag = tags;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";

		return data;
	}

	/// <summary>
	/// The savior itself has no tags; its only parameter is additionPower "1".
	/// </summary>
	ChessmanData goblinSaviorData() {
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
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "GoblinSavior";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["additionPower"] = "1";

		return data;
	}
}
