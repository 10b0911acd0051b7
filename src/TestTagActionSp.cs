/*
 * Checks TagActionSP: when a chessman tagged tag_test enters the battlefield, the hero-side
 * watcher should add 2 sp to a hero leader. Four cases run in one group. Each rebuilds the
 * battlefield with the watcher at (2,2) and resets the hero hand, passing the leader list as the
 * second argument to resetHeroHand where one is used. The cases cover one empty leader, no leader,
 * two empty leaders, and a full leader beside an empty one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestTagActionSP : GamePlayTestScript{

	public override IEnumerator startTest ()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup("test target");
		yield return StartCoroutine(testOneLeader());
		yield return StartCoroutine(testNoLeader());
		yield return StartCoroutine(testTwoLeader());
		yield return StartCoroutine(testTwoLeader2());
		endTestCaseGroup();
	}

	IEnumerator testOneLeader(){
		
		Vector3[] points = new Vector3[]{new Vector3(2f, 2f)};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = testData ("tag_test", 2f).toJson ();
		resetBattlefield (startData);

		List<ChessmanData> playerDeck = new List<ChessmanData> ();
		playerDeck.Add (chessmanWithTag ("tag_test"));
		var oneLeader = new List<ChessmanData> ();
		// One leader at 0 of 6 sp, so a gain of 2 reads directly as sp 2.
		oneLeader.Add (leaderData (0, 6));
		resetHeroHand (playerDeck, oneLeader);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, Vector3.zero);
		test (gm.hero.leader [0].sp, 2f, "should add sp" );

	}

	IEnumerator testNoLeader(){
		
		Vector3[] points = new Vector3[]{new Vector3(2f, 2f)};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = testData ("tag_test", 2f).toJson ();
		resetBattlefield (startData);

		List<ChessmanData> playerDeck = new List<ChessmanData>();
		playerDeck.Add (chessmanWithTag ("tag_test"));
		// No leader list is given here. The case makes no check of its own; it only plays the card
		// and passes back to heroIdle, running the trigger with no leader to receive sp.
		resetHeroHand (playerDeck);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, Vector3.zero);
		yield return pass ("heroIdle");

	}

	IEnumerator testTwoLeader(){

		Vector3[] points = new Vector3[]{new Vector3(2f, 2f)};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = testData ("tag_test", 2f).toJson ();
		resetBattlefield (startData);

		List<ChessmanData> playerDeck = new List<ChessmanData> ();
		playerDeck.Add (chessmanWithTag ("tag_test"));
		var twoLeader = new List<ChessmanData> ();
		twoLeader.Add (leaderData (0, 6));
		twoLeader.Add (leaderData (0, 6));
		resetHeroHand (playerDeck, twoLeader);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, Vector3.zero);
		// Summing both leaders checks that 2 sp is added in total without fixing which leader gets
		// it: 2+0, 0+2 and 1+1 all give 2.
		test (gm.hero.leader [0].sp + gm.hero.leader[1].sp, 2f, "should add sp" );

	}

	IEnumerator testTwoLeader2(){

		Vector3[] points = new Vector3[]{new Vector3(2f, 2f)};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = testData ("tag_test", 2f).toJson ();
		resetBattlefield (startData);

		List<ChessmanData> playerDeck = new List<ChessmanData> ();
		playerDeck.Add (chessmanWithTag ("tag_test"));
		var twoLeader = new List<ChessmanData> ();
		// Leader 0 is already at its maxSp of 6, so the 2 sp is expected on leader 1.
		twoLeader.Add (leaderData (6, 6));
		twoLeader.Add (leaderData (0, 6));
		resetHeroHand (playerDeck, twoLeader);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, Vector3.zero);
		// Only leader 1 is checked; going from 0 to 2 shows the sp went to the leader with room
		// left.
		test (gm.hero.leader [1].sp, 2f, "should add sp" );

	}

	/// <summary>
	/// Starts from the default leader and sets current and maximum sp.
	/// </summary>
	ChessmanData leaderData(float sp, float maxSp){
		var data = defaultLeaderData ();
		data.sp = sp;
		data.maxSp = maxSp;
		return data;
	}

	/// <summary>
	/// hp stays at the default, since only sp is measured.
	/// </summary>
	ChessmanData chessmanWithTag(string tagName){
		var data = defaultChessmanData ();
		data.tag = new string[]{tagName};
		data.components = new ChessmanComponentData[1];
		data.components [0] = new ChessmanComponentData ();
		data.components [0].type = ChessmanComponent.Type.ChessmanAction;
		data.components [0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// Same shape as the heal watcher, but names the TagActionSP component; amount is written as
	/// text.
	/// </summary>
	ChessmanData testData(string tagName, float amount){
		var data = defaultChessmanData ();
		data.components = new ChessmanComponentData[1];
		data.components [0] = new ChessmanComponentData ();
		data.components [0].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components [0].name = "TagActionSP";
		data.components [0].param = new Dictionary<string,string> ();
		data.components [0].param ["tag"] = tagName;
		data.components [0].param ["amount"] = amount.ToString ();
		return data;
	}

}
