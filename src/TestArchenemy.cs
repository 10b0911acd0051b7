/// <summary>
/// Tests the Archenemy and ArchenemyPower conditions, which are expected to give a unit extra power
/// while a unit with a matching tag is on the board. The power group plays a tagged card from the
/// hero hand and compares power before and after, with the archenemy unit in either camp. It then
/// checks that an added ExtraPower condition stacks with that bonus. The combat-target group places
/// the archenemy next to a tagged unit and, after one pass, expects its AttackNearOne attack to hit
/// that unit, whether it is an enemy or an ally. Each subtest rebuilds the battlefield, and the
/// hand where needed, before asserting.
/// </summary>
public class TestArchenemy : GamePlayTestScript
{
	public override System.Collections.IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup("test archenemy power");
		yield return StartCoroutine(testPower1());
		yield return StartCoroutine(testPower2());
		yield return StartCoroutine(testPowerMerge());
		endTestCaseGroup();
		startTestCaseGroup("test combat target");
		yield return StartCoroutine(testAttackEnemy());
		yield return StartCoroutine(testAttackAlly());
		endTestCaseGroup();
	}

	private System.Collections.IEnumerator testPower1()
	{
		UnityEngine.Vector3[] points = new UnityEngine.Vector3[]
		{
			new UnityEngine.Vector3(2f, 2f)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// The archenemy unit has original power 1 and a +3 bonus tied to tag_1. With no tag_1 unit
		// on the board yet, the first check expects power to equal originalPower.
		startData[0].customize = testData(3f, "tag_1").toJson();
		resetBattlefield(startData);
		// The hero's only card is a 1 hp unit tagged tag_1. It is played at the origin, which is
		// not adjacent to (2,2), and power is then expected to be 1 + 3 = 4. So the test expects
		// no adjacency requirement.
		resetHeroHand(new System.Collections.Generic.List<ChessmanData> { tagData(1f, "tag_1") });
		yield return heroDrawFullHand();
		var target = UnityEngine.Vector3.zero;
		var chessman = gm.bf.unitController.getChessman(points[0]);
		test(chessman.power, chessman.originalPower, "power should not active since no match units");
		yield return playHandChessmanOn(0, target, 0);
		test(chessman.power, chessman.originalPower + 3f, "add power when tag exits.");
	}

	private System.Collections.IEnumerator testPower2()
	{
		UnityEngine.Vector3[] points = new UnityEngine.Vector3[]
		{
			new UnityEngine.Vector3(2f, 2f)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		// The archenemy unit here belongs to the Dungeon camp while the tagged card is the hero's,
		// so the bonus is expected whichever side owns the tagged unit.
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = testData(3f, "tag_1").toJson();
		resetBattlefield(startData);
		resetHeroHand(new System.Collections.Generic.List<ChessmanData> { tagData(1f, "tag_1") });
		yield return heroDrawFullHand();
		var target = UnityEngine.Vector3.zero;
		var chessman = gm.bf.unitController.getChessman(points[0]);
		test(chessman.power, chessman.originalPower, "power should not active since no match units");
		yield return playHandChessmanOn(0, target, 0);
		test(chessman.power, chessman.originalPower + 3f, "add power when tag exits");
	}

	private System.Collections.IEnumerator testPowerMerge()
	{
		UnityEngine.Vector3[] points = new UnityEngine.Vector3[]
		{
			new UnityEngine.Vector3(2f, 2f)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = testData(3f, "tag_1").toJson();
		resetBattlefield(startData);
		resetHeroHand(new System.Collections.Generic.List<ChessmanData> { tagData(1f, "tag_1") });
		yield return heroDrawFullHand();
		var target = UnityEngine.Vector3.zero;
		var chessman = gm.bf.unitController.getChessman(points[0]);
		// Once the tag bonus applies (power 4), an ExtraPower condition adding 3 is attached
		// directly through the condition manager.
		yield return playHandChessmanOn(0, target, 0);
		test(chessman.power, chessman.originalPower + 3f, "add power when tag exits");
		var extraPower = new ConditionData();
		extraPower.name = "ExtraPower";
		extraPower.param = new System.Collections.Generic.Dictionary<string, string>();
		extraPower.param["additionPower"] = "3";
		chessman.cm.addCondition(extraPower);
		// Expected power is 1 + 3 + 3 = 7. The IModifyPower count of 2 expects the archenemy bonus
		// and ExtraPower to stay as separate conditions, with neither replacing the other.
		test(chessman.power, chessman.originalPower + 3f + 3f, "archenemy power + extra power ; keep both of them");
		test(chessman.cm.getConditions<IModifyPower>().Count, 2, "keep both conditions");
	}

	private System.Collections.IEnumerator testAttackEnemy()
	{
		UnityEngine.Vector3[] points = new UnityEngine.Vector3[]
		{
			new UnityEngine.Vector3(2f, 2f),
			new UnityEngine.Vector3(3f, 2f)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(2f, "tag_1").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = tagData(9f, "tag_1").toJson();
		resetBattlefield(startData);
		// Called after the reset and before the power check. No unit is played in this test, yet
		// the check already expects the +2 bonus from the tagged unit at (3,2).
		gm.bf.unitController.postUnitPositionChange();
		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		// Power should be 1 + 2 = 3. After one pass the adjacent tagged enemy with 9 hp should
		// have 9 - 3 = 6.
		test(c0.power, c0.originalPower + 2f, "add power since target tag exists");
		yield return pass("heroIdle");
		test(c1.hp, c1.maxHp - c0.power, "c0 should attack c1");
	}

	private System.Collections.IEnumerator testAttackAlly()
	{
		UnityEngine.Vector3[] points = new UnityEngine.Vector3[]
		{
			new UnityEngine.Vector3(2f, 2f),
			new UnityEngine.Vector3(3f, 2f)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// This uses the same layout as testAttackEnemy, but the tagged unit is in the Hero camp.
		// The assertion expects the archenemy to attack this ally just as it attacks a tagged
		// enemy.
		startData[0].customize = testData(2f, "tag_1").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = tagData(9f, "tag_1").toJson();
		resetBattlefield(startData);
		gm.bf.unitController.postUnitPositionChange();
		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		test(c0.power, c0.originalPower + 2f, "add power since target tag exists");
		yield return pass("heroIdle");
		test(c1.hp, c1.maxHp - c0.power, "c0 should attack c1");
	}

	/// <summary>
	/// Tagged filler unit. Its hp equals its maxHp, tag holds every tag passed in, and its only
	/// component is MoveToBattlefield.
	/// </summary>
	private ChessmanData tagData(float hp, params string[] tags)
	{
		var chessmanData = defaultChessmanData();
		chessmanData.hp = (chessmanData.maxHp = hp);
		chessmanData.tag = tags;
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		return chessmanData;
	}

	/// <summary>
	/// Archenemy unit with power and originalPower fixed at 1 and an AttackNearOne UnitCombat
	/// component. Archenemy and ArchenemyPower both get the same tag and additionPower, stored as a
	/// string, for example 3f becomes "3".
	/// </summary>
	private ChessmanData testData(float amount, string tag)
	{
		var chessmanData = defaultChessmanData();
		chessmanData.power = (chessmanData.originalPower = 1f);
		chessmanData.components = new ChessmanComponentData[]
		{
			new ChessmanComponentData(),
			new ChessmanComponentData()
		};
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.components[1].type = ChessmanComponent.Type.UnitCombat;
		chessmanData.components[1].name = "AttackNearOne";
		chessmanData.conditions = new ConditionData[]
		{
			new ConditionData(),
			new ConditionData()
		};
		chessmanData.conditions[0].name = "Archenemy";
		chessmanData.conditions[0].param = new System.Collections.Generic.Dictionary<string, string>();
		chessmanData.conditions[0].param["tag"] = tag;
		chessmanData.conditions[0].param["additionPower"] = amount.ToString();
		chessmanData.conditions[1].name = "ArchenemyPower";
		chessmanData.conditions[1].param = new System.Collections.Generic.Dictionary<string, string>();
		chessmanData.conditions[1].param["tag"] = tag;
		chessmanData.conditions[1].param["additionPower"] = amount.ToString();
		return chessmanData;
	}
}
