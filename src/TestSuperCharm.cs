/*
 * Checks the SuperCharm component, which units carry as a BattleStart component instead of gaining
 * it by being played from a hand. Every scenario places its units directly with resetBattlefield,
 * lets the game run on to a later state, and then checks hp or camp. startTest waits for heroIdle
 * and awaits each scenario inside its own test case group, so one finishes before the next begins.
 * The data builders at the end match those in TestCharm, plus the SuperCharm unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestSuperCharm : GamePlayTestScript {
    public TestSuperCharm() {
    }
    
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Test range");
        yield return StartCoroutine(testRange());
        endTestCaseGroup();
        startTestCaseGroup("Test charm a charm unit");
        yield return StartCoroutine(testCharmACharm());
        endTestCaseGroup();
        startTestCaseGroup("Test mascot");
        yield return StartCoroutine(testMoscot());
        endTestCaseGroup();
        startTestCaseGroup("Test elite");
        yield return StartCoroutine(testElite());
        endTestCaseGroup();

    }

    /// <summary>
    /// A hero super charm stands at (0,0), a dungeon unit at (4,4), four columns and four rows
    /// away, and a 4-hp hero unit beside it at (4,3). Both 4-hp units are expected to end the turn
    /// at full hp. The test reads this as the far unit having been charmed, so the two neighbours
    /// never fight.
    /// </summary>
    private IEnumerator testRange() {
        var points = new Vector3[] {
            new Vector3(0, 0), // Hero super charm
            new Vector3(4, 4), // Dungeon unit, testing the range
            new Vector3(4, 3) // Dungeon unit, ally
        };
        var data = new DungeonChessmanStartData[points.Length];
        data[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero) { customize = superCharmData().toJson() };
        data[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon) { customize = defaultData(4).toJson() };
        data[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero) { customize = defaultData(4).toJson() };
        resetBattlefield(data);
        yield return pass("heroIdle");
        var c1 = gm.bf.unitController.getChessman(points[1]);
        var c2 = gm.bf.unitController.getChessman(points[2]);
        test(c1.hp, c1.maxHp, "No combat since C1 should be charmed");
        test(c2.hp, c2.maxHp, "No combat since C1 should be charmed");
    }

    /// <summary>
    /// A hero super charm at (0,0) and a 4-hp hero unit at (4,4) face two dungeon units at (4,3)
    /// and (3,4) that carry SuperCharm too. Those two have 1 hp each. Full hp after the turn is
    /// read as their having been charmed rather than attacked by the hero unit beside them.
    /// </summary>
    private IEnumerator testCharmACharm() {
        var points = new Vector3[] {
            new Vector3(0, 0), // Hero super charm
            new Vector3(4, 4),
            new Vector3(4, 3),
            new Vector3(3, 4),
        };
        var data = new DungeonChessmanStartData[points.Length];
        data[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero) { customize = superCharmData().toJson() };
        data[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero) { customize = defaultData(4).toJson() };
        data[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon) { customize = superCharmData().toJson() };
        data[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon) { customize = superCharmData().toJson() };
        resetBattlefield(data);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c2 = gm.bf.unitController.getChessman(points[2]);
        var c3 = gm.bf.unitController.getChessman(points[3]);
        var oneTimeParam = new Hashtable();
        oneTimeParam.Add("target", c2);
        yield return pass("heroIdle");
        test(c2.hp, c2.maxHp, "C2 should be charmed");
        test(c3.hp, c3.maxHp, "C3 should be charmed");
    }

    /// <summary>
    /// The camp is checked at endOfBattleStart because SuperCharm runs as a BattleStart component.
    /// The closing wait brings the game back to heroIdle for the next group.
    /// </summary>
    private IEnumerator testMoscot() {
        resetBattlefield();
        var points = new Vector3[] {
            new Vector3(2, 2), // mascot
            new Vector3(1, 1) // super charm
        };
        var data = new DungeonChessmanStartData[2];
        data[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon) {customize = mascotData().toJson() };
        data[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero) {customize = superCharmData().toJson() };
        resetBattlefield(data);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        yield return pass("endOfBattleStart");
        test(c0.camp, DCPlayer.Camp.Dungeon, "Charm should not apply to a mascot");
        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// Same order of states as testMoscot, with an Elite dungeon target that SuperCharm is expected
    /// to skip.
    /// </summary>
    private IEnumerator testElite() {
        resetBattlefield();
        var points = new Vector3[] {
            new Vector3(2, 2), // elite
            new Vector3(1, 1) // super charm
        };
        var data = new DungeonChessmanStartData[2];
        data[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon) { customize = eliteData().toJson() };
        data[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero) { customize = superCharmData().toJson() };
        resetBattlefield(data);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        yield return pass("endOfBattleStart");
        test(c0.camp, DCPlayer.Camp.Dungeon, "Charm should not apply to a elite");
        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// Same unit template as in TestCharm: power 1, hp and maxHp set to the argument, with
    /// MoveToBattlefield and AttackNearOne.
    /// </summary>
    ChessmanData defaultData(float hp) {
        return new ChessmanData() {
            id = "0",
            type = Chessman.ChessmanType.Unit,
            atlas = "chessman atlas 0",
            sprite = "chessman 0",
            power = 1,
            originalPower = 1,
            hp = hp,
            maxHp = hp,
            components = new ChessmanComponentData[] { 
                new ChessmanComponentData() {
                    type = ChessmanComponent.Type.ChessmanAction,
                    name = "MoveToBattlefield",
                },
                new ChessmanComponentData() {
                    type = ChessmanComponent.Type.UnitCombat,
                    name = "AttackNearOne",
                }
            }
        };
    }

    /// <summary>
    /// SuperCharm unit: a 1-hp fighter that also carries a SuperCharm BattleStart component with no
    /// params. Every scenario here places it on the board directly.
    /// </summary>
    private ChessmanData superCharmData() {
        return new ChessmanData() {
            id = "0",
            type = Chessman.ChessmanType.Unit,
            atlas = "chessman atlas 0",
            sprite = "chessman 0",
            power = 1,
            originalPower = 1,
            hp = 1f,
            maxHp = 1f,
            components = new ChessmanComponentData[] {
                new ChessmanComponentData() {
                    type = ChessmanComponent.Type.ChessmanAction,
                    name = "MoveToBattlefield",
                },
                new ChessmanComponentData() {
                    type = ChessmanComponent.Type.UnitCombat,
                    name = "AttackNearOne",
                },
                new ChessmanComponentData() {
                    type = ChessmanComponent.Type.BattleStart,
                    name = "SuperCharm"
                }
            }
        };
    }

    /// <summary>
    /// Elite target with no UnitCombat component. The Elite condition is what SuperCharm is
    /// expected to skip.
    /// </summary>
    private ChessmanData eliteData() {
        return new ChessmanData() {
            id = "0",
            type = Chessman.ChessmanType.Unit,
            atlas = "chessman atlas 0",
            sprite = "chessman 0",
            power = 1,
            originalPower = 1,
            hp = 1f,
            maxHp = 1f,
            components = new ChessmanComponentData[] { 
                new ChessmanComponentData() {
                    type = ChessmanComponent.Type.ChessmanAction,
                    name = "MoveToBattlefield",
                }
            },
            conditions = new ConditionData[] {
                new ConditionData() {
                    name = "Elite"
                }
            }
        };
    }

    /// <summary>
    /// Mascot target, built like eliteData but with the Mascot condition.
    /// </summary>
    private ChessmanData mascotData() {
        return new ChessmanData() {
            id = "0",
            type = Chessman.ChessmanType.Unit,
            atlas = "chessman atlas 0",
            sprite = "chessman 0",
            power = 1,
            originalPower = 1,
            hp = 1f,
            maxHp = 1f,
            components = new ChessmanComponentData[] { 
                new ChessmanComponentData() {
                    type = ChessmanComponent.Type.ChessmanAction,
                    name = "MoveToBattlefield",
                }
            },
            conditions = new ConditionData[] {
                new ConditionData() {
                    name = "Mascot"
                }
            }
        };
    }
}
