/*
 * Gameplay tests for a DidTakeDamage component named BloodCross. Each case rebuilds the
 * battlefield from DungeonChessmanStartData, whose customize field holds serialized ChessmanData,
 * and may load a hand with a leader skill. It then drives the game by casting that skill or
 * passing to heroIdle, and compares hp against maxHp. startTest runs the cases one after another
 * in two named groups, and each case calls resetBattlefield first, so no case reads a chessman
 * left by an earlier one. The private builders produce the unit under test, plain targets, a
 * Resonance unit and the fireball and chain-lightning leaders.
 */
using System.Collections;
using UnityEngine;

public class TestBloodCross : GamePlayTestScript {

	public TestBloodCross() : base () 
	{
	}

	public override IEnumerator startTest()
	{
		// Every case below expects to start from heroIdle, so setup waits for that state before
		// the first resetBattlefield.
		yield return this.waitForState("heroIdle");

		this.startTestCaseGroup("base test");
		yield return this.StartCoroutine(this.testCamp());
		yield return this.StartCoroutine(this.testNoDamage());
		yield return this.StartCoroutine(this.testMiss());
		this.endTestCaseGroup();

		this.startTestCaseGroup("zero hp");
		yield return this.StartCoroutine(this.testZeroHp());
		yield return this.StartCoroutine(this.testResonanceAndFireball());
		yield return this.StartCoroutine(this.testLightning());
		this.endTestCaseGroup();

		yield return this.pass ("heroIdle");
	}

	/// <summary>
	/// Places the BloodCross unit (power 0, hp 10, BloodCross power 1) at the centre (2,2), with
	/// eight units on the same row and column whose camps alternate by index. A power-1 fireball on
	/// the centre should make BloodCross hit only the Dungeon units, for 1 each, and leave the Hero
	/// allies at full hp.
	/// </summary>
	IEnumerator testCamp() 
	{
		var points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(2, 0),
			new Vector3(2, 1),
			new Vector3(2, 3),
			new Vector3(2, 4),
			new Vector3(0, 2),
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(4, 2)
		};

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.testData(0, 10, 1).toJson();
		for(var i=1; i<points.Length; i++)
		{
			// Odd indices are Dungeon and even indices are Hero. The enemies are therefore at
			// (2,0), (2,3), (0,2) and (3,2), and the allies at (2,1), (2,4), (1,2) and (4,2),
			// mixing distances one and two from the centre.
			var camp = (i % 2 == 0 ? DCPlayer.Camp.Hero : DCPlayer.Camp.Dungeon);
			startData[i] = new DungeonChessmanStartData("0", points[i], camp);
			startData[i].customize = this.defaultChessmanData(10).toJson();
		}

		this.resetBattlefield(startData);

		var list = new System.Collections.Generic.List<ChessmanData> ();
		list.Add(this.fireballLeader(1));
		this.resetHeroHand(null, list);

		// The fireball damages the centre unit, which is what sets off BloodCross; the hp checks
		// run only after this coroutine returns.
		yield return this.useLeaderSkillOn(0, points[0], 0);

