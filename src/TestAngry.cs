/*
 * Gameplay tests for a unit whose BattleStart component is named Angry, built by testData with a
 * power parameter. startTest waits for heroIdle, then runs the animation group and the events
 * group in order, yielding on each subtest so that only one runs at a time. Each subtest rebuilds
 * the board with resetBattlefield and, where needed, the hands, advances turns with pass, and
 * checks hit points with test. The events tests expect the hero's leader skill to stop the Angry
 * damage on the next pass, while the dungeon's skill does not.
 */
using System;
public class TestAngry : GamePlayTestScript
{
	public override System.Collections.IEnumerator startTest()
	{
		// The first subtest's board reset runs only after the heroIdle state is reached.
		yield return waitForState("heroIdle");
		startTestCaseGroup("animations");
		yield return StartCoroutine(testAnimation1());
		endTestCaseGroup();
		startTestCaseGroup("events");
		yield return StartCoroutine(testSkills1());
		yield return StartCoroutine(testSkills2());
		endTestCaseGroup();
	}

	private System.Collections.IEnumerator testAnimation1()
	{
		// Index 0 is the Angry unit at the centre (2,2). Indices 1 to 16 walk the 16 border cells
		// of the 5x5 grid. None of them is adjacent to the centre, so the test also covers distant
		// units.
		UnityEngine.Vector3[] points = new UnityEngine.Vector3[]
		{
			new UnityEngine.Vector3(2f, 2f),
			new UnityEngine.Vector3(0f, 0f),
			new UnityEngine.Vector3(1f, 0f),
			new UnityEngine.Vector3(2f, 0f),
			new UnityEngine.Vector3(3f, 0f),
			new UnityEngine.Vector3(4f, 0f),
			new UnityEngine.Vector3(4f, 1f),
			new UnityEngine.Vector3(4f, 2f),
			new UnityEngine.Vector3(4f, 3f),
			new UnityEngine.Vector3(4f, 4f),
			new UnityEngine.Vector3(3f, 4f),
			new UnityEngine.Vector3(2f, 4f),
			new UnityEngine.Vector3(1f, 4f),
			new UnityEngine.Vector3(0f, 4f),
			new UnityEngine.Vector3(0f, 3f),
			new UnityEngine.Vector3(0f, 2f),
			new UnityEngine.Vector3(0f, 1f)
		};
		// Every unit has id "0"; only the customize JSON differs, so each unit's behaviour comes
		// from the ChessmanData builders below.
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(1f).toJson();
		for (var i = 1; i < points.Length; i++)
		{
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultChessmanData(99f).toJson();
		}
		resetBattlefield(startData);
		// hp is the health each unit should have before the next pass. Each pass should remove
		// exactly 1 point, the Angry power, so the checks expect 98, then 97, then 96.
		float hp = 99f;
		yield return pass("heroIdle");
		for (var i2 = 1; i2 < points.Length; i2++)
		{
			var chessman = gm.bf.unitController.getChessman(points[i2]);
			test(chessman.hp, hp - 1f, "check damage");
		}
		hp = 98f;
		yield return pass("heroIdle");
		for (var i2 = 1; i2 < points.Length; i2++)
		{
			var chessman = gm.bf.unitController.getChessman(points[i2]);
			test(chessman.hp, hp - 1f, "check damage");
		}
		hp = 97f;
		yield return pass("heroIdle");
		for (var i2 = 1; i2 < points.Length; i2++)
		{
			var chessman = gm.bf.unitController.getChessman(points[i2]);
			test(chessman.hp, hp - 1f, "check damage");
		}
		// After three passes the Angry unit itself must still be at maxHp, so its damage must
		// leave its own source untouched.
		var self = gm.bf.unitController.getChessman(points[0]);
		test(self.hp, self.maxHp, "cannot hurt itself");
	}

