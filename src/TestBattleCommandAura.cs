/*
 * Exercises the BattleCommandAura component through seven coroutine cases that startTest runs in
 * sequence inside one test case group. Each case sets up the board, fills the hero and dungeon
 * hands, and places a castle at (2, 2). It then plays a hero chessman onto the castle and dungeon
 * aura cards elsewhere, and checks how far the dungeon camp hp fell once control is back in the
 * heroIdle state. testData builds the aura cards, and the power overload of defaultChessmanData
 * builds the hero's plain unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestBattleCommandAura : GamePlayTestScript {
	public TestBattleCommandAura() {}

	public override IEnumerator startTest() {
		// Waiting for heroIdle first means no hand or board is reset before the game reaches that
		// state.
		yield return waitForState("heroIdle");

		startTestCaseGroup("base test");

		yield return StartCoroutine(testCastle1());
		yield return StartCoroutine(testCastle2());
		yield return StartCoroutine(testCastle3());
		yield return StartCoroutine(testCastle4());
		yield return StartCoroutine(testCastle5());
		yield return StartCoroutine(testCastle6());
		yield return StartCoroutine(testCastle7());

		endTestCaseGroup();

		yield return pass("heroIdle");
	}

	/// <summary>
	/// Checks two scoring rounds. With keepScore 10 and power 10, the first round expects camp hp
	/// to drop by 20. After the dungeon adds an aura with amount 2, the second round expects a drop
	/// of 18 from lastHp, that is 10 + 10 - 2.
	/// </summary>
	IEnumerator testCastle1() {
		float keepScore = 10;
		float chessmanPower = 10;
		Vector3 point = new Vector3(2, 2);

		// No resetBattlefield call here, so this case runs on the board as it stands when the test
		// starts; every later case resets first.
		createCastle(point, keepScore, keepScore);

		List<ChessmanData> heroCards = new List<ChessmanData>();
		heroCards.Add(defaultChessmanData(chessmanPower));

		resetHeroHand(heroCards);

		var dungeonCards = new List<ChessmanData>();
		dungeonCards.Add(testData(2, 1));

		resetDungeonHand(dungeonCards);
		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, point);
		yield return pass("heroIdle");

		test(gm.dungeon.campHp, gm.dungeon.maxCampHp - keepScore - chessmanPower, "Should reduce camp hp");
		// lastHp holds the hp after the first round, so the second assertion measures only the
		// second round's drop.
		var lastHp = gm.dungeon.campHp;

		yield return playDungeonHandOn(0, Vector3.zero);
		yield return pass("heroIdle");

		test(gm.dungeon.campHp, lastHp - keepScore - chessmanPower + 2, "should change morale keep score ");
	}

	/// <summary>
	/// The expected loss of 2 equals the hero power alone. The assertion expects the aura amount of
	/// 1 not to be applied, because power 2 is already below the aura's min of 3.
	/// </summary>
	IEnumerator testCastle2() {
		float keepScore = -1f;
		float chessmanPower = 2f;
		Vector3 point = new Vector3(2, 2);

		resetBattlefield();

		List<ChessmanData> heroCards = new List<ChessmanData>();
		heroCards.Add(defaultChessmanData(chessmanPower));

		resetHeroHand(heroCards);

		var dungeonCards = new List<ChessmanData>();
		dungeonCards.Add(testData(1, 3));

		resetDungeonHand(dungeonCards);

		// The order here is resetBattlefield, then both hands, then the castle, so the castle is
		// added to an already cleared board.
		createCastle(point, keepScore, keepScore);

		yield return pass("heroIdle");

		// Both cards are played before a single pass, so one scoring round sees the hero piece
		// with the aura already placed.
		yield return playHandChessmanOn(0, point);
		yield return playDungeonHandOn(0, Vector3.zero);

		yield return pass("heroIdle");

		test(gm.dungeon.campHp, gm.dungeon.maxCampHp - 2, "should not modify score if it's less than min");
	}

	/// <summary>
	/// Lower-bound case: power 4 minus amount 2 gives 2, which is below min 3, so the expected loss
	/// is raised to 3.
	/// </summary>
	IEnumerator testCastle3() {
		float keepScore = -1f;
		float chessmanPower = 4f;
		Vector3 point = new Vector3(2, 2);

		resetBattlefield();

		List<ChessmanData> heroCards = new List<ChessmanData>();
		heroCards.Add(defaultChessmanData(chessmanPower));

		resetHeroHand(heroCards);

		var dungeonCards = new List<ChessmanData>();
		dungeonCards.Add(testData(2, 3));

		resetDungeonHand(dungeonCards);

		createCastle(point, keepScore, keepScore);

		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, point);
		yield return playDungeonHandOn(0, Vector3.zero);

		yield return pass("heroIdle");

		test(gm.dungeon.campHp, gm.dungeon.maxCampHp - 3, "calculated score cannot less than min");
	}

	/// <summary>
	/// Power 6 minus amount 2 gives 4, not below min 3, so the reduced value itself is expected.
	/// </summary>
	IEnumerator testCastle4() {
		float keepScore = -1f;
		float chessmanPower = 6f;
		Vector3 point = new Vector3(2, 2);

		resetBattlefield();

		List<ChessmanData> heroCards = new List<ChessmanData>();
		heroCards.Add(defaultChessmanData(chessmanPower));

		resetHeroHand(heroCards);

		var dungeonCards = new List<ChessmanData>();
		dungeonCards.Add(testData(2, 3));

		resetDungeonHand(dungeonCards);

		createCastle(point, keepScore, keepScore);

		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, point);
		yield return playDungeonHandOn(0, Vector3.zero);

		yield return pass("heroIdle");

		test(gm.dungeon.campHp, gm.dungeon.maxCampHp - 4, "use calculated score");
	}

	/// <summary>
	/// Two auras of amount 1 stack: 6 - 1 - 1 = 4, above min 3, so the expected loss is 4. The
	/// second aura goes to (1, 0) so the two pieces sit in separate cells.
	/// </summary>
	IEnumerator testCastle5() {
		float keepScore = -1f;
		float chessmanPower = 6f;
		Vector3 point = new Vector3(2, 2);

		resetBattlefield();

		List<ChessmanData> heroCards = new List<ChessmanData>();
		heroCards.Add(defaultChessmanData(chessmanPower));

		resetHeroHand(heroCards);

		var dungeonCards = new List<ChessmanData>();
		dungeonCards.Add(testData(1, 3));
		dungeonCards.Add(testData(1, 3));

		resetDungeonHand(dungeonCards);

		createCastle(point, keepScore, keepScore);

		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, point);
		yield return playDungeonHandOn(0, Vector3.zero);
		yield return playDungeonHandOn(1, new Vector3(1, 0));

		yield return pass("heroIdle");

		test(gm.dungeon.campHp, gm.dungeon.maxCampHp - 4, "use calculated score");
	}

	/// <summary>
	/// Two auras of amount 2 bring power 5 down to 1, below min 3, so the min of 3 is the expected
	/// loss.
	/// </summary>
	IEnumerator testCastle6() {
		float keepScore = -1f;
		float chessmanPower = 5f;
		Vector3 point = new Vector3(2, 2);

		resetBattlefield();

		List<ChessmanData> heroCards = new List<ChessmanData>();
		heroCards.Add(defaultChessmanData(chessmanPower));

		resetHeroHand(heroCards);

		var dungeonCards = new List<ChessmanData>();
		dungeonCards.Add(testData(2, 3));
		dungeonCards.Add(testData(2, 3));

		resetDungeonHand(dungeonCards);

		createCastle(point, keepScore, keepScore);

		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, point);
		yield return playDungeonHandOn(0, Vector3.zero);
		yield return playDungeonHandOn(1, new Vector3(1, 0));

		yield return pass("heroIdle");

		test(gm.dungeon.campHp, gm.dungeon.maxCampHp - 3, "use min score");
	}

	/// <summary>
	/// With keepScore 0, the case expects no loss at all, even though the hero power is 6 and an
	/// aura is in play.
	/// </summary>
	IEnumerator testCastle7() {
		float keepScore = 0f;
		float chessmanPower = 6f;
		Vector3 point = new Vector3(2, 2);

		resetBattlefield();

		List<ChessmanData> heroCards = new List<ChessmanData>();
		heroCards.Add(defaultChessmanData(chessmanPower));

		resetHeroHand(heroCards);

		var dungeonCards = new List<ChessmanData>();
		dungeonCards.Add(testData(2, 3));

		resetDungeonHand(dungeonCards);

		createCastle(point, keepScore, keepScore);

		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, point);
		yield return playDungeonHandOn(0, Vector3.zero);

		yield return pass("heroIdle");

		test(gm.dungeon.campHp, gm.dungeon.maxCampHp, "score is zero");
	}

	/// <summary>
	/// Overloads the base builder: it sets power and originalPower together and replaces the
	/// components with a single MoveToBattlefield action, so the hero card carries no aura of its
	/// own.
	/// </summary>
	protected ChessmanData defaultChessmanData(float power) {
		ChessmanData cd = base.defaultChessmanData();
		cd.power = cd.originalPower = power;
		cd.components = new ChessmanComponentData[] {new ChessmanComponentData()};
		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cd.components[0].name = "MoveToBattlefield";
		return cd;
	}

	/// <summary>
	/// Builds a dungeon aura card. amount and min are written into the component's string
	/// parameters with float.ToString, which formats using the current culture. range is set to the
	/// name of Aura.Range.Map.
	/// </summary>
	ChessmanData testData(float amount, float min) {
		// Calls the parameterless base builder, not the power overload above, so the aura card
		// keeps the base default power.
		ChessmanData cd = defaultChessmanData();
		cd.components = new ChessmanComponentData[] {
			new ChessmanComponentData(),
			new ChessmanComponentData() 
		};
		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cd.components[0].name = "MoveToBattlefield";
		cd.components[1].type = ChessmanComponent.Type.Aura;
		cd.components[1].name = "BattleCommandAura";
		cd.components[1].param = new Dictionary<string, string>();
		cd.components[1].param["range"] = Aura.Range.Map.ToString();
		cd.components[1].param["amount"] = amount.ToString();
		cd.components[1].param["min"] = min.ToString();
		return cd;
	}
}
