/*
 * Runs end-to-end scenarios for the Detonation die trigger inside the running game. Each scenario
 * rebuilds the whole battlefield from start data, yields a pass back to "heroIdle", and then
 * checks how many chessmen remain or how much hp a tracked chessman lost. Chessman definitions
 * come from the builder methods at the bottom and are serialized with toJson into each entry's
 * customize field, so every piece shares id "0" and differs only by that JSON and its camp.
 * Scenarios must run one after another, because each one replaces the board the previous one left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestDetonation : GamePlayTestScript {


    /// <summary>
    /// Waits for the first "heroIdle" before touching the battlefield, then runs the scenarios in
    /// two named groups; each StartCoroutine is yielded so a scenario ends before the next one
    /// resets the board.
    /// </summary>
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base test");
        yield return StartCoroutine(testEnemyAndAlly());
        yield return StartCoroutine(testDetonations1());
        yield return StartCoroutine(testDetonations2());
        yield return StartCoroutine(testDoubleDetonation());
        endTestCaseGroup();

        startTestCaseGroup("Test events");
        yield return StartCoroutine(testWithSacrifice());
        yield return StartCoroutine(testWithFuneralSongs());
        endTestCaseGroup();
    }

    /// <summary>
    /// Row y=2 holds, from left to right, a hero penetration attacker, a dungeon detonator, a
    /// second attacker and a second detonator, with x=1 left empty. Six single-hp dungeon defaults
    /// fill x=1..3 of rows y=1 and y=3 around them.
    /// </summary>
    IEnumerator testEnemyAndAlly() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 2),
            new Vector3(2, 2),
            new Vector3(3, 2),
            new Vector3(4, 2),

            new Vector3(1, 1),
            new Vector3(2, 1),
            new Vector3(3, 1),
            new Vector3(1, 3),
            new Vector3(2, 3),
            new Vector3(3, 3),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = penetrationChessman().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = detonationChessman().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = penetrationChessman().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = detonationChessman().toJson();

        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
        startData[4].customize = defaultData().toJson();
        startData[5] = new DungeonChessmanStartData("0", points[5], DCPlayer.Camp.Dungeon);
        startData[5].customize = defaultData().toJson();
        startData[6] = new DungeonChessmanStartData("0", points[6], DCPlayer.Camp.Dungeon);
        startData[6].customize = defaultData().toJson();
        startData[7] = new DungeonChessmanStartData("0", points[7], DCPlayer.Camp.Dungeon);
        startData[7].customize = defaultData().toJson();
        startData[8] = new DungeonChessmanStartData("0", points[8], DCPlayer.Camp.Dungeon);
        startData[8].customize = defaultData().toJson();
        startData[9] = new DungeonChessmanStartData("0", points[9], DCPlayer.Camp.Dungeon);
        startData[9].customize = defaultData().toJson();
        // The counts below are read only after the yielded pass("heroIdle") completes, not right
        // after placement.
        resetBattlefield(startData);
        yield return pass("heroIdle");

        // Expected 1 and 1: out of ten placed chessmen, one hero and one dungeon chessman should
        // be left.
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 1, "There should be one chessman in player camp");
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 1, "There should be one chessman in dungeon camp");
    }

    /// <summary>
    /// One hero penetration attacker at (0,0) faces two dungeon detonators in row y=0, with two
    /// single-hp dungeon defaults directly above them in row y=1.
    /// </summary>
    IEnumerator testDetonations1() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),

            new Vector3(1, 0),
            new Vector3(2, 0),
            new Vector3(1, 1),
            new Vector3(2, 1),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = penetrationChessman().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = detonationChessman().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = detonationChessman().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultData().toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
        startData[4].customize = defaultData().toJson();

        resetBattlefield(startData);
        yield return pass("heroIdle");

        // This is the camp-less overload of getChessmanList, so 0 means no chessman of either camp
        // is left, the hero attacker included.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "Should kill all chessman");
    }

    /// <summary>
    /// Four dungeon detonators run diagonally from (0,0) to (3,3), and the only hero, a penetration
    /// attacker, stands at (4,3) beside the last one. Again every chessman is expected to be gone.
    /// </summary>
    IEnumerator testDetonations2() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),

            new Vector3(1, 1),
            new Vector3(2, 2),
            new Vector3(3, 3),
            new Vector3(4, 3),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = detonationChessman().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = detonationChessman().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = detonationChessman().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = detonationChessman().toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
        startData[4].customize = penetrationChessman().toJson();

        resetBattlefield(startData);
        yield return pass("heroIdle");

        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "Should kill all chessman");
    }

    /// <summary>
    /// A hero chessman carrying two DidDie Detonation components of power 1 stands next to a 4-hp
    /// dungeon penetration attacker, so the test can tell whether both components fire or only the
    /// first.
    /// </summary>
    IEnumerator testDoubleDetonation() {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),

            new Vector3(3, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = penetrationChessman().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = doubleDetonationChessman().toJson();

        resetBattlefield(startData);

        // c0 is fetched before the pass, while it is still on the board at points[0], and the same
        // reference is read afterwards for its hp.
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        yield return pass("heroIdle");

        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "detonation should be killed");
        // Each power-1 detonation should take 1 hp, so with maxHp 4 the expected value is 4 - 1 -
        // 1 = 2. A result of 3 would mean only one component fired.
        test(c0.hp, c0.maxHp - 1 - 1, "all detonations should work");
    }

    /// <summary>
    /// Sacrifices the hero detonator and checks that its DidDie component does not fire. The 1-hp
    /// dungeon default beside it must still be there afterwards.
    /// </summary>
    IEnumerator testWithSacrifice() {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };
        // The hand is reset and a pass is yielded before the battlefield is built, so the
        // sacrifice card is already in gm.hero.hand when it is looked up below.
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(sacrificeData());
        resetHeroHand(hand);
        yield return pass("heroIdle");

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = detonationChessman().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData().toJson();

        resetBattlefield(startData);

        // Takes the first IChessmanAction component of the hand card. sacrificeData gives the card
        // exactly one component, SacrificeAndMoveToBattlefield, so the as-cast matches it.
        SacrificeAndMoveToBattlefield sacrifice = gm.hero.hand[0].getComponents<IChessmanAction>()[0] as SacrificeAndMoveToBattlefield;
        // The hero detonator at points[0] becomes the oblation. getSacrificeList then hands it to
        // playHandChessmanOn together with hand index 0 and the target Vector3.zero.
        sacrifice.addOblation(gm.bf.unitController.getChessman(points[0]));

        yield return playHandChessmanOn(0, Vector3.zero, 0, sacrifice.getSacrificeList());

        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 1, "Sacrificing should not trigger die event");
    }

    /// <summary>
    /// A hero penetration attacker at (0,0) faces dungeon detonators at (1,0) and (0,1). Away from
    /// them, a hero FuneralSongs chessman at (4,4) stands next to a 99-hp dungeon default at (3,3),
    /// whose lost hp can be counted without it dying.
    /// </summary>
    IEnumerator testWithFuneralSongs() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),

            new Vector3(1, 0),
            new Vector3(0, 1),

            new Vector3(4, 4),
            new Vector3(3, 3),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = penetrationChessman().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = detonationChessman().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = detonationChessman().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = funeralData().toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
        startData[4].customize = defaultData(99).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");

        // c4 can be looked up after the pass because its 99 hp keeps it on the board.
        Chessman c4 = gm.bf.unitController.getChessman(points[4]);
        // FuneralSongs has power 1, so three triggers give 99 - 3 = 96; the test reads each lost
        // hp point as one trigger.
        test(c4.hp, c4.maxHp - 3, "Should trigger funeral for 3 times");
    }


    /// <summary>
    /// A 0-power unit with MoveToBattlefield and AttackNearOne. hp and maxHp default to 1; callers
    /// pass a larger value, such as 99, when the piece must outlast several hits.
    /// </summary>
    ChessmanData defaultData(float hp = 1) {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = 0;
        d.hp = d.maxHp = hp;

        d.components = new ChessmanComponentData[2];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.UnitCombat;
        d.components[1].name = "AttackNearOne";
        return d;
    }

    /// <summary>
    /// A power-1, 4-hp unit whose combat component is PenetrationAttack. Among the builders here
    /// that set power, only this one and sacrificeData set it above 0.
    /// </summary>
    ChessmanData penetrationChessman() {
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
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.UnitCombat;
        d.components[1].name = "PenetrationAttack";
        return d;
    }

    /// <summary>
    /// A 0-power, 1-hp unit whose second component is a DidDie Detonation. Its strength is the
    /// "power" param, stored as the string "9", which is above penetrationChessman's 4 hp.
    /// </summary>
    ChessmanData detonationChessman() {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = 0;
        d.hp = d.maxHp = 1;

        d.components = new ChessmanComponentData[2];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.DidDie;
        d.components[1].name = "Detonation";
        d.components[1].param = new Dictionary<string, string>();
        d.components[1].param["power"] = "9";
        return d;
    }

    /// <summary>
    /// Starts from the base class's defaultChessmanData and replaces every component with two
    /// identical DidDie Detonation entries of power "1", so no MoveToBattlefield or combat
    /// component remains.
    /// </summary>
    ChessmanData doubleDetonationChessman() {
        ChessmanData d = defaultChessmanData();

        d.components = new ChessmanComponentData[2];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.DidDie;
        d.components[0].name = "Detonation";
        d.components[0].param = new Dictionary<string, string>();
        d.components[0].param["power"] = "1";
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.DidDie;
        d.components[1].name = "Detonation";
        d.components[1].param = new Dictionary<string, string>();
        d.components[1].param["power"] = "1";
        return d;
    }

    /// <summary>
    /// A hand card with exactly one component, SacrificeAndMoveToBattlefield, which
    /// testWithSacrifice reads back at index 0.
    /// </summary>
    ChessmanData sacrificeData() {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = 1;
        d.hp = d.maxHp = 1;

        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "SacrificeAndMoveToBattlefield";
        return d;
    }

    /// <summary>
    /// A 10-hp unit whose third component is a DidDie FuneralSongs of power "1". That 1 is the hp
    /// loss per trigger that testWithFuneralSongs' expected value assumes.
    /// </summary>
    ChessmanData funeralData() {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = 0;
        d.hp = d.maxHp = 10;

        d.components = new ChessmanComponentData[3];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.UnitCombat;
        d.components[1].name = "AttackNearOne";
        d.components[2] = new ChessmanComponentData();
        d.components[2].type = ChessmanComponent.Type.DidDie;
        d.components[2].name = "FuneralSongs";
        d.components[2].param = new Dictionary<string, string>();
        d.components[2].param["power"] = "1";
        return d;
    }
}
