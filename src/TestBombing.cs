/*
 * Drives the Bombing battle-start component through scripted battlefields. startTest waits for
 * heroIdle, then runs four coroutines in order inside one test-case group, and each coroutine
 * resets the battlefield before it acts. The valid-point case calls Bombing.getValidPoints
 * directly. The ally and enemy cases place one bomber among 1-hp units and compare the unit count
 * after the endOfBattleStart state. Chessmen are built as ChessmanData by the two helpers at the
 * end and handed to the battlefield as JSON in each start record's customize field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestBombing : GamePlayTestScript {
    #region override
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Base test");
        // Awaiting each case through StartCoroutine keeps the cases strictly sequential, so one
        // case's resetBattlefield never overlaps another case's battle.
        yield return StartCoroutine(testValidPoints());
        yield return StartCoroutine(testAllies());
        yield return StartCoroutine(testEnemies());
        yield return StartCoroutine(testAnimation());
        endTestCaseGroup();
    }
    #endregion override

    IEnumerator testValidPoints() {
        resetBattlefield();
        // The origin is passed as the bombing position; the checks below expect 21 points with the
        // four cells (0,0), (1,0), (0,1) and (1,1) absent, so changing the excluded area means
        // changing both the count and these lookups.
        List<Vector3> validPoints = Bombing.getValidPoints(gm, Vector3.zero);
        test(validPoints.Count, 21, "There should be 25-4 valid points");
        test(validPoints.Contains(new Vector3(0, 0)), false, "0,0 should be invalid");
        test(validPoints.Contains(new Vector3(1, 0)), false, "1,0 should be invalid");
        test(validPoints.Contains(new Vector3(0, 1)), false, "0,1 should be invalid");
        test(validPoints.Contains(new Vector3(1, 1)), false, "1,1 should be invalid");
        yield return null;
    }

    IEnumerator testAllies() {
        // Thirteen cells in a checkerboard pattern (3+2+3+2+3 per row); index 0 at the origin
        // holds the bomber and the other twelve hold 1-hp allies.
        Vector3[] points = {
            new Vector3(0, 0), new Vector3(2, 0), new Vector3(4, 0), 
             new Vector3(1, 1), new Vector3(3, 1), 
            new Vector3(0, 2), new Vector3(2, 2), new Vector3(4, 2), 
             new Vector3(1, 3), new Vector3(3, 3), 
            new Vector3(0, 4), new Vector3(2, 4), new Vector3(4, 4), 
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // bombData(3, 1) asks for three bombs of 1 damage each, which matches the 1 hp given to
        // every other unit below.
        startData[0].customize = bombData(3, 1).toJson();
        for (int i = 1; i < points.Length; i++) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultData(1).toJson();
        }
        resetBattlefield(startData);
        yield return pass("endOfBattleStart");
        // The count includes the bomber itself, so this only proves that at least one of the 13
        // units was removed, not which ones or how many.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count < points.Length, true, "Allies should be killed");
        // Returning to heroIdle before exiting lets the next case reset from a settled state.
        yield return waitForState("heroIdle");
    }

    IEnumerator testEnemies() {
        Vector3[] points = {
            new Vector3(0, 0), new Vector3(2, 0), new Vector3(4, 0), 
             new Vector3(1, 1), new Vector3(3, 1), 
            new Vector3(0, 2), new Vector3(2, 2), new Vector3(4, 2), 
             new Vector3(1, 3), new Vector3(3, 3), 
            new Vector3(0, 4), new Vector3(2, 4), new Vector3(4, 4), 
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = bombData(3, 1).toJson();
        for (int i = 1; i < points.Length; i++) {
            // Same layout as testAllies; the only difference is that the twelve targets belong to
            // the Dungeon camp.
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(1).toJson();
        }
        resetBattlefield(startData);
        yield return pass("endOfBattleStart");
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count < points.Length, true, "Enemies should be killed");
        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// A lone bomber at (2,2) with no other units; this case makes no test call and only runs until
    /// heroIdle is reached.
    /// </summary>
    IEnumerator testAnimation() {
        Vector3 point = new Vector3(2, 2);
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
        startData[0].customize = bombData(3, 1).toJson();
        resetBattlefield(startData);
        yield return pass("heroIdle");
    }

    /// <summary>
    /// Plain unit with zero power and the given hp, whose only component is the MoveToBattlefield
    /// action.
    /// </summary>
    ChessmanData defaultData(float hp) {
        ChessmanData c = new ChessmanData();
        c.id = "0";
        c.type = Chessman.ChessmanType.Unit;
        c.atlas = "chessman atlas 0";
        c.sprite = "chessman 0";
        c.power = c.originalPower = 0;
        c.hp = c.maxHp = hp;
        c.components = new ChessmanComponentData[1];
        c.components[0] = new ChessmanComponentData();
        c.components[0].type = ChessmanComponent.Type.ChessmanAction;
        c.components[0].name = "MoveToBattlefield";
        return c;
    }

    /// <summary>
    /// Same base as defaultData with hp fixed at 1, plus a BattleStart component named Bombing; num
    /// and damage are stored as strings under amount and damage, so (3, 1) gives "3" and "1".
    /// </summary>
    ChessmanData bombData(int num, float damage) {
        ChessmanData c = new ChessmanData();
        c.id = "0";
        c.type = Chessman.ChessmanType.Unit;
        c.atlas = "chessman atlas 0";
        c.sprite = "chessman 0";
        c.power = c.originalPower = 0;
        c.hp = c.maxHp = 1;
        c.components = new ChessmanComponentData[2];
        c.components[0] = new ChessmanComponentData();
        c.components[0].type = ChessmanComponent.Type.ChessmanAction;
        c.components[0].name = "MoveToBattlefield";
        c.components[1] = new ChessmanComponentData();
        c.components[1].type = ChessmanComponent.Type.BattleStart;
        c.components[1].name = "Bombing";
        c.components[1].param = new Dictionary<string, string>();
        c.components[1].param["amount"] = num.ToString();
        c.components[1].param["damage"] = damage.ToString();
        return c;
    }
}
