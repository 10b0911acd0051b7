/*
 * Checks the Peaches component. A hero-side unit built by testData is played between a hero ally
 * and a dungeon enemy, and the test expects only the ally to gain hp, first after the play and
 * again after the leader skill hits the same point. startTest waits for heroIdle, runs testEvent,
 * and passes to heroIdle once more after the group closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestPeaches : GamePlayTestScript {

	override public IEnumerator startTest() {
		yield return waitForState("heroIdle");
		startTestCaseGroup("base test");
		yield return StartCoroutine(testEvent());
		endTestCaseGroup();
		yield return pass("heroIdle");
	}

	IEnumerator testEvent() {
		Vector3 targetPoint = new Vector3(2f, 2f);
		var points = new [] {
			new Vector3(2f, 0f),
			new Vector3(4f, 0f)
		};
		// Both pieces get 10 hp and maxHp through the float overload below. The ally is expected
		// to end at originalHp plus 3 after the play and plus 6 after the leader skill.
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData(
			"0",
			points[0],
			DCPlayer.Camp.Hero
		);
		startData[0].customize = defaultChessmanData(10f).toJson();
		startData[1] = new DungeonChessmanStartData(
			"0",
			points[1],
			DCPlayer.Camp.Dungeon
		);
		startData[1].customize = defaultChessmanData(10f).toJson();
		resetBattlefield(startData);
		var data = new List<ChessmanData>() {
			testData(3f)
		};
		resetHeroHand(data, new List<ChessmanData>() {
			leaderData()
		});
		yield return heroDrawFullHand();
		var hero = gm.bf.unitController.getChessman(points[0]);
		var victim = gm.bf.unitController.getChessman(points[1]);
		yield return playHandChessmanOn(0, targetPoint, 0);
		var peaches = gm.bf.unitController.getChessman(targetPoint);
		test(hero.hp, hero.originalHp + 3f, "should add hp to ally after enter battlefield");
		test(victim.hp, victim.originalHp, "should not apply to enemies");
		test(peaches.hp, peaches.originalHp, "should not apply to self");
		// The leader's ImpFireball targets the Peaches unit's own point. The asserts that follow
		// expect a second heal of 3 on the ally and still none on the enemy.
		yield return useLeaderSkillOn(0, targetPoint, 0);
		test(hero.hp, hero.originalHp + 3f + 3f, "should add hp to ally after enter battlefield");
		test(victim.hp, victim.originalHp, "should not apply to enemies");
	}

	ChessmanData defaultChessmanData(float hp) {
		var res = defaultChessmanData();
		res.hp = res.maxHp = hp;
		return res;
	}

	/// <summary>
	/// MoveToBattlefield makes the unit playable, and Peaches is registered on the DidDie trigger
	/// with its amount written as text through float.ToString, so 3f is stored as "3".
	/// </summary>
	ChessmanData testData(float amount) {
		var res = defaultChessmanData();
		res.components = new ChessmanComponentData[2];
		res.components[0] = new ChessmanComponentData();
		res.components[0].type = ChessmanComponent.Type.ChessmanAction;
		res.components[0].name = "MoveToBattlefield";
		res.components[1] = new ChessmanComponentData();
		res.components[1].type = ChessmanComponent.Type.DidDie;
		res.components[1].name = "Peaches";
		res.components[1].param = new Dictionary<string, string>();
		res.components[1].param["amount"] = amount.ToString();
		return res;
	}

	/// <summary>
	/// Replaces the default leader's components with one ActionOnPoint that runs ImpFireball, with
	/// power 99 given in the JSON param string.
	/// </summary>
	ChessmanData leaderData() {
		var res = defaultLeaderData();
		res.components = new ChessmanComponentData[1];
		res.components[0] = new ChessmanComponentData();
		res.components[0].type = ChessmanComponent.Type.ChessmanAction;
		res.components[0].name = "ActionOnPoint";
		res.components[0].param = new Dictionary<string, string>();
		res.components[0].param["name"] = "ImpFireball";
		res.components[0].param["param"] = @"{""power"":""99""}";
		return res;
	}
}
