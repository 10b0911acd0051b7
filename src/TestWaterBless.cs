/*
 * Checks that a hero chessman carrying a WaterBless component adds a Regeneration battle-end
 * component, with its configured amount, to allied chessmen that already carry a Heal or FastHeal
 * component. Each case rebuilds the battlefield with the WaterBless chessman, resets the hands
 * with chessmen built by the local defaultChessmanData overload, plays them onto the board and
 * counts their IBattleEnd components. startTest runs the cases in sequence, each only after the
 * previous coroutine has finished, because they all reset the same battlefield and hands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestWaterBless : GamePlayTestScript
{
    public override IEnumerator startTest ()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("test target");
        yield return StartCoroutine( testCamp() );
        yield return StartCoroutine( testAddons() );
        yield return StartCoroutine( testZeroHp() );
        endTestCaseGroup();

    }

    /// <summary>
    /// A hero chessman with both Heal and FastHeal should gain Regeneration, and a dungeon chessman
    /// with the same components should not.
    /// </summary>
    IEnumerator testCamp ()
    {
        Vector3[] points = new Vector3[]{
            Vector3.zero
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]{
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero)
        };
        // testChessmanData(3) gives the WaterBless component an amount of "3", which is what the
        // Regeneration check below expects to see copied.
        startData[0].customize = testChessmanData(3).toJson();
        resetBattlefield(startData);

        Vector3 p1 = new Vector3(2, 2);
        Vector3 p2 = new Vector3(4, 2);

        List<ChessmanData> l = new List<ChessmanData>();
        // Heal 1 and FastHeal 1 produce MoveToBattlefield, Heal and FastHeal, so this chessman
        // starts with two IBattleEnd components.
        l.Add(defaultChessmanData(1, 1));
        resetHeroHand(l);
        l = new List<ChessmanData>();
        l.Add(defaultChessmanData(1, 1));
        resetDungeonHand(l);

        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, p1);
        Chessman c1 = gm.bf.unitController.getChessman(p1);
        // Two existing battle-end components (Heal and FastHeal) plus the added Regeneration give
        // 3.
        test(c1.getComponents<IBattleEnd>().Count, 3, "should have heal and fast heal");
        // Index 2 assumes Regeneration is appended after the chessman's own Heal and FastHeal
        // components.
        ChessmanComponent c = c1.getComponents<IBattleEnd>()[2] as ChessmanComponent;
        test(c.getComponentData().name, "Regeneration", "shuld add regeneration to ally");
        // The float 3 passed to testChessmanData becomes the string "3" through ToString, so the
        // comparison is against that string.
        test(c.getComponentData().param["amount"], "3", "regeneration should be 3");

        yield return playDungeonHandOn(0, p2);
        Chessman c2 = gm.bf.unitController.getChessman(p2);
        // The dungeon chessman keeps only its own Heal and FastHeal, so the count stays at 2.
        test(c2.getComponents<IBattleEnd>().Count, 2, "should not add regeneration to enemies");
    }

    /// <summary>
    /// Heal alone is enough to qualify for Regeneration, while a chessman with neither addon gets
    /// nothing.
    /// </summary>
    IEnumerator testAddons ()
    {
        Vector3[] points = new Vector3[]{
            Vector3.zero
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]{
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero)
        };
        startData[0].customize = testChessmanData(3).toJson();
        resetBattlefield(startData);

        Vector3 p1 = new Vector3(2, 2);
        Vector3 p2 = new Vector3(4, 2);

        List<ChessmanData> l = new List<ChessmanData>();
        // Heal 1 with FastHeal 0 yields Heal only, so adding Regeneration should bring the count
        // to 2.
        l.Add(defaultChessmanData(1, 0));
        l.Add(defaultChessmanData(0, 0));
        resetHeroHand(l);

        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, p1);
        test(gm.bf.unitController.getChessman(p1).getComponents<IBattleEnd>().Count, 2, "heal + regeneration");
        yield return playHandChessmanOn(1, p2);
        // This chessman has no BattleEnd components at all, and the check expects getComponents to
        // return null rather than an empty list.
        test(gm.bf.unitController.getChessman(p2).getComponents<IBattleEnd>(), null, "no addon of battle end");
    }

    /// <summary>
    /// A dungeon Alert chessman (power 99, percent 100) sits next to the WaterBless hero, and a
    /// hand chessman is played at (4,4); the only check is that play gets back to heroIdle.
    /// </summary>
    IEnumerator testZeroHp ()
    {
        Vector3[] points = new Vector3[]{
            Vector3.zero,
            new Vector3(1, 0)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[]{
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
            new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero)
        };
        startData[0].customize = alertData().toJson();
        startData[1].customize = testChessmanData(3).toJson();
        resetBattlefield(startData);

        List<ChessmanData> l = new List<ChessmanData>();
        l.Add(defaultChessmanData(1, 0));
        resetHeroHand(l);

        yield return heroDrawFullHand();
        Vector3 p = new Vector3(4, 4);
        yield return playHandChessmanOn(0, p);
        yield return pass("heroIdle");
    }



    /// <summary>
    /// Builds a unit from the base default with MoveToBattlefield first, then optional Heal and
    /// FastHeal battle-end components, each with its amount stored as a string.
    /// </summary>
    ChessmanData defaultChessmanData(float healAmount, float fastHealAmount)
    {
        ChessmanData t = base.defaultChessmanData();
        List<ChessmanComponentData> data = new List<ChessmanComponentData>();
        ChessmanComponentData a = new ChessmanComponentData();
        a.type = ChessmanComponent.Type.ChessmanAction;
        a.name = "MoveToBattlefield";
        data.Add(a);
        // An amount of zero or less omits the component entirely; for example, (1, 0) yields only
        // MoveToBattlefield and Heal.
        if (healAmount > 0)
        {
            ChessmanComponentData a1 = new ChessmanComponentData();
            a1.type = ChessmanComponent.Type.BattleEnd;
            a1.name = "Heal";
            a1.param = new Dictionary<string, string>();
            a1.param["amount"] = healAmount.ToString();
            data.Add(a1);
        }
        if (fastHealAmount > 0)
        {
            ChessmanComponentData b = new ChessmanComponentData();
            b.type = ChessmanComponent.Type.BattleEnd;
            b.name = "FastHeal";
            b.param = new Dictionary<string, string>();
            b.param["amount"] = fastHealAmount.ToString();
            data.Add(b);
        }
        // Assigning the array replaces any components that came with the base default data.
        t.components = data.ToArray();
        return t;
    }

    /// <summary>
    /// Replaces all components with a single DidEnterBattlefield Alert, so this chessman has no
    /// MoveToBattlefield action.
    /// </summary>
    ChessmanData alertData()
    {
        ChessmanData t = defaultChessmanData();
        t.components = new ChessmanComponentData[]{
            new ChessmanComponentData()
        };
        t.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
        t.components[0].name = "Alert";
        t.components[0].param = new Dictionary<string, string>();
        t.components[0].param["power"] = "99";
        t.components[0].param["percent"] = "100";
        return t;
    }

    ChessmanData testChessmanData (float amount)
    {
        ChessmanData t = defaultChessmanData();
        t.components = new ChessmanComponentData[]{
            new ChessmanComponentData()
        };
        t.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
        t.components[0].name = "WaterBless";
        t.components[0].param = new Dictionary<string, string>();
        // The comma-separated names list the components a target must carry before WaterBless adds
        // Regeneration to it.
        t.components[0].param["targetAddons"] = "Heal,FastHeal";
        t.components[0].param["amount"] = amount.ToString();
        return t;
    }
}
