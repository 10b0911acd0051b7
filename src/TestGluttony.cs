/*
 * Checks that a unit with the Gluttony component gains stats and deals damage when food-tagged
 * units enter the board from either side. A single hero Gluttony unit is placed at (2,2). The hero
 * then plays one food card at (0,0) and, after passing, the dungeon plays another at (4,4). The
 * test snapshots the Gluttony unit's stats before any play and expects one gain of power and max
 * hp per food, plus one point of damage on each food unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Test script.
/// </summary>
public class TestGluttony : GamePlayTestScript {

	public TestGluttony() {
	}

	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test camp");
		yield return this.StartCoroutine( testCamp() );
		endTestCaseGroup();
	}

	IEnumerator testCamp() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2)
		};
		Vector3[] foodPoints = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// gluttonyData(1, 4, 1) asks for +1 power, +4 max hp and 1 damage per food, matched on the
		// "tag_food" tag that foodData sets.
		startData[0].customize = gluttonyData(1, 4, 1).toJson();
		resetBattlefield(startData);

		List<ChessmanData> heroData = new List<ChessmanData>();
		heroData.Add( foodData() );
		resetHeroHand(heroData);

		List<ChessmanData> dungeonData = new List<ChessmanData>();
		dungeonData.Add( foodData() );
		resetDungeonHand(dungeonData, null);

		Chessman gluttony = gm.bf.unitController.getChessman(points[0]);
		// The baseline is read before any card is played, so each expected value below is this
		// snapshot plus one gain per food; from the data's 2 power and 4 hp, the expected result
		// is 4 power and 12 hp.
		float oldPower = gluttony.power;
		float oldHp = gluttony.hp;
		float oldMaxHp = gluttony.maxHp;

		yield return this.heroDrawFullHand();
		yield return this.playHandChessmanOn(0, foodPoints[0]);
		Chessman food1 = gm.bf.unitController.getChessman(foodPoints[0]);
		yield return this.pass("heroIdle");

		// The second food comes from the dungeon side, yet the test still expects a second gain,
		// so the match must not depend on the food's camp.
		yield return this.playDungeonHandOn(0, foodPoints[1]);
		Chessman food2 = gm.bf.unitController.getChessman(foodPoints[1]);

		test( gluttony.power, oldPower + 1 + 1, "c0 should add power twice" );
		test( gluttony.hp, oldHp + 4 + 4, "c0 should add hp twice" );
		test( gluttony.maxHp, oldMaxHp + 4 + 4, "c0 should increase max hp" );
		// Damage is checked against each food's own maxHp, so a food with 4 max hp should be left
		// at 3.
		test( food1.hp, food1.maxHp - 1, "c1 should take damage" );
		test( food2.hp, food2.maxHp - 1, "c2 should take damage" );
	}

	ChessmanData gluttonyData(float power, float maxHp, float damage) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		// Base stats are fixed at 2 power and 4 hp here; the method's parameters only feed the
		// Gluttony component.
		data.power = data.originalPower = 2;
		data.hp = data.maxHp = 4;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "Gluttony";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["tag"] = "tag_food";
		data.components[1].param["power"] = power.ToString();
		data.components[1].param["maxHp"] = maxHp.ToString();
		data.components[1].param["damage"] = damage.ToString();

		return data;
	}

	ChessmanData foodData() {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 2;
		data.hp = data.maxHp = 4;
		data.tag = new string[] { "tag_food" };
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";

		return data;
	}
}
