/*
 * Tests a DidEnterBattlefield component named "LionRoaring". A hero chessman carrying it, together
 * with a chosen UnitCombat component, is set at (2,2), and a "tag_food" card is played from the
 * hero hand at (0,0). Each scenario places dungeon or hero chessmen at chosen points through
 * DungeonChessmanStartData, with the stats given as JSON in customize. It then checks which of
 * them gain IDisableCombat conditions, or in the last case lose hp. The three builders at the end
 * supply the lion, the targets and the food card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestLionRoaring : GamePlayTestScript
{
	public TestLionRoaring () {}


	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		// These three cases vary only the combat component given to the lion. The target layout of
		// each is chosen so that one target is inside that combat type's reach and the other is
		// outside it, except for the remote case.
		startTestCaseGroup("Test diffrent range");
		yield return StartCoroutine(testAttackNearOne());
		yield return StartCoroutine(testPenetrationAttack());
		yield return StartCoroutine(testRemoteAttack());
		endTestCaseGroup();

		startTestCaseGroup("Test camp");
		yield return StartCoroutine(testCamp());
		endTestCaseGroup();

		startTestCaseGroup("Test stunned unit");
		yield return StartCoroutine(testStunnedUnit());
		endTestCaseGroup();
	}

	IEnumerator testAttackNearOne()
	{
		// The lion is at (2,2), the first target is adjacent at (1,2) and the second is two steps
		// away at (4,2), so only the adjacent one should be hit.
		var points = new Vector3[]{new Vector3(2f,2f), new Vector3(1f, 2f), new Vector3(4f,2f)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = lionRoaringData(1f, "AttackNearOne").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4f,4f).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(4f,4f).toJson();

		resetBattlefield(startData);

		var handData = new List<ChessmanData>();
		handData.Add(foodData());
		resetHeroHand(handData);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, new Vector3(0,0));

		var c1 = gm.bf.unitController.getChessman(points[1]);
		var c2 = gm.bf.unitController.getChessman(points[2]);
		test(c1.cm.getConditions<IDisableCombat>().Count, 1, "Should add stunned to c1");
		// The check accepts both a null result and an empty list as "no condition", because
		// getConditions is not relied on to return an empty list.
		test(c2.cm.getConditions<IDisableCombat>() == null || c2.cm.getConditions<IDisableCombat>().Count == 0, true, "Should not add stunned to c2");
}

	IEnumerator testPenetrationAttack()
	{
		// The target at (4,2) lies on the lion's row, while (4,3) is off that line; the lion's
		// range param is "4".
		var points = new Vector3[]{new Vector3(2f,2f), new Vector3(4f,2f), new Vector3(4f,3f)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = lionRoaringData(1f, "PenetrationAttack").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4f,4f).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(4f,4f).toJson();

		resetBattlefield(startData);

		var handData = new List<ChessmanData>();
		handData.Add(foodData());
		resetHeroHand(handData);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, new Vector3(0,0));

		var c1 = gm.bf.unitController.getChessman(points[1]);
		var c2 = gm.bf.unitController.getChessman(points[2]);
		test(c1.cm.getConditions<IDisableCombat>().Count, 1, "Should add stunned to c1");
		test(c2.cm.getConditions<IDisableCombat>() == null || c2.cm.getConditions<IDisableCombat>().Count == 0, true, "Should not add stunned to c2");
	}

	IEnumerator testRemoteAttack()
	{
		// Both targets lie on the diagonal from (2,2) within range 4, so both are expected to be
		// stunned.
		var points = new Vector3[]{new Vector3(2f,2f), new Vector3(3f, 3f), new Vector3(4f,4f)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = lionRoaringData(1f, "RemoteAttack").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4f,4f).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(4f,4f).toJson();

		resetBattlefield(startData);

		var handData = new List<ChessmanData>();
		handData.Add(foodData());
		resetHeroHand(handData);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, new Vector3(0,0));

		var c1 = gm.bf.unitController.getChessman(points[1]);
		var c2 = gm.bf.unitController.getChessman(points[2]);
		test(c1.cm.getConditions<IDisableCombat>().Count, 1, "Should add stunned to c1");
		test(c2.cm.getConditions<IDisableCombat>().Count, 1, "Should add stunned to c2");
	}

	IEnumerator testCamp()
	{
		// Both targets are adjacent, but the one at (3,2) belongs to the hero camp, so only the
		// dungeon unit at (1,2) should be affected.
		var points = new Vector3[]{new Vector3(2f,2f), new Vector3(1f,2f), new Vector3(3f,2f)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = lionRoaringData(1f, "AttackNearOne").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4f,4f).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(4f,4f).toJson();

		resetBattlefield(startData);

		var handData = new List<ChessmanData>();
		handData.Add(foodData());
		resetHeroHand(handData);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, new Vector3(0,0));

		var c1 = gm.bf.unitController.getChessman(points[1]);
		var c2 = gm.bf.unitController.getChessman(points[2]);
		test(c1.cm.getConditions<IDisableCombat>().Count, 1, "Should add stunned to c1");
		test(c2.cm.getConditions<IDisableCombat>() == null || c2.cm.getConditions<IDisableCombat>().Count == 0, true, "Should not add stunned to c2");
	}

	IEnumerator testStunnedUnit()
	{
		// Four dungeon units surround the lion on all four adjacent sides.
		var points = new Vector3[]{new Vector3(2f,2f), new Vector3(1f, 2f), new Vector3(3f,2f), new Vector3(2f,1f), new Vector3(2f,3f)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = lionRoaringData(1f, "AttackNearOne").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4f,4f).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(4f,4f).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultData(4f,4f).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
		startData[4].customize = defaultData(4f,4f).toJson();

		resetBattlefield(startData);

		var handData = new List<ChessmanData>();
		handData.Add(foodData());
		handData.Add(foodData());
		resetHeroHand(handData);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, new Vector3(0,0));
		// Two food cards are played, so the roar is triggered twice; the second play goes to
		// (4,0).
		yield return playHandChessmanOn(1, new Vector3(4,0));

		var c1 = gm.bf.unitController.getChessman(points[1]);
		var c2 = gm.bf.unitController.getChessman(points[2]);
		var c3 = gm.bf.unitController.getChessman(points[3]);
		var c4 = gm.bf.unitController.getChessman(points[4]);
		// Each target starts from defaultData(4f,4f) and the lion's damage is 1, so each hp is
		// expected to be 3.
		test(c1.hp, c1.maxHp - 1, "c1 should take damage");
		test(c2.hp, c2.maxHp - 1, "c2 should take damage");
		test(c3.hp, c3.maxHp - 1, "c3 should take damage");
		test(c4.hp, c4.maxHp - 1, "c4 should take damage");

	}

	/// <summary>
	/// The power is fixed at 2 and hp and maxHp come from the arguments. Passing equal values gives
	/// a unit at full health, which keeps maxHp - 1 a valid damage check.
	/// </summary>
	ChessmanData defaultData(float hp, float maxHp)
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 2;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// The lion has 0 power and 1 hp, so any effect on the targets comes from its components.
	/// AttackNearOne gets no param dictionary, while every other combat type gets a "range" of "4".
	/// The LionRoaring component listens for "tag_food", which matches the tag set in foodData.
	/// </summary>
	ChessmanData lionRoaringData(float damage, string combatType)
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;
		data.components = new ChessmanComponentData[3];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.UnitCombat;
		data.components[1].name = combatType;
		if(combatType != "AttackNearOne")
		{
			data.components[1].param = new Dictionary<string, string>();
			data.components[1].param["range"] = "4";
		}
		data.components[2] = new ChessmanComponentData();
		data.components[2].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[2].name = "LionRoaring";
		data.components[2].param = new Dictionary<string,string>();
		data.components[2].param["tag"] = "tag_food";
		data.components[2].param["damage"] = damage.ToString();
		return data;
	}

	/// <summary>
	/// Its single tag "tag_food" is what the LionRoaring component in lionRoaringData reacts to
	/// when this card enters the battlefield.
	/// </summary>
	ChessmanData foodData()
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 2;
		data.hp = data.maxHp = 4;
		data.tag = new string[]{"tag_food"};
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}
}
