/*
 * Gameplay tests for a BattleStart component named BloodToSoul on a lone Dungeon unit at (2,2).
 * Each case builds the unit with bloodToSoulData and may block neighbouring cells with Obstruction
 * enchantments. It then passes to endOfBattleStart and checks how many units stand next to (2,2)
 * and how much hp the unit lost. Each case ends by waiting for heroIdle, so the next case's
 * resetBattlefield starts from that state.
 */
using System.Collections;
using UnityEngine;

public class TestBloodToSoul : GamePlayTestScript {
	public TestBloodToSoul() : base () 
	{
	}
	
	public override IEnumerator startTest()
	{
		yield return this.waitForState("heroIdle");

		this.startTestCaseGroup("Base test");
		yield return this.StartCoroutine(this.testDamage());
		yield return this.StartCoroutine(this.testDamageAndDie());
		yield return this.StartCoroutine(this.testNoSummon());
		yield return this.StartCoroutine(this.testNoSummon2());
		this.endTestCaseGroup();
	}
	
	/// <summary>
	/// With all eight neighbours free, two units must appear next to (2,2) and the unit must lose 1
	/// of its 4 hp.
	/// </summary>
	IEnumerator testDamage() 
	{
		// A JSON array of two single-entry lists. Every case uses the same string, and the cases
		// expect two units from it when there is room.
		var summonData = "[[\"1\"], [\"1\"]]";
		var point = new Vector3(2, 2);
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Dungeon);
		startData[0].customize = this.bloodToSoulData("Near", summonData, 1).toJson();		
		this.resetBattlefield(startData);

		var c0 = gm.bf.unitController.getChessman(point);

		yield return this.pass("endOfBattleStart");
		this.test(c0.hp, c0.maxHp-1, "SHould take damage after summon units");
		this.test (gm.bf.unitController.getNearChessman (point, UnitController.CapabilityFilterLevel.All).Count, 2, "SHould summon two units");
		yield return this.waitForState("heroIdle");
	}

	/// <summary>
	/// The self damage of 4 equals the unit's hp of 4. After summoning two units, the unit should
	/// be gone from (2,2) by the next heroIdle, which the test reads as tryGetChessman returning
	/// false.
	/// </summary>
	IEnumerator testDamageAndDie() 
	{
		var summonData = "[[\"1\"], [\"1\"]]";
		var point = new Vector3(2, 2);
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Dungeon);
		startData[0].customize = this.bloodToSoulData("Near", summonData, 4).toJson();		
		this.resetBattlefield(startData);

		yield return this.pass("endOfBattleStart");
		this.test (gm.bf.unitController.getNearChessman (point, UnitController.CapabilityFilterLevel.All).Count, 2, "SHould summon two units");

		yield return this.waitForState("heroIdle");
		Chessman c = null;
		this.test(gm.bf.unitController.tryGetChessman(point, out c, UnitController.CapabilityFilterLevel.All), false, "Should leave battlefield");
	}

	/// <summary>
	/// Obstruction enchantments on all eight cells around (2,2) leave no room, so no unit may
	/// appear and the unit must keep full hp. The self damage is expected only when something is
	/// summoned.
	/// </summary>
	IEnumerator testNoSummon() 
	{
		var summonData = "[[\"1\"], [\"1\"]]";
		var point = new Vector3(2, 2);
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Dungeon);
		startData[0].customize = this.bloodToSoulData("Near", summonData, 1).toJson();		
		this.resetBattlefield(startData);
		var c0 = gm.bf.unitController.getChessman(point);

		// The enchantments are placed after resetBattlefield, covering every cell from (1,1) to
		// (3,3) except the centre.
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (1, 1), DCPlayer.Camp.Neutral);
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (2, 1), DCPlayer.Camp.Neutral);
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (3, 1), DCPlayer.Camp.Neutral);
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (1, 2), DCPlayer.Camp.Neutral);
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (3, 2), DCPlayer.Camp.Neutral);
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (1, 3), DCPlayer.Camp.Neutral);
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (2, 3), DCPlayer.Camp.Neutral);
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (3, 3), DCPlayer.Camp.Neutral);

		yield return this.pass("endOfBattleStart");
		this.test(c0.hp, c0.maxHp, "Don't take damage if no summon");
		this.test (gm.bf.unitController.getNearChessman (point, UnitController.CapabilityFilterLevel.All).Count, 0, "No summon");
		yield return this.waitForState("heroIdle");
	}

	/// <summary>
	/// Only (1,1) is left unblocked, so just one summon fits and the unit loses 1. A second
	/// endOfBattleStart pass must leave the count at 1 and hp at maxHp-1, so no further damage is
	/// expected without a new summon.
	/// </summary>
	IEnumerator testNoSummon2() 
	{
		var summonData = "[[\"1\"], [\"1\"]]";
		var point = new Vector3(2, 2);
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Dungeon);
		startData[0].customize = this.bloodToSoulData("Near", summonData, 1).toJson();		
		this.resetBattlefield(startData);
		var c0 = gm.bf.unitController.getChessman(point);
		
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (2, 1), DCPlayer.Camp.Neutral);
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (3, 1), DCPlayer.Camp.Neutral);
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (1, 2), DCPlayer.Camp.Neutral);
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (3, 2), DCPlayer.Camp.Neutral);
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (1, 3), DCPlayer.Camp.Neutral);
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (2, 3), DCPlayer.Camp.Neutral);
		this.createEnchantment (this.obstructionEnchantmentData (), new Vector3 (3, 3), DCPlayer.Camp.Neutral);
		
		yield return this.pass("endOfBattleStart");
		this.test(c0.hp, c0.maxHp-1, "take damage after summon one");
		this.test (gm.bf.unitController.getNearChessman (point, UnitController.CapabilityFilterLevel.All).Count, 1, "should summon one");
		
		yield return this.pass("endOfBattleStart");
		this.test(c0.hp, c0.maxHp-1, "Don't take damage if no summon");
		this.test (gm.bf.unitController.getNearChessman (point, UnitController.CapabilityFilterLevel.All).Count, 1, "No summon");
		yield return this.waitForState("heroIdle");
	}
	
	/// <summary>
	/// Builds the unit from a fresh ChessmanData rather than the defaults: id "0", power 0, hp and
	/// maxHp 4, MoveToBattlefield and a BattleStart BloodToSoul component. range and summonData
	/// pass through as strings, and damage becomes the "self" param. For example, a damage of 4
	/// gives self "4", equal to the unit's hp.
	/// </summary>
	ChessmanData bloodToSoulData(string range, string summonData, float damage) 
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 4;
		data.components = new ChessmanComponentData[2];		
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.BattleStart;
		data.components[1].name = "BloodToSoul";
		data.components[1].param = new System.Collections.Generic.Dictionary<string, string> ();
		data.components[1].param["range"] = range;
		data.components[1].param["summonData"] = summonData;
		data.components[1].param["self"] = damage.ToString();
		return data;
	}
	
	/// <summary>
	/// Enchantment built from the defaults with a single Obstruction condition and no params; the
	/// tests place it on cells to keep summons out of them.
	/// </summary>
	EnchantmentData obstructionEnchantmentData() 
	{
		var data = this.defaultEnchantmentData();
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Obstruction";
		return data;
	}
}
