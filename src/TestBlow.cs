/*
 * Gameplay test for a Blow condition. A Hero attacker at (2,2) with power 1, hp 99 and a Blow
 * condition at percent 100 faces a Dungeon target with hp 99 at (3,2). The test passes to heroIdle
 * twice and reads the target's hp after each pass.
 */
using System.Collections;
using UnityEngine;

public class TestBlow : GamePlayTestScript {

	public TestBlow () : base ()
	{
	}

	public override IEnumerator startTest()
	{
		yield return this.waitForState("heroIdle");

		this.startTestCaseGroup("Test target");
		yield return this.StartCoroutine(this.testTargetHp());
		this.endTestCaseGroup();
	}

	/// <summary>
	/// After the first pass the target was at full hp, so only the plain hit is expected: 99 to 98.
	/// After the second pass the expected total is maxHp-1-2, that is 98 to 95.
	/// </summary>
	IEnumerator testTargetHp() 
	{
		var points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};
		
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.testData(1, 1, "AttackNearOne").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = this.defaultChessman(99).toJson();

		this.resetBattlefield(startData);
		var c1 = gm.bf.unitController.getChessman(points[1]);

		yield return this.pass("heroIdle");

		this.test(c1.hp, c1.maxHp-1, "no blow attck when hp is full");

		yield return this.pass("heroIdle");

		this.test(c1.hp, c1.maxHp-1-2, "blow when hp is not full");
	}

	/// <summary>
	/// Target with the default components and hp equal to maxHp.
	/// </summary>
	ChessmanData defaultChessman(float hp) {
		var data = this.defaultChessmanData();
		data.hp = data.maxHp = hp;
		return data;
	}

	/// <summary>
	/// Builds the attacker: hp 99, power set together with originalPower, and one UnitCombat
	/// component named by combatName with range "4". It also gets a Blow condition whose power is
	/// criticalPower as a string and whose percent is "100".
	/// </summary>
	ChessmanData testData(float power, float criticalPower, string combatName) {
		var data = this.defaultChessmanData();
		data.hp = data.maxHp = 99;
		data.power = data.originalPower = power;
		
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		data.components[0].name = combatName;
		data.components[0].param = new System.Collections.Generic.Dictionary<string, string> ();
		data.components[0].param.Add("range", "4");

		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Blow";
		data.conditions[0].param = new System.Collections.Generic.Dictionary<string, string> ();
		data.conditions[0].param["power"] = criticalPower.ToString();
		data.conditions[0].param["percent"] = "100";
		
		return data;
	}
}
