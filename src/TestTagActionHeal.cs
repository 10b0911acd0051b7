/*
 * Checks TagActionHeal: a hero-side watcher should restore 2 hp to allies when a chessman tagged
 * tag_test enters the battlefield, and leave enemies alone. A single case places wounded pieces on
 * both sides. It plays a matching card, then a non-matching one, and reads hp after each.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestTagActionHeal : GamePlayTestScript{

	public override IEnumerator startTest ()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup("test heal");
		yield return StartCoroutine(testHeal());
		endTestCaseGroup();
	}


	IEnumerator testHeal(){
		Vector3[] points = new Vector3[]{new Vector3(2f, 2f), new Vector3(1, 1), new Vector3(4f, 4f)};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = testData ("tag_test", 2f).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
		// Ally and enemy both start at 2 of 6 hp, so a heal of 2 shows up as 2 going to 4.
		startData [1].customize = chessmanWithTag ("no_tag", 6, 2).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Dungeon);
		startData [2].customize = chessmanWithTag ("no_tag", 6, 2).toJson ();
		resetBattlefield (startData);

		List<ChessmanData> playerDeck = new List<ChessmanData> ();
		playerDeck.Add (chessmanWithTag ("tag_test", 6, 2));
		playerDeck.Add (chessmanWithTag ("no_tag", 6, 2));
		resetHeroHand (playerDeck);
		yield return heroDrawFullHand();

		yield return playHandChessmanOn(0, Vector3.zero);
		Chessman ally1 = gm.bf.unitController.getChessman (points[1]);
		// ally2 is the card just played at the origin. It counts as an ally too and is expected to
		// go from 2 to 4.
		Chessman ally2 = gm.bf.unitController.getChessman (Vector3.zero);
		Chessman enemy = gm.bf.unitController.getChessman (points[2]);
		test(ally1.hp, 4f, "heal ally");
		// The enemy at (4,4) must keep its starting 2 hp.
		test(enemy.hp, 2f, "should not heal an enemy");
		test(ally2.hp, 4f, "heal ally");

		// no_tag does not match, so ally1 must stay at 4 rather than reach 6.
		yield return playHandChessmanOn(1, new Vector3(3,3));
		test(ally1.hp, 4f, "does not trigger heal since it's incorrect tag");

	}

	/// <summary>
	/// maxHp and hp are set separately so a piece can start wounded. The lone MoveToBattlefield
	/// action makes the card only enter play.
	/// </summary>
	ChessmanData chessmanWithTag(string tag, float maxHp, float hp){
		var data = defaultChessmanData ();
		data.hp = hp;
		data.maxHp = maxHp;
		data.tag = new string[]{tag};
		data.components = new ChessmanComponentData[1];
		data.components [0] = new ChessmanComponentData ();
		data.components [0].type = ChessmanComponent.Type.ChessmanAction;
		data.components [0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// amount is stored as text, like every component param.
	/// </summary>
	ChessmanData testData(string tagName, float amount){
		var data = defaultChessmanData ();
		data.components = new ChessmanComponentData[1];
		data.components [0] = new ChessmanComponentData ();
		data.components [0].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components [0].name = "TagActionHeal";
		data.components [0].param = new Dictionary<string,string> ();
		data.components [0].param ["tag"] = tagName;
		data.components [0].param ["amount"] = amount.ToString ();
		return data;
	}

}
