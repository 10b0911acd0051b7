/*
 * Tests PainSummon, which is expected to create units of summonId when its chessman takes damage.
 * Two cases hit a hero unit with a 1-power leader fireball and then count every chessman on the
 * board. The third gives the damaged unit StrikeBack and lets a Dungeon attacker set off the chain
 * during a heroIdle pass. The fireball leader goes in through resetHeroHand's second argument, and
 * the hand list is null.
 */
using UnityEngine;

public class TestPainSummon : GamePlayTestScript
{
    override public System.Collections.IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("base test");
        yield return StartCoroutine(testSummon());
        yield return StartCoroutine(testEnchantment());
        yield return StartCoroutine(testStrikeBack());
        endTestCaseGroup();
        yield return pass("heroIdle");
    }

    System.Collections.IEnumerator testSummon()
    {
        // The target has summonNum 2, so the expected total is 1 + 2 = 3 chessmen.
        var points = new Vector3[] { new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(0, 10, 2).toJson();
        resetBattlefield(startData);

        var cl = new System.Collections.Generic.List<ChessmanData>();
        cl.Add(fireballLeader(1));
        resetHeroHand(null, cl);

        yield return useLeaderSkillOn(0, points[0]);
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count,
            3, "should summon two units");
    }

    System.Collections.IEnumerator testEnchantment()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // summonNum is 8 here, with three Dungeon Obstruction enchantments in the row below the
        // target. The expected total of 6 means the target plus only five summons.
        startData[0].customize = testData(0, 10, 8).toJson();
        resetBattlefield(startData);

        var cl = new System.Collections.Generic.List<ChessmanData>();
        cl.Add(fireballLeader(1));
        resetHeroHand(null, cl);

        createEnchantment(enchantmentData(), new Vector3(1, 1), DCPlayer.Camp.Dungeon);
        createEnchantment(enchantmentData(), new Vector3(2, 1), DCPlayer.Camp.Dungeon);
        createEnchantment(enchantmentData(), new Vector3(3, 1), DCPlayer.Camp.Dungeon);
        yield return new WaitForSeconds(1);

        yield return useLeaderSkillOn(0, points[0]);
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count,
            6, "should summon 6 units");
    }

    System.Collections.IEnumerator testStrikeBack()
    {
        // The Dungeon attacker has 10 hp and power 1, and the 1-hp hero summons one unit. c0 is
        // expected to end at 10 − 1 − 2 = 7 hp, c1 at 0, and the board at 2 chessmen.
        var points = new Vector3[] { new Vector3(1, 1), new Vector3(0, 0) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData(1, 10).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testData(1, 1, 1).toJson();
        resetBattlefield(startData);

        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c1 = gm.bf.unitController.getChessman(points[1]);

        var strikeBack = new ConditionData();
        strikeBack.name = "StrikeBack";
        // StrikeBack is added to the hero unit's conditions before the pass, so it is in place
        // when the attack happens.
        c1.cm.addCondition(strikeBack);
        yield return pass("heroIdle");
        test(c1.hp, 0f, "c1 should be killed");
        test(c0.hp, c0.maxHp - 1 - 2, "should be attacked by summons");
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 
            2, "should summon one unit");
    }

    /// <summary>
    /// Overload of defaultChessmanData that sets power and hp and replaces the components with a
    /// single AttackNearOne combat component.
    /// </summary>
    ChessmanData defaultChessmanData(float power, float hp)
    {
        var data = defaultChessmanData();

        data.power = data.originalPower = power;
        data.hp = data.maxHp = hp;

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.UnitCombat;
        data.components[0].name = "AttackNearOne";

        return data;
    }

    /// <summary>
    /// Adds PainSummon on DidTakeDamage next to AttackNearOne. summonId "0" matches the id used for
    /// the start units, and summonNum is stored as its decimal string.
    /// </summary>
    ChessmanData testData(float power, float hp, int summonNum)
    {
        var data = defaultChessmanData();

        data.power = data.originalPower = power;
        data.hp = data.maxHp = hp;

        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.UnitCombat;
        data.components[0].name = "AttackNearOne";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidTakeDamage;
        data.components[1].name = "PainSummon";
        data.components[1].param = new System.Collections.Generic.Dictionary<string, string>();
        data.components[1].param["summonId"] = "0";
        data.components[1].param["summonNum"] = summonNum.ToString();

        return data;
    }

    ChessmanData fireballLeader(float power)
    {
        var data = defaultLeaderData();

        data.components = new ChessmanComponentData[1];

        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
        data.components[0].param["name"] = "ImpFireball";
        // The ImpFireball parameters travel as a JSON string nested inside param; with power 1 the
        // value is {"power":"1"}.
        data.components[0].param["param"] = "{\"power\":\"" + power.ToString() + "\"}";

        return data;
    }

    EnchantmentData enchantmentData()
    {
        // Each call builds a fresh Obstruction enchantment, so the three placements in
        // testEnchantment do not share data objects.
        var data = defaultEnchantmentData();

        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Obstruction";

        return data;
    }
}