	private System.Collections.IEnumerator testSkills1()
	{
		// The Angry unit (power 2) is at the origin. c1 is a Hero-camp ally and c2 a Dungeon-camp
		// enemy, so the last checks show whether the damage reaches both camps.
		UnityEngine.Vector3[] points = new UnityEngine.Vector3[]
		{
			UnityEngine.Vector3.zero,
			new UnityEngine.Vector3(3f, 2f),
			new UnityEngine.Vector3(2f, 3f)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(2f).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultChessmanData(99f).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultChessmanData(99f).toJson();
		resetBattlefield(startData);
		// Both hands get a leader card with the ImpHolyBeam action. The skill calls below use it
		// at index 0.
		resetDungeonHand(null, new System.Collections.Generic.List<ChessmanData> { leaderData() });
		resetHeroHand(null, new System.Collections.Generic.List<ChessmanData> { leaderData() });
		var c1 = gm.bf.unitController.getChessman(points[1]);
		var c2 = gm.bf.unitController.getChessman(points[2]);
		// After the hero uses its leader skill, the next pass is expected to leave both units at
		// maxHp.
		yield return useLeaderSkillOn(0, points[0], 0);
		yield return pass("heroIdle");
		test(c1.hp, c1.maxHp, "should not trigger since leader skill was used");
		test(c2.hp, c2.maxHp, "should not trigger since leader skill was used");
		// The dungeon's skill does not stop Angry. After this pass both units should lose 2, for
		// example 99 becomes 97.
		yield return useDungeonSkillOn(0, points[0], 0);
		yield return pass("heroIdle");
		test(c1.hp, c1.maxHp - 2f, "enemy leader, go on");
		test(c2.hp, c2.maxHp - 2f, "enemy leader go on");
	}

	private System.Collections.IEnumerator testSkills2()
	{
		UnityEngine.Vector3[] points = new UnityEngine.Vector3[]
		{
			new UnityEngine.Vector3(2f, 2f)
		};
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultChessmanData(99f).toJson();
		resetBattlefield(startData);
		// The Angry card goes in the first list and the leader in the second. After
		// heroDrawFullHand the test plays hand index 0 and expects it to be the Angry card.
		resetHeroHand(new System.Collections.Generic.List<ChessmanData> { testData(1f) }, new System.Collections.Generic.List<ChessmanData> { leaderData() });
		yield return heroDrawFullHand();
		// The leader skill is used before the Angry unit is played in the same turn. So the first
		// pass should leave c0, an ally at (2,2), at maxHp, and only the second pass should take 1
		// point off it.
		yield return useLeaderSkillOn(0, points[0], 0);
		yield return playHandChessmanOn(0, UnityEngine.Vector3.zero, 0);
		var c0 = gm.bf.unitController.getChessman(points[0]);
		yield return pass("heroIdle");
		test(c0.hp, c0.maxHp, "skill used, should not trigger");
		yield return pass("heroIdle");
		test(c0.hp, c0.maxHp - 1f, "should trigger");
	}

	/// <summary>
	/// Overload of the inherited parameterless defaultChessmanData. It sets hp and maxHp to the
	/// same value, so a unit at maxHp in a check means it is undamaged.
	/// </summary>
	private ChessmanData defaultChessmanData(float hp)
	{
		var chessmanData = defaultChessmanData();
		chessmanData.hp = (chessmanData.maxHp = hp);
		return chessmanData;
	}

	/// <summary>
	/// Builds the Angry unit. Its BattleStart component Angry reads its damage from the string
	/// param power, for example 1f is stored as "1".
	/// </summary>
	private ChessmanData testData(float damage)
	{
		var chessmanData = defaultChessmanData();
		chessmanData.components = new ChessmanComponentData[]
		{
			new ChessmanComponentData(),
			new ChessmanComponentData()
		};
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.components[1].type = ChessmanComponent.Type.BattleStart;
		chessmanData.components[1].name = "Angry";
		chessmanData.components[1].param = new System.Collections.Generic.Dictionary<string, string>();
		chessmanData.components[1].param["power"] = damage.ToString();
		return chessmanData;
	}

	/// <summary>
	/// Leader card with one ActionOnPoint ChessmanAction component naming ImpHolyBeam. It is used
	/// for both hands in testSkills1 and the hero hand in testSkills2.
	/// </summary>
	private ChessmanData leaderData()
	{
		var chessmanData = defaultLeaderData();
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].name = "ActionOnPoint";
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
		chessmanData.components[0].param["name"] = "ImpHolyBeam";
		return chessmanData;
	}
}
