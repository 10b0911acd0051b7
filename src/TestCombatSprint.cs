/*
 * Gameplay test for the CombatSprint battle-start component. Each case resets the battlefield with
 * a hero sprinter built by testData plus any obstacles, awaits pass for a state, and checks the
 * sprinter's point and other chessmen's hp, power or conditions. The animation cases read the
 * direction from the parity of gm.currentTurnNumber. The obstacle and aura cases set
 * currentTurnNumber to 2, the even branch, where the horizontal path expects motion to the right.
 * startTest waits for heroIdle, runs the groups in order and ends with pass("heroIdle").
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestCombatSprint : GamePlayTestScript
{
	/// <summary>
	/// Each case ends by awaiting heroIdle through waitForState or pass, so the next case starts
	/// from that state.
	/// </summary>
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("test animation");
		yield return StartCoroutine(testHorizontal());
		yield return StartCoroutine(testVertical());
		endTestCaseGroup();
		
		startTestCaseGroup("test obstacle");
		yield return StartCoroutine(testMascot());
		yield return StartCoroutine(testAlly());
		yield return StartCoroutine(testEnemy());
		yield return StartCoroutine(testEnemyNoHp());
		yield return StartCoroutine(testNoHp());
		endTestCaseGroup();

		startTestCaseGroup("test aura");
		yield return StartCoroutine(testAura());
		endTestCaseGroup();
		
		yield return pass("heroIdle");
	}
	
	/// <summary>
	/// Checks two consecutive battle starts from (2,2): the sprinter is expected at (4,2) on an
	/// even turn number and at (0,2) on an odd one. The second check uses the same absolute points,
	/// so the expected spot depends only on parity, not on where the first sprint stopped.
	/// </summary>
	IEnumerator testHorizontal()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(3, CombatSprint.Path.Horizontal).toJson();
		
		resetBattlefield(startData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		
		yield return pass("endOfBattleStart");
		// Parity picks the expected direction; for example, turn 2 expects (4,2).
		if (gm.currentTurnNumber % 2 == 0)
		{
			test(c0.point, new Vector3(4, 2), "should run to right");
		}
		else
		{
			test(c0.point, new Vector3(0, 2), "should run to left");
		}
		yield return waitForState("heroIdle");
		
		yield return pass("endOfBattleStart");
		if (gm.currentTurnNumber % 2 == 0)
		{
			test(c0.point, new Vector3(4, 2), "should run to right");
		}
		else
		{
			test(c0.point, new Vector3(0, 2), "should run to left");
		}
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// Vertical counterpart: even turn numbers expect (2,0) and odd ones (2,4).
	/// </summary>
	IEnumerator testVertical()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(3, CombatSprint.Path.Vertical).toJson();
		
		resetBattlefield(startData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		
		yield return pass("endOfBattleStart");
		if (gm.currentTurnNumber % 2 == 0)
		{
			test(c0.point, new Vector3(2, 0), "should run to bottom");
		}
		else
		{
			test(c0.point, new Vector3(2, 4), "should run to top");
		}
		yield return waitForState("heroIdle");
		
		yield return pass("endOfBattleStart");
		if (gm.currentTurnNumber % 2 == 0)
		{
			test(c0.point, new Vector3(2, 0), "should run to bottom");
		}
		else
		{
			test(c0.point, new Vector3(2, 4), "should run to top");
		}
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// A dungeon mascot sits at (3,2), directly right of the sprinter. The sprinter is expected to
	/// stay at (2,2) and the mascot to keep full hp.
	/// </summary>
	IEnumerator testMascot()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(3, 2)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(3, CombatSprint.Path.Horizontal).toJson();
		
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = mascotData().toJson();
		resetBattlefield(startData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		// Turn number 2 selects the even, rightward branch, which puts the obstacle in the path.
		gm.currentTurnNumber = 2;
		
		yield return pass("heroIdle");
		test(c0.point, points[0], "keep in old position since it hit the mascot");
		test(c1.hp, c1.maxHp, "should not attack mascot");
	}
	
	/// <summary>
	/// An ally sits two cells right at (4,2); the sprinter is expected to stop at (3,2), the cell
	/// before it, and the ally to keep full hp.
	/// </summary>
	IEnumerator testAlly()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(4, 2)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(3, CombatSprint.Path.Horizontal).toJson();
		
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData().toJson();
		resetBattlefield(startData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		gm.currentTurnNumber = 2;
		
		yield return pass("heroIdle");
		test(c0.point, new Vector3(3, 2), "should move to next point");
		test(c1.hp, c1.maxHp, "should not attack ally");
	}
	
	/// <summary>
	/// A dungeon enemy with 99 hp sits at (4,2). The sprinter is expected to stop at (3,2), take
	/// the enemy from 99 to 96 hp and leave one IDisableCombat condition. The 3 damage matches the
	/// power param passed to testData, not the unit's own power of 1.
	/// </summary>
	IEnumerator testEnemy()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(4, 2)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(3, CombatSprint.Path.Horizontal).toJson();
		
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultChessmanData(99).toJson();
		resetBattlefield(startData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		gm.currentTurnNumber = 2;
		
		// The checks run at endOfBattleStart, and heroIdle is awaited afterwards.
		yield return pass("endOfBattleStart");
		test(c0.point, new Vector3(3, 2), "should move to next point");
		test(c1.hp, c1.maxHp - 3, "should attack enemy");
		test(c1.cm.getConditions<IDisableCombat>().Count, 1, "should add stunned");
		
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// A hero SneakAttack unit at (0,0) with power 99 is expected to bring the enemy at (4,2) to 0
	/// hp. The sprinter still moves to (3,2).
	/// </summary>
	IEnumerator testEnemyNoHp()
	{
		Vector3[] points = new Vector3[]
		{
			Vector3.zero,
			new Vector3(2, 2),
			new Vector3(4, 2)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = sneakAttackData().toJson();
		
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = testData(3, CombatSprint.Path.Horizontal).toJson();
		
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultChessmanData(99).toJson();
		resetBattlefield(startData);
		
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		gm.currentTurnNumber = 2;
		
		yield return pass("endOfBattleStart");
		test(c1.point, new Vector3(3, 2), "should move to next point");
		test(c2.hp, 0f, "enemy should be killed (by sneak attack)");
		// Checked as null rather than as a zero count.
		test(c2.cm.getConditions<IDisableCombat>(), null, "no stunned");
		
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// Same layout, but the SneakAttack unit is in the Dungeon camp. The sprinter is expected to
	/// stay at (2,2) and leave the enemy at full hp, which the test message ties to hp being zero.
	/// </summary>
	IEnumerator testNoHp()
	{
		Vector3[] points = new Vector3[]
		{
			Vector3.zero,
			new Vector3(2, 2),
			new Vector3(4, 2)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = sneakAttackData().toJson();
		
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = testData(3, CombatSprint.Path.Horizontal).toJson();
		
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultChessmanData(99).toJson();
		resetBattlefield(startData);
		
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		gm.currentTurnNumber = 2;
		
		yield return pass("endOfBattleStart");
		test(c1.point, points[1], "should not move when hp is zero");
		test(c2.hp, c2.maxHp, "should not attack enemy when hp is zero");
		test(c2.cm.getConditions<IDisableCombat>(), null, "no stunned");
		
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// A dungeon FearAura at (1,1) with reductionPower 99 and range Near sits diagonally next to
	/// the sprinter at (2,2). After the sprint to (3,2), the sprinter's power is expected to be
	/// back at originalPower.
	/// </summary>
	IEnumerator testAura()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(4, 2),
			new Vector3(1, 1)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(3, CombatSprint.Path.Horizontal).toJson();
		
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultChessmanData(99).toJson();
		
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = fearAuraData().toJson();
		resetBattlefield(startData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		// Called before the first check, which expects the sprinter's power to be below
		// originalPower already.
		gm.bf.unitController.postUnitPositionChange();
		test(c0.power < c0.originalPower, true, "c0 should be affected by aura");
		
		gm.currentTurnNumber = 2;
		
		yield return pass("endOfBattleStart");
		test(c0.point, new Vector3(3, 2), "should move to next point");
		test(c0.power, c0.originalPower, "should leave aura area");
		
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// Overload that keeps the shared defaults but sets hp and maxHp together, e.g. 99 for the
	/// enemy targets.
	/// </summary>
	ChessmanData defaultChessmanData(float hp)
	{
		ChessmanData data = defaultChessmanData();
		
		data.hp = data.maxHp = hp;
		return data;
	}
	
	/// <summary>
	/// The power argument goes only into the CombatSprint param as text (3 becomes "3"); the unit's
	/// own power and originalPower are fixed at 1. The path is written with the enum's ToString,
	/// e.g. "Horizontal".
	/// </summary>
	ChessmanData testData(float power, CombatSprint.Path path)
	{
		ChessmanData data = defaultChessmanData();
		data.power = data.originalPower = 1;
		// Replaces the default components with exactly two: the move action and the battle-start
		// sprint.
		data.components = new ChessmanComponentData[2];
		
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.BattleStart;
		data.components[1].name = "CombatSprint";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["power"] = power.ToString();
		data.components[1].param["path"] = path.ToString();
		return data;
	}
	
	/// <summary>
	/// Replaces the default conditions with a single Mascot condition.
	/// </summary>
	ChessmanData mascotData()
	{
		ChessmanData data = defaultChessmanData();
		data.conditions = new ConditionData[1];
		
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Mascot";
		
		return data;
	}
	
	/// <summary>
	/// Single BattleStart SneakAttack component with power "99", the same value as the enemy
	/// targets' hp.
	/// </summary>
	ChessmanData sneakAttackData()
	{
		ChessmanData data = defaultChessmanData();
		data.components = new ChessmanComponentData[1];
		
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.BattleStart;
		data.components[0].name = "SneakAttack";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["power"] = "99";
		
		return data;
	}
	
	/// <summary>
	/// Single Aura component, FearAura, with reductionPower "99" and range "Near". Dictionary.Add
	/// throws on a repeated key, unlike the indexer used in the other builders.
	/// </summary>
	ChessmanData fearAuraData()
	{
		ChessmanData data = defaultChessmanData();
		data.components = new ChessmanComponentData[1];
		
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.Aura;
		data.components[0].name = "FearAura";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param.Add("reductionPower", "99");
		data.components[0].param.Add("range", "Near");
		
		return data;
	}
}
