/*
 * Verifies the Stunned condition. A stunned chessman should deal no combat damage during a battle,
 * the condition should be gone after the battle, and adding it twice should leave one condition.
 * Each case builds its board with resetBattlefield and adds the condition through the chessman's
 * cm. It then yields on pass("heroIdle") and counts the IDisableCombat conditions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class TestStunned : GamePlayTestScript
{
	/// <summary>
	/// Created lazily by getStunConditionData and returned on every later call, so both
	/// addCondition calls in mergeStunned pass the same instance.
	/// </summary>
	private ConditionData stunData;

	public TestStunned()
	{
	}

	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Cannot attack when stunned");

		yield return this.StartCoroutine(this.cannotAttackWhenStunned());

		endTestCaseGroup();

		startTestCaseGroup("Merge Stunned");

		yield return this.StartCoroutine(this.mergeStunned());

		endTestCaseGroup();

		yield return null;
	}

	private IEnumerator cannotAttackWhenStunned()
	{
		var points = new Vector3[] {
			new Vector3(2,2),
			new Vector3(3,2)
		};

		var startData = new DungeonChessmanStartData[]{
			new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Dungeon)
		};

		startData[0].customize = this.chessmanData().toJson();
		// With power 0, chessmanData adds no combat component, so the dungeon chessman at (3,2)
		// cannot strike back and only the stunned hero could change its hp.
		startData[1].customize = this.chessmanData(power:0).toJson();

		base.resetBattlefield(startData);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var c2 = gm.bf.unitController.getChessman(points[1]);
		// The target's hp is recorded before the battle; after pass it must be unchanged, since
		// the stun should block AttackNearOne.
		var h2 = c2.hp;

		c1.cm.addCondition(this.getStunConditionData(),null);

		yield return base.pass("heroIdle");

		base.test(h2 == c2.hp,true,"Chessman 2 shouldn't be attacked since chessman was stunned");
		base.test(c1.cm.getConditions<IDisableCombat>().Count,0,"Stun condition in Chessman 1 should be removed after battle end");

		yield return null;

		yield break;
	}

	private IEnumerator mergeStunned()
	{
		var point = Vector3.zero;
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0",point,DCPlayer.Camp.Hero);
		startData[0].customize = this.chessmanData().toJson();

		base.resetBattlefield(startData);

		var c1 = gm.bf.unitController.getChessman(point);
		c1.cm.addCondition(this.getStunConditionData(),null);
		c1.cm.addCondition(this.getStunConditionData(),null);

		base.test(c1.cm.getConditions<IDisableCombat>().Count,1,"Two stunned conditions should be merged into one");
		yield return base.pass("heroIdle");

		base.test(c1.cm.getConditions<IDisableCombat>().Count,0,"Stunned condition in Chessman 1 should be removed after battle end");
		yield return null;

		yield break;
	}
		
	private ChessmanData chessmanData(float power = 2, float hp = 4)
	{
		var chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = power;
		chessmanData.hp = hp;
		chessmanData.sp = 0;
		// Only chessmen with positive power get the AttackNearOne combat component; power 0 yields
		// a chessman with no components at all.
		if( power > 0 )
		{
			chessmanData.components = new ChessmanComponentData[]{
				new ChessmanComponentData()
			};
			chessmanData.components[0].type = ChessmanComponent.Type.UnitCombat;
			chessmanData.components[0].name = "AttackNearOne";
		}
		return chessmanData;
	}

	private ConditionData getStunConditionData()
	{
		if( stunData == null )
		{
			stunData = new ConditionData();
			stunData.name = "Stunned";
		}
		return stunData;
	}
}
