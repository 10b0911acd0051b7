/*
 * Runs a coroutine-driven test script for the "AbsoluteProtection" condition. startTest runs the
 * cases in named groups, yielding on each one so cases never overlap. Each case builds start data
 * whose customize field is JSON from a builder method, calls resetBattlefield, and looks up
 * chessmen by cell through gm.bf.unitController. It then adds conditions or fills a hand, advances
 * play with pass, useLeaderSkillOn or playDungeonHandOn, and checks hp or condition counts with
 * test. The builders at the bottom return new ChessmanData or ConditionData objects whose
 * parameters are string dictionaries.
 */
using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class TestAbsoluteProtection : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        // No case starts until the game has reached the "heroIdle" state once.
        yield return waitForState ("heroIdle");

        // Each case is awaited with yield return StartCoroutine, so its own resetBattlefield and
        // turn passing finish before the next case rebuilds the board.
        startTestCaseGroup("Test when attacked");
        yield return StartCoroutine(testWhenNormalAttacked());
        yield return StartCoroutine(testWhenAttackedByAssault());
        yield return StartCoroutine(testWhenAttackedByDetonation());
        yield return StartCoroutine(testWhenAttackedByPoison());
        yield return StartCoroutine(testWhenAttackedByHeroSkill());
        yield return StartCoroutine(testWhenAttackedByCriticalStrike());
        endTestCaseGroup();

        startTestCaseGroup("Test when dispelled");
        yield return StartCoroutine(testWhenDispelled());
        yield return StartCoroutine(testDispelEternal());
        endTestCaseGroup();

        startTestCaseGroup("Test with defense");
        yield return StartCoroutine(testWithDefense1());
        yield return StartCoroutine(testWithDefense2());
        yield return StartCoroutine(testWithDefense3());
        endTestCaseGroup();

        startTestCaseGroup("Test with dodging");
        yield return StartCoroutine(testWithDodging1());
        yield return StartCoroutine(testWithDodging2());
        endTestCaseGroup ();

        startTestCaseGroup("Test merge");
        yield return StartCoroutine(testMerge());
        endTestCaseGroup ();
    }

    // hero:   {basic attack damage: 1} <-- NO absolute protection
    // dungeon:normal unit
    IEnumerator testWhenNormalAttacked()
    {
        // Attacker and defender sit in neighbouring cells on the same row, so the dungeon unit's
        // AttackNearOne component can reach the hero.
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        float damage = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];

        // Add dungeon
        startData [0] = new DungeonChessmanStartData (
            "0",
            points[0],
            DCPlayer.Camp.Dungeon);
        // Dungeon attacker with power 5 and hp 10 of 10.
        startData[0].customize = defaultData(5, 10, 10).toJson();

        // Add hero
        startData [1] = new DungeonChessmanStartData (
            "0",
            points[1],
            DCPlayer.Camp.Hero);
        // The hero has power 0, so it does not wound the attacker, and it carries one protection
        // whose damage parameter is 1.
        startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();

        resetBattlefield (startData);

        Chessman chessman = gm.bf.unitController.getChessman(points[1]);

        yield return pass("heroIdle");

        // A power-5 hit is expected to leave 10 - 1 = 9 hp, so the test treats the protection's
        // damage value as the most one hit can take.
        test (chessman.hp, chessman.maxHp - damage, "Chessman should be attacked with 1 damage");
    }

    // hero: {assault of Imp Thief} <-- NO absolute protection
    // dungeon: normal unit
    IEnumerator testWhenAttackedByAssault()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        float damage = 1f;

        // Only the hero starts on the board; the attacker comes from the dungeon hand after the
        // reset.
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];

        // Add hero
        startData [0] = new DungeonChessmanStartData (
            "0",
            points[1],
            DCPlayer.Camp.Hero);
        startData[0].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();

        resetBattlefield (startData);

        // Assault of Imp Thief
        List<ChessmanData> dungeonHand = new List<ChessmanData>();
        // The assault unit has power 0. Any hit it makes comes from its Assault component, whose
        // power is set between 3 and 5.
        dungeonHand.Add(assaultChessmanData(0, 10, 10));

        resetDungeonHand(dungeonHand);

        Chessman chessman = gm.bf.unitController.getChessman(points[1]);

        yield return pass("heroIdle");
        // Card 0 of the dungeon hand is played onto the empty cell beside the hero, which triggers
        // Assault on entering the battlefield.
        yield return playDungeonHandOn(0, points[0]);

        // Whatever Assault power is used, from 3 to 5, the hero is expected to lose exactly 1 hp.
        test (chessman.hp, chessman.maxHp - damage, "Chessman should be attacked with 1 damage");
    }

    // hero:    {Dragon Rider} <-- NO absolute protection
    // dungeon: {detonation of Flame Moth}
    IEnumerator testWhenAttackedByDetonation()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        float damage = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];

        // Add dungeon
        startData [0] = new DungeonChessmanStartData (
            "0",
            points[0],
            DCPlayer.Camp.Dungeon);
        // The moth has power 0 and only 2 hp, so the 5-power fireball removes it and its DidDie
        // Detonation of power 5 is the only damage source.
        startData[0].customize = detonationChessmanData(0, 2, 10).toJson();

        // Add hero
        startData [1] = new DungeonChessmanStartData (
            "0",
            points[1],
            DCPlayer.Camp.Hero);
        startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();

        resetBattlefield (startData);

        // Fire ball can kill Flame Moth
        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(fireBallLeaderData());

        resetHeroHand(null, heroHand);

        Chessman chessman = gm.bf.unitController.getChessman(points[1]);

        // The fireball is aimed at the moth's cell, not the hero's, so any hp the hero loses comes
        // from the detonation.
        yield return useLeaderSkillOn(0, points[0]);

        // A 5-power detonation is expected to cost the hero only 1 hp.
        test (chessman.hp, chessman.maxHp - damage, "Chessman should be attacked with 1 damage");
    }

    // hero: {NO attacking}    <-- NO absolute protection
    // dungeon: {poison}
    IEnumerator testWhenAttackedByPoison()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2)
        };
        float damage = 1f;

        // Add hero
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData [0] = new DungeonChessmanStartData (
            "0",
            points[0],
            DCPlayer.Camp.Hero);
        startData[0].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();

        resetBattlefield (startData);

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);

        // The poison is added after the reset, so it is not rebuilt away. The ChronicPoison data
        // deals 5, yet passing to the next heroIdle should cost only 1.
        chessman.cm.addCondition(chronicPoisonData());

        yield return pass("heroIdle");

        test(chessman.hp, chessman.maxHp - damage, "Chessman should be poisoned with 1 damage");
    }

    // hero:    {NO attacking}  <-- NO absolute protection
    // dungeon: {fire ball}
    IEnumerator testWhenAttackedByHeroSkill() 
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2)
        };
        float damage = 1f;

        // Add hero
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData [0] = new DungeonChessmanStartData (
            "0",
            points[0],
            DCPlayer.Camp.Hero);
        startData[0].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();

        resetBattlefield (startData);

        // Fire ball
        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(fireBallLeaderData());

        resetHeroHand(null, heroHand);

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);

        // The hero's own leader skill hits the hero's cell. A 5-power fireball is expected to deal
        // 1 damage.
        yield return useLeaderSkillOn(0, points[0]);

        test (chessman.hp, chessman.maxHp - damage, "Chessman should be attacked with 1 damage");
    }

    // hero:    {basic attack damage: 1} <-- NO absolute protection
    // dungeon: {critical strike}
    IEnumerator testWhenAttackedByCriticalStrike()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        float damage = 1f;
        // A 100 percent chance makes the critical strike fire every time, so the result does not
        // depend on a random roll.
        float power = 5f;
        float percent = 100;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];

        // Add dungeon
        startData [0] = new DungeonChessmanStartData (
            "0",
            points[0],
            DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(2, 10, 10).toJson();

        // Add hero
        startData [1] = new DungeonChessmanStartData (
            "0",
            points[1],
            DCPlayer.Camp.Hero);
        startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();

        resetBattlefield (startData);

        // Critical Strike
        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        // Critical strike is placed on the dungeon attacker (points[0]), not on the protected
        // hero.
        chessman.cm.addCondition(criticalStrikeData(power, percent));

        Chessman chessman1 = gm.bf.unitController.getChessman(points[1]);

        yield return pass("heroIdle");

        // The attack is expected to land twice, each capped at 1, giving 10 - 1 - 1 = 8.
        test (chessman1.hp, chessman1.maxHp - damage - damage, "Chessman should be attacked with 1 damage twice");
    }

    // hero   : {Absolute attack}
    // dungeon: {Dispel     }  
    IEnumerator testWhenDispelled()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        float damage = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];

        // Add dungeon
        startData [0] = new DungeonChessmanStartData (
            "0",
            points[0],
            DCPlayer.Camp.Dungeon);
        // The dungeon attacker's power of 4 is larger than the protection's damage of 1, so a
        // capped hit and a full hit give different results.
        startData[0].customize = defaultData(4, 10, 10).toJson();

        // Add hero
        startData [1] = new DungeonChessmanStartData (
            "0",
            points[1],
            DCPlayer.Camp.Hero);
        startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();

        resetBattlefield (startData);

        // Dispel
        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(dispelLeaderData());

        resetHeroHand(null, heroHand);

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        Chessman chessman1 = gm.bf.unitController.getChessman(points[1]);
        
        // Dispel goes onto the hero's own cell before the turn passes, so the attack that follows
        // meets the unit after dispel.
        yield return useLeaderSkillOn(0, points[1]);
        yield return pass("heroIdle");

        // The expected hp uses the attacker's live power; with power 4 that is 10 - 4 = 6, a full
        // hit with no cap.
        test (chessman1.hp, chessman1.maxHp - chessman.power, "Chessman 2 should be attacked with normal damage");
    }

    IEnumerator testDispelEternal()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
        };

        // Here the protected unit is in the Dungeon camp and alone, so no attack happens; only the
        // condition list is checked.
        DungeonChessmanStartData[] startData = 
            new DungeonChessmanStartData[points.Length];

        startData [0] = new DungeonChessmanStartData (
            "0",
           points[0],
            DCPlayer.Camp.Dungeon);
        // The final true sets the "eternal" parameter, which is stored as the string "True".
        startData[0].customize = absoluteProtectionChessmanData(0, 2, 2, 1, true).toJson();

        resetBattlefield (startData);

        Chessman chessman0 = gm.bf.unitController.getChessman(points[0]);

        // The count of ILateModifyDamage conditions is 1 because the built data has only the one
        // AbsoluteProtection condition.
        test (chessman0.cm.getConditions<ILateModifyDamage>().Count, 1,
              "absolute protection should be exist");

        // The count is checked again after clearConditions(false); the test expects the eternal
        // protection to still be there.
        chessman0.cm.clearConditions (false);

        test (chessman0.cm.getConditions<ILateModifyDamage>().Count, 1,
            "eternal absolute protection cannot be removed");
              
        // Yielding null keeps the method a coroutine that startTest can await, though all its
        // checks run at once.
        yield return null;
    }

    // hero:    {basic attack damage: 1} <-- NO absolute protection
    // dungeon: {defense: 1}
    IEnumerator testWithDefense1()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        float damage = 1f;
        float reduceAmount = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];

        // Add dungeon
        startData [0] = new DungeonChessmanStartData (
            "0",
            points[0],
            DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(4, 10, 10).toJson();

        // Add hero
        startData [1] = new DungeonChessmanStartData (
            "0",
            points[1],
            DCPlayer.Camp.Hero);
        startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();

        resetBattlefield (startData);

        Chessman chessman = gm.bf.unitController.getChessman(points[1]);
        // Defense 1 is added to the hero, on top of the damage-1 protection, against a power-4
        // attacker.
        chessman.cm.addCondition(defenseData(reduceAmount));

        yield return pass("heroIdle");

        // With defense 1 the test still expects exactly 1 damage, 10 - 1 = 9.
        test (chessman.hp, chessman.maxHp - damage, "Chessman should be attacked with 1 damage");
    }

    // hero:    {basic attack power: 3} <-- NO absolute protection
    // dungeon: {defense: 2}
    IEnumerator testWithDefense2()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        float damage = 3f;
        // The protection now allows 3 damage and defense removes 2 from the power-4 attack, so the
        // reduced hit of 2 stays under the cap.
        float reduceAmount = 2f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];

        // Add dungeon
        startData [0] = new DungeonChessmanStartData (
            "0",
            points[0],
            DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(4, 10, 10).toJson();

        // Add hero
        startData [1] = new DungeonChessmanStartData (
            "0",
            points[1],
            DCPlayer.Camp.Hero);
        startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();

        resetBattlefield (startData);

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        Chessman chessman1 = gm.bf.unitController.getChessman(points[1]);
        chessman1.cm.addCondition(defenseData(reduceAmount));


        yield return pass("heroIdle");

        // Expected hp is 10 - 4 + 2 = 8; defense applies and the cap of 3 is never reached.
        test (chessman1.hp, chessman1.maxHp - chessman.power + reduceAmount, 
              "Chessman should attacked but defense some damage");
    }

    // hero:    {basic attack damage: 3} <-- NO absolute protection
    // dungeon: {defense: 4}
    IEnumerator testWithDefense3()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        float damage = 3f;
        // Defense 4 equals the attacker's power of 4, so nothing is left for the protection to
        // cap.
        float reduceAmount = 4f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];

        // Add dungeon
        startData [0] = new DungeonChessmanStartData (
            "0",
            points[0],
            DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(4, 10, 10).toJson();

        // Add hero
        startData [1] = new DungeonChessmanStartData (
            "0",
            points[1],
            DCPlayer.Camp.Hero);
        startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();

        resetBattlefield (startData);

        Chessman chessman = gm.bf.unitController.getChessman(points[1]);
        chessman.cm.addCondition(defenseData(reduceAmount));

        yield return pass("heroIdle");

        // The test expects hp to stay at its full 10.
        test (chessman.hp, chessman.maxHp, 
              "Chessman shouldn't take damage");
    }

    // hero:    {basic attack damage: 1} <-- NO absolute protection
    // dungeon: {dodging=100%}
    IEnumerator testWithDodging1()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        float damage = 1f;
        float percent = 100f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];

        // Add dungeon
        startData [0] = new DungeonChessmanStartData (
            "0",
            points[0],
            DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(4, 10, 10).toJson();

        // Add hero
        startData [1] = new DungeonChessmanStartData (
            "0",
            points[1],
            DCPlayer.Camp.Hero);
        startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();

        resetBattlefield (startData);

        Chessman chessman = gm.bf.unitController.getChessman(points[1]);
        // A 100 percent dodge is expected to avoid the hit entirely, so hp stays at 10.
        chessman.cm.addCondition(dodgingData(percent));

        yield return pass("heroIdle");

        test (chessman.hp, chessman.maxHp, 
              "Chessman should dodge attacking");
    }

    // hero:    {basic attack damage: 1} <-- NO absolute protection
    // dungeon: {dodging=0%}
    IEnumerator testWithDodging2()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        float damage = 1f;
        // A 0 percent dodge never triggers, so the capped hit of 1 still lands and hp is 9.
        float percent = 0f;
        
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        
        // Add dungeon
        startData [0] = new DungeonChessmanStartData (
            "0",
            points[0],
            DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(4, 10, 10).toJson();
        
        // Add hero
        startData [1] = new DungeonChessmanStartData (
            "0",
            points[1],
            DCPlayer.Camp.Hero);
        startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();
        
        resetBattlefield (startData);
        
        Chessman chessman = gm.bf.unitController.getChessman(points[1]);
        chessman.cm.addCondition(dodgingData(percent));
        
        yield return pass("heroIdle");
        
        test (chessman.hp, chessman.maxHp - damage,
              "Chessman should be attacked with 1 damage");
    }

    // hero   : {Absolute Protection x2: 2} <-- NOT merge; keep two
    // dungeon: NONE  
    IEnumerator testMerge()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2)
        };
        float damage = 2f;
        
        // Add hero
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData [0] = new DungeonChessmanStartData (
            "0",
            points[0],
            DCPlayer.Camp.Hero);
        // The unit's data has no conditions, so both protections counted below come from the two
        // addCondition calls.
        startData[0].customize = defaultData(2, 4, 4).toJson();
        
        resetBattlefield (startData);
        
        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        // The same damage value is added twice. The test expects two separate entries, 2 in total,
        // and not one merged protection.
        chessman.cm.addCondition(absoluteProtectionData(damage));
        chessman.cm.addCondition(absoluteProtectionData(damage));

        test (chessman.cm.getConditions<ILateModifyDamage>().Count, 2,
              "keep all absolute protections");

        yield return null;
    }

    // =====================================================================================
    ChessmanData defaultData(float power, float hp, float maxHp)
    {
        // Shared unit template: id "0", one UnitCombat component named AttackNearOne, and
        // originalPower set equal to power.
        ChessmanData cData = new ChessmanData ();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        cData.power = cData.originalPower = power;
        cData.hp = hp;
        cData.maxHp = maxHp;
        cData.components = new ChessmanComponentData[1];
        cData.components [0] = new ChessmanComponentData ();
        cData.components [0].type = ChessmanComponent.Type.UnitCombat;
        cData.components [0].name = "AttackNearOne";

        return cData;
    }

    /// <summary>
    /// Same template as defaultData plus one AbsoluteProtection condition. Its parameters are
    /// stored as strings, so 1f becomes "1" and the bool becomes "True" or "False".
    /// </summary>
    ChessmanData absoluteProtectionChessmanData(float power, float hp, float maxHp, float damage, bool eternal = false)
    {
        ChessmanData cData = new ChessmanData ();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        cData.power = cData.originalPower = power;
        cData.hp = hp;
        cData.maxHp = maxHp;
        cData.components = new ChessmanComponentData[1];
        cData.components [0] = new ChessmanComponentData ();
        cData.components [0].type = ChessmanComponent.Type.UnitCombat;
        cData.components [0].name = "AttackNearOne";

        cData.conditions = new ConditionData [1];
        cData.conditions [0] = new ConditionData ();
        cData.conditions [0].name = "AbsoluteProtection";

        cData.conditions [0].param = new Dictionary<string, string>();
        cData.conditions [0].param ["damage"] = damage.ToString();
        cData.conditions [0].param ["eternal"] = eternal.ToString();

        return cData;
    }
    
    /// <summary>
    /// Three components: MoveToBattlefield so the card can be played from hand, AttackNearOne, and
    /// Assault on entering the battlefield with power set between "3" and "5".
    /// </summary>
    ChessmanData assaultChessmanData(float power, float hp, float maxHp)
    {
        ChessmanData cData = new ChessmanData ();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        cData.power = cData.originalPower = power;
        cData.hp = hp;
        cData.maxHp = maxHp;
        cData.components = new ChessmanComponentData[3];
        cData.components [0] = new ChessmanComponentData ();
        cData.components [0].type = ChessmanComponent.Type.ChessmanAction;
        cData.components [0].name = "MoveToBattlefield";

        cData.components [1] = new ChessmanComponentData ();
        cData.components [1].type = ChessmanComponent.Type.UnitCombat;
        cData.components [1].name = "AttackNearOne";

        cData.components [2] = new ChessmanComponentData ();
        cData.components [2].type = ChessmanComponent.Type.DidEnterBattlefield;
        cData.components [2].name = "Assault";
        cData.components [2].param = new Dictionary<string, string>();
        cData.components [2].param ["minPower"] = "3";
        cData.components [2].param ["maxPower"] = "5";
        
        return cData;
    }

    /// <summary>
    /// Adds a DidDie Detonation component of fixed power "5" to the usual AttackNearOne combat.
    /// </summary>
    ChessmanData detonationChessmanData(float power, float hp, float maxHp)
    {
        ChessmanData cData = new ChessmanData ();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";

        cData.power = cData.originalPower = power;
        cData.hp = hp;
        cData.maxHp = maxHp;
        cData.components = new ChessmanComponentData[2];
        cData.components [0] = new ChessmanComponentData ();
        cData.components [0].type = ChessmanComponent.Type.UnitCombat;
        cData.components [0].name = "AttackNearOne";

        cData.components [1] = new ChessmanComponentData ();
        cData.components [1].type = ChessmanComponent.Type.DidDie;
        cData.components [1].name = "Detonation";
        cData.components [1].param = new Dictionary<string, string>();
        cData.components [1].param ["power"] = "5";
        
        return cData;
    }

    /// <summary>
    /// Unlike absoluteProtectionChessmanData, this adds no "eternal" key, only "damage".
    /// </summary>
    private ConditionData absoluteProtectionData(float damage)
    {
        ConditionData dStr = new ConditionData ();
        dStr.name = "AbsoluteProtection";

        dStr.param = new Dictionary<string, string>();
        dStr.param.Add ("damage", damage.ToString ());
        
        return dStr;
    }

    private ConditionData chronicPoisonData()
    {
        ConditionData dStr = new ConditionData ();
        dStr.name = "ChronicPoison";

        dStr.param = new Dictionary<string, string>();
        // The poison damage is fixed at "5", bigger than the damage-1 cap it is tested against.
        dStr.param.Add ("damage", "5");
        
        return dStr;
    }

    private ConditionData defenseData(float reduceAmount)
    {
        ConditionData dStr = new ConditionData ();
        dStr.name = "Defense";

        dStr.param = new Dictionary<string, string>();
        dStr.param.Add ("reduceAmount", reduceAmount.ToString ());
        
        return dStr;
    }
    
    /// <summary>
    /// Both values are stored as strings; the critical-strike case passes 5 and 100.
    /// </summary>
    private ConditionData criticalStrikeData(float power, float percent)
    {
        ConditionData dStr = new ConditionData ();
        dStr.name = "CriticalStrike";

        dStr.param = new Dictionary<string, string>();
        dStr.param.Add ("power", power.ToString ());
        dStr.param.Add ("percent", percent.ToString ());
        
        return dStr;
    }

    /// <summary>
    /// Percent is stored as a string; the cases use 100 and 0 so no random roll decides the result.
    /// </summary>
    private ConditionData dodgingData(float percent)
    {
        ConditionData dStr = new ConditionData ();
        dStr.name = "Dodging";
        
        dStr.param = new Dictionary<string, string>();
        dStr.param.Add ("percent", percent.ToString ());
        
        return dStr;
    }

    // =======================================================Leader Skill==================
    ChessmanData fireBallLeaderData()
    {
        ChessmanData cData = new ChessmanData ();
        cData.type = Chessman.ChessmanType.Leader;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "head hero mage";
        cData.type = Chessman.ChessmanType.Leader;
        // SP and its maximum of 99 cover the action's cost of 1, so the leader can use the skill.
        cData.sp =  cData.maxSp = 99;

        cData.components = new ChessmanComponentData[1];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cData.components[0].name = "ActionOnPoint";
        cData.components[0].param = new Dictionary<string, string>();
        cData.components[0].param["name"] = "ImpFireball";
        // The action's settings are a JSON string nested inside the dictionary: cost 1 SP, power
        // 5.
        cData.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"5\"}";
        
        return cData;
    }

    ChessmanData dispelLeaderData()
    {
        ChessmanData cData = new ChessmanData ();
        cData.type = Chessman.ChessmanType.Leader;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "head hero mage";
        cData.type = Chessman.ChessmanType.Leader;
        cData.sp =  cData.maxSp = 99;
        
        cData.components = new ChessmanComponentData[1];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cData.components[0].name = "ActionOnPoint";
        cData.components[0].param = new Dictionary<string, string>();
        cData.components[0].param["name"] = "ImpDispel";
        // Same leader template as the fireball, but the ImpDispel action carries only its SP cost.
        cData.components[0].param["param"] = "{\"actionSP\": \"1\"}";
        
        return cData;
    }
}
