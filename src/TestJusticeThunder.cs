/*
 * Exercises the JusticeThunder enter-battlefield component. Each case resets the battlefield from
 * JSON start data, gives the hero a one-card hand (and two leaders in the SP cases), draws a full
 * hand and plays the card at (2, 2). The cases then count the surviving dungeon chessmen, or
 * compare hp and leader SP with values derived from the card's amount, damage and bonus
 * parameters. Private factories build the plain unit, the JusticeThunder card and the leaders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestJusticeThunder : GamePlayTestScript 
{
	/// <summary>
	/// The Base test and Test SP groups run their cases one after another through StartCoroutine,
	/// starting only once heroIdle is reached.
	/// </summary>
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup("Base test");
		yield return StartCoroutine(testAnimation1());
		yield return StartCoroutine(testAnimation2());
		yield return StartCoroutine(testAnimation3());
		endTestCaseGroup();
		startTestCaseGroup("Test SP");
		yield return StartCoroutine(testFullSp());
		yield return StartCoroutine(testNoSp());
		endTestCaseGroup();
	}
	
	/// <summary>
	/// Plays the card on an empty battlefield, so the effect has nothing to hit. Nothing is
	/// asserted.
	/// </summary>
	IEnumerator testAnimation1()
	{
		resetBattlefield();
		resetHeroHand(
			handCards: new List<ChessmanData>{
				justiceThunderData(amount: 3, damage: 2, bonus: 1f)
			}
		);

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, new Vector3(2, 2));
	}

	IEnumerator testAnimation2()
	{
		var points = new Vector3[]{
			new Vector3(0, 0),
			new Vector3(2, 0),
			new Vector3(4, 0),
			new Vector3(1, 1),
			new Vector3(3, 1),
			new Vector3(0, 2),
			new Vector3(4, 2),
			new Vector3(1, 3),
			new Vector3(3, 3),
			new Vector3(0, 4),
			new Vector3(2, 4),
			new Vector3(4, 4),
		};
		var startData = new DungeonChessmanStartData[points.Length];
		
		for(var i = 0; i < points.Length; ++i)
		{
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(1).toJson();
		}

		resetBattlefield(startData);
		// amount is set to the number of placed enemies, 12, and each enemy has 1 hp against
		// damage 2. The Dungeon list is therefore expected to be empty afterwards.
		resetHeroHand(
			handCards: new List<ChessmanData>{
				justiceThunderData(amount: points.Length, damage: 2, bonus: 1f)
			}
		);

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, new Vector3(2, 2));

		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon).Count, 0, 
			"Should kill all enemies");
	}

	/// <summary>
	/// A single 99-hp enemy is the only target, so all 3 hits of damage 2 are expected to land on
	/// it, leaving 99 - 3 × 2 = 93 hp.
	/// </summary>
	IEnumerator testAnimation3()
	{
		var points = new Vector3[]{
			new Vector3(0, 0),
		};
		var startData = new DungeonChessmanStartData[points.Length];
		
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(99).toJson();

		resetBattlefield(startData);
		resetHeroHand(
			handCards: new List<ChessmanData>{
				justiceThunderData(amount: 3, damage: 2, bonus: 1f)
			}
		);

		// The chessman reference is taken before the hand is drawn and its hp is read after the
		// play.
		var c0 = gm.bf.unitController.getChessman(points[0]);

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, new Vector3(2, 2));

		test(c0.hp, c0.maxHp - 6, 
			"Should take all damages");
	}

	/// <summary>
	/// Places one hero and one dungeon chessman, both at 99 hp, plus two leaders holding 6 SP each,
	/// with bonus 2. Only the dungeon chessman is expected to take damage, and both leaders are
	/// expected to end at 0 SP.
	/// </summary>
	IEnumerator testFullSp()
	{
		var points = new Vector3[]{
			new Vector3(0, 4),
			new Vector3(4, 4),
		};
		var startData = new DungeonChessmanStartData[points.Length];
		
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(99).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(99).toJson();

		resetBattlefield(startData);
		resetHeroHand(
			handCards: new List<ChessmanData>{
				justiceThunderData(amount: 3, damage: 2, bonus: 2)
			},
			leaderCards: new List<ChessmanData>{
				leaderData(6f),
				leaderData(6f),
			}
		);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var c2 = gm.bf.unitController.getChessman(points[1]);
		var leader1 = gm.getPlayer(DCPlayer.Camp.Hero).leader[0];
		var leader2 = gm.getPlayer(DCPlayer.Camp.Hero).leader[1];

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, new Vector3(2, 2));

		test(c1.hp, c1.maxHp, 
			"c1 should not take damage");
		// The 6 is amount 3 times damage 2, as in testAnimation3. The further 48 is expected only
		// here: testNoSp uses the same card with leaders at 0 SP and expects just 6.
		test(c2.hp, c2.maxHp - 6 - 48, 
			"c2 should take damage");
		test(leader1.sp, 0f,
			"leader1's SP should be 0");
		test(leader2.sp, 0f, 
			"leader2's SP should be 0");
	}

	/// <summary>
	/// Mirrors testFullSp with both leaders at 0 SP. The expected damage drops to the base 3 × 2 =
	/// 6, and the leaders' SP stays at 0.
	/// </summary>
	IEnumerator testNoSp()
	{
		var points = new Vector3[]{
			new Vector3(0, 4),
			new Vector3(4, 4),
		};
		var startData = new DungeonChessmanStartData[points.Length];
		
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(99).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(99).toJson();

		resetBattlefield(startData);
		resetHeroHand(
			handCards: new List<ChessmanData>{
				justiceThunderData(amount: 3, damage: 2, bonus: 2)
			},
			leaderCards: new List<ChessmanData>{
				leaderData(0f),
				leaderData(0f),
			}
		);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var c2 = gm.bf.unitController.getChessman(points[1]);
		var leader1 = gm.getPlayer(DCPlayer.Camp.Hero).leader[0];
		var leader2 = gm.getPlayer(DCPlayer.Camp.Hero).leader[1];

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, new Vector3(2, 2));

		test(c1.hp, c1.maxHp, 
			"c1 should not take damage");
		test(c2.hp, c2.maxHp - 6, 
			"c2 should take damage");
		test(leader1.sp, 0f,
			"leader1's SP should be 0");
		test(leader2.sp, 0f, 
			"leader2's SP should be 0");
	}

	/// <summary>
	/// Builds a plain unit with power 2 and hp equal to maxHp, whose only component is the
	/// MoveToBattlefield action.
	/// </summary>
	ChessmanData defaultData(float maxHp)
	{
		var data = new ChessmanData();

		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 2;
		data.hp = data.maxHp = maxHp;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";

		return data;
	}

	/// <summary>
	/// Builds the card under test with 1 hp, power 0 and a DidEnterBattlefield component named
	/// JusticeThunder. amount, damage and bonus are stored as strings through the dictionary
	/// indexer, so a repeated key would overwrite the earlier value rather than throw.
	/// </summary>
	ChessmanData justiceThunderData(int amount, float damage, float bonus)
	{
		var data = new ChessmanData();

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
		data.components[1].name = "JusticeThunder";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["amount"] = amount.ToString();
		data.components[1].param["damage"] = damage.ToString();
		data.components[1].param["bonus"] = bonus.ToString();

		return data;
	}

	/// <summary>
	/// Builds a leader whose current and maximum SP both equal actionSp, which lets the SP cases
	/// set how much SP is available. Its ActionOnPoint component carries a nested JSON string as
	/// its param value.
	/// </summary>
	ChessmanData leaderData(float actionSp)
	{
		var data = new ChessmanData();

		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = data.maxSp = actionSp;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpFireball";
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"1\"}";
		
		return data;
	}
}
