/*
 * Exercises the Fortification leader-skill reaction in three cases in one test group, run after
 * the game reaches heroIdle. Every case resets the battlefield, gives the hero one Fortification
 * unit and one leader card, plays the unit at (1, 1) and uses the skill on that square. It then
 * counts the battlefield's enchantments. The cases differ in whether a castle stands on the square
 * and whether a dungeon unit with Resonance is present, and they expect 0, 0 and 8 enchantments.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestFortification : GamePlayTestScript {

	#region Implemented from GamePlayTestScript

	public TestFortification() {

	}

	public override IEnumerator startTest() {

		yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
		yield return StartCoroutine(testNotInCastle());
		yield return StartCoroutine(testZeroHp());
		yield return StartCoroutine(testInCastle());
		endTestCaseGroup();

        yield return pass("heroIdle"); // ensure test end

	}

	#endregion

    /// <summary>
    /// Without a castle at the unit's square, the leader skill must leave the enchantment list
    /// empty.
    /// </summary>
    IEnumerator testNotInCastle() {

        #region Set up

        var point = new Vector3(1, 1);
       
        resetBattlefield();

        var heroHand = new List<ChessmanData>();
        heroHand.Add(testData());

        var leaderHand = new List<ChessmanData>();
        leaderHand.Add(leaderData());

        resetHeroHand(heroHand, leaderHand);

        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, point, 0);

        #endregion

        #region Test

        // Index 0 is the only card in the leader hand built from leaderData.
        yield return useLeaderSkillOn(0, point, 0);

        test(gm.bf.enchantmentController.getEnchantments().Count, 0, "Should not create enchantments");

        #endregion

    }

    /// <summary>
    /// Adds a dungeon unit at (2, 1), beside the castle square, whose Resonance reacts to the
    /// leader skill with power 99; per the check's message this leaves the Fortification unit at
    /// zero hp, so no enchantments may appear.
    /// </summary>
    IEnumerator testZeroHp() {

        #region Set up

        var point = new Vector3(1, 1);
        var points = new Vector3[] {
            new Vector3(2, 1),
        };

        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = resonanceData().toJson();

        resetBattlefield(startData);

        // The castle is created after resetBattlefield, so it stands on the battlefield this case
        // plays on.
        createCastle(point);

        var heroHand = new List<ChessmanData>();
        heroHand.Add(testData());

        var leaderHand = new List<ChessmanData>();
        leaderHand.Add(leaderData());

        resetHeroHand(heroHand, leaderHand);

        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, point, 0);

        #endregion

        #region Test

        yield return useLeaderSkillOn(0, point, 0);

        test(gm.bf.enchantmentController.getEnchantments().Count, 0, "Should not create enchantments since hp is zero");

        #endregion

    }

    /// <summary>
    /// The one case expected to succeed: a castle at (1, 1), no dungeon units, and the skill used
    /// on the unit's own square.
    /// </summary>
    IEnumerator testInCastle() {

        #region Set up

        var point = new Vector3(1, 1);

        resetBattlefield();

        createCastle(point);

        var heroHand = new List<ChessmanData>();
        heroHand.Add(testData());

        var leaderHand = new List<ChessmanData>();
        leaderHand.Add(leaderData());

        resetHeroHand(heroHand, leaderHand);

        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, point, 0);

        #endregion

        #region Test

        yield return useLeaderSkillOn(0, point, 0);

        test(gm.bf.enchantmentController.getEnchantments().Count, 8, "Should create 8 enchantments");

        #endregion

    }

    /// <summary>
    /// Dungeon unit that moves to the battlefield, reacts to leader skills through Resonance with
    /// power "99" and fights with AttackNearOne.
    /// </summary>
    ChessmanData resonanceData() {

        var data = defaultChessmanData();

        data.components = new ChessmanComponentData[3];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
        data.components[1].name = "Resonance";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["power"] = "99";

        data.components[2] = new ChessmanComponentData();
        data.components[2].type = ChessmanComponent.Type.UnitCombat;
        data.components[2].name = "AttackNearOne";

        return data;

    }

    /// <summary>
    /// Unit under test: its MoveToBattlefield action carries an id param of "0", and its
    /// OnLeaderSkill component Fortification is the reaction whose enchantments the cases count.
    /// </summary>
    ChessmanData testData() {

        var data = defaultChessmanData();

        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["id"] = "0";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
        data.components[1].name = "Fortification";

        return data;

    }

    /// <summary>
    /// Leader card whose ActionOnPoint runs ImpCastTaunt; that action's own param is a nested JSON
    /// string that sets actionSP to "1".
    /// </summary>
    ChessmanData leaderData() {

        var data = defaultLeaderData();

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpCastTaunt";
        data.components[0].param["param"] = "{\"actionSP\": \"1\"}";

        return data;

    }

}
