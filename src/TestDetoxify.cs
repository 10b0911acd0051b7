/*
 * Checks the Detoxify enter-battlefield effect by playing a detoxify card from the hero hand onto
 * (2,2) and then querying each placed chessman for its IPoison conditions. Each range scenario
 * pairs a combat type with a layout: horizontal neighbours for AttackNearOne, a straight line for
 * PenetrationAttack, and a diagonal for RemoteAttack. Later scenarios check that poison is cleared
 * only on hero-camp pieces and that two stacked poisons both go. The poisoned pieces come from
 * chronicPoisonData and acutePoisonData, and the card from detoxifyData, which picks its combat
 * component from its argument.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TestDetoxify : GamePlayTestScript {


    /// <summary>
    /// Waits for "heroIdle" once, then runs the three groups in order; each scenario resets the
    /// battlefield and the hand itself.
    /// </summary>
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test diffrent range");
        yield return StartCoroutine(testAttackNearOne());
        yield return StartCoroutine(testPenetrationAttack());
        yield return StartCoroutine(testRemoteAttack());
        endTestCaseGroup();

        startTestCaseGroup("Test camp");
        yield return StartCoroutine(testCamp());
        endTestCaseGroup();

        startTestCaseGroup("Test multiple poison");
        yield return StartCoroutine(testMultiplePoison());
        endTestCaseGroup();
    }

    /// <summary>
    /// A chronic-poisoned and an acute-poisoned hero chessman stand at (1,2) and (3,2), the two
    /// horizontal neighbours of the drop point (2,2).
    /// </summary>
    IEnumerator testAttackNearOne() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 2),
            new Vector3(3, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chronicPoisonData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = acutePoisonData().toJson();
        resetBattlefield(startData);

        // The hand is replaced with only the detoxify card before heroDrawFullHand, and hand index
        // 0 is the one passed to playHandChessmanOn.
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(detoxifyData("AttackNearOne"));
        resetHeroHand(hand);

        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, new Vector3(2, 2));

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);

        // The check counts either a null result or an empty list from getConditions as no poison
        // left.
        test(c1.cm.getConditions<IPoison>() == null || c1.cm.getConditions<IPoison>().Count == 0, true, "Should remove poison from c1");
        test(c2.cm.getConditions<IPoison>() == null || c2.cm.getConditions<IPoison>().Count == 0, true, "Should remove poison from c2");
    }

    /// <summary>
    /// Both poisoned allies lie left of the drop point on row y=2, one and two steps away, so both
    /// are on a single line through (2,2).
    /// </summary>
    IEnumerator testPenetrationAttack() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 2),
            new Vector3(0, 2),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chronicPoisonData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = acutePoisonData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(detoxifyData("PenetrationAttack"));
        resetHeroHand(hand);

        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, new Vector3(2, 2));

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);

        test(c1.cm.getConditions<IPoison>() == null || c1.cm.getConditions<IPoison>().Count == 0, true, "Should remove poison from c1");
        test(c2.cm.getConditions<IPoison>() == null || c2.cm.getConditions<IPoison>().Count == 0, true, "Should remove poison from c2");
    }


    /// <summary>
    /// The poisoned allies lie on the diagonal through (2,2), at (1,1) and (0,0), one and two steps
    /// away, with the card's range param set to "4".
    /// </summary>
    IEnumerator testRemoteAttack() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 1),
            new Vector3(0, 0),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chronicPoisonData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = acutePoisonData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(detoxifyData("RemoteAttack"));
        resetHeroHand(hand);

        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, new Vector3(2, 2));

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);

        test(c1.cm.getConditions<IPoison>() == null || c1.cm.getConditions<IPoison>().Count == 0, true, "Should remove poison from c1");
        test(c2.cm.getConditions<IPoison>() == null || c2.cm.getConditions<IPoison>().Count == 0, true, "Should remove poison from c2");
    }

    /// <summary>
    /// All four neighbours of (2,2) are poisoned: two hero and two dungeon pieces, each camp
    /// holding one of each poison kind, so the expected results split by camp alone.
    /// </summary>
    IEnumerator testCamp() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 2),
            new Vector3(3, 2),
            new Vector3(2, 1),
            new Vector3(2, 3),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chronicPoisonData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = chronicPoisonData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = acutePoisonData().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = acutePoisonData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(detoxifyData("AttackNearOne"));
        resetHeroHand(hand);

        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, new Vector3(2, 2));

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        Chessman c3 = gm.bf.unitController.getChessman(points[2]);
        Chessman c4 = gm.bf.unitController.getChessman(points[3]);

        test(c1.cm.getConditions<IPoison>() == null || c1.cm.getConditions<IPoison>().Count == 0, true, "Should remove poison from c1");
        // Dungeon pieces must still hold exactly their one starting poison. Unlike the hero
        // checks, these read Count directly.
        test(c2.cm.getConditions<IPoison>().Count , 1, "Should not remove poison from c2");
        test(c3.cm.getConditions<IPoison>() == null || c3.cm.getConditions<IPoison>().Count == 0, true, "Should remove poison from c3");
        test(c4.cm.getConditions<IPoison>().Count , 1, "Should not remove poison from c4");
    }

    /// <summary>
    /// One hero chessman at (1,2) gets ChronicPoison from its data, and AcutePoison is added
    /// through its condition manager, so it holds two IPoison conditions when the card is played.
    /// </summary>
    IEnumerator testMultiplePoison() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chronicPoisonData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(detoxifyData("AttackNearOne"));
        resetHeroHand(hand);

        // c1 is fetched and poisoned before the draw and play, so the extra condition exists
        // before Detoxify enters.
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        ConditionData acutePoison = new ConditionData();
        acutePoison.name = "AcutePoison";
        acutePoison.param = new Dictionary<string, string>();
        c1.cm.addCondition(acutePoison);

        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, new Vector3(2, 2));

        test(c1.cm.getConditions<IPoison>() == null || c1.cm.getConditions<IPoison>().Count == 0, true, "Should remove all poison from c1");
    }

    /// <summary>
    /// A 4-hp, power-2 unit with only a MoveToBattlefield action and one ChronicPoison condition.
    /// acutePoisonData below is the same except for the condition name.
    /// </summary>
    ChessmanData chronicPoisonData() {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = 2;
        d.hp = d.maxHp = 4;

        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";

        d.conditions = new ConditionData[1];
        d.conditions[0] = new ConditionData();
        d.conditions[0].name = "ChronicPoison";
        return d;
    }

    ChessmanData acutePoisonData() {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = 2;
        d.hp = d.maxHp = 4;

        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";

        d.conditions = new ConditionData[1];
        d.conditions[0] = new ConditionData();
        d.conditions[0].name = "AcutePoison";
        return d;
    }

    /// <summary>
    /// combatType names the UnitCombat component. Every type except "AttackNearOne" also gets a
    /// "range" param of "4", while AttackNearOne gets no param at all. Detoxify is attached as a
    /// DidEnterBattlefield component.
    /// </summary>
    ChessmanData detoxifyData(string combatType) {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = 0;
        d.hp = d.maxHp = 1;

        d.components = new ChessmanComponentData[3];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.UnitCombat;
        d.components[1].name = combatType;
        if (combatType != "AttackNearOne") {
            d.components[1].param = new Dictionary<string, string>();
            d.components[1].param["range"] = "4";
        }
        d.components[2] = new ChessmanComponentData();
        d.components[2].type = ChessmanComponent.Type.DidEnterBattlefield;
        d.components[2].name = "Detoxify";
        return d;
    }

}
