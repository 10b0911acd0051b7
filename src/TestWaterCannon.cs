/*
 * Checks a hero chessman carrying a BattleStart WaterCannon component, which should stun enemies
 * with IDisableCombat conditions only when it stands on an enchantment with id "tide". Each case
 * resets the battlefield from start data, optionally creates an enchantment on the cannon's tile,
 * and waits one second. It then takes the enemy chessmen, passes the endOfBattleStart state and
 * inspects their conditions. Finally it waits for heroIdle so the next case starts from the same
 * state. The amount parameter caps how many enemies are stunned, and getConditions is expected to
 * return null when a chessman has no such condition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestWaterCannon : GamePlayTestScript
{
    public override IEnumerator startTest ()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        yield return StartCoroutine( testNoEnchantment() );
        yield return StartCoroutine( testIncorrectEnchantment() );
        yield return StartCoroutine( testNoEnemies() );
        yield return StartCoroutine( testAmount1() );
        yield return StartCoroutine( testAmount2() );
        yield return StartCoroutine( testZeroHp() );
        endTestCaseGroup();
        yield return pass("heroIdle");
    }

    /// <summary>
    /// No enchantment is created, so the enemy next to the cannon should stay free of
    /// IDisableCombat.
    /// </summary>
    IEnumerator testNoEnchantment()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
            new Vector3(3, 2)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);
        // The enemy is looked up before battle start so its conditions can be checked after the
        // state passes.
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        yield return pass("endOfBattleStart");
        test(c1.cm.getConditions<IDisableCombat>(), null, "should not cast stunned since it isn't on an enchantment");
        yield return waitForState("heroIdle");

    }

    /// <summary>
    /// An enchantment exists under the cannon but its id is not "tide", so no stun is expected.
    /// </summary>
    IEnumerator testIncorrectEnchantment()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
            new Vector3(3, 2)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);
        createEnchantment(enchantmentData("incorrect_id"), points[0], DCPlayer.Camp.Hero);
        // The one-second wait gives the enchantment time to be placed before battle start is
        // passed.
        yield return new WaitForSeconds(1);

        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        yield return pass("endOfBattleStart");
        test(c1.cm.getConditions<IDisableCombat>(), null, "should not cast stunned since it isn't on a correct enchantment");
        yield return waitForState("heroIdle");

    }

    /// <summary>
    /// A tide enchantment with no enemy on the board; the case passes as long as flow returns to
    /// heroIdle.
    /// </summary>
    IEnumerator testNoEnemies()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(1).toJson();
        resetBattlefield(startData);
        createEnchantment(enchantmentData("tide"), points[0], DCPlayer.Camp.Hero);
        yield return new WaitForSeconds(1);
        yield return pass("endOfBattleStart");
        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// With amount 3 and only two enemies, both are within the cap, so each should receive exactly
    /// one IDisableCombat condition.
    /// </summary>
    IEnumerator testAmount1()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
            new Vector3(3, 2),
            new Vector3(1, 1)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(3).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);
        createEnchantment(enchantmentData("tide"), points[0], DCPlayer.Camp.Hero);
        yield return new WaitForSeconds(1);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        yield return pass("endOfBattleStart");
        test(c1.cm.getConditions<IDisableCombat>().Count, 1, "should cast stunned to the enemy");
        test(c2.cm.getConditions<IDisableCombat>().Count, 1, "should cast stunned to the enemy");
        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// With amount 1 against three enemies, only one of the two nearby enemies may be stunned, and
    /// c3 must not be.
    /// </summary>
    IEnumerator testAmount2()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
            new Vector3(3, 2),
            new Vector3(1, 1),
            new Vector3(0, 0)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultChessmanData().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);
        createEnchantment(enchantmentData("tide"), points[0], DCPlayer.Camp.Hero);
        yield return new WaitForSeconds(1);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);
        yield return pass("endOfBattleStart");
        // Which nearby enemy is chosen is not fixed, so the counts are summed, with null treated
        // as zero; one stun on either c1 or c2 gives a total of 1.
        int total = 0;
        if(c1.cm.getConditions<IDisableCombat>() != null){
            total += c1.cm.getConditions<IDisableCombat>().Count;
        }
        if(c2.cm.getConditions<IDisableCombat>() != null){
            total += c2.cm.getConditions<IDisableCombat>().Count;
        }
        test(total, 1, "should cast stunned to the enemy");
        // c3 at (0,0) is two tiles away from the cannon on both axes, while c1 and c2 are one tile
        // away.
        test(c3.cm.getConditions<IDisableCombat>(), null, "C3 isn't a target since it's outside of range");
        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// A dungeon SneakAttack chessman (power 99) and the hero cannon both act at battle start, and
    /// the cannon stands on tide.
    /// </summary>
    IEnumerator testZeroHp()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
            new Vector3(3, 2)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = sneakAttackData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testData(1).toJson();
        resetBattlefield(startData);
        createEnchantment(enchantmentData("tide"), points[1], DCPlayer.Camp.Hero);
        yield return new WaitForSeconds(1);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        yield return pass("endOfBattleStart");
        // The check expects the dungeon chessman to end without IDisableCombat, the case the
        // message describes as casting at 0 hp.
        test(c0.cm.getConditions<IDisableCombat>(), null, "cannot cast stunned when 0 hp");
        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// Builds a unit whose only component is a BattleStart WaterCannon, with its amount stored as a
    /// string.
    /// </summary>
    ChessmanData testData(int amount)
    {
        ChessmanData t = defaultChessmanData();
        t.components = new ChessmanComponentData[]{
            new ChessmanComponentData()
        };
        t.components[0].type = ChessmanComponent.Type.BattleStart;
        t.components[0].name = "WaterCannon";
        t.components[0].param = new Dictionary<string, string>();
        t.components[0].param["amount"] = amount.ToString();
        return t;
    }

    ChessmanData sneakAttackData()
    {
        ChessmanData t = defaultChessmanData();
        t.components = new ChessmanComponentData[]{
            new ChessmanComponentData()
        };
        t.components[0].type = ChessmanComponent.Type.BattleStart;
        t.components[0].name = "SneakAttack";
        t.components[0].param = new Dictionary<string, string>();
        t.components[0].param["power"] = "99";
        return t;
    }

    /// <summary>
    /// Starts from the base default enchantment data and changes only the id that WaterCannon
    /// checks against.
    /// </summary>
    EnchantmentData enchantmentData(string id)
    {
        EnchantmentData data = defaultEnchantmentData();
        data.id = id;
        return data;
    }
}
