/*
 * Checks counter-attack behaviour through conditions attached to board units at runtime. Each case
 * resets the board with units built by chessmanData, looks them up by position, adds conditions
 * such as StrikeBack, StrikeBackOneTurn, Stunned or Stealth through the unit's condition manager,
 * passes the turn back to "heroIdle", then compares hp against values derived from the units'
 * power. The three condition objects are created lazily and cached in fields, so every call
 * returns the same instance to every unit in every case. The cases run in a fixed order, grouped
 * by topic.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestCounterAttack : GamePlayTestScript {
    public TestCounterAttack() {}

    /// <summary>
    /// Cached by getCounterData; the same StrikeBack instance is handed to every unit that receives
    /// it.
    /// </summary>
    private ConditionData _counterData;
    /// <summary>
    /// Cached by getCounterOneTurnData for the one-turn counter case.
    /// </summary>
    private ConditionData _counterOneTurnData;
    /// <summary>
    /// Cached by getStunnedData.
    /// </summary>
    private ConditionData _stunnedData;

    public override IEnumerator startTest () {

        yield return waitForState("heroIdle");

        startTestCaseGroup("Test Merge Counter Attack");
        yield return StartCoroutine(testMergeCounter1());
        endTestCaseGroup();

        startTestCaseGroup("CanCounterAttack and Stunned");
        yield return StartCoroutine(testCounterAttackAndStun());
        endTestCaseGroup();

        startTestCaseGroup("Test Counter Attack");
        yield return StartCoroutine(testCounterAttack1());
        yield return StartCoroutine(testCounterAttack2());
        endTestCaseGroup();

        startTestCaseGroup("Test stealth");
        yield return StartCoroutine(testStealth());
        endTestCaseGroup();

        startTestCaseGroup("Test strike back one turn");
        yield return StartCoroutine(testStrikeBackOneTurn());
        endTestCaseGroup();
    }

    private IEnumerator testMergeCounter1() {
        Vector3 p = new Vector3(2, 2);
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", p, DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData().toJson();
        resetBattlefield(startData);

        // The unit is found again by the position it was placed at, which is how every case here
        // gets its Chessman.
        Chessman c = gm.bf.unitController.getChessman(p);
        ConditionData conData = getCounterData();
        // The same cached instance is added three times, so the condition manager must merge
        // repeats instead of keeping three entries.
        c.cm.addCondition(conData);
        c.cm.addCondition(conData);
        c.cm.addCondition(conData);

        // should only have one can counter attack conditionData
        test(c.cm.getConditions<ICanCounterAttack>().Count, 1, "Can counter attack condition should be merged into one");

        yield return null;
    }

    /// <summary>
    /// Default units have 2 power and 6 hp; the hero unit gets both StrikeBack and Stunned, and the
    /// test expects Stunned to block its attack and its counter.
    /// </summary>
    private IEnumerator testCounterAttackAndStun() {
        Vector3[] points = new Vector3[]{new Vector3(2, 2), new Vector3(3, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = chessmanData().toJson();
        resetBattlefield(startData);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        float h1 = c1.hp;
        float h2 = c2.hp;

        c1.cm.addCondition(getCounterData());
        c1.cm.addCondition(getStunnedData());

        yield return pass("heroIdle");

        // With default data, c1 is expected at 6 - 2 = 4 and c2 to stay at 6.
        test(c1.hp, h1 - c2.power, "Chessman 1 should be attacked by Chessman 2 once");
        test(c2.hp, h2, "Chessman 2 should have full hp since Chessman 1 cannot attack nor counter attack");
    }

    private IEnumerator testCounterAttack1() {
        Vector3[] points = new Vector3[]{new Vector3(2,2), new Vector3(3, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = chessmanData().toJson();
        resetBattlefield(startData);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);

        float h1 = c1.hp;
        float h2 = c2.hp;
        // Only c1 can counter, so after one turn it is expected at 6 - 2 = 4 and c2 at 6 - 2*2 =
        // 2.
        c1.cm.addCondition(getCounterData());

        yield return pass("heroIdle");

        test(c1.hp, h1 - c2.power, "Chessman 1 should be attacked only once");
        test(c2.hp, h2 - c1.power * 2, "Chessman 2 should be attacked twice: normal attack and counter attack");

        yield return null;
    }

    private IEnumerator testCounterAttack2() {
        // Two hero units and two dungeon units on row 2, with (2,2) left empty between the sides.
        Vector3[] points = new Vector3[]{new Vector3(0,2), new Vector3(1, 2), new Vector3(3, 2), new Vector3(4, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[4];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // Heroes have power 1 and hp 6, dungeon units power 1 and hp 10, all with
        // PenetrationAttack, which chessmanData gives a range of 4.
        startData[0].customize = chessmanData("PenetrationAttack", 1, 6).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = chessmanData("PenetrationAttack", 1, 6).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = chessmanData("PenetrationAttack", 1, 10).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = chessmanData("PenetrationAttack", 1, 10).toJson();
        resetBattlefield(startData);

        Chessman[] c = new Chessman[4];
        float[] h = new float[4];
        // Every unit gets StrikeBack, and its starting hp is recorded before the turn is passed.
        for(int i = 0; i < points.Length; i++) {
            c[i] = gm.bf.unitController.getChessman(points[i]);
            c[i].cm.addCondition(getCounterData());
            h[i] = c[i].hp;
        }

        yield return pass("heroIdle");

        // Each side takes three hits from each of the two opposing units: heroes are expected at 6
        // - (3 + 3) = 0, dungeon units at 10 - (3 + 3) = 4.
        test(c[0].hp, h[0] - (c[2].power * 3 + c[3].power * 3), "Chessman 1 should attack by Chessman 3 and 4 three times");
        test(c[1].hp, h[1] - (c[2].power * 3 + c[3].power * 3), "Chessman 2 should attack by Chessman 3 and 4 three times");
        test(c[2].hp, h[2] - (c[0].power * 3 + c[1].power * 3), "Chessman 3 should attack by Chessman 1 and 2 three times");
        test(c[3].hp, h[3] - (c[0].power * 3 + c[1].power * 3), "Chessman 4 should attack by Chessman 1 and 2 three times");

        yield return null;
    }

    private IEnumerator testStealth() {
        Vector3[] points = new Vector3[]{new Vector3(2,2), new Vector3(3, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = chessmanData().toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        // A Stealth condition only needs a name, so it is built inline rather than cached.
        ConditionData stealthData = new ConditionData();
        stealthData.name = "Stealth";
        c0.cm.addCondition(stealthData);

        c1.cm.addCondition(getCounterData());

        yield return pass("heroIdle");

        // hp equals maxHp at creation, so the expected value is 6 - 2*2 = 2: one normal attack
        // plus one counter from c1.
        test(c0.hp, c0.maxHp - c1.power * 2, "Should strike back to stealth");
    }

    private IEnumerator testStrikeBackOneTurn() {
        Vector3[] points = new Vector3[]{new Vector3(2,2), new Vector3(3, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // Both units use 2 power and 20 hp so that several turns of hits still leave both alive.
        startData[0].customize = chessmanData("AttackNearOne", 2, 20).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = chessmanData("AttackNearOne", 2, 20).toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        float oldHp = c0.hp;

        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        c1.cm.addCondition(getCounterOneTurnData());
        // The check accepts only a list with exactly one counter condition; a null list fails it.
        test(c1.cm.getConditions<ICanCounterAttack>() != null && c1.cm.getConditions<ICanCounterAttack>().Count == 1, true, "Chessman 1 should be added StrikeBackOneTurn");

        yield return pass("heroIdle");

        // After one turn c0 is expected at 20 - 2 - 2 = 16: c1's normal attack plus its counter.
        test(c0.hp, oldHp - c1.power - c1.power, "Chessman 0 should be striked back by Chessman 1");
        // Either a null list or an empty one counts as removed, since both results are accepted.
        test(c1.cm.getConditions<ICanCounterAttack>() == null || c1.cm.getConditions<ICanCounterAttack>().Count == 0, true, "Chessman 1 should be removed StrikeBackOneTurn");

        // The baseline is taken again so the second turn is measured on its own.
        oldHp = c0.hp;
        yield return pass("heroIdle");

        // On the second turn only the normal attack lands, so the expected value is 16 - 2 = 14.
        test(c0.hp, oldHp - c1.power, "Chessman 0 shouldn't be striked back by Chessman 1");
    }

    /// <summary>
    /// A power of 0 or below leaves components unset, so such a unit gets no combat component; sp
    /// and maxSp are always 0.
    /// </summary>
    private ChessmanData chessmanData(string combat = "AttackNearOne", float power = 2, float hp = 6) {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = data.maxHp = hp;
        data.sp = data.maxSp = 0;
        data.type = Chessman.ChessmanType.Unit;
        if(power > 0) {
            data.components = new ChessmanComponentData[1];
            data.components[0] = new ChessmanComponentData();
            data.components[0].type = ChessmanComponent.Type.UnitCombat;
            data.components[0].name = combat;
            // PenetrationAttack gets extra parameters, a range of "4" and an effect name, which
            // the other combat names do not.
            if(data.components[0].name == "PenetrationAttack") {
                data.components[0].param = new Dictionary<string, string>();
                data.components[0].param["range"] = "4";
                data.components[0].param["effect"] = "lightning";
            }
        }
        return data;
    }

    /// <summary>
    /// The first call creates the StrikeBack data and each later call returns that same object.
    /// </summary>
    private ConditionData getCounterData() {
        if(_counterData == null) {
            _counterData = new ConditionData();
            _counterData.name = "StrikeBack";
        }
        return _counterData;
    }

    private ConditionData getCounterOneTurnData() {
        if(_counterOneTurnData == null) {
            _counterOneTurnData = new ConditionData();
            _counterOneTurnData.name = "StrikeBackOneTurn";
        }
        return _counterOneTurnData;
    }

    private ConditionData getStunnedData() {
        if(_stunnedData == null) {
            _stunnedData = new ConditionData();
            _stunnedData.name = "Stunned";
        }
        return _stunnedData;
    }
}
