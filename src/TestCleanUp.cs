/*
 * Gameplay test for the CleanUp enter-battlefield component. Each case resets the battlefield with
 * prebuilt chessmen and puts one CleanUp unit in the hero's hand. It then draws and plays that
 * unit and compares the targets' condition counts or components with what they had before the
 * play. startTest waits for heroIdle, then runs the case groups in order, each wrapped in
 * startTestCaseGroup/endTestCaseGroup and awaited so one board reset cannot overlap the next. The
 * builder methods at the bottom produce ChessmanData that is either serialized with toJson into a
 * start entry's customize field or handed to resetHeroHand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestCleanUp : GamePlayTestScript
{
	/// <summary>
	/// Waits for heroIdle before the first case, since every case draws and plays a hand chessman.
	/// </summary>
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test with AttackNearOne");
		yield return StartCoroutine(testWithAttackNearOne());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with PenetrationAttack");
		yield return StartCoroutine(testWithPenetrationAttack());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with RemoteAttack");
		yield return StartCoroutine(testWithRemoteAttack());
		endTestCaseGroup();
		
		startTestCaseGroup("Test without combat");
		yield return StartCoroutine(testWithoutCombat());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with all friends");
		yield return StartCoroutine(testWithAllFriends());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with elite");
		yield return StartCoroutine(testWithElite());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with mascot");
		yield return StartCoroutine(testWithMascot());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with alert");
		yield return StartCoroutine(testWithAlert());
		endTestCaseGroup();
	}
	
	IEnumerator testWithAttackNearOne()
	{
		// Three dungeon targets sit at (0,0), (1,1) and (2,1), and (2,2) is the play point. With
		// AttackNearOne at range 1, the test expects (1,1) and (2,1) to be cleaned up and (0,0),
		// two cells off on both axes, to keep its conditions.
		Vector3[] points = new Vector3[]
		{
			new Vector3(0, 0),
			new Vector3(1, 1),
			new Vector3(2, 1),
			new Vector3(2, 2),
		};
		
		// Every target uses defaultData, which gives two conditions (Taunt and ExtraHp), so a
		// cleaned target's count can drop below its starting count.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(2, 4, 4).toJson();
		
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(2, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		// The hand holds a single card, so hand index 0 in playHandChessmanOn below is this
		// CleanUp unit.
		List<ChessmanData> handData = new List<ChessmanData>{
			cleanUpChessmanData("AttackNearOne", 1)
		};
		resetHeroHand(handData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		// Baselines are read before the play; the assertions compare the later counts against
		// them.
		List<Condition> c0Conditions = c0.cm.getConditions();
		List<Condition> c1Conditions = c1.cm.getConditions();
		List<Condition> c2Conditions = c2.cm.getConditions();
		
		// The hand must be drawn before playHandChessmanOn can take index 0 and place it on
		// points[3].
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[3], 0);
		
		// c0 must keep an equal count while c1 and c2 only need a smaller one, so the test does
		// not pin how many conditions are removed.
		test(c0.cm.getConditions().Count, c0Conditions.Count, "C0 should not be clean up since it's not in combat area");
		test(c1.cm.getConditions().Count < c1Conditions.Count, true, "C1 should be clean up since it's in combat area");
		test(c2.cm.getConditions().Count < c2Conditions.Count, true, "C2 should be clean up since it's in combat area");
	}

	/// <summary>
	/// PenetrationAttack with range 2 is played at (2,2); the target at (3,2) is expected to be
	/// cleaned up and the one at (1,1) is not.
	/// </summary>
	IEnumerator testWithPenetrationAttack()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(1, 1),
			new Vector3(3, 2),
			new Vector3(2, 2),
		};
		
		// Only two start entries; points[2] stays empty so the CleanUp unit can be played there.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(2, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handData = new List<ChessmanData>{
			cleanUpChessmanData("PenetrationAttack", 2)
		};
		resetHeroHand(handData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		List<Condition> c0Conditions = c0.cm.getConditions();
		List<Condition> c1Conditions = c1.cm.getConditions();
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[2], 0);
		
		test(c0.cm.getConditions().Count, c0Conditions.Count, "C0 should not be clean up since it's not in combat area");
		test(c1.cm.getConditions().Count < c1Conditions.Count, true, "C1 should be clean up since it's in combat area");
	}

	/// <summary>
	/// RemoteAttack with range 2 is played at (4,4); the target at (2,2) is expected to be cleaned
	/// up, while (0,0) is expected to keep its conditions.
	/// </summary>
	IEnumerator testWithRemoteAttack()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0, 0),
			new Vector3(2, 2),
			new Vector3(4, 4),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(2, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handData = new List<ChessmanData>{
			cleanUpChessmanData("RemoteAttack", 2)
		};
		resetHeroHand(handData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		List<Condition> c0Conditions = c0.cm.getConditions();
		List<Condition> c1Conditions = c1.cm.getConditions();
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[2], 0);
		
		test(c0.cm.getConditions().Count, c0Conditions.Count, "C0 should not be clean up since it's not in combat area");
		test(c1.cm.getConditions().Count < c1Conditions.Count, true, "C1 should be clean up since it's in combat area");
	}
	
	/// <summary>
	/// The CleanUp unit lands right next to the target at (3,2) but has no combat component, and
	/// the target is expected to keep every condition.
	/// </summary>
	IEnumerator testWithoutCombat()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(3, 2),
			new Vector3(2, 2),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		// A null combat name makes cleanUpChessmanData build only the move and CleanUp components.
		List<ChessmanData> handData = new List<ChessmanData>{
			cleanUpChessmanData(null, 0)
		};
		resetHeroHand(handData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		List<Condition> c0Conditions = c0.cm.getConditions();
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1], 0);
		
		test(c0.cm.getConditions().Count, c0Conditions.Count, "C0 should not be clean up since it's not in combat area");
	}

	/// <summary>
	/// Same layout as the AttackNearOne case, but the only target is in the Hero camp, so its
	/// conditions are expected to stay.
	/// </summary>
	IEnumerator testWithAllFriends()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0, 0),
			new Vector3(1, 1),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handData = new List<ChessmanData>{
			cleanUpChessmanData("AttackNearOne", 1)
		};
		resetHeroHand(handData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		List<Condition> c0Conditions = c0.cm.getConditions();
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1], 0);
		
		test(c0.cm.getConditions().Count, c0Conditions.Count, "Should not clean up allies");
	}

	/// <summary>
	/// The elite target starts with two conditions, Elite and ExtraHp, from eliteChessmanData.
	/// </summary>
	IEnumerator testWithElite()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0, 0),
			new Vector3(1, 1),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = eliteChessmanData().toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handData = new List<ChessmanData>{
			cleanUpChessmanData("AttackNearOne", 1)
		};
		resetHeroHand(handData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1], 0);
		
		// Unlike the other cases this asserts a fixed count: exactly one of the elite's two
		// conditions is expected to remain.
		test(c0.cm.getConditions().Count, 1, "Elite shouldn't be cleaned up");
	}

	/// <summary>
	/// The mascot target starts with Mascot and ExtraHp and is expected to keep both after the
	/// CleanUp unit enters at (1,1).
	/// </summary>
	IEnumerator testWithMascot()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0, 0),
			new Vector3(1, 1),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = mascotChessmanData().toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handData = new List<ChessmanData>{
			cleanUpChessmanData("AttackNearOne", 1)
		};
		resetHeroHand(handData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		List<Condition> c0Conditions = c0.cm.getConditions();
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1], 0);
		
		test(c0.cm.getConditions().Count, c0Conditions.Count, "Mascot shouldn't be a target by clean up");
	}
	
	/// <summary>
	/// The target's only component is an Alert with percent 100 and power 1. After the CleanUp unit
	/// enters at (1,1), the target is expected to have no IDidEnterBattlefield components left, and
	/// the played unit to be at full hp.
	/// </summary>
	IEnumerator testWithAlert()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(0, 0),
			new Vector3(1, 1),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = alertChessmanData(100, 1).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handData = new List<ChessmanData>{
			cleanUpChessmanData("AttackNearOne", 1)
		};
		resetHeroHand(handData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1], 0);
		
		// Fetched only after the play, because points[1] is empty until the hand chessman lands
		// there.
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		test(c0.getComponents<IDidEnterBattlefield>().Count, 0, "Alert should be cleaned up");
		// Comparing hp with maxHp checks that the Alert did not hit the unit that just entered.
		test(c1.hp, c1.maxHp, "Alert shouldn't shoot Chessman 1");
	}

	/// <summary>
	/// Builds a target with the move action and two conditions, Taunt and ExtraHp, where ExtraHp's
	/// additionMaxHp is the string "1". hp and maxHp are separate arguments, so defaultData(2, 4,
	/// 4) yields power 2, hp 4 and maxHp 4.
	/// </summary>
	ChessmanData defaultData(float power, float hp, float maxHp)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		// originalPower is given the same value, so power starts unmodified.
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.conditions = new ConditionData[2];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Taunt";
		data.conditions[1] = new ConditionData();
		data.conditions[1].name = "ExtraHp";
		data.conditions[1].param = new Dictionary<string, string>();
		data.conditions[1].param["additionMaxHp"] = "1";
		return data;
	}
	
	/// <summary>
	/// Builds the hand unit with zero power, 4 hp, the move action and the CleanUp
	/// DidEnterBattlefield component. Unless combatName is null or empty, it also adds a UnitCombat
	/// component named combatName with a range param. The array length is 2 or 3 to match, so no
	/// slot is left null.
	/// </summary>
	ChessmanData cleanUpChessmanData(string combatName, int range)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 4;
		// An empty string counts the same as null, so "" also yields no combat component.
		if (string.IsNullOrEmpty(combatName))
		{
			data.components = new ChessmanComponentData[2];
		}
		else
		{
			data.components = new ChessmanComponentData[3];
		}
		
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "CleanUp";
		
		if (!string.IsNullOrEmpty(combatName))
		{
			data.components[2] = new ChessmanComponentData();
			data.components[2].type = ChessmanComponent.Type.UnitCombat;
			data.components[2].name = combatName;
			data.components[2].param = new Dictionary<string, string>();
			// The range is stored as text, so 2 becomes "2".
			data.components[2].param.Add("range", range.ToString());
		}
		
		return data;
	}

	/// <summary>
	/// Builds a unit whose only component is an Alert DidEnterBattlefield, with no move action;
	/// percent and power are written with float ToString, e.g. 100 becomes "100".
	/// </summary>
	ChessmanData alertChessmanData(float percent, float power)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 2;
		data.hp = data.maxHp = 4;
		data.components = new ChessmanComponentData[1];
		
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[0].name = "Alert";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["percent"] = percent.ToString();
		data.components[0].param["power"] = power.ToString();
		
		return data;
	}

	/// <summary>
	/// Elite target with power 2, hp and maxHp 4, no components, and the conditions Elite and
	/// ExtraHp.
	/// </summary>
	ChessmanData eliteChessmanData()
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 2;
		data.hp = data.maxHp = 4;
		data.conditions = new ConditionData[2];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Elite";
		data.conditions[1] = new ConditionData();
		data.conditions[1].name = "ExtraHp";
		data.conditions[1].param = new Dictionary<string, string>();
		data.conditions[1].param["additionMaxHp"] = "1";
		return data;
	}

	/// <summary>
	/// Mascot target with 0 power, 99 hp, no components, and the conditions Mascot and ExtraHp.
	/// </summary>
	ChessmanData mascotChessmanData()
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 99;
		data.conditions = new ConditionData[2];
		
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Mascot";
		
		data.conditions[1] = new ConditionData();
		data.conditions[1].name = "ExtraHp";
		data.conditions[1].param = new Dictionary<string, string>();
		data.conditions[1].param["additionMaxHp"] = "1";
		
		return data;
	}	
}