		for(var i=1; i<points.Length; i++)
		{
			var c = gm.bf.unitController.getChessman(points[i]);
			// Even indices share the centre unit's Hero camp and must stay at maxHp. Odd indices
			// must be down exactly 1, the BloodCross power.
			if (i % 2 == 0) {
				this.test(c.hp, c.maxHp, "should not attack allies");
			} else {
				this.test(c.hp, c.maxHp-1, "should attack enemies");
			}
		}
	}

	/// <summary>
	/// An enemy with power 1 and AttackNearOne stands next to the BloodCross unit, which is given a
	/// Defense condition with reduceAmount 10. The attack is expected to deal nothing, so the
	/// BloodCross unit keeps its maxHp of 2 and the attacker keeps its 10: a zero-damage hit must
	/// not trigger BloodCross.
	/// </summary>
	IEnumerator testNoDamage() 
	{
		var points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};
		
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.testData(0, 2, 1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = this.defaultChessmanData(1, 10).toJson();
		
		this.resetBattlefield(startData);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		
		var defense = new ConditionData();
		defense.name = "Defense";
		defense.param = new System.Collections.Generic.Dictionary<string, string>();
		defense.param["reduceAmount"] = "10";
		// The condition goes on the live chessman, so it can only be added after resetBattlefield
		// has created it.
		c0.cm.addCondition(defense);

		yield return this.pass ("heroIdle");
		this.test(c0.hp, c0.maxHp, "c0 should not take damage since Defense works");
		this.test(c1.hp, c1.maxHp, "zero damage should not trigger blood cross");
	}

	/// <summary>
	/// Same layout as testNoDamage, but with a Dodging condition at percent 100, so the attack is
	/// expected to miss. Neither unit may lose hp, showing that a miss does not trigger BloodCross.
	/// </summary>
	IEnumerator testMiss() 
	{
		var points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};
		
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.testData(0, 2, 1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = this.defaultChessmanData(1, 10).toJson();
		
		this.resetBattlefield(startData);
		
		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		
		var dodging = new ConditionData();
		dodging.name = "Dodging";
		dodging.param = new System.Collections.Generic.Dictionary<string, string>();
		dodging.param["percent"] = "100";
		c0.cm.addCondition(dodging);

		yield return this.pass ("heroIdle");
		this.test(c0.hp, c0.maxHp, "c0 should not take damage since Dodging works");
		this.test(c1.hp, c1.maxHp, "miss attack should not trigger blood cross");
	}

	/// <summary>
	/// The BloodCross unit (hp 2) sits in the corner (0,0) and the enemy sits at (4,0), four cells
	/// along the same row. A power-99 fireball takes the unit far past zero, yet the enemy must
	/// still lose exactly 1. BloodCross is therefore expected to fire on a lethal hit and to reach
	/// four cells away.
	/// </summary>
	IEnumerator testZeroHp() 
	{
		var points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(4, 0)
		};
		
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.testData(0, 2, 1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = this.defaultChessmanData(10).toJson();
		
		this.resetBattlefield(startData);

		var list = new System.Collections.Generic.List<ChessmanData> ();
		list.Add(this.fireballLeader(99));
		this.resetHeroHand(null, list);
		
		var c1 = gm.bf.unitController.getChessman(points[1]);
		
		yield return this.useLeaderSkillOn(0, points[0], 0);
		
		this.test(c1.hp, c1.maxHp-1, "should fire event if it's hp is zero");
	}

	/// <summary>
	/// A Dungeon unit at (1,1) carries a Resonance component of type OnLeaderSkill with power 2
	/// while the power-99 fireball hits the BloodCross unit. The enemy at (3,2) must still lose
	/// exactly 1, so BloodCross is expected to fire only once for the skill.
	/// </summary>
	IEnumerator testResonanceAndFireball() 
	{
		var points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2),
			new Vector3(1, 1)
		};

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.testData(0, 2, 1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = this.defaultChessmanData(10).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = this.resonanceData(2).toJson();
		
		this.resetBattlefield(startData);
		
		var list = new System.Collections.Generic.List<ChessmanData> ();
		list.Add(this.fireballLeader(99));
		this.resetHeroHand(null, list);
		
		var c1 = gm.bf.unitController.getChessman(points[1]);
		
		yield return this.useLeaderSkillOn(0, points[0], 0);
		
		this.test(c1.hp, c1.maxHp-1, "should only trigger once");
	}

	/// <summary>
	/// Here the dungeon side casts. A chain lightning with power 1 and bounce 4 hits the BloodCross
	/// unit at (2,2), with a Hero ally at (3,3) and a Dungeon enemy at (4,2). The BloodCross unit
	/// must lose 2, one per strike, and the enemy must lose 1+1, one per BloodCross trigger.
	/// </summary>
	IEnumerator testLightning() 
	{
		var points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 3),
			new Vector3(4, 2)
		};
		
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.testData(0, 2, 1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = this.defaultChessmanData(10).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = this.defaultChessmanData(10).toJson();
		
		this.resetBattlefield(startData);

		var list = new System.Collections.Generic.List<ChessmanData> ();
		list.Add(this.lightningLeader(4));
		// The card goes into the dungeon hand, because useDungeonSkillOn below casts from that
		// side.
		this.resetDungeonHand(null, list);
		
		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c2 = gm.bf.unitController.getChessman(points[2]);
		
		yield return this.useDungeonSkillOn(0, points[0], 0);
		
		this.test(c0.hp, c0.maxHp-2, "should take damage twice");
		this.test(c2.hp, c2.maxHp-1-1, "blood cross should trigger twice");

	}

	
	/// <summary>
	/// Keeps the base defaults and sets only hp and maxHp, to the same value, so the target starts
	/// at full health.
	/// </summary>
	ChessmanData defaultChessmanData(float hp) {
		var data = this.defaultChessmanData();
		data.hp = data.maxHp = hp;
		return data;
	}

	/// <summary>
	/// Builds a target that also attacks. power is set together with originalPower, and a single
	/// AttackNearOne UnitCombat component replaces whatever components the defaults carried.
	/// </summary>
	ChessmanData defaultChessmanData(float power, float hp) {
		var data = this.defaultChessmanData();
		data.power = data.originalPower = power;
		data.hp = data.maxHp = hp;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		data.components[0].name = "AttackNearOne";
		return data;
	}
	
	/// <summary>
	/// Builds a unit with power 0 whose OnLeaderSkill Resonance component takes the given power as
	/// a string. It also has AttackNearOne, but at power 0, and its hp comes from the defaults.
	/// </summary>
	ChessmanData resonanceData(float power) {
		var data = this.defaultChessmanData();
		data.power = data.originalPower = 0;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
		data.components[0].name = "Resonance";
		data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
		data.components[0].param["power"] = power.ToString();
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.UnitCombat;
		data.components[1].name = "AttackNearOne";
		return data;
	}

	/// <summary>
	/// Builds the unit under test with MoveToBattlefield, AttackNearOne and a DidTakeDamage
	/// BloodCross component whose power param is damage as a string. For example, testData(0, 10,
	/// 1) gives power 0, hp 10 and BloodCross power "1". The array holds exactly three entries, so
	/// adding a component means enlarging it.
	/// </summary>
	ChessmanData testData(float power, float hp, float damage) {
		var data = this.defaultChessmanData();
		data.power = data.originalPower = power;
		data.hp = data.maxHp = hp;
		data.components = new ChessmanComponentData[3];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.UnitCombat;
		data.components[1].name = "AttackNearOne";

		data.components[2] = new ChessmanComponentData();
		data.components[2].type = ChessmanComponent.Type.DidTakeDamage;
		data.components[2].name = "BloodCross";
		data.components[2].param = new System.Collections.Generic.Dictionary<string, string> ();
		data.components[2].param["power"] = damage.ToString();

		return data;
	}

	/// <summary>
	/// testData with a StrikeBack condition that has no params; the conditions array is replaced by
	/// this single entry.
	/// </summary>
	ChessmanData testDataWithStrikeBack(float power, float hp, float damage) {
		var data = this.testData (power, hp, damage);
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData ();
		data.conditions[0].name = "StrikeBack";
		return data;
	}


	/// <summary>
	/// Builds a leader card whose only component is an ActionOnPoint running ImpFireball. Its param
	/// is JSON built by concatenation, so power 1 yields {"power":"1"}, with the number quoted as
	/// text.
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

	/// <summary>
	/// Same shape as fireballLeader, but running ImpChainLightning. bounce comes from the argument
	/// and power is fixed at 1, so lightningLeader(4) yields {"bounce":"4", "power":"1"}.
	/// </summary>
	ChessmanData lightningLeader(int bounce) {
		var data = this.defaultLeaderData ();
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData ();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
		data.components[0].param ["name"] = "ImpChainLightning";
		data.components[0].param ["param"] = "{\"bounce\":\"" + bounce.ToString () + "\", \"power\":\"1\"}";
		return data;
	}
}
