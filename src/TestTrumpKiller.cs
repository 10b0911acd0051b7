/*
 * Checks the extra damage of the TrumpKiller condition against targets of different rarity. Each
 * case places a Hero attacker at (2,2) with power 1, AttackNearOne combat and TrumpKiller with
 * power 2, plus a 99-hp Dungeon target at (1,1). It resets the battlefield, keeps a reference to
 * the target and passes heroIdle so the turn plays out, then compares the target's hp. The four
 * cases pair rarity 3 and rarity 5 targets with percent or percentHigh set to 100 and the other
 * set to 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region TestTrumpKiller
public class TestTrumpKiller : GamePlayTestScript
{
	#region Method
	public override IEnumerator startTest ()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("test normal");
		yield return StartCoroutine(testNormal0());
		yield return StartCoroutine(testNormal1());
		endTestCaseGroup();

		startTestCaseGroup("test high");
		yield return StartCoroutine(testHigh0());
		yield return StartCoroutine(testHigh1());
		endTestCaseGroup();

		// One more heroIdle pass follows the last group.
		yield return pass("heroIdle");
	}
	#endregion

	#region Method
	/// <summary>
	/// Rarity-3 target with percent 100: expected hp is 99 - 1 - 2 = 96, the power-1 hit plus the
	/// TrumpKiller power of 2.
	/// </summary>
	IEnumerator testNormal0 ()
	{
		Vector3[] points		= new Vector3[2]
		{ 
			new Vector3(2,2),
			new Vector3(1,1),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

		startData[0]			= new DungeonChessmanStartData(
			"0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize	= testData(3, 2, 100, 0).toJson();

		startData[1]			= new DungeonChessmanStartData(
			"0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize	= defaultChessmanData(3, 99).toJson();
		
		resetBattlefield(startData);
		// The target is looked up before pass, so c1 still refers to it afterward and its hp can
		// be read once the turn is over.
		Chessman c1				= gm.bf.unitController.getChessman(points[1]);
		yield return pass("heroIdle");

		test(c1.hp, c1.maxHp - 1f - 2f, "should apply normal percent (100%)");
	}

	/// <summary>
	/// Rarity-3 target with percent 0 and percentHigh 100: expected 99 - 1 = 98, so percentHigh
	/// must not add the bonus at this rarity.
	/// </summary>
	IEnumerator testNormal1 ()
	{
		Vector3[] points		= new Vector3[2]
		{ 
			new Vector3(2,2),
			new Vector3(1,1),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

		startData[0]			= new DungeonChessmanStartData(
			"0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize	= testData(3, 2, 0, 100).toJson();

		startData[1]			= new DungeonChessmanStartData(
			"0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize	= defaultChessmanData(3, 99).toJson();
		
		resetBattlefield(startData);
		Chessman c1				= gm.bf.unitController.getChessman(points[1]);
		yield return pass("heroIdle");

		test(c1.hp, c1.maxHp - 1f, "should apply normal percent (0%)");
	}

	/// <summary>
	/// Rarity-5 target with percent 100 and percentHigh 0: expected 98, no bonus, so percent alone
	/// does not cover this rarity.
	/// </summary>
	IEnumerator testHigh0 ()
	{
		Vector3[] points		= new Vector3[2]
		{ 
			new Vector3(2,2),
			new Vector3(1,1),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

		startData[0]			= new DungeonChessmanStartData(
			"0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize	= testData(3, 2, 100, 0).toJson();

		startData[1]			= new DungeonChessmanStartData(
			"0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize	= defaultChessmanData(5, 99).toJson();
		
		resetBattlefield(startData);
		Chessman c1				= gm.bf.unitController.getChessman(points[1]);
		yield return pass("heroIdle");

		test(c1.hp, c1.maxHp - 1f, "should apply high percent (0%)");
	}

	/// <summary>
	/// Rarity-5 target with percentHigh 100: expected 96, so percentHigh decides the bonus at this
	/// rarity.
	/// </summary>
	IEnumerator testHigh1 ()
	{
		Vector3[] points		= new Vector3[2]
		{ 
			new Vector3(2,2),
			new Vector3(1,1),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

		startData[0]			= new DungeonChessmanStartData(
			"0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize	= testData(3, 2, 0, 100).toJson();

		startData[1]			= new DungeonChessmanStartData(
			"0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize	= defaultChessmanData(5, 99).toJson();
		
		resetBattlefield(startData);
		Chessman c1				= gm.bf.unitController.getChessman(points[1]);
		yield return pass("heroIdle");

		test(c1.hp, c1.maxHp - 1f - 2f, "should apply high percent (100%)");
	}

	/// <summary>
	/// Starts from the parameterless defaultChessmanData and overrides only hp, maxHp and rarity.
	/// </summary>
	ChessmanData defaultChessmanData (int rarity, float hp)
	{
		ChessmanData data		= defaultChessmanData();
		data.hp = data.maxHp	= hp;
		data.rarity				= rarity;

		return data;
	}

	/// <summary>
	/// Attacker builder: power fixed at 1, one AttackNearOne UnitCombat component and a TrumpKiller
	/// condition whose power, percent and percentHigh are stored as strings. The cases pass
	/// percents on a 0 to 100 scale.
	/// </summary>
	ChessmanData testData (int rarity, float power, float percent, float percentHigh)
	{
		ChessmanData data		= defaultChessmanData();
		data.rarity				= rarity;
		data.power				= data.originalPower = 1f;

		data.components			= new ChessmanComponentData[1];

		// attack near one
		data.components[0]		= new ChessmanComponentData();
		data.components[0].type	= ChessmanComponent.Type.UnitCombat;
		data.components[0].name	= "AttackNearOne";

		data.conditions			= new ConditionData[1];
		data.conditions[0]		= new ConditionData();
		data.conditions[0].name	= "TrumpKiller";
		
		data.conditions[0].param			= new Dictionary<string, string>();
		data.conditions[0].param["power"]	= power.ToString();
		data.conditions[0].param["percent"]	= percent.ToString();
		data.conditions[0].param["percentHigh"]	= percentHigh.ToString();

		return data;
	}
	#endregion
}
#endregion
