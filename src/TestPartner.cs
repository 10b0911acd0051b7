/*
 * Exercises the Partner condition, which raises a chessman's power while another chessman carrying
 * a matching tag is present. startTest waits for heroIdle, then runs the base cases and then the
 * camp case as coroutines in order. Each case rebuilds the battlefield with resetBattlefield and
 * resets the hands before acting, so it does not depend on the board left by the case before it.
 * The builders at the bottom produce ChessmanData: defaultData gives a plain unit with an optional
 * tag, partnerData adds the Partner condition keyed to a tag, transformData adds a battle-end
 * transform, and leaderData supplies the leader skill used to remove a piece.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestPartner : GamePlayTestScript {

	/// <summary>
	/// Each case is awaited through StartCoroutine, so its asserts finish before the next case
	/// resets the board.
	/// </summary>
	override public IEnumerator startTest() {
		yield return waitForState("heroIdle");
		startTestCaseGroup("Base test");
		yield return StartCoroutine(testNoTag());
		yield return StartCoroutine(testAlly());
		yield return StartCoroutine(testEnemy());
		yield return StartCoroutine(testLeave());
		yield return StartCoroutine(testTagAltered());
		endTestCaseGroup();
		startTestCaseGroup("test camp");
		yield return StartCoroutine(testCamp());
		endTestCaseGroup();
	}

	/// <summary>
	/// The board piece at (2,2) is built with a null tag, so defaultData leaves its tag unset. The
	/// partner played from hand at (3,2) has no matching tag to find, and its power must stay at
	/// originalPower.
	/// </summary>
	IEnumerator testNoTag() {
		var points = new [] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f)
		};
		var startData = new [] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero)
		};
		startData[0].customize = defaultData(null).toJson();
		resetBattlefield(startData);
		var hand = new List<ChessmanData>();
		hand.Add(partnerData(1f, "tag_test"));
		resetHeroHand(hand);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1], 0);
		var victim = gm.bf.unitController.getChessman(points[1]);
		test(victim.power, victim.originalPower, "Should not increase power without correct tag");
	}

	/// <summary>
	/// Uses the same layout as testNoTag, but the board piece carries tag_test, so the partner
	/// played at (3,2) is expected to end above its originalPower.
	/// </summary>
	IEnumerator testAlly() {
		var points = new [] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f)
		};
		var startData = new [] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero)
		};
		startData[0].customize = defaultData("tag_test").toJson();
		resetBattlefield(startData);
		var hand = new List<ChessmanData>();
		hand.Add(partnerData(1f, "tag_test"));
		resetHeroHand(hand);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1], 0);
		var victim = gm.bf.unitController.getChessman(points[1]);
		test(victim.power > victim.originalPower, true, "Should increase power with correct tag");
	}

	/// <summary>
	/// Here the tagged board piece is itself a Partner in the Dungeon camp. With limitCamp left
	/// false, both it and the hero's partner at (3,2) are expected to gain power from each other's
	/// tag.
	/// </summary>
	IEnumerator testEnemy() {
		var points = new [] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f)
		};
		var startData = new [] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon)
		};
		startData[0].customize = partnerData(1f, "tag_test").toJson();
		resetBattlefield(startData);
		var hand = new List<ChessmanData>();
		hand.Add(partnerData(1f, "tag_test"));
		resetHeroHand(hand);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1], 0);
		var partner = gm.bf.unitController.getChessman(points[0]);
		var victim = gm.bf.unitController.getChessman(points[1]);
		test(partner.power > partner.originalPower, true, "Should increase power with correct tag");
		test(victim.power > victim.originalPower, true, "Should increase power with correct tag");
	}

	/// <summary>
	/// Both pieces start on the board, a tagged plain unit at (2,2) and a partner at (3,2), so the
	/// boost is checked before anything is played. The leader skill aimed at (2,2) is then expected
	/// to remove the tagged unit and drop the partner back to originalPower.
	/// </summary>
	IEnumerator testLeave() {
		var points = new [] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData("tag_test").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = partnerData(1f, "tag_test").toJson();
		resetBattlefield(startData);
		var hand = new List<ChessmanData>();
		hand.Add(leaderData());
		// The hero hand list is null, and leaderData is passed as the second list, giving
		// useLeaderSkillOn a leader at index 0.
		resetHeroHand(null, hand);
		var victim = gm.bf.unitController.getChessman(points[1]);
		test(victim.power > victim.originalPower, true, "Power should be larger than original since there's a chessman with tag");
		yield return useLeaderSkillOn(0, points[0], 0);
		test(victim.power, victim.originalPower, "Power should return to original value after the tag chessman leave");
	}

	/// <summary>
	/// The tagged unit comes from transformData, whose BattleEnd UnitTransform component is
	/// expected to alter it once play passes heroIdle, so the partner's boost must disappear.
	/// </summary>
	IEnumerator testTagAltered() {
		var points = new [] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = transformData("tag_test").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = partnerData(1f, "tag_test").toJson();
		resetBattlefield(startData);
		var victim = gm.bf.unitController.getChessman(points[1]);
		test(victim.power > victim.originalPower, true, "Power should be larger than original since there's a chessman with tag");
		yield return pass("heroIdle");
		test(victim.power, victim.originalPower, "Power should return to original value after the tag chessman was altered");
	}

	/// <summary>
	/// Places a partner built with limitCamp true at (2,2) and gives each side a tag_test unit in
	/// hand. The dungeon unit played at (1,1) must leave the partner's power unchanged. The hero
	/// unit played at (3,3) must raise it by exactly 1: defaultData sets originalPower to 0, so the
	/// expected power is 1.
	/// </summary>
	IEnumerator testCamp() {
		var points = new [] {
			new Vector3(2f, 2f)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = partnerData(1f, "tag_test", true).toJson();
		resetBattlefield(startData);
		var victim = gm.bf.unitController.getChessman(points[0]);
		var hand = new List<ChessmanData>();
		hand.Add(defaultData("tag_test"));
		resetDungeonHand(hand, null);
		hand = new List<ChessmanData>();
		hand.Add(defaultData("tag_test"));
		resetHeroHand(hand);
		yield return pass("heroIdle");
		yield return playDungeonHandOn(0, new Vector3(1f, 1f), 0);
		test(victim.power, victim.originalPower, "cannot add power with different camp");
		yield return playHandChessmanOn(0, new Vector3(3f, 3f), 0);
		test(victim.power, victim.originalPower + 1f, "should add power with allies");
	}

	/// <summary>
	/// Builds a unit with 0 power and 1 hp whose only component is the MoveToBattlefield action, so
	/// it can be played from hand. A null or empty tagName leaves tag unassigned rather than
	/// holding an empty entry.
	/// </summary>
	ChessmanData defaultData(string tagName) {
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0f;
		data.hp = data.maxHp = 1f;
		if (!string.IsNullOrEmpty(tagName)) {
			data.tag = new string[] { tagName };
		}
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// Adds a single Partner condition to a defaultData unit. The condition's tag parameter is the
	/// same tagName the unit itself carries, and limitCamp is stored as the bool.ToString text,
	/// True or False.
	/// </summary>
	ChessmanData partnerData(float power, string tagName, bool limitCamp = false) {
		var data = defaultData(tagName);
		data.conditions = new ConditionData[] { new ConditionData() };
		data.conditions[0].name = "Partner";
		data.conditions[0].param = new Dictionary<string, string>();
		data.conditions[0].param["tag"] = tagName;
		data.conditions[0].param["limitCamp"] = limitCamp.ToString();
		return data;
	}

	/// <summary>
	/// Has the same stats as defaultData but is always tagged. A second component runs
	/// UnitTransform at BattleEnd with a fixed transformId.
	/// </summary>
	ChessmanData transformData(string tagName) {
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0f;
		data.hp = data.maxHp = 1f;
		data.tag = new string[] { tagName };
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.BattleEnd;
		data.components[1].name = "UnitTransform";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["transformId"] = "148";
		return data;
	}

	/// <summary>
	/// Builds a Leader with 99 sp and 99 max sp whose ChessmanAction component runs ImpFireball on
	/// the battlefield. The nested param string is JSON that gives the action an actionSP of 1 and
	/// a power of 99.
	/// </summary>
	ChessmanData leaderData() {
		var data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = 99f;
		data.maxSp = 99f;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnBattlefield";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpFireball";
		data.components[0].param["param"] = @"{""actionSP"": ""1"", ""power"":""99""}";
		return data;
	}

}
