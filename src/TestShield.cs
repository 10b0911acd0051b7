/*
 * Runs in-game tests of the Shield condition. Each test builds a small battlefield from hand-made
 * chessman data, advances play, and checks hit points and the shield's remaining uses. startTest
 * waits for the heroIdle state, then runs each test coroutine one after another inside two named
 * case groups: shield-only cases, then cases that combine the shield with merging, dodging,
 * critical strikes and defense. Each test starts by calling resetBattlefield with its own start
 * data. The helper methods at the end build the ChessmanData that toJson serializes into each
 * start entry's customize field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Test script whose coroutines are chained from startTest, so each one finishes before the next
/// begins.
/// </summary>
public class TestShield : GamePlayTestScript 
{
	/// <summary>
	/// Yields each test through StartCoroutine, so the tests run strictly in the listed order and
	/// never overlap.
	/// </summary>
	public override IEnumerator startTest()
	{
		// Holds off the first reset until the game reaches heroIdle, the same state that every
		// pass call in the tests advances to.
		yield return waitForState("heroIdle");

        // Groups the four cases that check the shield alone against melee, missile, sword and
        // lightning damage.
        startTestCaseGroup("test single shield");
        yield return StartCoroutine(testCombat());
        yield return StartCoroutine(testMagicMissile());
        yield return StartCoroutine(testSevenKeys());
        yield return StartCoroutine(testChainLightning());
        endTestCaseGroup();

        // Groups the cases where a second shield or another condition changes how shield uses are
        // spent.
        startTestCaseGroup("integration test");
        yield return StartCoroutine(testMerge());
        yield return StartCoroutine(testDodging());
        yield return StartCoroutine(testCriticleDamage());
        yield return StartCoroutine(testCriticleAndDodging());
        yield return StartCoroutine(testDefense());
        endTestCaseGroup();

        yield return pass("heroIdle");
	}

    /// <summary>
    /// A hero-side unit with 4 hp and a 2-use shield faces a power-1 dungeon attacker. The shield
    /// uses drop 2 to 1 to 0, and only the third attack costs hp.
    /// </summary>
    IEnumerator testCombat()
    {
        Vector3[] points = new Vector3[2] {new Vector3(2, 2), new Vector3(1,1)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = shieldData(4, 2).toJson();
        // Both units share the id "0"; only the camp and the customize data set them apart.
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = attackerData(1).toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        // Keeps a reference to the shield itself, so its remaining uses can still be read after
        // the chessman's condition list changes.
        Shield shield = c0.cm.getConditions<ILateModifyDamage>()[0] as Shield;

        // Each pass to heroIdle is expected to include one attack on c0. The first attack is
        // absorbed, leaving 1 use.
        yield return pass("heroIdle");
        test(c0.hp, c0.maxHp, "Shield should work correctly. 1");
        test(shield.getAvailableTimes(), 1, "Available time should reduce to 1");

        yield return pass("heroIdle");
        test(c0.hp, c0.maxHp, "Shield should work correctly. 2");
        // The second absorbed hit uses the last charge, and the shield must then be gone from the
        // condition list, not merely left at zero.
        test(c0.cm.getConditions<ILateModifyDamage>().Count, 0, "Shield will be removed when available times is zero");

        yield return pass("heroIdle");
        // With no shield left, the power-1 attack now reaches hp: 4 becomes 3.
        test(c0.hp, c0.maxHp - 1, "C0 should take damage");
    }

    /// <summary>
    /// Plays a magic missile card at the board origin and checks how the missiles share out between
    /// shields and units. Each case resets both the battlefield and the hero's hand first.
    /// </summary>
    IEnumerator testMagicMissile()
    {
        Vector3[] points = new Vector3[1] {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = shieldData(4, 4).toJson();
        resetBattlefield(startData);

        // First test should be only chessman take hit is the one with shield
        List<ChessmanData> list = new List<ChessmanData>();
        // Three missiles of 1 damage against a 4-use shield: 4 − 3 leaves 1 use and no hp lost.
        list.Add(magicMissileData(3, 1));
        resetHeroHand(list);
        yield return heroDrawFullHand();
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Shield shield = c0.cm.getConditions<ILateModifyDamage>()[0] as Shield;
        yield return playHandChessmanOn(0, Vector3.zero);
        test(c0.hp, c0.maxHp, "Shield should defense all magic missiles");
        test(shield.getAvailableTimes(), 1, "Still have one available time");

        // Second test, last missile should hit chessman 0
        resetBattlefield(startData);
        list = new List<ChessmanData>();
        list.Add(magicMissileData(5, 1));
        resetHeroHand(list);
        yield return heroDrawFullHand();
        // c0 is fetched again after the reset, because the reference from the first case points to
        // a unit from the previous board.
        c0 = gm.bf.unitController.getChessman(points[0]);
        yield return playHandChessmanOn(0, Vector3.zero);
        // Trace: 4 missiles are absorbed and the 5th costs 1 hp, so the shield is used up and
        // removed.
        test(c0.hp, c0.maxHp - 1, "Still one missile hit chessman 0");
        test(c0.cm.getConditions<ILateModifyDamage>().Count, 0, "Shield shouldn't exist since no available times");

        // Third test, shield can't reduce the other chessman's damage
        points = new Vector3[2] {new Vector3(2, 2), new Vector3(1,1)};
        startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // This dungeon unit has only 1 hp and a 1-use shield, so it can take at most two missile
        // hits. A 99-hp neighbour soaks up the rest.
        startData[0].customize = shieldData(1, 1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(99).toJson();
        resetBattlefield(startData);
        list = new List<ChessmanData>();
        list.Add(magicMissileData(50, 1));
        resetHeroHand(list);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, Vector3.zero);
        // Of 50 missiles, the shielded unit takes 2 (one absorbed, one lethal to its 1 hp). The
        // remaining 48 must land on c1, and the shield gives c1 no protection.
        test(c1.hp, c1.maxHp - 48, "Chessman with shield should take 2 damages, other damages goes to chessman 1");
    }

    /// <summary>
    /// Uses the leader skill ImpSacredMagicSevenKeys aimed at c0 to check that each sword counts as
    /// one shield use.
    /// </summary>
    IEnumerator testSevenKeys()
    {
        Vector3[] points = new Vector3[1] {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = shieldData(4, 10).toJson();
        List<ChessmanData> list = new List<ChessmanData>();
        // Seven swords at power 1. resetHeroHand takes this list as its second argument with null
        // as the first.
        list.Add(leaderData(1f, 7));
        resetHeroHand(null, list);

        // First test, three swords hit shield
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Shield shield = c0.cm.getConditions<ILateModifyDamage>()[0] as Shield;
        yield return useLeaderSkillOn(0, points[0], 0);
        // Trace: a 10-use shield hit by 7 swords leaves 10 − 7 = 3 uses, and hp stays full.
        test(shield.getAvailableTimes(), 3, "All swords should hit shield");
        test(c0.hp, c0.maxHp, "Should not take damage since shield defense all damages");

        // Second test, four swords hit shield, last one reduce his hp
        startData[0].customize = shieldData(4, 4).toJson();
        resetBattlefield(startData);
        c0 = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c0.cm.getConditions<ILateModifyDamage>().Count, 0, "Shield shouldn't exist");
        // Trace: 4 of the 7 swords are absorbed and the other 3 each deal 1, so hp drops by 3 and
        // the shield is removed.
        test(c0.hp, c0.maxHp - 3, "Other damages goes to c0");

        // Third test, shield can't reduce the other chessman's damage
        points = new Vector3[2] {new Vector3(2, 2), new Vector3(1,1)};
        startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = shieldData(1, 1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(99).toJson();
        resetBattlefield(startData);
        list = new List<ChessmanData>();
        // Fifty swords against a 1-hp, 1-use shield unit: it takes 2 and the other 48 must go to
        // the 99-hp unit c1.
        list.Add(leaderData(1, 50));
        resetHeroHand(null, list);
        // c1 is taken from the freshly reset board before the skill is used, so its hp reflects
        // only this skill.
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c1.hp, c1.maxHp - 48, "Chessman with shield should take 2 damages, other damages goes to chessman 1");
    }

    /// <summary>
    /// A 1-use shield unit and a plain 4-hp unit stand side by side while a chain lightning with 3
    /// bounces at power 1 is aimed at the shielded one.
    /// </summary>
    IEnumerator testChainLightning()
    {
        Vector3[] points = new Vector3[2] {new Vector3(2, 2), new Vector3(1,2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = shieldData(4, 1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(4).toJson();
        resetBattlefield(startData);
        List<ChessmanData> list = new List<ChessmanData>();
        list.Add(chainLightningLeaderData(1f, 3));
        resetHeroHand(null, list);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0], 0);
        // The assertions expect c0 to be hit twice in the chain: the first hit uses the only
        // charge, and the second costs 1 hp.
        test(c0.hp, c0.maxHp - 1, "Shield should defense one damage");
        test(c0.cm.getConditions<ILateModifyDamage>().Count, 0, "Shield shouldn't exist when no available times");
    }
    
	#region Integration
    /// <summary>
    /// Checks that a second Shield added at run time is kept beside the first instead of replacing
    /// or merging into it. Each one-use shield then absorbs one attack.
    /// </summary>
    IEnumerator testMerge()
    {
        Vector3[] points = new Vector3[2] {new Vector3(2, 2), new Vector3(1,2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = shieldData(4, 1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        // Here the attacker is on the hero side and the shielded unit on the dungeon side, the
        // reverse of testCombat.
        startData[1].customize = attackerData(1).toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        // Builds the extra condition by hand with the same name and time key that shieldData uses,
        // then adds it directly through the condition manager.
        ConditionData data = new ConditionData();
        data.name = "Shield";
        data.param = new Dictionary<string, string>();
        data.param["time"] = "1";
        c0.cm.addCondition(data);

        // Two separate conditions are expected, one from the start data and one from addCondition.
        // Each has 1 use.
        test(c0.cm.getConditions<ILateModifyDamage>().Count, 2, "Should keep all shield");
        yield return pass("heroIdle");
        // After one attack, one shield is used up and removed while the other still stands. No hp
        // is lost.
        test(c0.cm.getConditions<ILateModifyDamage>().Count, 1, "Still one shield exist");
        test(c0.hp, c0.maxHp, "Shield should defense one damage");

        yield return pass("heroIdle");
        // Once the second attack removes the last shield, the list is empty and hp is still full.
        test(c0.cm.getConditions<ILateModifyDamage>().Count, 0, "No shield exist");
        test(c0.hp, c0.maxHp, "Shield should defense one damage");

        yield return pass("heroIdle");
        // The third attack has nothing to absorb it, so hp falls by the attacker's power of 1.
        test(c0.hp, c0.maxHp - 1, "Chessman should take damage since there are no more shield");
    }

    // Dodging should never consume shield's time
    IEnumerator testDodging()
    {
        // The shielded unit also carries Dodging at 100 percent, so every normal attack should
        // miss before the shield is ever used.
        Vector3[] points = new Vector3[2] {new Vector3(2, 2), new Vector3(1,2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = dodgingAndShieldData(1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = attackerData(1).toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        // The shield is read from index 1 here. This relies on the ILateModifyDamage list holding
        // at least two entries with the Shield second; otherwise the as-cast gives null and the
        // following call throws.
        Shield shield = c0.cm.getConditions<ILateModifyDamage>()[1] as Shield;
        test(shield.getAvailableTimes(), 1, "Check available times before start");

        // Two rounds are checked so that a single lucky miss cannot pass the test. The use count
        // must stay at 1 and hp must stay full both times.
        yield return pass("heroIdle");
        test(shield.getAvailableTimes(), 1, "Should not redurce available times when Miss");
        test(c0.hp, c0.maxHp, "Should not take damage");

        yield return pass("heroIdle");
        test(shield.getAvailableTimes(), 1, "Should not redurce available times when Miss");
        test(c0.hp, c0.maxHp, "Should not take damage");
    }

    // Criticle strike should be counted as two combat.
    IEnumerator testCriticleDamage()
    {
        // A 3-use shield faces an attacker whose CriticalStrike has a 100 percent chance, so every
        // attack is a critical one.
        Vector3[] points = new Vector3[2] {new Vector3(2, 2), new Vector3(1,2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = shieldData(4, 3).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = criticalChessmanData(1, 1).toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Shield shield = c0.cm.getConditions<ILateModifyDamage>()[0] as Shield;
        test(shield.getAvailableTimes(), 3, "Check available times before start");
        yield return pass("heroIdle");
        // Trace: one attack spends two uses, 3 − 2 = 1, because the critical hit and the normal
        // hit each count as a separate combat.
        test(shield.getAvailableTimes(), 1, "Criticle and normal combat should be counted as two");
    }

    // Dodging can't dodge criticle strike, it should consume two shield.
    IEnumerator testCriticleAndDodging()
    {
        // Dodging at 100 percent and a 2-use shield together face the always-critical attacker.
        Vector3[] points = new Vector3[2] {new Vector3(2, 2), new Vector3(1,2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = dodgingAndShieldData(2).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = criticalChessmanData(1, 1).toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        // Same index-1 lookup as in testDodging, since the start data again lists Shield first and
        // a second condition after it.
        Shield shield = c0.cm.getConditions<ILateModifyDamage>()[1] as Shield;
        test(shield.getAvailableTimes(), 2, "Check available times before start");
        yield return pass("heroIdle");
        // Trace: the normal part is dodged and the critical part is not, so only one of the two
        // uses is spent, 2 − 1 = 1.
        test(shield.getAvailableTimes(), 1, "Can dodge normal damage but not criticle damage");
    }

    // Defense can't count as a combat, so it shouldn't consume shield's available times.
    IEnumerator testDefense()
    {
        // The shielded unit carries Defense that cuts damage by 99, so a power-1 attack is reduced
        // to zero.
        Vector3[] points = new Vector3[2] {new Vector3(2, 2), new Vector3(1,2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defenseAndShieldData(2).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = attackerData(1).toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        // Index 1 again. The Defense entry takes part in the same ILateModifyDamage list as the
        // shield.
        Shield shield = c0.cm.getConditions<ILateModifyDamage>()[1] as Shield;
        test(shield.getAvailableTimes(), 2, "Check available times before start");

        yield return pass("heroIdle");
        // A hit reduced to zero damage must not spend a shield use, so both uses remain and hp
        // stays full.
        test(shield.getAvailableTimes(), 2, "Should not redurce available times when damage is 0");
        test(c0.hp, c0.maxHp, "Should not take damage");
    }
	#endregion
    #region helper
    /// <summary>
    /// Plain unit with no power and only the MoveToBattlefield action. The tests use it with 99 hp
    /// to soak up overflow damage.
    /// </summary>
    ChessmanData defaultData(float hp)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = hp;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        return data;
    }

    /// <summary>
    /// Unit with a fixed 4 hp whose UnitCombat component AttackNearOne supplies the attacks that
    /// each pass is expected to trigger.
    /// </summary>
    ChessmanData attackerData(float power)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = data.maxHp = 4;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.UnitCombat;
        data.components[0].name = "AttackNearOne";
        return data;
    }

    /// <summary>
    /// Unit with no power and one Shield condition. The use count is stored as a string, so a whole
    /// float such as 4f is written as "4".
    /// </summary>
    ChessmanData shieldData(float hp, float time)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = hp;
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Shield";
        data.conditions[0].param = new Dictionary<string, string>();
        // The indexer is used here, while the other helpers use Add. On this fresh dictionary both
        // give the same single entry.
        data.conditions[0].param["time"] = time.ToString();
        return data;
    }

    /// <summary>
    /// Fixed 4-hp, 0-power unit with Shield first and Dodging second in its conditions array. The
    /// tests then read the shield at index 1.
    /// </summary>
    ChessmanData dodgingAndShieldData(int time)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 4;
        data.conditions = new ConditionData[2];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Shield";
        data.conditions[0].param = new Dictionary<string, string>();
        data.conditions[0].param.Add("time", time.ToString());

        data.conditions[1] = new ConditionData();
        data.conditions[1].name = "Dodging";
        data.conditions[1].param = new Dictionary<string, string>();
        // Dodging time 100% to reduce rendomness
        data.conditions[1].param.Add("percent", "100");
        return data;
    }

    /// <summary>
    /// Fixed 4-hp, 0-power unit with Shield first and Defense second. The 99 reduction is larger
    /// than any attack power these tests use.
    /// </summary>
    ChessmanData defenseAndShieldData(int time)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 4;
        data.conditions = new ConditionData[2];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Shield";
        data.conditions[0].param = new Dictionary<string, string>();
        data.conditions[0].param.Add("time", time.ToString());

        data.conditions[1] = new ConditionData();
        data.conditions[1].name = "Defense";
        data.conditions[1].param = new Dictionary<string, string>();
        // Defense damage by 99
        data.conditions[1].param.Add("reduceAmount", "99");
        return data;
    }

    /// <summary>
    /// One-hp unit carrying a MoveToBattlefield action and a DidDie component named MagicMissile.
    /// The number and damage parameters control how many missiles fly and how hard each hits.
    /// </summary>
    ChessmanData magicMissileData(int number, float damage)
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
        data.components[1].type = ChessmanComponent.Type.DidDie;
        data.components[1].name = "MagicMissile";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["number"] = number.ToString();
        // A whole float damage such as 1f is written as "1", matching the integer-style strings
        // the other parameters use.
        data.components[1].param["damage"] = damage.ToString();
        return data;
    }

    /// <summary>
    /// Always-critical attacker with 4 hp. Range is fixed at "4", and combatName defaults to
    /// AttackNearOne, which every caller here keeps.
    /// </summary>
    ChessmanData criticalChessmanData(float power, float criticalPower, string combatName = "AttackNearOne")
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = data.maxHp = 4;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.UnitCombat;
        data.components[0].name = combatName;
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param.Add("range", "4");

        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "CriticalStrike";
        data.conditions[0].param = new Dictionary<string, string>();
        // A percent of "100" removes randomness, so each attack from this unit includes the
        // critical hit that the tests count.
        data.conditions[0].param.Add("percent", "100");
        data.conditions[0].param.Add("power", criticalPower.ToString());
        return data;
    }

    /// <summary>
    /// Leader-type data with 99 sp whose ActionOnPoint component names ImpSacredMagicSevenKeys. The
    /// skill's settings travel as a JSON string inside the param map.
    /// </summary>
    ChessmanData leaderData(float power, float swordNumber)
    {
        ChessmanData data = new ChessmanData();
        data.type = Chessman.ChessmanType.Leader;
        data.atlas = "chessman atlas 0";
        data.sprite = "head hero mage";
        data.type = Chessman.ChessmanType.Leader;
        data.sp = 99;
        data.maxSp = 99;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpSacredMagicSevenKeys";
        // For power 1 and 7 swords this builds {"actionSP": "1", "power":"1", "sword":7}. The
        // sword count is left unquoted, while the other values are quoted strings.
        data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"" + power.ToString() + "\", \"sword\":" + swordNumber.ToString() + "}";
        return data;
    }

    /// <summary>
    /// Leader-type data like leaderData, but ActionOnPoint names ImpChainLightning and its JSON
    /// carries a bounce count in place of swords.
    /// </summary>
    ChessmanData chainLightningLeaderData(float power, int bounce)
    {
        ChessmanData data = new ChessmanData();
        data.type = Chessman.ChessmanType.Leader;
        data.atlas = "chessman atlas 0";
        data.sprite = "head hero mage";
        data.type = Chessman.ChessmanType.Leader;
        data.sp = 99;
        data.maxSp = 99;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpChainLightning";
        // For power 1 and 3 bounces this builds {"actionSP": "1", "power":"1", "bounce":"3"}. Here
        // the bounce count is quoted, unlike sword in leaderData.
        data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"" + power.ToString() + "\", \"bounce\":\"" + bounce.ToString() + "\"}";
        return data;
    }
    #endregion
}
