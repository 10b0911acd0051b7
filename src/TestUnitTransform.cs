/*
 * Exercises the UnitTransform component, which is expected on entering the battlefield to replace
 * its unit with the chessman whose id is given as transformId. Every case builds start units,
 * yields pass("heroIdle") and then reads units by position. testBase checks the id swap alone. The
 * event cases check that other units still get BattleEnd, that an Alert on DidEnterBattlefield
 * hits the new unit, and that the new unit's own listener acts at battle end. The aura cases check
 * that an existing aura reaches the new unit and that the new unit's aura reaches a neighbour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestUnitTransform : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base test");
        yield return StartCoroutine(testBase());
        endTestCaseGroup();

        startTestCaseGroup("Test events");
        yield return StartCoroutine(testEventBlocking());
        yield return StartCoroutine(testDidEnterBattlefieldEvent());
        yield return StartCoroutine(testInsertEventListener());
        endTestCaseGroup();

        startTestCaseGroup("Test aura");
        yield return StartCoroutine(testAura());
        yield return StartCoroutine(testNewAura());
        endTestCaseGroup();
    }

    ////////// private ////////////
    private IEnumerator testBase()
    {
        ///// init /////
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", Vector3.zero, DCPlayer.Camp.Hero);
        // After the transform, the unit at the origin is expected to report id "12" instead of the
        // "0" set by transformData.
        startData[0].customize = transformData("12").toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");

        ///// test /////
        var c0 = gm.bf.unitController.getChessman(Vector3.zero);
        test(c0.id, "12", "Should transform to other chessman");
    }

    private IEnumerator testEventBlocking()
    {
        ///// init /////
        Vector3[] points = new Vector3[] {
            Vector3.zero,
            new Vector3(2, 2),
            new Vector3(3, 2),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = transformData("12").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        // The Heal unit acts on BattleEnd, not on entry, so the transform happening in the same
        // flow must not stop that event reaching it.
        startData[1].customize = healData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        // The third unit starts at 1 of 99 hp. Heal amount 99 would give 1 + 99 = 100, and the
        // check expects hp to end at exactly maxHp 99.
        startData[2].customize = defaultData(1, 99).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");

        ///// test /////
        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c2 = gm.bf.unitController.getChessman(points[2]);

        test(c0.id, "12", "Should transform to other chessman");
        test(c2.hp, c2.maxHp, "Heal should receive BattleEnd event");
    }

    private IEnumerator testDidEnterBattlefieldEvent()
    {
        ///// init /////
        Vector3[] points = new Vector3[] {
            Vector3.zero,
            new Vector3(4, 4),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = transformData("12").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        // This enemy Alert unit (power 1, percent 100) is placed so its DidEnterBattlefield effect
        // can be seen on the transformed unit at the origin.
        startData[1].customize = alertData(1f).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");

        ///// test /////
        var c0 = gm.bf.unitController.getChessman(points[0]);
        // The check expects the replacement's arrival to count as entering the battlefield for
        // Alert, which leaves it below maxHp.
        test(c0.hp < c0.maxHp, true, "Alert(DidEnterBattlefield) should be triggered");
    }

    private IEnumerator testInsertEventListener()
    {
        ///// init /////
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = transformData("10").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        // The neighbour starts damaged at 1 of 4 hp, so any hp gain at battle end caused by the
        // unit that replaces c0 (id "10") can be seen.
        startData[1].customize = defaultData(1, 4).toJson();
        resetBattlefield(startData);

        // oldHp is read right after setup, before the pass, so here it is 1.
        var c1 = gm.bf.unitController.getChessman(points[1]);
        float oldHp = c1.hp;

        yield return pass("heroIdle");

        ///// test /////
        test(c1.hp > oldHp, true, "New event listener should receive battle end event");
    }

    private IEnumerator testAura()
    {
        ///// init /////
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = transformData("12").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        // The PowerAura unit (additionPower 9) sits next to the transforming one and is expected
        // to reach the replacement as well.
        startData[1].customize = auraData().toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");

        ///// test /////
        var c0 = gm.bf.unitController.getChessman(points[0]);

        // The comparison uses the replacement's own originalPower, so it measures only the added
        // bonus.
        test(c0.power > c0.originalPower, true, "New chessman should get aura effect");
    }

    private IEnumerator testNewAura()
    {
        ///// init /////
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = transformData("14").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        // This plain neighbour has power 0. Any power above its originalPower is expected to come
        // from the chessman that replaces c0 under id "14".
        startData[1].customize = defaultData(1, 1).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");

        ///// test /////
        var c1 = gm.bf.unitController.getChessman(points[1]);

        test(c1.power > c1.originalPower, true, "New chessman should activate aura effect");
    }

    /// <summary>
    /// Every builder in this class fills the same id, atlas, sprite and zero power and starts its
    /// components with MoveToBattlefield. This one sets hp and maxHp separately so a unit can start
    /// damaged.
    /// </summary>
    private ChessmanData defaultData(float hp, float maxHp)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = hp;
        data.maxHp = maxHp;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        return data;
    }

    /// <summary>
    /// transformId is the chessman id this unit is expected to become once it enters the
    /// battlefield. The unit itself starts at 1 hp and 0 power.
    /// </summary>
    private ChessmanData transformData(string id)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "UnitTransform";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["transformId"] = id;
        return data;
    }

    private ChessmanData healData()
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = 1;
        data.maxHp = 1;
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        // Heal is attached to BattleEnd rather than DidEnterBattlefield, so it is expected to act
        // only after a battle. Amount 99 is the heal size.
        data.components[1].type = ChessmanComponent.Type.BattleEnd;
        data.components[1].name = "Heal";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["amount"] = "99";
        return data;
    }

    private ChessmanData alertData(float damage)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "Alert";
        data.components[1].param = new Dictionary<string, string>();
        // damage is written into param "power" as text, for example 1f becomes "1". Percent "100"
        // is set alongside it.
        data.components[1].param["power"] = damage.ToString();
        data.components[1].param["percent"] = "100";
        return data;
    }

    private ChessmanData auraData()
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        // Only this builder gives MoveToBattlefield a param, with id "0".
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["id"] = "0";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.Aura;
        data.components[1].name = "PowerAura";
        data.components[1].param = new Dictionary<string, string>();
        // additionPower 9 is the bonus testAura expects to lift the replacement's power above its
        // originalPower.
        data.components[1].param.Add("additionPower", "9");
        return data;
    }
}
