/*
 * Exercises the HolyCross component, which heals friendly chessmen when a leader skill is used on
 * the chessman carrying it. startTest runs each case as a coroutine in sequence. Each case
 * therefore begins from a battlefield and hero hand it resets itself. A case lays out chessmen
 * with DungeonChessmanStartData, whose customize field holds a ChessmanData serialized to JSON. It
 * then gives the hero a leader whose skill is ImpCastTaunt, fires that skill at a chosen point and
 * compares hp values. The helpers at the bottom build that ChessmanData: a HolyCross holder, plain
 * units, a Resonance attacker and the leader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestHolyCross : GamePlayTestScript {

    public TestHolyCross() {
    }

    public override IEnumerator startTest() {
        // Blocks until the game state is heroIdle before any case resets the board.
        yield return waitForState("heroIdle");

        startTestCaseGroup("animation");
        // Each StartCoroutine is yielded, so a case finishes, including its leader skill, before
        // the next one rebuilds the battlefield.
        yield return StartCoroutine(testAnimation0());
        yield return StartCoroutine(testAnimation1());
        endTestCaseGroup();

        startTestCaseGroup("test target");
        yield return StartCoroutine(testEnemy());
        yield return StartCoroutine(testZeroHpTarget());
        yield return StartCoroutine(testZeroHp());
        yield return StartCoroutine(testSelf());
        yield return StartCoroutine(testNotInRange());
        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    /*
     * test HolyCross's animation.
     */
    IEnumerator testAnimation0() {
        // A cross of radius 2 centred on the HolyCross holder at (2,2): four cells along the row
        // and four along the column, so the heal is checked at distances 1 and 2 in every
        // direction.
        Vector3[] points = new Vector3[9] {
            new Vector3(2f, 2f), // leader

            new Vector3(0f, 2f),
            new Vector3(1f, 2f),
            new Vector3(3f, 2f),
            new Vector3(4f, 2f),

            new Vector3(2f, 0f),
            new Vector3(2f, 1f),
            new Vector3(2f, 3f),
            new Vector3(2f, 4f)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(2f).toJson();

        // Every other cell gets a hero unit at 1 of 9 hp, so a heal of 2 lands on 3 without
        // reaching the cap.
        for (int i = 1; i < points.Length; i++) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultChessmanData(1f, 9f).toJson();
        }
        resetBattlefield(startData);

        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData());
        resetHeroHand(null, leaders);
        // Leader 0 uses its skill on the holder's own cell, and the heal is then expected on all
        // eight arm cells: 1 + 2 = 3.
        yield return useLeaderSkillOn(0, points[0], 0);
        for (int i = 1; i < points.Length; i++) {
            test(gm.bf.unitController.getChessman(points[i]).hp, 3f, "should add hp");
        }
    }

    IEnumerator testAnimation1() {
        // Same check with the holder in the (0,0) corner, where only the right and up arms fit on
        // the board; here every cell out to distance 4 on both arms is expected to go from 1 to 3
        // hp.
        Vector3[] points = new Vector3[9] {
            new Vector3(0f, 0f), // leader

            new Vector3(1f, 0f),
            new Vector3(2f, 0f),
            new Vector3(3f, 0f),
            new Vector3(4f, 0f),

            new Vector3(0f, 1f),
            new Vector3(0f, 2f),
            new Vector3(0f, 3f),
            new Vector3(0f, 4f)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(2f).toJson();

        for (int i = 1; i < points.Length; i++) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultChessmanData(1f, 9f).toJson();
        }
        resetBattlefield(startData);

        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData());
        resetHeroHand(null, leaders);
        yield return useLeaderSkillOn(0, points[0], 0);
        for (int i = 1; i < points.Length; i++) {
            test(gm.bf.unitController.getChessman(points[i]).hp, 3f, "should add hp");
        }
    }

    IEnumerator testEnemy() {
        // (1,0) is the only friendly unit; every other arm cell, including (2,0) just beyond it,
        // holds a Dungeon unit that must keep its 1 hp.
        Vector3[] points = new Vector3[9] {
            new Vector3(0f, 0f), // leader

            new Vector3(1f, 0f), // test target, hp should change
            new Vector3(2f, 0f), // enemy
            new Vector3(3f, 0f),
            new Vector3(4f, 0f),

            new Vector3(0f, 1f),
            new Vector3(0f, 2f),
            new Vector3(0f, 3f),
            new Vector3(0f, 4f)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(2f).toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultChessmanData(1f, 9f).toJson();

        for (int i = 2; i < points.Length; i++) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultChessmanData(1f, 9f).toJson();
        }
        resetBattlefield(startData);

        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData());
        resetHeroHand(null, leaders);
        yield return useLeaderSkillOn(0, points[0], 0);
        test(gm.bf.unitController.getChessman(points[1]).hp, 3f, "should add hp");
        for (int i = 2; i < points.Length; i++) {
            test(gm.bf.unitController.getChessman(points[i]).hp, 1f, "should not add hp on enemies");
        }
    }

    IEnumerator testZeroHpTarget() {
        // The Dungeon chessman at (0,0) carries Resonance (power 99) under OnLeaderSkill plus
        // AttackNearOne; the hero unit at (1,1) starts at 1 of 5 hp, and the HolyCross holder at
        // (2,1) heals 99.
        Vector3[] points = new Vector3[3] {
            new Vector3(0f, 0f),
            new Vector3(1f, 1f),
            new Vector3(2f, 1f)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = resonanceData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultChessmanData(1f, 5f).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = testData(99f).toJson();
        resetBattlefield(startData);

        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData());
        resetHeroHand(null, leaders);
        // Captured before the skill so the assertion reads this same object after the skill has
        // resolved.
        Chessman target = gm.bf.unitController.getChessman(points[1]);
        yield return useLeaderSkillOn(0, points[2], 0);
        // Expected to end at 0: the 99 heal, which would otherwise fill it to 5, must not be
        // applied to a target at zero hp.
        test(target.hp, 0f, "should not heal zero hp target");
    }

    IEnumerator testZeroHp() {
        // Same layout with the two hero pieces swapped: the HolyCross holder now sits at (1,1),
        // and the skill is used on it there.
        Vector3[] points = new Vector3[3] {
            new Vector3(0f, 0f),
            new Vector3(1f, 1f),
            new Vector3(2f, 1f)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = resonanceData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testData(99f).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultChessmanData(1f, 5f).toJson();
        resetBattlefield(startData);

        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData());
        resetHeroHand(null, leaders);
        Chessman target = gm.bf.unitController.getChessman(points[2]);
        yield return useLeaderSkillOn(0, points[1], 0);
        // Matching the case message, the neighbour at (2,1) must stay at its starting 1 hp when
        // the holder's hp is zero.
        test(target.hp, 1f, "should not heal when hp is zero");
    }

    IEnumerator testSelf() {
        Vector3[] points = new Vector3[2] {
            new Vector3(1f, 1f),
            new Vector3(2f, 1f)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(99f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultChessmanData(1f, 5f).toJson();
        resetBattlefield(startData);

        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData());
        resetHeroHand(null, leaders);
        Chessman target = gm.bf.unitController.getChessman(points[0]);
        // testData gives the holder 4 of 4 hp; dropping it to 3 leaves room for a heal, so an
        // unchanged 3 afterwards shows the holder skipped itself.
        target.hp = target.maxHp - 1f;
        yield return useLeaderSkillOn(0, points[0], 0);
        test(target.hp, target.maxHp - 1f, "should not heal self");
    }

    IEnumerator testNotInRange() {
        // (2,1) shares a row with the holder at (1,1); (2,2) is diagonal to it and so off the
        // cross.
        Vector3[] points = new Vector3[3] {
            new Vector3(1f, 1f),
            new Vector3(2f, 1f),
            new Vector3(2f, 2f)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(99f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultChessmanData(1f, 5f).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultChessmanData(1f, 5f).toJson();
        resetBattlefield(startData);

        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(leaderData());
        resetHeroHand(null, leaders);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        yield return useLeaderSkillOn(0, points[0], 0);
        // 1 + 99 is capped at maxHp, so c1 is expected at exactly 5.
        test(c1.hp, c1.maxHp, "heal in range");
        // The diagonal unit keeps its starting 1 hp.
        test(c2.hp, 1f, "not in range");
    }

    // Test Util
    ChessmanData defaultChessmanData(float hp, float maxHp) {
        // Overload that starts from the base class's default data and replaces only the two hp
        // fields.
        ChessmanData data = defaultChessmanData();
        data.hp = hp;
        data.maxHp = maxHp;
        return data;
    }

    ChessmanData testData(float amount) {
        ChessmanData data = defaultChessmanData();
        // The holder always starts at 4 of 4 hp; testSelf relies on that through maxHp.
        data.hp = data.maxHp = 4;

        data.components = new ChessmanComponentData[] {
            new ChessmanComponentData()
        };
        data.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
        data.components[0].name = "HolyCross";
        data.components[0].param = new Dictionary<string, string>();
        // Param values are strings, so the float is stored via ToString, e.g. 2f becomes "2".
        data.components[0].param["amount"] = amount.ToString();

        return data;
    }

    ChessmanData resonanceData() {
        ChessmanData data = defaultChessmanData();
        // Replaces the default component list with two entries: Resonance with a fixed power of 99
        // fired on leader skill, and AttackNearOne for combat.
        data.components = new ChessmanComponentData[] {
            new ChessmanComponentData(),
            new ChessmanComponentData()
        };
        data.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
        data.components[0].name = "Resonance";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["power"] = "99";
        data.components[1].type = ChessmanComponent.Type.UnitCombat;
        data.components[1].name = "AttackNearOne";
        return data;
    }

    ChessmanData leaderData() {
        // A leader whose only component is an ActionOnPoint action naming ImpCastTaunt; every case
        // uses it as leader 0 in useLeaderSkillOn.
        ChessmanData data = defaultLeaderData();
        data.components = new ChessmanComponentData[] {
            new ChessmanComponentData()
        };
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpCastTaunt";
        return data;
    }
}
