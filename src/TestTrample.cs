/*
 * Exercises the Trample behaviour. Each case rebuilds the battlefield with resetBattlefield and
 * gives the hero a one-card hand built by trampleChessmanData. It then passes the heroIdle state,
 * plays that card onto a target cell and counts the chessmen of one camp to see which were
 * removed. startTest runs the cases one after another as coroutines, each wrapped in its own test
 * case group, and begins only once the game has reached heroIdle. The ChessmanData builders at the
 * bottom vary power, hp, components and conditions, so each case changes one factor against the
 * lower-power baseline.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region TestTrample
/// <summary>
/// Calls resetBattlefield, resetHeroHand, pass, playHandChessmanOn, test and gm without
/// qualification; they come from GamePlayTestScript, not from this class.
/// </summary>
public class TestTrample : GamePlayTestScript
{
	#region Method : GamePlayTestScript
	public override IEnumerator startTest ()
	{
		// No case starts until the game reaches heroIdle once; after that, each case moves the
		// state on itself with pass("heroIdle").
		yield return waitForState("heroIdle");

		// test : with all lower-power enemies
		startTestCaseGroup("Test with all lower-power enemies");
		// Each case coroutine is awaited in full before endTestCaseGroup runs, so every assertion
		// it makes falls inside the group opened just above.
		yield return StartCoroutine(testWithAllLowerPowerEnemies());
		endTestCaseGroup();

		// test : with all higher-power enemies
		startTestCaseGroup("Test with all higher-power enemies");
		yield return StartCoroutine(testWithAllHigherPowerEnemies());
		endTestCaseGroup();

		// test : with all identical-power enemies
		startTestCaseGroup("Test with all identical-power enemies");
		yield return StartCoroutine(testWithAllIdenticalPowerEnemies());
		endTestCaseGroup();

		// test : with all lower-power friends
		startTestCaseGroup("Test with all lower-power friends");
		yield return StartCoroutine(testWithAllLowerPowerFriends());
		endTestCaseGroup();

		// test : with no enemy around
		startTestCaseGroup("Test with no enemy around");
		yield return StartCoroutine(testWithNoEnemyAround());
		endTestCaseGroup();

		// test : with all mascots
		startTestCaseGroup("Test with all mascots");
		yield return StartCoroutine(testWithAllMascots());
		endTestCaseGroup();

		// test : with power aura
		startTestCaseGroup("Test with power aura");
		yield return StartCoroutine(testWithPowerAura());
		endTestCaseGroup();

		// test : with enrage
		startTestCaseGroup("Test with enrage");
		yield return StartCoroutine(testWithEnrage());
		endTestCaseGroup();

		// test : with elite
		startTestCaseGroup("Test with elite");
		yield return StartCoroutine(testWithElite());
		endTestCaseGroup();
	}
	#endregion

	#region Method
	/// <summary>
	/// Eight Dungeon chessmen of power 1 fill the ring of cells around (2,2), and a power-4
	/// trampler is played on (2,2). The assertion expects 8 - 1 = 7 to remain, so exactly one
	/// weaker enemy is removed rather than all of them.
	/// </summary>
	IEnumerator testWithAllLowerPowerEnemies ()
	{
		// prepare battlefield data
		Vector3[] points		= new Vector3[9]
		{
			new Vector3(1,1),
			new Vector3(2,1),
			new Vector3(3,1),
			new Vector3(1,2),
			new Vector3(3,2),
			new Vector3(1,3),
			new Vector3(2,3),
			new Vector3(3,3),
			new Vector3(2,2),
		};

		// The first eight points are the cells around (2,2). The ninth, points[8] = (2,2), is left
		// free for the played chessman, which is why startData has one slot fewer than points.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
		for (int i=0; i<startData.Length; i++)
		{
			// All start entries share id "0"; what sets them apart here is the customize data
			// assigned next.
			startData[i]		= new DungeonChessmanStartData(
				"0", points[i], DCPlayer.Camp.Dungeon);
			// defaultData(1, 4, 4) means power 1, hp 4, maxHp 4, and customize receives its JSON
			// form.
			startData[i].customize	= defaultData(1, 4, 4).toJson();
		}

		// prepare hero data
		resetBattlefield(startData);
		List<ChessmanData> heroHandData = new List<ChessmanData>();
		// The trampler is the only entry in the list, so it is hand index 0 for playHandChessmanOn
		// below.
		heroHandData.Add(trampleChessmanData(4, 4, 4)); // hand 0
		resetHeroHand(heroHandData);

		// pass heroIdle
		yield return pass("heroIdle");

		// play hand 0 chessman to position point[8]
		yield return playHandChessmanOn(0, points[8]);

		// count chessmen
		List<Chessman> cList	= gm.bf.unitController.getChessmanList(
			DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		// test result : should destroy one enemy with lower power
		test(cList.Count, startData.Length - 1, "Should destroy one enemy with lower power");
	}

	/// <summary>
	/// Same layout as the lower-power case with the powers swapped: enemies at 4, trampler at 1.
	/// The expected count is the full 8, so no enemy may be removed.
	/// </summary>
	IEnumerator testWithAllHigherPowerEnemies ()
	{
		// prepare battlefield data
		Vector3[] points		= new Vector3[9]
		{
			new Vector3(1,1),
			new Vector3(2,1),
			new Vector3(3,1),
			new Vector3(1,2),
			new Vector3(3,2),
			new Vector3(1,3),
			new Vector3(2,3),
			new Vector3(3,3),
			new Vector3(2,2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
		for (int i=0; i<startData.Length; i++)
		{
			startData[i]		= new DungeonChessmanStartData(
				"0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize	= defaultData(4, 4, 4).toJson();
		}

		// prepare hero data
		resetBattlefield(startData);
		List<ChessmanData> heroHandData = new List<ChessmanData>();
		// hp and maxHp stay at 4, so power is the only stat that differs from the first case.
		heroHandData.Add(trampleChessmanData(1, 4, 4)); // hand 0
		resetHeroHand(heroHandData);

		// pass heroIdle
		yield return pass("heroIdle");

		// play hand 0 chessman to position point[8]
		yield return playHandChessmanOn(0, points[8]);

		// count chessmen
		List<Chessman> cList	= gm.bf.unitController.getChessmanList(
			DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		// test result : shouldn't destroy enemies with higher power
		test(cList.Count, startData.Length, "Shouldn't destroy enemies with higher power");
	}

	/// <summary>
	/// Enemies and trampler both have power 4. Expecting all 8 to remain means the test passes only
	/// if an equal power removes nothing.
	/// </summary>
	IEnumerator testWithAllIdenticalPowerEnemies ()
	{
		// prepare battlefield data
		Vector3[] points		= new Vector3[9]
		{
			new Vector3(1,1),
			new Vector3(2,1),
			new Vector3(3,1),
			new Vector3(1,2),
			new Vector3(3,2),
			new Vector3(1,3),
			new Vector3(2,3),
			new Vector3(3,3),
			new Vector3(2,2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
		for (int i=0; i<startData.Length; i++)
		{
			startData[i]		= new DungeonChessmanStartData(
				"0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize	= defaultData(4, 4, 4).toJson();
		}

		// prepare hero data
		resetBattlefield(startData);
		List<ChessmanData> heroHandData = new List<ChessmanData>();
		heroHandData.Add(trampleChessmanData(4, 4, 4)); // hand 0
		resetHeroHand(heroHandData);

		// pass heroIdle
		yield return pass("heroIdle");

		// play hand 0 chessman to position point[8]
		yield return playHandChessmanOn(0, points[8]);

		// count chessmen
		List<Chessman> cList	= gm.bf.unitController.getChessmanList(
			DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		// test result : shouldn't destroy enemies with identical power
		test(cList.Count, startData.Length, "Shouldn't destroy enemies with identical power");
	}

	/// <summary>
	/// The eight power-1 chessmen belong to the Hero camp, the same side as the trampler. The count
	/// is taken on the Hero camp and expects 8 + 1 = 9, the eight allies plus the played trampler,
	/// so none of them may be removed.
	/// </summary>
	IEnumerator testWithAllLowerPowerFriends ()
	{
		// prepare battlefield data
		Vector3[] points		= new Vector3[9]
		{
			new Vector3(1,1),
			new Vector3(2,1),
			new Vector3(3,1),
			new Vector3(1,2),
			new Vector3(3,2),
			new Vector3(1,3),
			new Vector3(2,3),
			new Vector3(3,3),
			new Vector3(2,2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
		for (int i=0; i<startData.Length; i++)
		{
			// Camp.Hero on this line is the only change from the lower-power enemy setup.
			startData[i]		= new DungeonChessmanStartData(
				"0", points[i], DCPlayer.Camp.Hero);
			startData[i].customize	= defaultData(1, 4, 4).toJson();
		}

		// prepare hero data
		resetBattlefield(startData);
		List<ChessmanData> heroHandData = new List<ChessmanData>();
		heroHandData.Add(trampleChessmanData(4, 4, 4)); // hand 0
		resetHeroHand(heroHandData);

		// pass heroIdle
		yield return pass("heroIdle");

		// play hand 0 chessman to position point[8]
		yield return playHandChessmanOn(0, points[8]);

		// count chessmen
		List<Chessman> cList	= gm.bf.unitController.getChessmanList(
			DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		// test result : shouldn't destroy friends
		test(cList.Count, startData.Length + 1, "Shouldn't destroy friends");
	}

	/// <summary>
	/// Five weak enemies sit on row y = 0 from x = 0 to 4, and the trampler lands on (2,2), two
	/// rows away from every one of them. With no enemy in the ring around the landing cell, all 5
	/// must remain.
	/// </summary>
	IEnumerator testWithNoEnemyAround ()
	{
		// prepare battlefield data
		Vector3[] points		= new Vector3[6]
		{
			new Vector3(0,0), new Vector3(1,0), new Vector3(2,0), new Vector3(3,0),
			new Vector3(4,0),
			new Vector3(2,2),
		};

		// startData has 5 entries against 6 points, leaving points[5] = (2,2) for the played
		// chessman.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[5];
		for (int i=0; i<startData.Length; i++)
		{
			startData[i]		= new DungeonChessmanStartData(
				"0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize	= defaultData(1, 4, 4).toJson();
		}

		// prepare hero data
		resetBattlefield(startData);
		List<ChessmanData> heroHandData = new List<ChessmanData>();
		heroHandData.Add(trampleChessmanData(4, 4, 4)); // hand 0
		resetHeroHand(heroHandData);

		// pass heroIdle
		yield return pass("heroIdle");

		// play hand 0 chessman to position point[5]
		yield return playHandChessmanOn(0, points[5]);

		// count chessmen
		List<Chessman> cList	= gm.bf.unitController.getChessmanList(
			DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		// test result : shouldn't destroy remote enemies
		test(cList.Count, startData.Length, "Shouldn't destroy remote enemies");
	}

	/// <summary>
	/// All eight ring cells hold Mascot chessmen of power 0, below the trampler's 4, so their
	/// survival sets them apart from the lower-power case. The count here uses
	/// CapabilityFilterLevel.All instead of ImmuneLeaderSkill, and all 8 must remain.
	/// </summary>
	IEnumerator testWithAllMascots ()
	{
		// prepare battlefield data
		Vector3[] points		= new Vector3[9]
		{
			new Vector3(1,1),
			new Vector3(2,1),
			new Vector3(3,1),
			new Vector3(1,2),
			new Vector3(3,2),
			new Vector3(1,3),
			new Vector3(2,3),
			new Vector3(3,3),
			new Vector3(2,2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
		for (int i=0; i<startData.Length; i++)
		{
			startData[i]		= new DungeonChessmanStartData(
				"0", points[i], DCPlayer.Camp.Dungeon);
			// mascotChessmanData takes no arguments, so all eight get power 0 and hp 99.
			startData[i].customize	= mascotChessmanData().toJson();
		}

		// prepare hero data
		resetBattlefield(startData);
		List<ChessmanData> heroHandData = new List<ChessmanData>();
		heroHandData.Add(trampleChessmanData(4, 4, 4)); // hand 0
		resetHeroHand(heroHandData);

		// pass heroIdle
		yield return pass("heroIdle");

		// play hand 0 chessman to position point[8]
		yield return playHandChessmanOn(0, points[8]);

		// count chessmen
		List<Chessman> cList	= gm.bf.unitController.getChessmanList(
			DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All);

		// test result : shouldn't destroy mascot
		test(cList.Count, startData.Length, "Shouldn't destroy mascot");
	}

	/// <summary>
	/// A power-2 Dungeon enemy at (1,2) and a Hero ally carrying PowerAura(+2) at (3,2) flank
	/// (2,2), where a power-1 trampler is played. startData holds both, so the expected Dungeon
	/// count Length - 1 = 2 - 1 = 1 is the one enemy still on the field.
	/// </summary>
	IEnumerator testWithPowerAura ()
	{
		// prepare battlefield data
		Vector3[] points		= new Vector3[3]
		{
			new Vector3(1,2),
			new Vector3(3,2),
			new Vector3(2,2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];

		startData[0]			= new DungeonChessmanStartData(
			"0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize	= defaultData(2, 4, 4).toJson();

		startData[1]			= new DungeonChessmanStartData(
			"0", points[1], DCPlayer.Camp.Hero);
		// The argument 2 becomes the aura's additionPower; the aura carrier's own power is fixed
		// at 1 by the builder.
		startData[1].customize	= powerAuraChessmanData(2).toJson();

		// prepare hero data
		resetBattlefield(startData);
		List<ChessmanData> heroHandData = new List<ChessmanData>();
		heroHandData.Add(trampleChessmanData(1, 4, 4)); // hand 0
		resetHeroHand(heroHandData);

		// pass heroIdle
		yield return pass("heroIdle");

		// play hand 0 chessman to position point[2]
		yield return playHandChessmanOn(0, points[2]);

		// count chessmen
		List<Chessman> cList	= gm.bf.unitController.getChessmanList(
			DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		// test result : should destroy only 1 enemy
		test(cList.Count, startData.Length - 1, "Shouldn't destroy enemies");
	}

	/// <summary>
	/// The single enemy has power 1, hp 10 and Enrage on DidTakeDamage with amount 2. Expecting 1 -
	/// 1 = 0 Dungeon chessmen means the power-4 trampler must still remove it.
	/// </summary>
	IEnumerator testWithEnrage ()
	{
		// prepare battlefield data
		Vector3[] points		= new Vector3[2]
		{
			new Vector3(1,2),
			new Vector3(2,2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];

		startData[0]			= new DungeonChessmanStartData(
			"0", points[0], DCPlayer.Camp.Dungeon);
		// Unlike defaultData, enrageChessmanData carries no MoveToBattlefield component.
		startData[0].customize	= enrageChessmanData(2).toJson();

		// prepare hero data
		resetBattlefield(startData);
		List<ChessmanData> heroHandData = new List<ChessmanData>();
		heroHandData.Add(trampleChessmanData(4, 4, 4)); // hand 0
		resetHeroHand(heroHandData);

		// pass heroIdle
		yield return pass("heroIdle");

		// play hand 0 chessman to position point[1]
		yield return playHandChessmanOn(0, points[1]);

		// count chessmen
		List<Chessman> cList	= gm.bf.unitController.getChessmanList(
			DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		// test result : should destroy 1 enemy
		test(cList.Count, startData.Length - 1, "Should destroy one enemy");
	}

	/// <summary>
	/// A power-1 enemy with the Elite condition sits beside the power-4 trampler. Its stats equal
	/// defaultData(1, 4, 4) from the first case, so expecting 1 to remain ties its survival to the
	/// Elite condition.
	/// </summary>
	IEnumerator testWithElite ()
	{
		// prepare battlefield data
		Vector3[] points		= new Vector3[2]
		{
			new Vector3(1,2),
			new Vector3(2,2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];

		startData[0]			= new DungeonChessmanStartData(
			"0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize	= eliteChessmanData(1, 4, 4).toJson();

		// prepare hero data
		resetBattlefield(startData);
		List<ChessmanData> heroHandData = new List<ChessmanData>();
		heroHandData.Add(trampleChessmanData(4, 4, 4)); // hand 0
		resetHeroHand(heroHandData);

		// pass heroIdle
		yield return pass("heroIdle");

		// play hand 0 chessman to position point[1]
		yield return playHandChessmanOn(0, points[1]);

		// count chessmen
		List<Chessman> cList	= gm.bf.unitController.getChessmanList(
			DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		// test result : shouldn't destroy elite
		test(cList.Count, startData.Length, "Shouldn't destroy elite");
	}

	/// <summary>
	/// Builds a plain unit with power and originalPower both set to the given power, the given hp
	/// and maxHp, and one ChessmanAction component named MoveToBattlefield. The other builders
	/// follow this shape and add or replace components and conditions.
	/// </summary>
	ChessmanData defaultData (float power, float hp, float maxHp)
	{
		ChessmanData data		= new ChessmanData();
		data.id					= "0";
		data.type				= Chessman.ChessmanType.Unit;
		data.atlas				= "chessman atlas 0";
		data.sprite				= "chessman 0";
		data.power				= data.originalPower = power;
		data.hp					= hp;
		data.maxHp				= maxHp;

		data.components			= new ChessmanComponentData[1];

		// move to battlefield
		data.components[0]		= new ChessmanComponentData();
		data.components[0].type	= ChessmanComponent.Type.ChessmanAction;
		data.components[0].name	= "MoveToBattlefield";

		return data;
	}

	/// <summary>
	/// Same unit as defaultData plus a second component, Trample, registered as
	/// DidEnterBattlefield; every case puts this in the hero's hand as index 0.
	/// </summary>
	ChessmanData trampleChessmanData (float power, float hp, float maxHp)
	{
		ChessmanData data		= new ChessmanData();
		data.id					= "0";
		data.type				= Chessman.ChessmanType.Unit;
		data.atlas				= "chessman atlas 0";
		data.sprite				= "chessman 0";
		data.power				= data.originalPower = power;
		data.hp					= hp;
		data.maxHp				= maxHp;

		data.components			= new ChessmanComponentData[2];

		// move to battlefield
		data.components[0]		= new ChessmanComponentData();
		data.components[0].type	= ChessmanComponent.Type.ChessmanAction;
		data.components[0].name	= "MoveToBattlefield";

		// trample
		data.components[1]		= new ChessmanComponentData();
		data.components[1].type	= ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name	= "Trample";

		return data;
	}

	/// <summary>
	/// The power argument is not the unit's power, which is fixed at 1 with hp and maxHp 4. It
	/// becomes the aura's additionPower, stored as a string in the component's param dictionary.
	/// </summary>
	ChessmanData powerAuraChessmanData (float power)
	{
		ChessmanData data		= new ChessmanData();
		data.id					= "0";
		data.type				= Chessman.ChessmanType.Unit;
		data.atlas				= "chessman atlas 0";
		data.sprite				= "chessman 0";
		data.power				= data.originalPower = 1;
		data.hp = data.maxHp	= 4;

		data.components			= new ChessmanComponentData[2];

		// move to battlefield
		data.components[0]		= new ChessmanComponentData();
		data.components[0].type	= ChessmanComponent.Type.ChessmanAction;
		data.components[0].name	= "MoveToBattlefield";
		// This MoveToBattlefield carries an id parameter of "0", which the other builders leave
		// out.
		data.components[0].param= new Dictionary<string, string>();
		data.components[0].param["id"] = "0";

		// power aura
		data.components[1]		= new ChessmanComponentData();
		data.components[1].type	= ChessmanComponent.Type.Aura;
		data.components[1].name	= "PowerAura";
		data.components[1].param= new Dictionary<string, string>();
		data.components[1].param["additionPower"] = power.ToString();

		return data;
	}

	/// <summary>
	/// Builds a sturdier target (power 1, hp and maxHp 10) whose only component is Enrage on
	/// DidTakeDamage, with amount stored as a string param.
	/// </summary>
	ChessmanData enrageChessmanData (float amount)
	{
		ChessmanData data		= new ChessmanData();
		data.id					= "0";
		data.type				= Chessman.ChessmanType.Unit;
		data.atlas				= "chessman atlas 0";
		data.sprite				= "chessman 0";
		data.power				= data.originalPower = 1;
		data.hp = data.maxHp	= 10;

		data.components			= new ChessmanComponentData[1];

		// enrage
		data.components[0]		= new ChessmanComponentData();
		data.components[0].type	= ChessmanComponent.Type.DidTakeDamage;
		data.components[0].name	= "Enrage";
		data.components[0].param= new Dictionary<string, string>();
		data.components[0].param["amount"] = amount.ToString();

		return data;
	}

	/// <summary>
	/// Builds a power-0, 99-hp unit with a single Mascot condition; components is not assigned here
	/// at all.
	/// </summary>
	ChessmanData mascotChessmanData ()
	{
		ChessmanData data		= new ChessmanData();
		data.id					= "0";
		data.type				= Chessman.ChessmanType.Unit;
		data.atlas				= "chessman atlas 0";
		data.sprite				= "chessman 0";
		data.power				= data.originalPower = 0;
		data.hp = data.maxHp	= 99;

		data.conditions			= new ConditionData[1];

		// mascot
		data.conditions[0]		= new ConditionData();
		data.conditions[0].name = "Mascot";

		return data;
	}

	/// <summary>
	/// defaultData plus an Elite condition; the one-element conditions array holds an entry with a
	/// name and no params.
	/// </summary>
	ChessmanData eliteChessmanData (float power, float hp, float maxHp)
	{
		ChessmanData data		= new ChessmanData();
		data.id					= "0";
		data.type				= Chessman.ChessmanType.Unit;
		data.atlas				= "chessman atlas 0";
		data.sprite				= "chessman 0";
		data.power				= data.originalPower = power;
		data.hp					= hp;
		data.maxHp				= maxHp;

		data.components			= new ChessmanComponentData[1];

		// move to battlefield
		data.components[0]		= new ChessmanComponentData();
		data.components[0].type	= ChessmanComponent.Type.ChessmanAction;
		data.components[0].name	= "MoveToBattlefield";

		data.conditions			= new ConditionData[1];

		// elite
		data.conditions[0]		= new ConditionData();
		data.conditions[0].name = "Elite";

		return data;
	}
	#endregion
}
#endregion
