/*
 * Tests a BattleStart component named "LamiaGameRoom" in three coroutine scenarios, run in order
 * once the game reaches "heroIdle". Each scenario resets the battlefield and loads a hand whose
 * first card carries the LamiaGameRoom component and whose other cards are plain chessmen of a
 * chosen rarity. The scenario plays the component card first at the origin, then plays further
 * cards and compares their hp and power with the original values. The two helper builders at the
 * end supply every ChessmanData the scenarios use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TestLamiaGameRoom : GamePlayTestScript
{
	public TestLamiaGameRoom () {}

	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		// Redraw and same-rarity cases are grouped together, so their results are reported under
		// one heading.
		startTestCaseGroup("test redraw");
		yield return StartCoroutine(testRedraw1());
		yield return StartCoroutine(testSameRarity());
		endTestCaseGroup();

		startTestCaseGroup("dungeon");
		yield return StartCoroutine(testDungeonPlayer());
		endTestCaseGroup();
	}

	IEnumerator testRedraw1()
	{
		resetBattlefield();
		var handData = new List<ChessmanData>();
		// The hp and power arguments of 1 become the bonus, so each check below expects originalHp
		// + 1 and originalPower + 1.
		handData.Add(testData(1f, 1f));
		handData.Add(defaultChessmanData(2));
		handData.Add(defaultChessmanData(3));

		resetHeroHand(handData);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, Vector3.zero);

		yield return pass("heroIdle");
		Vector3 pc1 = new Vector3(1f,1f);	
		Vector3 pc2 = new Vector3(3f,3f);	
		yield return playHandChessmanOn(0, pc1);

		var c1 = gm.bf.unitController.getChessman(pc1);
		test(c1.hp, c1.originalHp + 1, "extra hp");
		test(c1.power, c1.originalPower + 1, "extra power");

		yield return pass("heroIdle");
		// After one more pass the bonus is expected to be gone, so it lasts a single turn here,
		// where the hand holds rarities 2 and 3.
		test(c1.hp, c1.originalHp, "one turn");
		test(c1.power, c1.originalPower, "one turn");

		yield return playHandChessmanOn(0, pc2);
		var c2 = gm.bf.unitController.getChessman(pc2);
		// The expected value is still a single +1 and not +2, so the bonus does not stack across
		// turns.
		test(c2.hp, c2.originalHp + 1, "extra hp * 1, last turn doesn't match");
		test(c2.power, c2.originalPower + 1, "extra power * 1, last turn doesn't match");
	}

	IEnumerator testSameRarity()
	{
		resetBattlefield();
		var handData = new List<ChessmanData>();
		handData.Add(testData(1f, 1f));
		// Both follow-up cards share rarity 3, unlike the 2 and 3 in testRedraw1, which is what
		// changes the expectation after the next pass.
		handData.Add(defaultChessmanData(3));
		handData.Add(defaultChessmanData(3));

		resetHeroHand(handData);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, Vector3.zero);

		yield return pass("heroIdle");
		Vector3 pc1 = new Vector3(1f,1f);	
		yield return playHandChessmanOn(0, pc1);

		var c1 = gm.bf.unitController.getChessman(pc1);
		test(c1.hp, c1.originalHp + 1, "extra hp");
		test(c1.power, c1.originalPower + 1, "extra power");

		yield return pass("heroIdle");
		// Unlike testRedraw1, the +1 is expected to remain after the pass because the cards share
		// a rarity.
		test(c1.hp, c1.originalHp + 1, "regular addon for same rarity chessman");
		test(c1.power, c1.originalPower + 1, "regular addon for same rarity chessman");
	}

	IEnumerator testDungeonPlayer()
	{
		resetBattlefield();
		var handData = new List<ChessmanData>();
		handData.Add(testData(1f, 1f));
		handData.Add(defaultChessmanData(2));
		handData.Add(defaultChessmanData(2));

		// The dungeon side's hand is used here, with playDungeonHandOn in place of the hero calls,
		// so the bonus is checked for the other player.
		resetDungeonHand(handData);
		yield return pass("heroIdle");
		yield return playDungeonHandOn(0, Vector3.zero);
		yield return pass("heroIdle");

		Vector3 pc1 = new Vector3(1f,1f);	
		yield return playDungeonHandOn(0, pc1);

		var c1 = gm.bf.unitController.getChessman(pc1);
		test(c1.hp, c1.originalHp + 1, "extra hp");
		test(c1.power, c1.originalPower + 1, "extra power");
	}

	/// <summary>
	/// Builds on the inherited parameterless defaultChessmanData and adds a rarity and one
	/// MoveToBattlefield action, which lets the card be placed on the board.
	/// </summary>
	ChessmanData defaultChessmanData(int rarity)
	{
		var data = defaultChessmanData();
		data.rarity = rarity;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";

		return data;
	}

	/// <summary>
	/// The bonus values are stored as strings in the param dictionary through float.ToString, so 1f
	/// becomes "1". MoveToBattlefield is added as the second component so the card can still be
	/// played.
	/// </summary>
	ChessmanData testData(float hp, float power)
	{
		var data = defaultChessmanData();
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.BattleStart;
		data.components[0].name = "LamiaGameRoom";
		data.components[0].param = new Dictionary<string,string>();

		data.components[0].param["hp"] = hp.ToString();
		data.components[0].param["power"] = power.ToString();

		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.ChessmanAction;
		data.components[1].name = "MoveToBattlefield";

		return data;
	}
}
