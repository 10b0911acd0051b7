using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs checks for Hyakka, a BattleStart skill that hits enemies in the lines running out from its
/// user, passes through the units it hits, and skips allies and mascots.
/// </summary>
public class TestHyakka : GamePlayTestScript {
    public TestHyakka() {
    }
    
    public override System.Collections.IEnumerator startTest() {
        yield return waitForState("heroIdle");
        
        startTestCaseGroup("base test");
        yield return StartCoroutine(testCampAndPassthrough());
        yield return StartCoroutine(testMascotAndOutSide());
        endTestCaseGroup();
        
        startTestCaseGroup("test zero hp");
        yield return StartCoroutine(testZeroHp());
        endTestCaseGroup();
        
        // An extra pass at the end lets the last case's turn finish before the script completes.
        yield return pass("heroIdle");
    }
    
    /// <summary>
    /// The user stands at (2,2). (0,0) is a diagonal ally, (3,1) and (4,4) are enemies on
    /// diagonals, and (4,0) is an enemy off every line.
    /// </summary>
    private System.Collections.IEnumerator testCampAndPassthrough() {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),  // me
            new Vector3(0, 0),
            new Vector3(3, 1),
            new Vector3(4, 0),
            new Vector3(4, 4)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultChessmanData(10).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultChessmanData(10).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultChessmanData(10).toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
        startData[4].customize = defaultChessmanData(10).toJson();
        resetBattlefield(startData);
        
        // The units are fetched before the pass, because the skill fires when the battle starts
        // during that pass.
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);
        Chessman c4 = gm.bf.unitController.getChessman(points[4]);
        yield return pass("heroIdle");
        test(c1.hp, c1.maxHp, "should not attack ally");
        // (3,1) is on the diagonal toward (4,0), so it is hit for the power of 1.
        test(c2.hp, c2.maxHp - 1, "should hit c2");
        // (4,0) is not on any line from (2,2), so it stays at full hp.
        test(c3.hp, c3.maxHp, "should not hit c3");
        test(c4.hp, c4.maxHp - 1, "should hit c4");
    }
    
    /// <summary>
    /// The user is at the corner (0,0); the only diagonal from it runs through (4,4), which holds a
    /// mascot, and the enemies at (1,0) and (0,1) are orthogonal neighbours.
    /// </summary>
    private System.Collections.IEnumerator testMascotAndOutSide() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),
            new Vector3(4, 4),
            new Vector3(1, 0),
            new Vector3(0, 1)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = mascotData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultChessmanData(10).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultChessmanData(10).toJson();
        resetBattlefield(startData);
        
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);
        yield return pass("heroIdle");
        test(c1.hp, c1.maxHp, "cannot hit mascot");
        test(c2.hp, c2.maxHp, "cannot hit since c2 isn't on the path");
        test(c3.hp, c3.maxHp, "cannot hit since c3 isn't on the path");
    }
    
    /// <summary>
    /// Two users at (1,1) and (3,1) both hit (2,2) for 5 each, so its 2 hp reach 0 well before
    /// (1,3), which lies beyond it on the diagonal from (3,1).
    /// </summary>
    private System.Collections.IEnumerator testZeroHp() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 1),  // me
            new Vector3(3, 1),  // me
            new Vector3(2, 2),
            new Vector3(1, 3)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(5).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testData(5).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultChessmanData(2).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultChessmanData(10).toJson();
        resetBattlefield(startData);
        
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);
        yield return pass("heroIdle");
        test(c2.hp, 0f, "c2 should be killed");
        // Once a target has reached 0 hp the attack stops there instead of passing through.
        test(c3.hp, c3.maxHp, "shuriken cannot pass through zero hp target");
    }
    
    /// <summary>
    /// Sets hp and maxHp together so every unit starts at full health, which the hp == maxHp checks
    /// depend on.
    /// </summary>
    private ChessmanData defaultChessmanData(float hp) {
        ChessmanData cData = defaultChessmanData();
        cData.hp = cData.maxHp = hp;
        return cData;
    }
    
    private ChessmanData mascotData() {
        ChessmanData cData = defaultChessmanData();
        cData.conditions = new ConditionData[1];
        cData.conditions[0] = new ConditionData();
        cData.conditions[0].name = "Mascot";
        return cData;
    }
    
    /// <summary>
    /// The power parameter is the damage each hit deals; the tests expect a drop of exactly power.
    /// </summary>
    private ChessmanData testData(float power) {
        ChessmanData cData = defaultChessmanData();
        cData.components = new ChessmanComponentData[1];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.BattleStart;
        cData.components[0].name = "Hyakka";
        cData.components[0].param = new Dictionary<string, string>();
        cData.components[0].param["power"] = power.ToString();
        return cData;
    }
}
