/*
 * Checks the HighTide DidEnterBattlefield component by counting enchantments on the battlefield
 * after a unit carrying it is played from the hero hand. The cases expect new enchantments on the
 * eight cells around the placed unit and under every unit tagged with the component's tag. They
 * expect none on cells that already hold an Eternal enchantment. Each case resets the battlefield
 * and hand, optionally places tagged units through start data and Eternal enchantments through
 * createEnchantment, then plays hand slot 0 and compares getEnchantments ().Count.
 */
using UnityEngine;
using System.Collections;

public class TestHighTide : GamePlayTestScript {
	public override IEnumerator startTest () {
		yield return waitForState ("heroIdle");
		startTestCaseGroup ("base test");
		yield return StartCoroutine (testAround ());
		yield return StartCoroutine (testTag ());
		yield return StartCoroutine (testTagNoReplace ());
		yield return StartCoroutine (testAroundAndTag ());
		yield return StartCoroutine (testNoValidPoints ());
		endTestCaseGroup ();
		yield return pass ("heroIdle");
	}

	IEnumerator testAround () {
		resetBattlefield (null);
		resetHeroHand (new System.Collections.Generic.List<ChessmanData> () {
			testData ("tag_name")
		}, null);
		yield return heroDrawFullHand ();

		Vector3 p = new Vector3 (3, 3);
		yield return playHandChessmanOn (0, p);
		// The played unit has no tag, so only the ring of 8 cells around (3, 3) is expected to
		// receive enchantments.
		test (gm.bf.enchantmentController.getEnchantments ().Count, 8, "should create 8 enchantments");
	}

	IEnumerator testTag () {
		ChessmanData data = testData ("tag_name");
		data.tag = new string[]{ "tag_name" };
		resetBattlefield (null);
		resetHeroHand (new System.Collections.Generic.List<ChessmanData> () {
			data
		}, null);
		// These three cells are the neighbours of (0, 0) with non-negative coordinates, so every
		// cell around the played unit already holds an Eternal enchantment.
		createEnchantment (eternalEnchantment (), new Vector3 (1, 0), DCPlayer.Camp.Neutral);
		createEnchantment (eternalEnchantment (), new Vector3 (0, 1), DCPlayer.Camp.Neutral);
		createEnchantment (eternalEnchantment (), new Vector3 (1, 1), DCPlayer.Camp.Neutral);
		yield return heroDrawFullHand ();
		Vector3 p = new Vector3 (0, 0);
		yield return playHandChessmanOn (0, p);
		// The expected 4 is the 3 pre-placed enchantments plus 1 under the played unit, whose own
		// tag matches. None of the Eternal ones is replaced.
		test (gm.bf.enchantmentController.getEnchantments ().Count, 4, "should create on unit who has a correct tag");
	}

	IEnumerator testTagNoReplace () {
		ChessmanData data = testData ("tag_name");
		data.tag = new string[]{ "tag_name" };

		Vector3 otherPoint = new Vector3 (3, 3); 
		ChessmanData c0Data = defaultChessmanData ();
		c0Data.tag = new string[]{ "tag_name" };

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData ("0", otherPoint, DCPlayer.Camp.Hero);
		startData [0].customize = c0Data.toJson ();
		resetBattlefield (startData);
		resetHeroHand (new System.Collections.Generic.List<ChessmanData> () {
			data
		}, null);
		// The tagged unit at (3, 3) already sits on an Eternal enchantment, so neither its cell
		// nor the three cells around (0, 0) can take a new one.
		createEnchantment (eternalEnchantment (), otherPoint, DCPlayer.Camp.Neutral);
		createEnchantment (eternalEnchantment (), new Vector3 (1, 0), DCPlayer.Camp.Neutral);
		createEnchantment (eternalEnchantment (), new Vector3 (0, 1), DCPlayer.Camp.Neutral);
		createEnchantment (eternalEnchantment (), new Vector3 (1, 1), DCPlayer.Camp.Neutral);
		yield return heroDrawFullHand ();
		Vector3 p = new Vector3 (0, 0);
		yield return playHandChessmanOn (0, p);
		// The expected 5 is the 4 pre-placed enchantments plus 1 new at (0, 0). The camp check
		// confirms that the enchantment at (3, 3) is still the Neutral one created here.
		test (gm.bf.enchantmentController.getEnchantments ().Count, 5, "should create on unit who has a correct tag");
		test (gm.bf.enchantmentController.getEnchantment (otherPoint).camp, DCPlayer.Camp.Neutral, "cannot replace eternal");
	}

	IEnumerator testAroundAndTag () {
		ChessmanData data = testData ("tag_name");
		data.tag = new string[]{ "tag_name" };

		ChessmanData c0Data = defaultChessmanData ();
		c0Data.tag = new string[]{ "tag_name" };
		// (4, 2) lies two cells from (2, 2), outside the ring around it, so any enchantment there
		// can only come from the tag rule.
		Vector3 otherPoint = new Vector3 (4, 2);
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData ("0", otherPoint, DCPlayer.Camp.Hero);
		startData [0].customize = c0Data.toJson ();
		resetBattlefield (startData);


		resetHeroHand (new System.Collections.Generic.List<ChessmanData> () {
			data
		}, null);
		yield return heroDrawFullHand ();
		Vector3 p = new Vector3 (2, 2);
		yield return playHandChessmanOn (0, p);
		// The expected 10 is the 8 cells around (2, 2), plus 1 under the played unit, plus 1 under
		// the tagged unit at (4, 2).
		test (gm.bf.enchantmentController.getEnchantments ().Count, 10, "should create enchantments around and tags");
	}

	IEnumerator testNoValidPoints () {
		resetBattlefield (null);
		resetHeroHand (new System.Collections.Generic.List<ChessmanData> () {
			testData ("tag_name")
		}, null);
		createEnchantment (eternalEnchantment (), new Vector3 (1, 0), DCPlayer.Camp.Neutral);
		createEnchantment (eternalEnchantment (), new Vector3 (0, 1), DCPlayer.Camp.Neutral);
		createEnchantment (eternalEnchantment (), new Vector3 (1, 1), DCPlayer.Camp.Neutral);
		yield return heroDrawFullHand ();
		Vector3 p = new Vector3 (0, 0);
		yield return playHandChessmanOn (0, p);
		// The unit is untagged and every cell around it is Eternal, so the count is expected to
		// stay at the 3 pre-placed enchantments.
		test (gm.bf.enchantmentController.getEnchantments ().Count, 3, "no valid points to create enchantment");
	}

	/// <summary>
	/// tagName only sets the HighTide tag parameter. Callers that want the played unit itself to
	/// match also set data.tag.
	/// </summary>
	ChessmanData testData (string tagName) {
		ChessmanData _data = defaultChessmanData ();
		_data.components = new ChessmanComponentData[]{
			new ChessmanComponentData (){
				type = ChessmanComponent.Type.ChessmanAction,
				name = "MoveToBattlefield",
				param = new System.Collections.Generic.Dictionary<string, string> (){
					{"id","0"}
				}
			},
			new ChessmanComponentData (){
				type = ChessmanComponent.Type.DidEnterBattlefield,
				name = "HighTide",
				param = new System.Collections.Generic.Dictionary<string, string> (){
					{"tag",tagName},
					{"id","tide"}
				}
			}
		};
		return _data;
	}

	EnchantmentData eternalEnchantment () {
		EnchantmentData _data = defaultEnchantmentData ();
		_data.replaceMethod = Enchantment.ReplaceMethod.Eternal;
		return _data;
	}
}
