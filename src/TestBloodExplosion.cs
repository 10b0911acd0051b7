/*
 * Gameplay tests for a DidTakeDamage component named BloodExplosion, run in one group after the
 * game reaches heroIdle. Each case puts the unit under test at (2,2) and fills all eight
 * surrounding cells, with camps alternating by index (even Hero, odd Dungeon). It then casts a
 * power-1 fireball from the hero hand on the centre. startTest ends after the group without
 * passing another state.
 */
using System.Collections;
using UnityEngine;

public class TestBloodExplosion : GamePlayTestScript {
	
	public TestBloodExplosion() : base () 
	{
	}
	
	public override IEnumerator startTest()
	{
		yield return this.waitForState("heroIdle");
		
		this.startTestCaseGroup("base test");
		yield return this.StartCoroutine(this.testZeroHp());
		yield return this.StartCoroutine(this.testTargets());
		yield return this.StartCoroutine(this.testTargets2());
		this.endTestCaseGroup();
	}

	/// <summary>
	/// The centre unit has hp 1 and BloodExplosion power 1, so the power-1 fireball takes it to 0.
	/// Every one of the eight neighbours, Hero allies included, must then lose exactly 1 of its 99
	/// hp, so the explosion is expected to hit both camps.
	/// </summary>
	IEnumerator testZeroHp() 
	{
		var points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(1, 1),
			new Vector3(2, 1),
			new Vector3(3, 1),
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(1, 3),
			new Vector3(2, 3),
			new Vector3(3, 3)
		};
		
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.testData(1, 1).toJson();
		for(var i=1; i<points.Length; i++)
		{
			var camp = (i % 2 == 0 ? DCPlayer.Camp.Hero : DCPlayer.Camp.Dungeon);
			startData[i] = new DungeonChessmanStartData("0", points[i], camp);
			startData[i].customize = this.defaultChessmanData(99).toJson();
		}
		
		this.resetBattlefield(startData);
		
		var list = new System.Collections.Generic.List<ChessmanData> ();
		list.Add(this.fireballLeader(1));
		this.resetHeroHand(null, list);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		
		yield return this.useLeaderSkillOn(0, points[0], 0);
		
		this.test(c0.hp, 0f, "should be killed");

		for(var i=1; i<points.Length; i++)
		{
			var c = gm.bf.unitController.getChessman(points[i]);
			this.test(c.hp, c.maxHp-1, "should take damage");
		}
	}

	/// <summary>
	/// Same ring, but the centre has hp 99, so the fireball leaves it alive at 98. Every neighbour
	/// must still lose 1, so the explosion is expected on any damage, not only a lethal hit.
	/// </summary>
	IEnumerator testTargets() 
	{
		var points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(1, 1),
			new Vector3(2, 1),
			new Vector3(3, 1),
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(1, 3),
			new Vector3(2, 3),
			new Vector3(3, 3)
		};
		
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.testData(99, 1).toJson();
		for(var i=1; i<points.Length; i++)
		{
			var camp = (i % 2 == 0 ? DCPlayer.Camp.Hero : DCPlayer.Camp.Dungeon);
			startData[i] = new DungeonChessmanStartData("0", points[i], camp);
			startData[i].customize = this.defaultChessmanData(99).toJson();
		}
		
		this.resetBattlefield(startData);
		
		var list = new System.Collections.Generic.List<ChessmanData> ();
		list.Add(this.fireballLeader(1));
		this.resetHeroHand(null, list);

		yield return this.useLeaderSkillOn(0, points[0], 0);
		
		for(var i=1; i<points.Length; i++)
		{
			var c = gm.bf.unitController.getChessman(points[i]);
			this.test(c.hp, c.maxHp-1, "should take damage");
		}
	}

	/// <summary>
	/// All nine units carry BloodExplosion with hp 4 and power 1, so one explosion can damage other
	/// exploding units in turn. The case only casts the fireball and records no hp checks.
	/// </summary>
	IEnumerator testTargets2() 
	{
		var points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(1, 1),
			new Vector3(2, 1),
			new Vector3(3, 1),
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(1, 3),
			new Vector3(2, 3),
			new Vector3(3, 3)
		};
		
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.testData(4, 1).toJson();
		for(var i=1; i<points.Length; i++)
		{
			var camp = (i % 2 == 0 ? DCPlayer.Camp.Hero : DCPlayer.Camp.Dungeon);
			startData[i] = new DungeonChessmanStartData("0", points[i], camp);
			startData[i].customize = this.testData(4, 1).toJson();
		}
		
		this.resetBattlefield(startData);
		
		var list = new System.Collections.Generic.List<ChessmanData> ();
		list.Add(this.fireballLeader(1));
		this.resetHeroHand(null, list);
		
		yield return this.useLeaderSkillOn(0, points[0], 0);

	}

	/// <summary>
	/// Keeps the base defaults and sets only hp and maxHp, to the same value.
	/// </summary>
	ChessmanData defaultChessmanData(float hp) {
		var data = this.defaultChessmanData();
		data.hp = data.maxHp = hp;
		return data;
	}

	
	/// <summary>
	/// Builds a unit with MoveToBattlefield and a DidTakeDamage BloodExplosion component. It has no
	/// attack component and keeps the default power. testData(4, 1) gives hp 4 and explosion power
	/// "1".
	/// </summary>
	ChessmanData testData(float hp, float damage) {
		var data = this.defaultChessmanData();
		data.hp = data.maxHp = hp;
		data.components = new ChessmanComponentData[2];
		
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidTakeDamage;
		data.components[1].name = "BloodExplosion";
		data.components[1].param = new System.Collections.Generic.Dictionary<string, string> ();
		data.components[1].param["power"] = damage.ToString();
		
		return data;
	}

	/// <summary>
	/// Builds a leader card with one ActionOnPoint running ImpFireball; its param is concatenated
	/// JSON, such as {"power":"1"} for power 1.
	/// </summary>
	ChessmanData fireballLeader(float power) {
		var data = this.defaultLeaderData ();
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData ();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
		data.components[0].param ["name"] = "ImpFireball";
		data.components[0].param ["param"] = "{\"power\":\"" + power.ToString () + "\"}";
		return data;
	}
	
}
