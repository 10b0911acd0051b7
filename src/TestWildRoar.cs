/*
 * Checks how a hand chessman with a WildRoar DidEnterBattlefield component chooses a type from its
 * neighbours when played at (2,2). An adjacent hero ally makes it Bear, even when an enemy is also
 * adjacent, and adds the amount to hp and maxHp plus one IModifyCombatTarget condition. An
 * adjacent enemy, an adjacent Mascot ally or no neighbour makes it Leopard instead, adding the
 * amount to power plus one IModifyBattleOrder condition. Every case uses the same WildRoar
 * chessman with power 0, hp 4, maxHp 4 and amount 2, and each case resets the battlefield and hero
 * hand before playing it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestWildRoar : GamePlayTestScript
{
	public override IEnumerator startTest ()
	{
		yield return waitForState("heroIdle");

        startTestCaseGroup("Test when near allies");
        yield return StartCoroutine(testWhenNearAllies());
        endTestCaseGroup();

        startTestCaseGroup("Test when near allies and enemies");
        yield return StartCoroutine(testWhenNearAlliesAndEnemies());
        endTestCaseGroup();

        startTestCaseGroup("Test when near enemies");
        yield return StartCoroutine(testWhenNearEnemies());
        endTestCaseGroup();

        startTestCaseGroup("Test when near mascots");
        yield return StartCoroutine(testWhenNearMascots());
        endTestCaseGroup();

        startTestCaseGroup("Test when no near unit");
        yield return StartCoroutine(testWhenNoNearUnit());
        endTestCaseGroup();
	}

    IEnumerator testWhenNearAllies()
	{
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
            new Vector3(3, 2)
        };

        // The amount is kept in a local variable so the same value is passed to the component and
        // used in the expected hp and max hp.
        float amount = 2;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]{
            new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
        };
        startData[0].customize = defaultData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> l = new List<ChessmanData>();
        l.Add(wildRoarChessmanData(0, 4, 4, amount));
        resetHeroHand(l);

        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[0]);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        // MoveToBattlefield is a ChessmanAction, so WildRoar is the only DidEnterBattlefield
        // component and sits at index 0; if the cast failed, wr would be null and getType would
        // throw.
        WildRoar wr = c.getComponents<IDidEnterBattlefield>()[0] as WildRoar;
        test(wr.getType(), WildRoar.WildRoarType.Bear, "Should be bear-type");
        // The expected hp is originalHp plus 2, so the bonus is checked relative to the chessman's
        // base rather than as a fixed number.
        test(c.hp,c.originalHp+amount, "Chessman should be added HP");
        test(c.maxHp,c.originalHp+amount, "Chessman should be added max HP");
        // The null check comes first because getConditions returns null when no condition of that
        // kind exists, which would make Count throw.
        test(c.cm.getConditions<IModifyCombatTarget>() != null && c.cm.getConditions<IModifyCombatTarget>().Count == 1, true, "Chessman should be added taunt");
	}

    /// <summary>
    /// The enemy at (1,2) and the ally at (3,2) are both next to (2,2); the expectation is still
    /// Bear, so an adjacent ally takes precedence.
    /// </summary>
    IEnumerator testWhenNearAlliesAndEnemies()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
            new Vector3(3, 2),
            new Vector3(1, 2)
        };

        float amount = 2;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]{
            new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
            new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon)
        };
        startData[0].customize = defaultData(0, 4, 4).toJson();
        startData[1].customize = defaultData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> l = new List<ChessmanData>();
        l.Add(wildRoarChessmanData(0, 4, 4, amount));
        resetHeroHand(l);

        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[0]);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        WildRoar wr = c.getComponents<IDidEnterBattlefield>()[0] as WildRoar;
        test(wr.getType(), WildRoar.WildRoarType.Bear, "Should be bear-type");
        test(c.hp,c.originalHp+amount, "Chessman should be added HP");
        test(c.maxHp,c.originalHp+amount, "Chessman should be added max HP");
        test(c.cm.getConditions<IModifyCombatTarget>() != null && c.cm.getConditions<IModifyCombatTarget>().Count == 1, true, "Chessman should be added taunt");
    }

    /// <summary>
    /// With only an enemy adjacent, the expectation switches to Leopard and the bonus goes to
    /// power.
    /// </summary>
    IEnumerator testWhenNearEnemies()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
            new Vector3(3, 2)
        };

        float amount = 2;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]{
            new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon),
        };
        startData[0].customize = defaultData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> l = new List<ChessmanData>();
        l.Add(wildRoarChessmanData(0, 4, 4, amount));
        resetHeroHand(l);

        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[0]);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        WildRoar wr = c.getComponents<IDidEnterBattlefield>()[0] as WildRoar;
        test(wr.getType(), WildRoar.WildRoarType.Leopard, "Should be leopard-type");
        test(c.power,c.originalPower+amount, "Chessman should be added power");
        test(c.cm.getConditions<IModifyBattleOrder>() != null && c.cm.getConditions<IModifyBattleOrder>().Count == 1, true, "Chessman should be added first attack");
    }

    /// <summary>
    /// The neighbour is a hero-camp ally, but its Mascot condition should keep it from counting as
    /// one, so Leopard is expected.
    /// </summary>
    IEnumerator testWhenNearMascots()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
            new Vector3(3, 2)
        };

        float amount = 2;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]{
            new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
        };
        startData[0].customize = mascotData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> l = new List<ChessmanData>();
        l.Add(wildRoarChessmanData(0, 4, 4, amount));
        resetHeroHand(l);

        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[0]);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        WildRoar wr = c.getComponents<IDidEnterBattlefield>()[0] as WildRoar;
        test(wr.getType(), WildRoar.WildRoarType.Leopard, "Should be leopard-type");
        test(c.power,c.originalPower+amount, "Chessman should be added power");
        test(c.cm.getConditions<IModifyBattleOrder>() != null && c.cm.getConditions<IModifyBattleOrder>().Count == 1, true, "Chessman should be added first attack");
    }

    IEnumerator testWhenNoNearUnit()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2)
        };

        float amount = 2;

        // Passing null starts the board with no chessmen, so the played chessman has no neighbours
        // at all.
        resetBattlefield(null);

        List<ChessmanData> l = new List<ChessmanData>();
        l.Add(wildRoarChessmanData(0, 4, 4, amount));
        resetHeroHand(l);

        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[0]);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        WildRoar wr = c.getComponents<IDidEnterBattlefield>()[0] as WildRoar;
        test(wr.getType(), WildRoar.WildRoarType.Leopard, "Should be leopard-type");
        test(c.power,c.originalPower+amount, "Chessman should be added power");
        test(c.cm.getConditions<IModifyBattleOrder>() != null && c.cm.getConditions<IModifyBattleOrder>().Count == 1, true, "Chessman should be added first attack");
    }

    /// <summary>
    /// Builds a plain unit from scratch rather than from the base default, with MoveToBattlefield
    /// as its only component; the power argument sets both power and originalPower.
    /// </summary>
    ChessmanData defaultData(float power, float hp, float maxHp)
    {
        ChessmanData t = new ChessmanData();
        t.id = "0";
        t.type = Chessman.ChessmanType.Unit;
        t.atlas = "chessman atlas 0";
        t.sprite = "chessman 0";
        t.power = t.originalPower = power;
        t.hp = hp;
        t.maxHp = maxHp;
        t.components = new ChessmanComponentData[]{
            new ChessmanComponentData()
        };
        t.components[0].type = ChessmanComponent.Type.ChessmanAction;
        t.components[0].name = "MoveToBattlefield";
        return t;
    }

    /// <summary>
    /// Same fields as defaultData, with a WildRoar DidEnterBattlefield component added second and
    /// its amount stored as a string.
    /// </summary>
    ChessmanData wildRoarChessmanData(float power, float hp, float maxHp, float amount)
    {
        ChessmanData t = new ChessmanData();
        t.id = "0";
        t.type = Chessman.ChessmanType.Unit;
        t.atlas = "chessman atlas 0";
        t.sprite = "chessman 0";
        t.power = t.originalPower = power;
        t.hp = hp;
        t.maxHp = maxHp;
        t.components = new ChessmanComponentData[]{
            new ChessmanComponentData(),
            new ChessmanComponentData()
        };

        t.components[0].type = ChessmanComponent.Type.ChessmanAction;
        t.components[0].name = "MoveToBattlefield";

        t.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        t.components[1].name = "WildRoar";
        t.components[1].param = new Dictionary<string, string>();
        t.components[1].param["amount"] = amount.ToString();
        return t;
    }

    /// <summary>
    /// A unit with power 0, hp 99 and a single Mascot condition; it has no components, so it has no
    /// MoveToBattlefield action.
    /// </summary>
    ChessmanData mascotData()
    {
        ChessmanData t = new ChessmanData();
        t.id = "0";
        t.type = Chessman.ChessmanType.Unit;
        t.atlas = "chessman atlas 0";
        t.sprite = "chessman 0";
        t.power = t.originalPower = 0;
        t.hp = 99;
        t.maxHp = 99;
        t.conditions = new ConditionData[]{
            new ConditionData()
        };
        t.conditions[0].name = "Mascot";
        return t;
    }
}
