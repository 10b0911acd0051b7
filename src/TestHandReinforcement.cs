/*
 * Checks the "HandReinforcement" component, which runs when a chessman enters the battlefield, by
 * looking at hand slots 0 and 1 after that chessman is played. Each case resets the battlefield
 * and builds eight chessman entries, with the component-bearing one first. It passes them to
 * resetHeroHand, draws a full hand and plays hand slot 0 at Vector3.zero. Then it counts rarity-5
 * chessmen in the first two slots. The three cases put two, one or zero rarity-5 entries in the
 * list, and the expected count in those slots follows that number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestHandReinforcement : GamePlayTestScript {
	/// <summary>
	/// Waits for "heroIdle" before anything runs. Each case is awaited through StartCoroutine, so
	/// one case finishes, including its final assertions, before the next case resets the
	/// battlefield.
	/// </summary>
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("base test");		
			yield return StartCoroutine(testShuffle1());
			yield return StartCoroutine(testShuffle2());
			yield return StartCoroutine(testShuffle3());
		endTestCaseGroup();
	}

	/// <summary>
	/// Both rarity-5 entries use the summon-condition variant (SacrificeAndMoveToBattlefield). Both
	/// are expected to end up in slots 0 and 1.
	/// </summary>
	IEnumerator testShuffle1() {
		resetBattlefield();
		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(testData(4));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		data.Add(defaultData(5, true));
		data.Add(defaultData(4, false));
		data.Add(defaultData(5, true));
		resetHeroHand(data);
		
		yield return heroDrawFullHand();
		
		// Plays whatever sits in hand slot 0. The assertions below assume this is the
		// HandReinforcement chessman, which is the first entry in the list.
		yield return playHandChessmanOn(0, Vector3.zero, 0);
		
		test(gm.hero.hand[0].rarity, 5, "rarity 5 should in hand");
		test(gm.hero.hand[1].rarity, 5, "rarity 5 should in hand");
	}
	
	IEnumerator testShuffle2() {
		resetBattlefield();
		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(testData(4));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		// Only the last entry has rarity 5, so exactly one of the two checked slots should hold
		// it.
		data.Add(defaultData(5, false));
		resetHeroHand(data);
		
		yield return heroDrawFullHand();
		
		yield return playHandChessmanOn(0, Vector3.zero, 0);
		
		int highCount = 0;
		if (gm.hero.hand[0].rarity == 5) {
			highCount++;
		}
		if (gm.hero.hand[1].rarity == 5) {
			highCount++;
		}
		test(highCount, 1, "rarity 5 should in hand");
	}

	IEnumerator testShuffle3() {
		resetBattlefield();
		List<ChessmanData> data = new List<ChessmanData>();
		data.Add(testData(4));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		data.Add(defaultData(4, false));
		resetHeroHand(data);
		
		yield return heroDrawFullHand();
		
		yield return playHandChessmanOn(0, Vector3.zero, 0);
		
		int highCount = 0;
		if (gm.hero.hand[0].rarity == 5) {
			highCount++;
		}
		if (gm.hero.hand[1].rarity == 5) {
			highCount++;
		}
		// Every entry is rarity 4, so neither checked slot may show rarity 5.
		test(highCount, 0, "no rarity 5 in hand");
	}
	
	/// <summary>
	/// Builds a chessman with one ChessmanAction component. When summonCondition is true,
	/// MoveToBattlefield is replaced by SacrificeAndMoveToBattlefield, whose "amount" parameter is
	/// the string "10"; component parameters are stored as strings.
	/// </summary>
	ChessmanData defaultData(int rarity, bool summonCondition) {
		var data = defaultChessmanData();
		data.rarity = rarity;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		if (summonCondition) {
			data.components[0].name = "SacrificeAndMoveToBattlefield";
			data.components[0].param = new Dictionary<string, string>();
			data.components[0].param["amount"] = "10";
		} else {
			data.components[0].name = "MoveToBattlefield";
		}
		return data;
	}
	
	/// <summary>
	/// Adds a second, DidEnterBattlefield component named HandReinforcement to the plain
	/// MoveToBattlefield action. This is the behaviour the cases exercise, and it takes no
	/// parameters.
	/// </summary>
	ChessmanData testData(int rarity) {
		var data = defaultChessmanData();
		data.rarity = rarity;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "HandReinforcement";
		return data;
	}
}
