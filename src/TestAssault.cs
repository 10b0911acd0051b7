/// <summary>
/// Tests the Assault component, which is given string minPower and maxPower bounds and runs on
/// DidEnterBattlefield. In most cases some cells get Dungeon or Hero units and the hero hand gets
/// one Assault card. The test then sums the units' hp, passes, plays the card and sums again. The
/// expected result depends on the case. The sum should drop with eight enemies around the card, and
/// stay equal with friends, distant enemies or Mascot units around it. The last case instead
/// expects both 1 hp neighbours to be gone after the play. startTest runs the five groups one after
/// another.
/// </summary>
public class TestAssault : GamePlayTestScript
{
	public override System.Collections.IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup("Test with all enemies around");
		yield return StartCoroutine(testWithAllEnemiesAround());
		endTestCaseGroup();
		startTestCaseGroup("Test with all friends around");
		yield return StartCoroutine(testWithAllFriendsAround());
		endTestCaseGroup();
		startTestCaseGroup("Test with no unit around");
		yield return StartCoroutine(testWithNoUnitAround());
		endTestCaseGroup();
		startTestCaseGroup("Test with Kuih");
		yield return StartCoroutine(testWithKuih());
		endTestCaseGroup();
		startTestCaseGroup("Test when there is dead unit around the assault unit");
		yield return StartCoroutine(testWhenDeadUnitAroundAssaultUnit());
		endTestCaseGroup();
	}

	private System.Collections.IEnumerator testWithAllEnemiesAround()
	{
		// The first eight points surround (2,2), the ninth point. startData has length 8, so only
		// those eight get units and the centre stays free for the played card.
		UnityEngine.Vector3[] points = new UnityEngine.Vector3[]
		{
			new UnityEngine.Vector3(1f, 1f),
			new UnityEngine.Vector3(2f, 1f),
			new UnityEngine.Vector3(3f, 1f),
			new UnityEngine.Vector3(1f, 2f),
			new UnityEngine.Vector3(3f, 2f),
			new UnityEngine.Vector3(1f, 3f),
			new UnityEngine.Vector3(2f, 3f),
			new UnityEngine.Vector3(3f, 3f),
			new UnityEngine.Vector3(2f, 2f)
		};
		// These bounds are stored as Assault params. Every neighbour has 4 hp and power 0, so a
		// single hit no larger than 3 leaves it with at least 1 hp.
		var minPower = 1f;
		var maxPower = 3f;
		var startData = new DungeonChessmanStartData[8];
		for (var i = 0; i < startData.Length; i++)
		{
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(0f, 4f, 4f).toJson();
		}
		resetBattlefield(startData);
		resetHeroHand(new System.Collections.Generic.List<ChessmanData> { assaultChessmanData(0f, 4f, 4f, minPower, maxPower) });
		Chessman c = null;
		var oldSum = 0f;
		var newSum = 0f;
		// hp is summed over all eight because the test does not fix which neighbour gets hit. Any
		// hit lowers the total.
		for (var i = 0; i < startData.Length; i++)
		{
			c = gm.bf.unitController.getChessman(points[i]);
			oldSum += c.hp;
		}
		// The pass comes before the play, and the final sums are read straight after
		// playHandChessmanOn with no further pass. So the attack is expected to happen as the unit
		// enters.
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[8]);
		for (var i = 0; i < startData.Length; i++)
		{
			c = gm.bf.unitController.getChessman(points[i]);
			newSum += c.hp;
		}
		// The starting total is 8 x 4 = 32, and the check passes for any total below that.
		test(newSum < oldSum, true, "Should attack one of the enemies");
	}

	private System.Collections.IEnumerator testWithAllFriendsAround()
	{
		UnityEngine.Vector3[] points = new UnityEngine.Vector3[]
		{
			new UnityEngine.Vector3(1f, 1f),
			new UnityEngine.Vector3(2f, 1f),
			new UnityEngine.Vector3(3f, 1f),
			new UnityEngine.Vector3(1f, 2f),
			new UnityEngine.Vector3(3f, 2f),
			new UnityEngine.Vector3(1f, 3f),
			new UnityEngine.Vector3(2f, 3f),
			new UnityEngine.Vector3(3f, 3f),
			new UnityEngine.Vector3(2f, 2f)
		};
		var minPower = 1f;
		var maxPower = 3f;
		var startData = new DungeonChessmanStartData[8];
		for (var i = 0; i < startData.Length; i++)
		{
			// This is the same ring as the enemy case, but in the Hero camp, the same side as the
			// card's hand. The totals must match exactly.
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
			startData[i].customize = defaultData(0f, 4f, 4f).toJson();
		}
		resetBattlefield(startData);
		resetHeroHand(new System.Collections.Generic.List<ChessmanData> { assaultChessmanData(0f, 4f, 4f, minPower, maxPower) });
		Chessman c = null;
		var oldSum = 0f;
		var newSum = 0f;
		for (var i = 0; i < startData.Length; i++)
		{
			c = gm.bf.unitController.getChessman(points[i]);
			oldSum += c.hp;
		}
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[8]);
		for (var i = 0; i < startData.Length; i++)
		{
			c = gm.bf.unitController.getChessman(points[i]);
			newSum += c.hp;
		}
		test(newSum, oldSum, "Shouldn't attack friends");
	}

	private System.Collections.IEnumerator testWithNoUnitAround()
	{
		// Five Dungeon units sit along row y = 0. The card lands on (2,2), points[5], two rows
		// away, so no unit is adjacent and the totals must stay equal.
		UnityEngine.Vector3[] points = new UnityEngine.Vector3[]
		{
			new UnityEngine.Vector3(0f, 0f),
			new UnityEngine.Vector3(1f, 0f),
			new UnityEngine.Vector3(2f, 0f),
			new UnityEngine.Vector3(3f, 0f),
			new UnityEngine.Vector3(4f, 0f),
			new UnityEngine.Vector3(2f, 2f)
		};
		var minPower = 1f;
		var maxPower = 3f;
		// Only the first five points get units, and the sixth is the play target.
		var startData = new DungeonChessmanStartData[5];
		for (var i = 0; i < startData.Length; i++)
		{
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(0f, 4f, 4f).toJson();
		}
		resetBattlefield(startData);
		resetHeroHand(new System.Collections.Generic.List<ChessmanData> { assaultChessmanData(0f, 4f, 4f, minPower, maxPower) });
		Chessman c = null;
		var oldSum = 0f;
		var newSum = 0f;
		for (var i = 0; i < startData.Length; i++)
		{
			c = gm.bf.unitController.getChessman(points[i]);
			oldSum += c.hp;
		}
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[5]);
		for (var i = 0; i < startData.Length; i++)
		{
			c = gm.bf.unitController.getChessman(points[i]);
			newSum += c.hp;
		}
		test(newSum, oldSum, "Shouldn't attack remote enemies");
	}

	private System.Collections.IEnumerator testWithKuih()
	{
		UnityEngine.Vector3[] points = new UnityEngine.Vector3[]
		{
			new UnityEngine.Vector3(1f, 1f),
			new UnityEngine.Vector3(2f, 1f),
			new UnityEngine.Vector3(3f, 1f),
			new UnityEngine.Vector3(1f, 2f),
			new UnityEngine.Vector3(3f, 2f),
			new UnityEngine.Vector3(1f, 3f),
			new UnityEngine.Vector3(2f, 3f),
			new UnityEngine.Vector3(3f, 3f),
			new UnityEngine.Vector3(2f, 2f)
		};
		var minPower = 1f;
		var maxPower = 3f;
		var startData = new DungeonChessmanStartData[8];
		for (var i = 0; i < startData.Length; i++)
		{
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			// The neighbours are Dungeon-camp Mascot units, each with 99 hp. The check expects the
			// total to stay 8 x 99 = 792.
			startData[i].customize = mascotChessmanData().toJson();
		}
		resetBattlefield(startData);
		resetHeroHand(new System.Collections.Generic.List<ChessmanData> { assaultChessmanData(0f, 4f, 4f, minPower, maxPower) });
		Chessman c = null;
		var oldSum = 0f;
		var newSum = 0f;
		for (var i = 0; i < startData.Length; i++)
		{
			c = gm.bf.unitController.getChessman(points[i]);
			oldSum += c.hp;
		}
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[8]);
		for (var i = 0; i < startData.Length; i++)
		{
			c = gm.bf.unitController.getChessman(points[i]);
			newSum += c.hp;
		}
		test(newSum, oldSum, "Shouldn't attack mascot");
	}

	private System.Collections.IEnumerator testWhenDeadUnitAroundAssaultUnit()
	{
		// Two Dungeon units with 1 hp each sit at (0,1) and (1,1). Both are adjacent to the
		// origin, points[2], where the card is played and where no unit is placed.
		UnityEngine.Vector3[] points = new UnityEngine.Vector3[]
		{
			new UnityEngine.Vector3(0f, 1f),
			new UnityEngine.Vector3(1f, 1f),
			new UnityEngine.Vector3(0f, 0f)
		};
		var minPower = 1f;
		var maxPower = 3f;
		var startData = new DungeonChessmanStartData[2];
		for (var i = 0; i < startData.Length; i++)
		{
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(0f, 1f, 1f).toJson();
		}
		resetBattlefield(startData);
		// The card also gets a SummonRetinue component with range Near and this string as its
		// summonData. assaultChessmanData appends it as a third component.
		var componentData = getSummonRetinueData("Near", "[[\"1:{\\\"components\\\":[{\\\"type\\\":\\\"DidEnterBattlefield\\\",\\\"name\\\":\\\"Assault\\\",\\\"param\\\":{\\\"power\\\":\\\"1\\\"}}]}\"]]");
		resetHeroHand(new System.Collections.Generic.List<ChessmanData> { assaultChessmanData(0f, 4f, 4f, minPower, maxPower, componentData) });
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[2]);
		var c1 = gm.bf.unitController.getChessman(points[0]);
		var c2 = gm.bf.unitController.getChessman(points[1]);
		// Both 1 hp neighbours must be gone from their cells afterwards, so getChessman must
		// return null for each.
		test(c1 == null && c2 == null, true, "Shouldn't attack the unit whose HP is 0");
	}

	/// <summary>
	/// Plain unit with hp and maxHp set separately and only a MoveToBattlefield component.
	/// </summary>
	private ChessmanData defaultData(float power, float hp, float maxHp)
	{
		var chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = (chessmanData.originalPower = power);
		chessmanData.hp = hp;
		chessmanData.maxHp = maxHp;
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		return chessmanData;
	}

	/// <summary>
	/// Components are MoveToBattlefield first, then Assault on DidEnterBattlefield with its bounds
	/// stored via ToString (1f becomes "1"), then data as a third component only when it is not
	/// null.
	/// </summary>
	private ChessmanData assaultChessmanData(float power, float hp, float maxHp, float minPower, float maxPower, ChessmanComponentData data = null)
	{
		var chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = (chessmanData.originalPower = power);
		chessmanData.hp = hp;
		chessmanData.maxHp = maxHp;
		var list = new System.Collections.Generic.List<ChessmanComponentData>();
		list.Add(new ChessmanComponentData());
		list[0].type = ChessmanComponent.Type.ChessmanAction;
		list[0].name = "MoveToBattlefield";
		list.Add(new ChessmanComponentData());
		list[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		list[1].name = "Assault";
		list[1].param = new System.Collections.Generic.Dictionary<string, string>();
		list[1].param["minPower"] = minPower.ToString();
		list[1].param["maxPower"] = maxPower.ToString();
		if (data != null)
		{
			list.Add(data);
		}
		chessmanData.components = list.ToArray();
		return chessmanData;
	}

	/// <summary>
	/// Puts range and summonData, unchanged, as string params of a DidEnterBattlefield
	/// SummonRetinue component.
	/// </summary>
	private ChessmanComponentData getSummonRetinueData(string range, string summonData)
	{
		var chessmanComponentData = new ChessmanComponentData();
		chessmanComponentData.type = ChessmanComponent.Type.DidEnterBattlefield;
		chessmanComponentData.name = "SummonRetinue";
		chessmanComponentData.param = new System.Collections.Generic.Dictionary<string, string>();
		chessmanComponentData.param["range"] = range;
		chessmanComponentData.param["summonData"] = summonData;
		return chessmanComponentData;
	}

	/// <summary>
	/// Unit with 99 hp, power 0 and one condition named Mascot. Unlike the other builders in this
	/// class, it sets no components.
	/// </summary>
	private ChessmanData mascotChessmanData()
	{
		var chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = (chessmanData.originalPower = 0f);
		chessmanData.hp = 99f;
		chessmanData.maxHp = 99f;
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "Mascot";
		return chessmanData;
	}
}
