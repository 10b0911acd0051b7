/*
 * Checks the TagActionAddon component. A hero chessman carrying it is expected to give one
 * condition to itself and one to another hero chessman, but none to a dungeon chessman played with
 * the matching tag. The board is set up first, then a tagged card is played from the dungeon hand
 * at (0,0) and each chessman's conditions are counted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class TestTagActionAddon : GamePlayTestScript
{
	public TestTagActionAddon()
	{
	}

	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("test addon");

		yield return this.StartCoroutine(this.testAddon());

		endTestCaseGroup();
		yield break;
	}

	private IEnumerator testAddon()
	{
		var points = new Vector3[] {
			new Vector3(2,2),
			new Vector3(3,3)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Hero);
		// The chessman at (2,2) carries the addon for tag_test; its capabilities param is a JSON
		// array whose items are themselves JSON strings, each naming one capability with an
		// optional param.
		startData[0].customize = this.testData("tag_test").toJson();
		startData[1] = new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Hero);
		startData[1].customize = this.defaultChessmanData().toJson();

		base.resetBattlefield(startData);

		var cm = new List<ChessmanData>();
		// Only the card played from the dungeon hand carries the tag_test tag.
		cm.Add(this.chessmanWithTag("tag_test"));
		base.resetDungeonHand(cm);

		yield return base.pass("heroIdle");

		var c0 = this.gm.bf.unitController.getChessman(points[0]);
		var c1 = this.gm.bf.unitController.getChessman(points[1]);

		yield return base.playDungeonHandOn(0, Vector3.zero);

		var c = this.gm.bf.unitController.getChessman(Vector3.zero);
		// getConditions is expected to return null, not an empty list, for the dungeon chessman
		// that should have received nothing.
		base.test(c.cm.getConditions(),null,"should not apply to enemies");
		base.test(c0.cm.getConditions().Count,1,"should add one on itself");
		base.test(c1.cm.getConditions().Count,1,"should add one on allies");
            
	}

	private ChessmanData chessmanWithTag(string tagName)
	{
		var defaultCm = this.defaultChessmanData();
		defaultCm.tag = new string[]{
			tagName
		};
		defaultCm.components = new ChessmanComponentData[]{
			new ChessmanComponentData()
		};
		defaultCm.components[0].type = ChessmanComponent.Type.ChessmanAction;
		defaultCm.components[0].name = "MoveToBattlefield";
		return defaultCm;
	}

	private ChessmanData testData(string tagName)
	{
		var defaultCm = this.defaultChessmanData();
		defaultCm.components = new ChessmanComponentData[]{
            new ChessmanComponentData()
        };
		defaultCm.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
		defaultCm.components[0].name = "TagActionAddon";
		defaultCm.components[0].param = new Dictionary<string, string>();
		defaultCm.components[0].param["tag"] = tagName;
		defaultCm.components[0].param["capabilities"] = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"PowerUpOneTurn\\\", \\\"param\\\": {\\\"additionPower\\\": \\\"1\\\"}}\"]";

		return defaultCm;
	}
}
