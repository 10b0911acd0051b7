/*
 * Tests a leader whose BattleArrayMagic component switches which of its two skills is active based
 * on how many units are on the board. The board starts with one dungeon unit, and the hero then
 * plays one more. The test asserts which action is active before and after, expecting skill 0 for
 * an odd count and skill 1 for an even count.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TestBattleArrayMagic : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");

        yield return StartCoroutine(testSkill());

        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    private IEnumerator testSkill()
    {
        Vector3[] points = new Vector3[] { 
            new Vector3(2, 2),
        };

        var startData = new DungeonChessmanStartData[points.Length];
            startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
            // With a single unit the starting count is 1, which is odd.
            startData[0].customize = defaultChessmanData().toJson();

        resetBattlefield(startData);

        resetHeroHand(new List<ChessmanData> { defaultChessmanData() }, new List<ChessmanData> { leaderData(5) });

        yield return pass("heroIdle");

        // The action list is read once and checked again after the play, so the test relies on the
        // same component objects being switched in place.
        var actions = gm.hero.leader[0].getComponents<IChessmanAction>();
        test((actions[0] as ChessmanComponent).isActive(), true, "Should active skill 0 when unit number is odd");
        test((actions[1] as ChessmanComponent).isActive(), false, "Should not active skill 1 when unit number is odd");

        // Playing the hand card adds a second unit, which makes the count even.
        yield return playHandChessmanOn(0, Vector3.zero, 0);

        test((actions[0] as ChessmanComponent).isActive(), false, "Should not active skill 0 when unit number is even");
        test((actions[1] as ChessmanComponent).isActive(), true, "Should active skill 1 when unit number is even");
    }

    /// <summary>
    /// Replaces the base components with one MoveToBattlefield entry, so hand cards can be played
    /// onto the board.
    /// </summary>
    protected override ChessmanData defaultChessmanData()
    {
        var cd = base.defaultChessmanData();
            cd.components = new ChessmanComponentData[1];
            cd.components[0] = new ChessmanComponentData();
            cd.components[0].name = "MoveToBattlefield";
            cd.components[0].param = new Dictionary<string, string>();
            cd.components[0].param["id"] = "0";

        return cd;
    }

    /// <summary>
    /// BattleArrayMagic maps the odd count to action 0 and the even count to action 1. These are
    /// the second and third components, because only those two are ChessmanAction entries.
    /// </summary>
    private ChessmanData leaderData(int shield)
    {
        var data = defaultLeaderData();
            data.components = new ChessmanComponentData[3];

            data.components[0] = new ChessmanComponentData();
            data.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
            data.components[0].name = "BattleArrayMagic";
            data.components[0].param = new Dictionary<string, string>();
            data.components[0].param["odd"] = "0";
            data.components[0].param["even"] = "1";

            data.components[1] = new ChessmanComponentData();
            data.components[1].type = ChessmanComponent.Type.ChessmanAction;
            data.components[1].name = "ActionOnPoint";
            data.components[1].param = new Dictionary<string, string>();
            data.components[1].param["name"] = "ImpLightMagicMirrorWall";
            // The shield value is built into the inner JSON as a string. For example, shield 5
            // gives {"shield": "5"}.
            data.components[1].param["param"] = "{\"shield\": \""+shield+"\"}";

            data.components[2] = new ChessmanComponentData();
            data.components[2].type = ChessmanComponent.Type.ChessmanAction;
            data.components[2].name = "ActionOnBattlefield";
            data.components[2].param = new Dictionary<string, string>();
            data.components[2].param["name"] = "ImpSacredMagicAllSeal";
            data.components[2].param["param"] = "{\"shield\": \""+shield+"\"}";

        return data;
    }
}
