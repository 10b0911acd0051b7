/*
 * Runs gameplay checks on the FlameHell entry effect as a coroutine once the game reaches the
 * heroIdle state. Both cases in the single group rebuild the battlefield and the hero hand, draw
 * the hand and play a one-power FlameHell unit. Each case then compares unit hp against maxHp. The
 * cases run one after another through StartCoroutine, so the second starts only after the first
 * has finished playing its card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestFlameHell : GamePlayTestScript {

	#region Implemented from GamePlayTestScript

	public TestFlameHell() {

	}

	/// <summary>
	/// Hands and the battlefield are reset only after heroIdle is reached, and endTestCaseGroup
	/// runs only after both case coroutines have returned.
	/// </summary>
	public override IEnumerator startTest() {

        yield return waitForState("heroIdle");

        startTestCaseGroup("Base testing");

        yield return StartCoroutine(testSelf());
        yield return StartCoroutine(testTargets());

        endTestCaseGroup();

	}

	#endregion

    /// <summary>
    /// Plays FlameHell onto an empty battlefield at (2, 2) and checks it took no damage from its
    /// own effect; with 4 hp and 1 power, a self-hit would leave 3 of 4.
    /// </summary>
    IEnumerator testSelf() {

        #region Setup

        var point = new Vector3(2, 2);

        resetBattlefield();

        var heroHand = new List<ChessmanData>();
        heroHand.Add(flameHellData(1));

        // The second argument is null, so this case gives no leader hand.
        resetHeroHand(heroHand, null);

        yield return heroDrawFullHand();

        #endregion

        #region Test

        yield return playHandChessmanOn(0, point, 0);

        // The unit is read back from the square it was played on, so this check relies on the play
        // landing at point.
        var flameHell = gm.bf.unitController.getChessman(point);
        test(flameHell.hp, flameHell.maxHp, "Should not hurt it self");

        #endregion

    }

    /// <summary>
    /// Places four 99-hp units in a row at y = 2, one hero-camp unit and three dungeon units, then
    /// plays FlameHell and checks which of them lost hp.
    /// </summary>
    IEnumerator testTargets() {

        #region Setup

        var points = new Vector3[] {
			new Vector3(1, 2),
			new Vector3(2, 2),
			new Vector3(3, 2),
            new Vector3(4, 2),
        };

        // Every entry uses id "0" and takes its stats from the customize JSON, so only the camp
        // and the condition differ between the four units.
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(99).toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(99).toJson();

        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = immuneLeaderData().toJson();

        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = mascotData().toJson();

        resetBattlefield(startData);

        var heroHand = new List<ChessmanData>();
        heroHand.Add(flameHellData(1));

        resetHeroHand(heroHand, null);

        yield return heroDrawFullHand();

        #endregion

        #region Test

        // Vector3.zero is none of the four target squares, so any lost hp comes from the FlameHell
        // effect rather than from where the card lands.
        yield return playHandChessmanOn(0, Vector3.zero, 0);

        var cm0 = gm.bf.unitController.getChessman(points[0]);
        // With 99 max hp and 1 power, a hit leaves 98, so hp < maxHp is true for any damage and
        // the check does not depend on the exact amount.
        test(cm0.hp < cm0.maxHp, true, "Allies should be targets");

        var cm1 = gm.bf.unitController.getChessman(points[1]);
        test(cm1.hp < cm1.maxHp, true, "Enemies should be targets");

        var cm2 = gm.bf.unitController.getChessman(points[2]);
        test(cm2.hp < cm2.maxHp, true, "ImmuneLeaderSkill should be targets");

        var cm3 = gm.bf.unitController.getChessman(points[3]);
        // The mascot is the one unit expected to stay at full hp, so this check uses equality
        // rather than a strict comparison.
        test(cm3.hp, cm3.maxHp, "Mascot shoud not be targets");

        #endregion

    }

    #region helper methods

    /// <summary>
    /// Builds a plain unit with zero power, the given hp as both hp and maxHp, and only the
    /// MoveToBattlefield action; it is the control target in testTargets.
    /// </summary>
    ChessmanData defaultData(float hp) {

        var data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = hp;

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        return data;

    }

    /// <summary>
    /// Same as defaultData(99) plus one ImmuneLeaderSkill condition, which the test expects not to
    /// protect the unit from FlameHell.
    /// </summary>
    ChessmanData immuneLeaderData() {

        var data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 99;

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "ImmuneLeaderSkill";

        return data;

    }

    /// <summary>
    /// Same as defaultData(99) plus one Mascot condition, the unit the test expects FlameHell to
    /// skip.
    /// </summary>
    ChessmanData mascotData() {

        var data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 99;

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Mascot";

        return data;

    }

    /// <summary>
    /// Builds the card under test: a 4-hp unit whose DidEnterBattlefield component FlameHell reads
    /// its damage from the power parameter; damage 1 is stored as the string "1".
    /// </summary>
    ChessmanData flameHellData(float damage) {

        var data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 4;

        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "FlameHell";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["power"] = damage.ToString();

        return data;
    }

    #endregion

}
