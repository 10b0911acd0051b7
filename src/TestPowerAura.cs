/*
 * Exercises the PowerAura component, which raises the power of units on neighbouring cells. Each
 * coroutine case rebuilds the battlefield and the hero hand, plays or destroys aura holders, and
 * then compares a unit's power with its original power plus the expected number of bonuses. The
 * ChessmanData builders at the bottom of the class supply every chessman and the leader these
 * cases use. startTest runs the cases in order and waits for the heroIdle state before the first
 * one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestPowerAura : GamePlayTestScript
{
    /// <summary>
    /// Runs the cases one after another inside two named groups. Each case resets the battlefield
    /// and hand itself, so no state carries over from one case to the next.
    /// </summary>
    public override IEnumerator startTest()
    {

        yield return waitForState("heroIdle");

        startTestCaseGroup("Test Aura");
        yield return StartCoroutine(testPowerAura1());
        yield return StartCoroutine(testPowerAura2());
        endTestCaseGroup();

        startTestCaseGroup("Test remove power aura effect");

        yield return StartCoroutine(testRemoveCondition1());

        endTestCaseGroup();
	}

    IEnumerator testPowerAura1()
    {
        // Every aura holder in this case gives this bonus. A defaultData unit starts at power 1,
        // so it reads 2 next to one aura holder and 3 between two.
        float powerUp = 1;
        // points[1] is one cell right of points[0] and one cell left of points[2]. The unit later
        // played on points[1] therefore sits between both aura holders.
        Vector3[] points = {
            new Vector3(1, 2),
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[] {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero)
            };
        startData[0].customize = powerAuraChessmanData(powerUp).toJson();
        resetBattlefield(startData);

        // The hand holds a plain unit at index 0 and a second aura holder at index 1. The leader
        // list supplies the fireball skill that later destroys the aura holders.
        resetHeroHand(new List<ChessmanData>{ defaultData(), powerAuraChessmanData(powerUp) },
            new List<ChessmanData>{leaderData()});
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[1], 0, null);
        Chessman c = gm.bf.unitController.getChessman(points[1]);
        test(c.power, c.originalPower + powerUp, "Play a chessman close to aura should work");

        yield return pass("heroIdle");
        yield return playHandChessmanOn(1, points[2], 0, null);
        // The new aura holder on points[2] must also raise the unit that was already on the board.
        // With both auras active, c should read 1 + 1 * 2 = 3.
        test(c.power, c.originalPower + powerUp * 2, "Play a aura close to chessman should work");

        // The fireball's power of 20 exceeds the aura holder's hp of 4. The test expects the bonus
        // from points[0] to drop, so c reads 2.
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c.power, c.originalPower + powerUp, "Remove power aura effect when be destroied");

        yield return pass("heroIdle");
        yield return useLeaderSkillOn(0, points[2], 0);
        test(c.power, c.originalPower, "Remove power aura effect when be destroied");
        // Besides restoring power, removing both aura holders must also leave no IModifyPower
        // condition on the unit.
        test(c.cm.getConditions<IModifyPower>().Count, 0, "No power conditions");
    }

    /// <summary>
    /// Plays one aura holder on (2,2). Hero units stand on (3,2) and (1,2), and a dungeon unit
    /// stands on (2,3). All three are neighbours, so the only thing that separates the expected
    /// results is camp: each ally reads 2 and the enemy stays at 1.
    /// </summary>
    IEnumerator testPowerAura2()
    {
        float powerUp = 1;
        Vector3[] points = {
            new Vector3(2, 2),
            new Vector3(3, 2),
            new Vector3(1, 2),
            new Vector3(2, 3)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[] {
            new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
            new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero),
            new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon)
            };
        startData[0].customize = defaultData().toJson();
        startData[1].customize = defaultData().toJson();
        startData[2].customize = defaultData().toJson();
        resetBattlefield(startData);

        resetHeroHand(new List<ChessmanData>{ powerAuraChessmanData(powerUp) });
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[0], 0, null);

        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);

        test(c1.power, c1.originalPower + powerUp, "Allies should powerup");
        test(c2.power, c2.originalPower + powerUp, "Allies should powerup");
        test(c3.power, c3.originalPower, "Enemy shouldn't power up");
    }

    IEnumerator testRemoveCondition1()
    {
        float powerUp = 1;
        Vector3[] points = {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[] {
            new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
            };
        startData[0].customize = defaultData().toJson();
        resetBattlefield(startData);

        resetHeroHand(new List<ChessmanData>{ powerAuraChessmanData(powerUp) });
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[0], 0, null);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        test(c1.power, c1.originalPower + powerUp, "Power aura should work with allies");
        // With force set to false, clearing the receiving unit's conditions must keep the aura
        // bonus. Clearing the holder's components instead must remove both the aura and its bonus
        // on the neighbour.
        c1.cm.clearConditions(false);
        test(c1.power, c1.originalPower + powerUp, "Clear condition without force option cannot remove power aura effect");
        c0.clearComponents(false);
        test(c1.power, c1.originalPower, "Clear condition can remove power aura and remove power aura effect of near by allies");
    }

    /// <summary>
    /// Builds a unit with power 1 and hp 4 that carries a PowerAura. The float bonus is stored as
    /// text, so 1 becomes "1". No range parameter is set, and the tests above expect the aura to
    /// reach units one cell away.
    /// </summary>
    ChessmanData powerAuraChessmanData(float power)
    {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = 1;
        d.hp = d.maxHp = 4;
        d.components = new ChessmanComponentData[2];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.components[0].param = new Dictionary<string, string>();
        d.components[0].param["id"] = "0";
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.Aura;
        d.components[1].name = "PowerAura";
        d.components[1].param = new Dictionary<string, string>();
        d.components[1].param.Add("additionPower", power.ToString());
        return d;
    }

    /// <summary>
    /// Builds a plain unit with power 1 and hp 10 whose only component is the MoveToBattlefield
    /// action.
    /// </summary>
    ChessmanData defaultData()
    {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = 1;
        d.hp = d.maxHp = 10;
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.components[0].param = new Dictionary<string, string>();
        d.components[0].param["id"] = "0";
        return d;
    }

    /// <summary>
    /// Builds a leader whose single skill casts ImpFireball. The nested parameter string is JSON
    /// with an SP cost of 1 and a power of 20. An sp of 99 covers both casts in testPowerAura1.
    /// </summary>
    ChessmanData leaderData()
    {
        ChessmanData d = new ChessmanData();
        d.type = Chessman.ChessmanType.Leader;
        d.atlas = "chessman atlas 0";
        d.sprite = "head hero mage";
        d.type = Chessman.ChessmanType.Leader;
        d.sp = d.maxSp = 99;
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "ActionOnPoint";
        d.components[0].param = new Dictionary<string, string>();
        d.components[0].param["name"] = "ImpFireball";
        d.components[0].param["param"] = "{\"actionSP\": \"1\", \"iconSprite\": \"action fireball\", \"power\": \"20\"}";
        return d;
    }
}
