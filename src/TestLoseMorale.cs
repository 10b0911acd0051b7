/*
 * Tests a LeaveBattlefield component named "LoseMoraleOnLeave", which is expected to lower the
 * camp hp of the owning side by loseScore when its chessman leaves play. Three scenarios remove
 * that chessman in different ways: by combat during a pass, by sacrifice while playing a card, and
 * by a leader skill. Each scenario first sets both camps' campHp back to maxCampHp, so the
 * expected value is always maxCampHp - loseScore, whatever earlier tests did.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TestLoseMorale : GamePlayTestScript
{
	public TestLoseMorale () {}
	
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test on battle start");
		yield return StartCoroutine(testOnDie1());
		endTestCaseGroup();

		startTestCaseGroup("Test on hero idle");
		yield return StartCoroutine(testSacrifice1());
		yield return StartCoroutine(testHeroSkill());
		endTestCaseGroup();
	}

	IEnumerator testOnDie1()
	{
		// Both camps are reset before each test so that hp changes from earlier scenarios do not
		// shift the expected value.
		gm.dungeon.campHp = gm.dungeon.maxCampHp;
		gm.hero.campHp = gm.hero.maxCampHp;

		float loseScore = 10f;
		// The hero attacker at (1,2) stands next to the dungeon lose-morale chessman at (2,2). The
		// attacker's power 4 exceeds the target's hp 2, so one combat round should remove the
		// target.
		var points = new Vector3[]{new Vector3(1f,2f), new Vector3(2f, 2f), new Vector3(1f,0f), new Vector3(2f,0f)};
		var startData = new DungeonChessmanStartData[4];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = attackerData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = loseMoraleData(loseScore).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = attackerData().toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = attackerData().toJson();
		resetBattlefield(startData);

		yield return pass("heroIdle");
		// With loseScore 10, the dungeon camp is expected to end at maxCampHp - 10.
		test(gm.dungeon.campHp, gm.dungeon.maxCampHp - loseScore, "Dungeon camp hp should reduce by lose morale component");
	}

	IEnumerator testSacrifice1()
	{
		gm.dungeon.campHp = gm.dungeon.maxCampHp;
		gm.hero.campHp = gm.hero.maxCampHp;

		float loseScore = 10f;
		var points = new Vector3[]{new Vector3(2f,2f)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// The lose-morale chessman belongs to the hero camp here, so the hero camp hp is the one
		// checked.
		startData[0].customize = loseMoraleData(loseScore).toJson();
		resetBattlefield(startData);

		var handData = new List<ChessmanData>();
		handData.Add(sacrificeData());
		resetHeroHand(handData);
		yield return pass("heroIdle");

		var sacrifice = (gm.hero.hand[0].getComponents<IChessmanAction>()[0] as SacrificeAndMoveToBattlefield);
		// The board chessman at points[0] is registered as the oblation before the card is played,
		// and the resulting sacrifice list is then passed to the play call.
		sacrifice.addOblation(gm.bf.unitController.getChessman(points[0]));

		yield return playHandChessmanOn(0, points[0], 0, sacrifice.getSacrificeList());

		test(gm.hero.campHp, gm.hero.maxCampHp - loseScore, "Hero camp hp should reduce by lose morale component. current hp " + gm.hero.campHp);
	}


	IEnumerator testHeroSkill()
	{
		gm.dungeon.campHp = gm.dungeon.maxCampHp;
		gm.hero.campHp = gm.hero.maxCampHp;

		float loseScore = 10f;
		var points = new Vector3[]{new Vector3(2f,2f)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = loseMoraleData(loseScore).toJson();
		resetBattlefield(startData);

		var handData = new List<ChessmanData>();
		handData.Add(leaderData());
		// The hand list goes in the second argument of resetHeroHand, with null as the first, so
		// the leader data is loaded into that slot rather than as a normal hand card.
		resetHeroHand(null, handData);
		yield return pass("heroIdle");

		// The leader action fires ImpFireball with power 2 at the chessman, which has hp 2.
		yield return useLeaderSkillOn(0, points[0]);

		test(gm.hero.campHp, gm.hero.maxCampHp - loseScore, "Hero camp hp should reduce by lose morale component. current hp " + gm.hero.campHp);
	}

	ChessmanData attackerData()
	{
		var d = new ChessmanData();
		d.id = "0";
		d.atlas = "chessman atlas 0";
		d.sprite = "chessman 0";
		d.power = d.originalPower = 4;
		d.hp = d.maxHp = 2;
		d.components = new ChessmanComponentData[1];
		d.components[0] = new ChessmanComponentData();
		d.components[0].type = ChessmanComponent.Type.UnitCombat;
		d.components[0].name = "AttackNearOne";
		return d;
	}

	ChessmanData sacrificeData()
	{
		var d = new ChessmanData();
		d.id = "0";
		d.type = Chessman.ChessmanType.Unit;
		d.atlas = "chessman atlas 0";
		d.sprite = "chessman 0";
		d.power = d.originalPower = 4;
		d.hp = d.maxHp = 2;
		d.components = new ChessmanComponentData[1];
		d.components[0] = new ChessmanComponentData();
		d.components[0].type = ChessmanComponent.Type.ChessmanAction;
		d.components[0].name = "SacrificeAndMoveToBattlefield";
		return d;
	}

	/// <summary>
	/// The leader starts with 6 sp, and the nested JSON in the action's param sets actionSP to "3",
	/// so the skill is affordable. The JSON is stored as an escaped string inside the dictionary
	/// value.
	/// </summary>
	ChessmanData leaderData()
	{
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = data.maxSp = 6;
		data.components = new ChessmanComponentData[1];

		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param.Add("name", "ImpFireball");
		data.components[0].param.Add("param", "{\"actionSP\": \"3\", \"iconSprite\": \"action fireball\", \"power\": \"2\"}");

		return data;
	}
	/// <summary>
	/// The loseScore is passed as a string param. The chessman's hp of 2 is low enough to be
	/// removed by the attacker's power 4 and by the fireball's power 2.
	/// </summary>
	ChessmanData loseMoraleData(float loseScore)
	{
		var d = new ChessmanData();
		d.id = "0";
		d.atlas = "chessman atlas 0";
		d.sprite = "chessman 0";
		d.power = d.originalPower = 4;
		d.hp = d.maxHp = 2;
		d.components = new ChessmanComponentData[1];
		d.components[0] = new ChessmanComponentData();
		d.components[0].type = ChessmanComponent.Type.LeaveBattlefield;
		d.components[0].name = "LoseMoraleOnLeave";
		d.components[0].param = new Dictionary<string, string>();
		d.components[0].param.Add("loseScore", loseScore.ToString());
		return d;
	}
}
