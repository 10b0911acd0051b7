/*
 * Checks the HolyLightProtection component, which on entering the battlefield gives Shield
 * conditions to the chessman played and to friendly chessmen on its cross. Both cases reset the
 * battlefield with hero or Dungeon units and put one protection-carrying chessman in the hero
 * hand. Each then plays it onto (2,2) and inspects each chessman's ILateModifyDamage conditions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestHolyLightProtection : GamePlayTestScript {

    public TestHolyLightProtection() {
    }

    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        yield return StartCoroutine(testRange());
        yield return StartCoroutine(testCamp());
        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    IEnumerator testRange() {
        // The first eight cells form a radius-2 cross around (2,2), where the tested chessman is
        // played; the last, (1,1), is diagonal and serves as the out-of-range control.
        Vector3[] points = new Vector3[9] {
            new Vector3(2f, 0f),
            new Vector3(2f, 1f),
            new Vector3(2f, 3f),
            new Vector3(2f, 4f),

            new Vector3(0f, 2f),
            new Vector3(1f, 2f),
            new Vector3(3f, 2f),
            new Vector3(4f, 2f),

            new Vector3(1f, 1f)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];

        for (int i = 0; i < points.Length; i++) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultChessmanData().toJson();
        }
        resetBattlefield(startData);
        List<ChessmanData> handChessman0 = new List<ChessmanData>();
        handChessman0.Add(testData(5));
        resetHeroHand(handChessman0, null);
        yield return pass("heroIdle");

        Vector3 p = new Vector3(2, 2);
        yield return playHandChessmanOn(0, p, 0, null);
        // Stops one short so the diagonal control is checked separately; the first
        // ILateModifyDamage condition is cast to Shield and must carry the 5 uses passed to
        // testData.
        for (int i = 0; i < points.Length - 1; i++) {
            Chessman c = gm.bf.unitController.getChessman(points[i]);
            Shield s = c.cm.getConditions<ILateModifyDamage>()[0] as Shield;
            test(s.getAvailableTimes(), 5, "should add shield to targets on the cross");
        }
        Chessman c0 = gm.bf.unitController.getChessman(p);
        Shield s0 = c0.cm.getConditions<ILateModifyDamage>()[0] as Shield;
        test(s0.getAvailableTimes(), 5, "should add shield to self");

        Chessman c1 = gm.bf.unitController.getChessman(points[points.Length - 1]);
        // The test expects a chessman with no such condition to yield null, not an empty list.
        test(c1.cm.getConditions<ILateModifyDamage>(), null, "should not add shield to others");
    }

    IEnumerator testCamp() {
        // A single Dungeon unit on the same column, two cells from the play point.
        Vector3[] points = new Vector3[1] {
            new Vector3(2f, 0f)
        };
        DungeonChessmanStartData[] startDat = new DungeonChessmanStartData[points.Length];
        startDat[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startDat[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startDat);
        Vector3 p = new Vector3(2, 2);

        List<ChessmanData> handChessman0 = new List<ChessmanData>();
        handChessman0.Add(testData(5));
        resetHeroHand(handChessman0, null);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, p, 0, null);
        Chessman c0 = gm.bf.unitController.getChessman(p);
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        // Exactly one condition is expected on the played chessman itself.
        test(c0.cm.getConditions<ILateModifyDamage>().Count, 1, "should add shield to self");
        test(c1.cm.getConditions<ILateModifyDamage>(), null, "should not add shield to enemy");
    }

    // Test util
    protected override ChessmanData defaultChessmanData() {
        // Being an override, every virtual call to defaultChessmanData(), in this class or its
        // base, yields a chessman whose only component is the MoveToBattlefield action.
        ChessmanData data = base.defaultChessmanData();
        data.components = new ChessmanComponentData[] {
            new ChessmanComponentData()
        };
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        return data;
    }

    ChessmanData testData(int shield) {
        // Rebuilds the component array, so MoveToBattlefield is restated as component 0 beside the
        // HolyLightProtection trigger.
        ChessmanData data = defaultChessmanData();
        data.components = new ChessmanComponentData[] {
            new ChessmanComponentData(),
            new ChessmanComponentData()
        };
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "HolyLightProtection";
        data.components[1].param = new Dictionary<string, string>();
        // The shield count goes in as text, e.g. 5 becomes "5".
        data.components[1].param["shield"] = shield.ToString();

        return data;
    }
}
