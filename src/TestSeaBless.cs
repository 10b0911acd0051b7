/*
 * Exercises the SeaBless battle-end component in four cases that startTest runs one after another.
 * Each case rebuilds the battlefield with resetBattlefield and changes one thing: no enchantment,
 * an enchantment with an unrelated id, the "tide" enchantment with allies, a mascot and an enemy
 * nearby, and the SeaBless holder being killed. Each case yields on pass("heroIdle") and only then
 * compares hp with maxHp, so every check reads state after that step. The private builders at the
 * end produce the ChessmanData and EnchantmentData serialized into each start slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestSeaBless : GamePlayTestScript
{
    public TestSeaBless()
    {

    }

    public override IEnumerator startTest()
    {
        // The cases start only once the game reports heroIdle, so every battlefield reset begins
        // from that state.
        yield return waitForState("heroIdle");
        startTestCaseGroup("base test");
        // Each case is awaited through StartCoroutine, so cases never overlap, and each one resets
        // the battlefield itself instead of relying on what the previous case left.
        yield return StartCoroutine(testNoEnchantment());
        yield return StartCoroutine(testIncorrectEnchantment());
        yield return StartCoroutine(testCorrectEnchantment());
        yield return StartCoroutine(testZeroHp());
        endTestCaseGroup();
        yield return pass("heroIdle");
    }

    private IEnumerator testNoEnchantment()
    {
        // Slot 0 holds the SeaBless holder at (2,2) and slot 1 an injured ally at (3,3) with hp 1
        // of 10; no enchantment is created, so the ally is expected to stay below maxHp.
        var points = new Vector3[] {
            new Vector3(2f, 2f),
            new Vector3(3f, 3f)
        };

        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(99f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = injureData(1f, 10f).toJson();
        resetBattlefield(startData);
        // The chessman is fetched before the yield and the same reference is read after it, so the
        // check sees its hp after the step.
        var c1 = gm.bf.unitController.getChessman(points[1]);
        yield return pass("heroIdle");
        test(c1.hp == c1.maxHp, false, "no heal since no enchantment");
    }

    private IEnumerator testIncorrectEnchantment()
    {
        var points = new Vector3[] {
            new Vector3(2f, 2f),
            new Vector3(3f, 3f)
        };

        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(99f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = injureData(1f, 10f).toJson();
        resetBattlefield(startData);
        // The layout matches the no-enchantment case, but an enchantment with an id other than
        // "tide" is placed under the holder; the ally is still expected to stay unhealed, so the
        // id is the only difference from the passing case.
        createEnchantment(enchantmentData("incorrect_id"), points[0], DCPlayer.Camp.Dungeon);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        yield return pass("heroIdle");
        test(c1.hp == c1.maxHp, false, "no heal since incorrect enchantment");
    }

    private IEnumerator testCorrectEnchantment()
    {
        // Five slots: the holder at (2,2), injured allies at (3,3) and (3,2), a hero-camp mascot
        // at (1,1) and a dungeon-camp chessman at (3,1), all at hp 1 of 10.
        var points = new Vector3[] {
            new Vector3(2f, 2f),
            new Vector3(3f, 3f),
            new Vector3(3f, 2f),
            new Vector3(1f, 1f),
            new Vector3(3f, 1f)
        };

        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(99f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = injureData(1f, 10f).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = injureData(1f, 10f).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = mascotData(1f, 10f).toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
        startData[4].customize = injureData(1f, 10f).toJson();
        resetBattlefield(startData);
        // The enchantment is created on the holder's square for the Dungeon camp, yet the hero
        // allies are still expected to heal.
        createEnchantment(enchantmentData("tide"), points[0], DCPlayer.Camp.Dungeon);
        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        var c2 = gm.bf.unitController.getChessman(points[2]);
        var c3 = gm.bf.unitController.getChessman(points[3]);
        var c4 = gm.bf.unitController.getChessman(points[4]);
        yield return pass("heroIdle");
        // Worked case: hp 1, maxHp 10, amount 99. The check expects exactly 10, not 100, so it
        // assumes healing stops at maxHp. The holder itself counts as a healed ally.
        test(c0.hp == c0.maxHp, true, "heal ally in correct enchantment");
        test(c1.hp == c1.maxHp, true, "heal ally in correct enchantment");
        test(c2.hp == c2.maxHp, true, "heal ally in correct enchantment");
        // The mascot is a hero-camp ally at hp 1 of 10 like the healed ones, so its Mascot
        // condition is the only difference.
        test(c3.hp == c3.maxHp, false, "mascot cannot be a target");
        test(c4.hp == c4.maxHp, false, "enemy cannot be a target");
    }

    private IEnumerator testZeroHp()
    {
        var points = new Vector3[] {
            new Vector3(0f, 0f),
            new Vector3(2f, 2f),
            new Vector3(3f, 3f)
        };

        var startData = new DungeonChessmanStartData[points.Length];
        // A dungeon-camp chessman at (0,0) carries KeelungFirestorm, a second battle-end
        // component. The SeaBless holder has only 1 hp, so it is expected to die.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = firestormData(1f, 2f, 1f, 2f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testData(99f).toJson(); // sea bless
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = injureData(10f, 99f).toJson(); // test target
        resetBattlefield(startData);
        // The target starts at 10 of 99, so a heal of 99 would fill it. Staying below maxHp shows
        // that no heal came from the dead holder.
        createEnchantment(enchantmentData("tide"), points[1], DCPlayer.Camp.Dungeon);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        var c2 = gm.bf.unitController.getChessman(points[2]);
        yield return pass("heroIdle");
        // Exact float equality is used, so the holder's hp must land on 0 rather than go negative.
        test(c1.hp, 0f, "c1 should be killed");
        test(c2.hp == c2.maxHp, false, "no heal when 0 hp");
    }

    /// <summary>
    /// Starts from defaultChessmanData and overrides only hp and maxHp, so the builders below share
    /// the same base.
    /// </summary>
    private ChessmanData injureData(float hp, float maxHp)
    {
        var d = defaultChessmanData();
        d.hp = hp;
        d.maxHp = maxHp;
        return d;
    }

    /// <summary>
    /// The holder is itself injured (1 of 10), which lets the correct-enchantment case check that
    /// it heals itself. The amount goes in as a string because component params are a string
    /// dictionary.
    /// </summary>
    private ChessmanData testData(float amount)
    {
        var d = injureData(1f, 10f);
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.BattleEnd;
        d.components[0].name = "SeaBless";
        d.components[0].param = new Dictionary<string,string>();
        d.components[0].param["amount"] = amount.ToString();
        return d;
    }

    /// <summary>
    /// Assigns a new conditions array holding only Mascot on top of the injured data.
    /// </summary>
    private ChessmanData mascotData(float hp, float maxHp)
    {
        var d = injureData(hp, maxHp);
        d.conditions = new ConditionData[1];
        d.conditions[0] = new ConditionData();
        d.conditions[0].name = "Mascot";
        return d;
    }

    /// <summary>
    /// MoveToBattlefield comes first and KeelungFirestorm second in the components array. The four
    /// numbers are stored as strings under their own param keys.
    /// </summary>
    private ChessmanData firestormData(float min, float max, float newMin, float newMax)
    {
        var d = defaultChessmanData();
        d.components = new ChessmanComponentData[2];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.BattleEnd;
        d.components[1].name = "KeelungFirestorm";
        d.components[1].param = new Dictionary<string,string>();
        d.components[1].param["minPower"] = min.ToString();
        d.components[1].param["maxPower"] = max.ToString();
        d.components[1].param["newMinPower"] = newMin.ToString();
        d.components[1].param["newMaxPower"] = newMax.ToString();
        return d;
    }

    /// <summary>
    /// Only the id is changed from defaultEnchantmentData, so the cases differ just by the id
    /// string passed in.
    /// </summary>
    private EnchantmentData enchantmentData(string id)
    {
        var e = defaultEnchantmentData();
        e.id = id;
        return e;
    }
}
