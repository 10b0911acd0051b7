/*
 * Drives play-mode checks of the TagActionDamage effect: a hero-side chessman carrying it should
 * deal 2 damage to enemies when a chessman with a matching tag enters the battlefield, whichever
 * side plays that card. startTest waits for heroIdle, then runs the trigger and target cases one
 * after the other, each in its own group. Each case rebuilds the battlefield and hands from
 * JSON-serialized ChessmanData made by the two helpers at the bottom. It then plays cards and
 * compares hp before and after.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestTagActionDamage : GamePlayTestScript{

	public override IEnumerator startTest ()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup("test trigger");
		yield return StartCoroutine(testTrigger());
		endTestCaseGroup();

		startTestCaseGroup("test target");
		yield return StartCoroutine(testTarget());
		endTestCaseGroup();
	}

	IEnumerator testTrigger(){
		Vector3[] points = new Vector3[]{new Vector3(2f, 2f), new Vector3(1, 1)};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = testData ("tag_test", "AttackNearOne", 2f).toJson ();
		// The enemy starts with 10 hp and carries no_tag, so only the watcher's trigger can hurt
		// it.
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = chessmanWithTag ("no_tag", 10).toJson ();
		resetBattlefield (startData);

		List<ChessmanData> playerDeck = new List<ChessmanData>();
		playerDeck.Add (chessmanWithTag ("tag_test", 1));
		playerDeck.Add (chessmanWithTag ("tag_test_2", 1));
		resetHeroHand (playerDeck);
		playerDeck = new List<ChessmanData>();
		playerDeck.Add (chessmanWithTag ("tag_test", 1));
		resetDungeonHand (playerDeck);
		yield return pass ("heroIdle");

		// Looked up once; later checks reread hp on this same object, so damage adds up: 10 at the
		// start, 8 after the first trigger, 6 after the second.
		Chessman enemy = gm.bf.unitController.getChessman (points[1]);


		yield return playHandChessmanOn(0, new Vector3(0, 0));
		test (enemy.hp, enemy.maxHp - 2f, "trigger with correct tag (ally)");

		// tag_test_2 is not the watched tag_test, so hp must stay at 8.
		yield return playHandChessmanOn(1, new Vector3(0, 1));
		test(enemy.hp, enemy.maxHp - 2f, "should not trigger, incorrect tag");

		// A dungeon-side card with the matching tag must still fire the hero-side watcher.
		yield return playDungeonHandOn(0, new Vector3(0, 2));
		test(enemy.hp, enemy.maxHp - 2f - 2f, "trigger with correct tag (enemy)");

	}

	IEnumerator testTarget(){

		Vector3[] points = new Vector3[]{new Vector3(2f, 2f), new Vector3(3, 2)};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = testData ("tag_test", "PenetrationAttack", 2f).toJson ();
		// Same camp as the watcher and one step away at (3,2), to check that the damage leaves
		// allies alone.
		startData[1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
		startData [1].customize = defaultChessmanData ().toJson ();
		resetBattlefield (startData);

		List<ChessmanData> dungeonDeck = new List<ChessmanData> ();
		dungeonDeck.Add (chessmanWithTag ("tag_test", 10));
		dungeonDeck.Add (chessmanWithTag ("tag_test", 10));
		resetDungeonHand (dungeonDeck);

		yield return pass ("heroIdle");


		Chessman ally = gm.bf.unitController.getChessman (points[1]);
		yield return playDungeonHandOn(0, new Vector3(1, 1));
		test(ally.hp, ally.maxHp, "should not attack ally");

		yield return playDungeonHandOn(1, new Vector3(4, 2));
		// Looked up only after placement, because nothing stands at (4,2) before; its 10 hp should
		// drop to 8.
		Chessman enemy = gm.bf.unitController.getChessman (new Vector3(4, 2));
		test(enemy.hp, enemy.maxHp-2f, "should attack enemy");

	}

	/// <summary>
	/// hp and maxHp share one value, so the piece starts at full health. The new components array
	/// holds only a MoveToBattlefield action, so the card does nothing beyond entering play.
	/// </summary>
	ChessmanData chessmanWithTag(string tagName, float hp){
		var data = defaultChessmanData ();
		data.hp = hp;
		data.maxHp = hp;
		data.tag = new string[]{tagName};
		data.components = new ChessmanComponentData[1];
		data.components [0] = new ChessmanComponentData ();
		data.components [0].type = ChessmanComponent.Type.ChessmanAction;
		data.components [0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// Component params are strings, so range and damage are written as text. components[0] gives
	/// the watcher the named combat behaviour, and components[1] fires on entering the battlefield
	/// with the tag to watch and the damage to deal.
	/// </summary>
	ChessmanData testData(string tagName, string combat, float damage){
		var data = defaultChessmanData ();
		data.components = new ChessmanComponentData[2];
		data.components [0] = new ChessmanComponentData ();
		data.components [0].type = ChessmanComponent.Type.UnitCombat;
		data.components [0].name = combat;
		data.components [0].param = new Dictionary<string,string> ();
		data.components [0].param ["range"] = "2";

		data.components [1] = new ChessmanComponentData ();
		data.components [1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components [1].name = "TagActionDamage";
		data.components [1].param = new Dictionary<string,string> ();
		data.components [1].param ["tag"] = tagName;
		data.components [1].param ["damage"] = damage.ToString ();
		return data;
	}

}
