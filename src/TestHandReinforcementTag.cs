/*
 * Checks the "HandReinforcementTag" component: after its chessman is played from hand slot 0, hand
 * slots 0 and 1 should hold chessmen carrying the tag "tag_test" when such entries exist. Each
 * case resets the battlefield and passes a list to resetHeroHand, with the component-bearing
 * chessman first. It draws a full hand, plays slot 0 at Vector3.zero, and checks the tag with
 * hasTag on the first two slots. The first four cases use eight or nine entries with zero to three
 * tagged ones. The last three shrink the list to three, two and one entries to cover a short
 * supply. The tag string is the link between the component's "tag" parameter and the hasTag
 * assertions, so both must use the same value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestHandReinforcementTag : GamePlayTestScript {

	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("base test");		
			yield return StartCoroutine(testNoTag());
			yield return StartCoroutine(testOneTag());
			yield return StartCoroutine(testTwoTag());
			yield return StartCoroutine(testThreeTag());
			yield return StartCoroutine(twoInHand());
			yield return StartCoroutine(oneInHand());
			yield return StartCoroutine(noneInHand());
		endTestCaseGroup();
	}
	
	/// <summary>
	/// No entry carries the tag, so neither checked slot may report it.
	/// </summary>
	IEnumerator testNoTag() {
		resetBattlefield();
		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(testData("tag_test"));
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		resetHeroHand(data);
		
		yield return heroDrawFullHand();
		
		yield return playHandChessmanOn(0, Vector3.zero, 0);
		
		test(gm.hero.hand[0].hasTag("tag_test"), false, "hand 0 doesn't have tag");
		test(gm.hero.hand[1].hasTag("tag_test"), false, "hand 1 doesn't have tag");
	}
	
	IEnumerator testOneTag() {
		resetBattlefield();
		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(testData("tag_test"));
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		// The single tagged entry is placed last in the list.
		data.Add(chessmanWithTag("tag_test"));
		resetHeroHand(data);
		
		yield return heroDrawFullHand();
		
		yield return playHandChessmanOn(0, Vector3.zero, 0);
		
		// Either slot may hold the tagged chessman, so the assertion accepts slot 0 or slot 1.
		test(gm.hero.hand[0].hasTag("tag_test") || gm.hero.hand[1].hasTag("tag_test"), true, "there should be a chessman with tag in hand");
	}
	
	IEnumerator testTwoTag() {
		resetBattlefield();
		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(testData("tag_test"));
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(chessmanWithTag("tag_test"));
		data.Add(chessmanWithTag("tag_test"));
		resetHeroHand(data);
		
		yield return heroDrawFullHand();
		
		yield return playHandChessmanOn(0, Vector3.zero, 0);
		
		// With two tagged entries, both checked slots must hold one.
		test(gm.hero.hand[0].hasTag("tag_test") && gm.hero.hand[1].hasTag("tag_test"), true, "there should be two chessman with tag in hand");
	}
	
	IEnumerator testThreeTag() {
		resetBattlefield();
		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(testData("tag_test"));
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(defaultChessmanData());
		data.Add(chessmanWithTag("tag_test"));
		data.Add(chessmanWithTag("tag_test"));
		// Three tagged entries but only two checked slots. The assertion is the same as with two,
		// so the surplus tagged chessman is not checked.
		data.Add(chessmanWithTag("tag_test"));
		resetHeroHand(data);
		
		yield return heroDrawFullHand();
		
		yield return playHandChessmanOn(0, Vector3.zero, 0);
		
		test(gm.hero.hand[0].hasTag("tag_test") && gm.hero.hand[1].hasTag("tag_test"), true, "there should be two chessman with tag in hand");
	}
	
	/// <summary>
	/// Only three entries: the component chessman, one untagged and one tagged. At least one of the
	/// two slots must hold the tagged chessman.
	/// </summary>
	IEnumerator twoInHand() {
		resetBattlefield();
		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(testData("tag_test"));
		data.Add(defaultChessmanData());
		data.Add(chessmanWithTag("tag_test"));
		resetHeroHand(data);
		
		yield return heroDrawFullHand();
		
		yield return playHandChessmanOn(0, Vector3.zero, 0);
		
		test(gm.hero.hand[0].hasTag("tag_test") || gm.hero.hand[1].hasTag("tag_test"), true, "there should be a chessman with tag in hand");
	}
	
	/// <summary>
	/// Two entries: after the component chessman is played, the tagged one must be found in slot 0.
	/// </summary>
	IEnumerator oneInHand() {
		resetBattlefield();
		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(testData("tag_test"));
		data.Add(chessmanWithTag("tag_test"));
		resetHeroHand(data);
		
		yield return heroDrawFullHand();
		
		yield return playHandChessmanOn(0, Vector3.zero, 0);
		
		test(gm.hero.hand[0].hasTag("tag_test"), true, "there should be a chessman with tag in hand");
	}
	
	/// <summary>
	/// Only the component chessman exists, so there is nothing left to place in the hand.
	/// </summary>
	IEnumerator noneInHand() {
		resetBattlefield();
		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(testData("tag_test"));
		resetHeroHand(data);
		
		yield return heroDrawFullHand();
		
		yield return playHandChessmanOn(0, Vector3.zero, 0);
		
		// The hand is expected to expose empty slots as null rather than shrinking or throwing, so
		// both indexes are compared with null.
		test(gm.hero.hand[0] == null && gm.hero.hand[1] == null, true, "there should be no chessman in hand");
	}
	
	/// <summary>
	/// Builds a chessman whose tag array holds exactly tagName, with a plain MoveToBattlefield
	/// action so it can be played normally. Untagged entries come from defaultChessmanData
	/// directly.
	/// </summary>
	ChessmanData chessmanWithTag(string tagName) {
		var data = defaultChessmanData();
		data.tag = new string[]{tagName};
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}
	
	/// <summary>
	/// Builds the chessman under test: a MoveToBattlefield action plus a DidEnterBattlefield
	/// component named HandReinforcementTag. Its "tag" parameter is set to tagName.
	/// </summary>
	ChessmanData testData(string tagName) {
		var data = defaultChessmanData();
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "HandReinforcementTag";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["tag"] = tagName;
		return data;
	}
}
