/*
 * Runs scripted gameplay checks on the Charm component and on the Charmed state it leaves on a
 * unit. startTest waits for the heroIdle state, then awaits each scenario coroutine in turn inside
 * a named test case group. Every scenario rebuilds the board with resetBattlefield. Most of them
 * also deal the hero a fixed hand, play a card and check camps, power, hp or component counts with
 * test. The private builders at the end produce the ChessmanData each unit is placed with,
 * serialized into the customize field of its start entry. All scenarios act on the shared game
 * state reached through gm, so each one resets what it relies on before acting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestCharm : GamePlayTestScript {
    public TestCharm() {
    }

    /// <summary>
    /// Each group is awaited through StartCoroutine, so scenarios run strictly one after another.
    /// The first wait keeps any scenario from acting before the hero's first idle state.
    /// </summary>
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Test combat");
        yield return StartCoroutine(testCombat());
        endTestCaseGroup();
        startTestCaseGroup("Test two turns");
        yield return StartCoroutine(testTwoTurns());
        endTestCaseGroup();
        startTestCaseGroup("Test double charm");
        yield return StartCoroutine(testDoubleCharm());
        endTestCaseGroup();
        startTestCaseGroup("Test target");
        yield return StartCoroutine(testAlly());
        yield return StartCoroutine(testElite());
        yield return StartCoroutine(testMoscot());
        endTestCaseGroup();
        startTestCaseGroup("Test camp hp");
        yield return StartCoroutine(testLoseMorale());
        endTestCaseGroup();
        startTestCaseGroup("Test aura");
        yield return StartCoroutine(testAura());
        yield return StartCoroutine(testAuraEffect());
        endTestCaseGroup();
        startTestCaseGroup("Test enemy count");
        yield return StartCoroutine(testAmountLessThanEnemyCount());
        yield return StartCoroutine(testAmountEqualToEnemyCount());
        yield return StartCoroutine(testAmountMoreThanEnemyCount());
        yield return StartCoroutine(testNoEnemy());
        endTestCaseGroup();
    }

    /// <summary>
    /// Two 1-hp dungeon units stand side by side at (2,2) and (3,2) while a one-target charm is
    /// played at (1,1). The test expects the charm to take one of them and the pair to fight each
    /// other during the turn.
    /// </summary>
    private IEnumerator testCombat() {
        var points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2), // charm
            new Vector3(1, 1)
        };
        Chessman c0;
        {
            // Two charm cards are dealt once here; the second block below does not deal again and
            // plays hand index 1.
            resetHeroHand(new List<ChessmanData>() { charmData("1"), charmData("1") });
            yield return pass("heroIdle");
            var data = new DungeonChessmanStartData[] {
                new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon) {customize = defaultData(1).toJson() },
                new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon) {customize = defaultData(1).toJson() }
            };
            resetBattlefield(data);
            yield return playHandChessmanOn(0, points[2]);
            // A count of 2 with amount 1 means the charmer itself plus exactly one converted
            // dungeon unit.
            test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 2, "Should charm an enemy");
            yield return pass("heroIdle");
            // tryGetChessman returning false means no unit stands on (3,2) after the turn, so the
            // unit there is expected to have died. The unit on (2,2) must still be there, back in
            // the dungeon camp.
            test(gm.bf.unitController.tryGetChessman(points[1], out c0), false, "Charmed unit should kill its ally");
            test(gm.bf.unitController.getChessman(points[0]).camp, DCPlayer.Camp.Dungeon, "Should return to dungeon camp");
        }
        {
            // The same two units are listed in reverse order, and this time the unit at (2,2) is
            // the one expected to be gone after the turn.
            var data = new DungeonChessmanStartData[] {
                new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon) {customize = defaultData(1).toJson() },
                new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon) {customize = defaultData(1).toJson() }
            };
            resetBattlefield(data);
            yield return playHandChessmanOn(1, points[2]);
            yield return pass("heroIdle");
            test(gm.bf.unitController.tryGetChessman(points[0], out c0), false, "Charmed unit should be killed by its ally");
        }
    }

    /// <summary>
    /// The Charmed component is attached directly, with no card played, to test its lifetime on its
    /// own. The camp should flip to hero at once, revert after one pass, stay reverted after a
    /// second pass, and the component should then be gone.
    /// </summary>
    private IEnumerator testTwoTurns() {
        var points = new Vector3[] {
            new Vector3(0, 0)
        };
        {
            var data = new DungeonChessmanStartData[] {
                new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon) {customize = defaultData(1).toJson() }
            };
            resetBattlefield(data);
            var data1 = new ChessmanComponentData();
            // Charmed is registered as a BattleEnd component, and the test reads the unit's
            // IBattleEnd components to tell whether it is still attached.
            data1.type = ChessmanComponent.Type.BattleEnd;
            data1.name = "Charmed";
            var c0 = gm.bf.unitController.getChessman(points[0]);
            c0.addComponent(data1);
            test(c0.camp, DCPlayer.Camp.Hero, "Should change camp to hero");
            yield return pass("heroIdle");
            test(c0.camp, DCPlayer.Camp.Dungeon, "Should return to dungeon camp");
            yield return pass("heroIdle");
            test(c0.camp, DCPlayer.Camp.Dungeon, "Charmed should work for only one turn");
            test(c0.getComponents<IBattleEnd>().Count, 0, "Charmed should be removed");
            yield return null;
        }
    }

    /// <summary>
    /// Adding Charmed to a unit that already has it is expected to flip the camp back rather than
    /// stack. The camp should read hero after the first add, dungeon after the second, and still
    /// dungeon after the turn. The same data1 object is passed both times.
    /// </summary>
    private IEnumerator testDoubleCharm() {
        var points = new Vector3[] {
            new Vector3(0, 0)
        };
        {
            var data = new DungeonChessmanStartData[] {
                new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon) {customize = defaultData(1).toJson() }
            };
            resetBattlefield(data);
            var data1 = new ChessmanComponentData();
            data1.type = ChessmanComponent.Type.BattleEnd;
            data1.name = "Charmed";
            var c0 = gm.bf.unitController.getChessman(points[0]);
            c0.addComponent(data1);
            test(c0.camp, DCPlayer.Camp.Hero, "Should change to hero camp");
            c0.addComponent(data1);
            test(c0.camp, DCPlayer.Camp.Dungeon, "Should change to dungeon camp");
            yield return pass("heroIdle");
            test(c0.camp, DCPlayer.Camp.Dungeon, "Should revert to dungeon camp");
        }
    }

    /// <summary>
    /// A one-target charm is played at (1,1) beside a unit that is already in the hero camp. That
    /// unit is expected to gain no IBattleEnd component.
    /// </summary>
    private IEnumerator testAlly() {
        resetBattlefield();
        var points = new Vector3[] {
            new Vector3(2, 2), // ally
            new Vector3(1, 1)
        };
        resetHeroHand(new List<ChessmanData>() { charmData("1") });
        yield return pass("heroIdle");
        var data = new DungeonChessmanStartData[] {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero) {customize = defaultData(1).toJson() }
        };
        resetBattlefield(data);
        yield return playHandChessmanOn(0, points[1]);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        // The expected value is null rather than an empty list, so this check depends on
        // getComponents yielding null when nothing of that type is attached.
        test(c0.getComponents<IBattleEnd>(), null, "Charm should not apply to an ally");
    }

    /// <summary>
    /// Same layout as testAlly, but the target is a dungeon unit built with the Elite condition,
    /// which the charm is expected to skip.
    /// </summary>
    private IEnumerator testElite() {
        resetBattlefield();
        var points = new Vector3[] {
            new Vector3(2, 2), // elite
            new Vector3(1, 1)
        };
        resetHeroHand(new List<ChessmanData>() { charmData("1") });
        yield return pass("heroIdle");
        var data = new DungeonChessmanStartData[] {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon) {customize = eliteData().toJson() }
        };
        resetBattlefield(data);
        yield return playHandChessmanOn(0, points[1]);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        test(c0.getComponents<IBattleEnd>(), null, "Charm should not apply to an elite");
    }

    /// <summary>
    /// Same layout again, with a dungeon target carrying the Mascot condition, which the charm is
    /// expected to skip.
    /// </summary>
    private IEnumerator testMoscot() {
        resetBattlefield();
        var points = new Vector3[] {
            new Vector3(2, 2), // mascot
            new Vector3(1, 1)
        };
        resetHeroHand(new List<ChessmanData>() { charmData("1") });
        yield return pass("heroIdle");
        var data = new DungeonChessmanStartData[] {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon) {customize = mascotData().toJson() }
        };
        resetBattlefield(data);
        yield return playHandChessmanOn(0, points[1]);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        test(c0.getComponents<IBattleEnd>(), null, "Charm should not apply to a mascot");
    }

    /// <summary>
    /// Both camps start at 200 hp. The unit at (2,2) has 1 hp and a LoseMoraleOnLeave component
    /// worth 10, and a 1-hp attacker stands at (3,3). Once the charmed unit dies during the turn,
    /// the loss is expected to be charged to the hero camp.
    /// </summary>
    private IEnumerator testLoseMorale() {
        var loseScore = 10f;
        {
            gm.hero.campHp = 200;
            gm.dungeon.campHp = 200;
            resetBattlefield();
            var points = new Vector3[] {
                new Vector3(2, 2), // die after charmed
                new Vector3(3, 3),
                new Vector3(1, 1)
            };
            resetHeroHand(new List<ChessmanData>() { charmData("1") });
            yield return pass("heroIdle");
            var data = new DungeonChessmanStartData[] {
                new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon) { customize = loseMoraleData(loseScore).toJson() },
                new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon) { customize = defaultData(1).toJson() }
            };
            resetBattlefield(data);
            yield return playHandChessmanOn(0, points[2]);
            yield return pass("heroIdle");
            // The expected value is maxCampHp minus 10, measured from maxCampHp rather than from
            // the 200 assigned above.
            test(gm.hero.campHp, gm.hero.maxCampHp - loseScore, "Charm should apply to lose morale");
        }
    }

    /// <summary>
    /// Checks that a power aura follows its owner's camp. The dungeon aura unit (+1) played at
    /// (2,2) buffs the dungeon unit c1 at (3,2). The charm played at (1,2) is then expected to move
    /// the bonus off c1 and onto the charmer c2, and to move it back after the turn.
    /// </summary>
    private IEnumerator testAura() {
        resetBattlefield();
        var points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
            new Vector3(1, 2) // charm
        };
        resetDungeonHand(new List<ChessmanData>() { powerAuraChessmanData(1f) });
        resetHeroHand(new List<ChessmanData>() { charmData("1") });
        yield return pass("heroIdle");
        var data = new DungeonChessmanStartData[] { new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon) { customize = defaultData(1).toJson() } };
        resetBattlefield(data);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        yield return playDungeonHandOn(0, points[0]);
        // With originalPower 1 from defaultData and additionPower 1, c1 is expected at 2.
        test(c1.power, c1.originalPower + 1f, "C1 should power up by power aura");
        yield return playHandChessmanOn(0, points[2]);
        var c2 = gm.bf.unitController.getChessman(points[2]);
        // Aura effect should be removed since power aura owner become a hero unit
        test(c1.power, c1.originalPower, "Power aura effect should be removed since power aura owner was changed");
        // c2 is the charmer just played at (1,2). charmData gives it originalPower 1, so it is
        // expected at 2 while the aura owner stands in the hero camp.
        test(c2.power, c2.originalPower + 1f, "C2 should power up by power aura (charmed)");
        yield return pass("heroIdle");
        // After one turn the aura owner is a dungeon unit again and the bonus is expected back on
        // c1 (2), with c2 back to 1.
        test(c1.power, c1.originalPower + 1f, "Aura effect should return to its owner");
        test(c2.power, c2.originalPower, "Aura effect should return to its owner");
    }

    /// <summary>
    /// Same setup as testAura, but the charm is played at (4,2), beside c1 rather than beside the
    /// aura owner. c1 is expected to lose its +1 while it is in the hero camp and regain it after
    /// the turn.
    /// </summary>
    private IEnumerator testAuraEffect() {
        resetBattlefield();
        var points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
            new Vector3(4, 2) // charm
        };
        resetDungeonHand(new List<ChessmanData>() { powerAuraChessmanData(1f) });
        resetHeroHand(new List<ChessmanData>() { charmData("1") });
        yield return pass("heroIdle");
        var data = new DungeonChessmanStartData[] { new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon) { customize = defaultData(1).toJson() } };
        resetBattlefield(data);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        yield return playDungeonHandOn(0, points[0]);
        test(c1.power, c1.originalPower + 1f, "C1 should power up by power aura");
        yield return playHandChessmanOn(0, points[2]);
        test(c1.power, c1.originalPower, "Power aura effect should be removed since camp was changed");
        yield return pass("heroIdle");
        test(c1.power, c1.originalPower + 1f, "Aura effect should return to its owner");
    }

    /// <summary>
    /// Four 4-hp dungeon units surround (2,2) on all four sides, and a one-target charm lands in
    /// the middle. heroDrawFullHand runs after the hand is reset.
    /// </summary>
    private IEnumerator testAmountLessThanEnemyCount() {
        var points = new Vector3[] {
            new Vector3(1, 2),
            new Vector3(3, 2),
            new Vector3(2, 1),
            new Vector3(2, 3)
        };
        var data = new DungeonChessmanStartData[points.Length];
        data[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon) { customize = defaultData(4).toJson() };
        data[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon) { customize = defaultData(4).toJson() };
        data[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon) { customize = defaultData(4).toJson() };
        data[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon) { customize = defaultData(4).toJson() };
        resetBattlefield(data);
        resetHeroHand(new List<ChessmanData>() { charmData("1") });
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, new Vector3(2, 2));
        // A count of 2 is the charmer plus one converted unit, so amount "1" must take exactly one
        // of the four neighbours.
        test(GamePlayManager.instance.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2, "One of dungeon units should be changed to hero");
    }

    /// <summary>
    /// With amount "2" and exactly two enemies on the board, both are expected to turn hero.
    /// </summary>
    private IEnumerator testAmountEqualToEnemyCount() {
        var points = new Vector3[] {
            new Vector3(1, 2),
            new Vector3(3, 2)
        };
        var data = new DungeonChessmanStartData[points.Length];
        data[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon) { customize = defaultData(4).toJson() };
        data[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon) { customize = defaultData(4).toJson() };
        resetBattlefield(data);
        resetHeroHand(new List<ChessmanData>() { charmData("2") });
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, new Vector3(2, 2));
        var c1 = gm.bf.unitController.getChessman(points[0]);
        var c2 = gm.bf.unitController.getChessman(points[1]);
        test(c1.camp, DCPlayer.Camp.Hero, "c1 should be changed to hero");
        test(c2.camp, DCPlayer.Camp.Hero, "c2 should be changed to hero");
    }

    /// <summary>
    /// Amount "2" against a single enemy: the lone unit is still expected to turn hero, so a
    /// surplus amount must not stop the charm.
    /// </summary>
    private IEnumerator testAmountMoreThanEnemyCount() {
        var points = new Vector3[] {
            new Vector3(1, 2)
        };
        var data = new DungeonChessmanStartData[points.Length];
        data[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon) { customize = defaultData(4).toJson() };
        resetBattlefield(data);
        resetHeroHand(new List<ChessmanData>() { charmData("2") });
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, new Vector3(2, 2));
        var c1 = gm.bf.unitController.getChessman(points[0]);
        test(c1.camp, DCPlayer.Camp.Hero, "c1 should be changed to hero");
    }

    /// <summary>
    /// Plays a charm on an empty board with no test call; the scenario only has to run through to
    /// its end.
    /// </summary>
    private IEnumerator testNoEnemy() {
        resetBattlefield();
        resetHeroHand(new List<ChessmanData>() { charmData("1") });
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, new Vector3(2, 2));
    }

    /// <summary>
    /// Plain unit template with power 1, hp and maxHp both set to the argument, and the
    /// MoveToBattlefield and AttackNearOne components.
    /// </summary>
    private ChessmanData defaultData(float hp) {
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
    /// Charm card: a 1-hp unit with the same two components as defaultData plus Charm, triggered on
    /// DidEnterBattlefield. Component params form a string-to-string dictionary, so amount is
    /// passed as text; for example, "2" asks for two enemies.
    /// </summary>
    private ChessmanData charmData(string enemyAmount) {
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
                    type = ChessmanComponent.Type.DidEnterBattlefield,
                    name = "Charm",
                    param = new Dictionary<string, string>()
                    {
                        { "amount", enemyAmount }
                    }
                }
            }
        };
    }

    /// <summary>
    /// Elite target with no UnitCombat component, so it does not attack. The Elite condition is
    /// what the charm is expected to skip.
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

    /// <summary>
    /// 1-hp unit whose LeaveBattlefield component costs camp hp. loseScore is stored through
    /// ToString, so 10f becomes "10".
    /// </summary>
    private ChessmanData loseMoraleData(float loseScore) {
        return new ChessmanData() {
            id = "0",
            type = Chessman.ChessmanType.Unit,
            power = 1,
            originalPower = 1,
            hp = 1f,
            maxHp = 1f,
            atlas = "chessman atlas 0",
            sprite = "chessman 0",
            components = new ChessmanComponentData[] { 
                new ChessmanComponentData() {
                    type = ChessmanComponent.Type.LeaveBattlefield,
                    name = "LoseMoraleOnLeave",
                    param = new Dictionary<string, string>() { { "loseScore", loseScore.ToString() } }
                }
            }
        };
    }

    /// <summary>
    /// Aura carrier with 4 hp. The PowerAura param additionPower carries the bonus as text, so
    /// powerAuraChessmanData(1f) stores "1" and the tests expect power 1 + 1 = 2 on affected units.
    /// </summary>
    private ChessmanData powerAuraChessmanData(float power) {
        return new ChessmanData() {
            id = "0",
            type = Chessman.ChessmanType.Unit,
            power = 1,
            originalPower = 1,
            hp = 4,
            maxHp = 4,
            atlas = "chessman atlas 0",
            sprite = "chessman 0",
            components = new ChessmanComponentData[] {
                new ChessmanComponentData () {
                    type = ChessmanComponent.Type.ChessmanAction,
                    name = "MoveToBattlefield",
                    param = new Dictionary<string, string>()
                    {
                        { "id", "0" }
                    }
                },
                new ChessmanComponentData () {
                    type = ChessmanComponent.Type.Aura,
                    name = "PowerAura",
                    param = new Dictionary<string, string>()
                    {
                        { "additionPower", power.ToString() }
                    }
                }
            }
        };
    } 
}
