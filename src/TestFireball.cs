/*
 * Checks how a point-targeted leader card whose action is "ImpFireball" interacts with the
 * "ImmuneLeaderSkill" condition, depending on which side casts it. The hero casts at an immune
 * dungeon unit and expects no damage. The dungeon casts at an immune hero unit and expects hp to
 * drop by power. Each branch rebuilds the board and resets both hands so the fireball card is the
 * only card in play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestFireball : GamePlayTestScript
{
	override public IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test with different camp");
		yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Hero));
		yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Dungeon));
		endTestCaseGroup();	
	}

	private IEnumerator testWithDifferentCamp(DCPlayer.Camp camp)
	{
		// The target unit at (2, 2) has hp 4 of 4. With power 1, the dungeon branch expects 4 - 1
		// = 3.
		Vector3[] points = new Vector3[]{new Vector3(2, 2)};
		float power = 1;

		if (camp == DCPlayer.Camp.Hero)
		{
			// reset battlefield
			DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
			startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
			startData[0].customize = immuneSkillChessmanData().toJson();
			resetBattlefield(startData);

			// dungeon hand
			resetDungeonHand(null, null);

			// hero hand
			List<ChessmanData> newHeroHandCards = new List<ChessmanData>();
			newHeroHandCards.Add(fireBallLeaderData(power));
			resetHeroHand(null, newHeroHandCards);

			// store old data
			Chessman chessman = gm.bf.unitController.getChessman(points[0]);
			float oldHp = chessman.hp;

			// use leader skill
			yield return useLeaderSkillOn(0, points[0], 0);
			// The hero's fireball must leave the immune dungeon unit's hp unchanged.
			test(chessman.hp, oldHp, "Chessman should not be hurt");
		}
		else
		{
			// reset battlefield
			DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
			startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
			startData[0].customize = immuneSkillChessmanData().toJson();
			resetBattlefield(startData);

			// hero hand
			resetHeroHand(null, null);

			// dungeon hand
			List<ChessmanData> newDungeonHandCards = new List<ChessmanData>();
			newDungeonHandCards.Add(fireBallLeaderData(power));
			resetDungeonHand(null, newDungeonHandCards);
				
			// store old data
			Chessman chessman = gm.bf.unitController.getChessman(points[0]);
			float oldHp = chessman.hp;

			// use leader skill
			yield return useDungeonSkillOn(0, points[0], 0);
			// Here the immunity condition does not stop the dungeon's cast, so the damage must
			// land in full.
			test(chessman.hp, oldHp - power, "Chessman should be hurt");
		}

		// Both branches end by calling pass("heroIdle").
		yield return pass("heroIdle");
	}

	private ChessmanData immuneSkillChessmanData()
	{
		ChessmanData cmd = new ChessmanData();
		cmd.id = "0";
		cmd.type = Chessman.ChessmanType.Unit;
		cmd.atlas = "chessman atlas 0";
		cmd.sprite  = "chessman 0";
		cmd.power = cmd.originalPower = 2;
		cmd.hp = cmd.maxHp = 4;

		cmd.conditions = new ConditionData[1];
		cmd.conditions[0] = new ConditionData();
		cmd.conditions[0].name = "ImmuneLeaderSkill";

		return cmd;
	}

	private ChessmanData fireBallLeaderData(float power)
	{
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.sp = data.maxSp = 99;

		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpFireball";
		// power is joined into the string through implicit ToString, so 1 is written as "1", the
		// same form as an explicit call.
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"" + power + "\"}";

		return data;
	}
}
