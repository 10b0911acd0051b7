/*
 * Checks that units carrying a Backfire or SuperBackfire component of type OnLeaderSkill lose hp
 * when a leader uses a skill. startTest waits for the heroIdle state and then runs each case
 * coroutine in order, inside named case groups. Each case rebuilds the battlefield from start
 * data, gives the hero or dungeon hand a leader from the builders at the bottom, uses its skill
 * through useLeaderSkillOn or useDungeonSkillOn, and compares hp or unit counts with expected
 * values. Unit setups are built as ChessmanData and serialized with toJson into each start entry's
 * customize field.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TestBackfire : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test backfire when our hero uses skill");

        // Each false-flag case casts a taunt once. Each true-flag case later reruns the same
        // layout with a dispel instead.
        yield return StartCoroutine(testBackfireWhenOurHeroUsesSkill(false));

        endTestCaseGroup();

        startTestCaseGroup("Test backfire when enemy's hero uses skill");

        yield return StartCoroutine(testBackfireWhenEnemyHeroUsesSkill(false));

        endTestCaseGroup();

        startTestCaseGroup("Test backfire when dispelled");
        
        // Both dispel cases reuse the skill tests with the flag set, so the layout, hp and damage
        // values stay the same as in the groups above.
        yield return StartCoroutine(testBackfireWhenOurHeroUsesSkill(true));

        yield return StartCoroutine(testBackfireWhenEnemyHeroUsesSkill(true));

        endTestCaseGroup();

        startTestCaseGroup("Test backfire when units dead");

        // False has the hero leader cast, and true has the dungeon leader cast.
        yield return StartCoroutine(testBackfireWhenUnitsDead(false));

        yield return StartCoroutine(testBackfireWhenUnitsDead(true));

        endTestCaseGroup();

        startTestCaseGroup("super backfire");

        yield return StartCoroutine(testSuperBackfire());

        yield return StartCoroutine(testSuperBackfireNoOthers());

        yield return StartCoroutine(testBackfirePlusSuper());

        endTestCaseGroup();
    }

    /// <summary>
    /// Three units with hp 4 and Backfire damage 1 are placed at (0,0) and (0,1) for the dungeon
    /// and at (1,0) for the hero. The hero leader then targets (0,0). The flag picks between a
    /// single taunt cast and two dispel casts.
    /// </summary>
    private IEnumerator testBackfireWhenOurHeroUsesSkill(bool isDispelled)
    {
        var points = new Vector3[] { 
            new Vector3(0, 0),
            new Vector3(0, 1),
            new Vector3(1, 0),
        };
        var damage = 1.0f;

        var startData = new DungeonChessmanStartData[3];
            startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
            startData[0].customize = chessmanData(0, 4, 4, damage).toJson();
            startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
            startData[1].customize = chessmanData(0, 4, 4, damage).toJson();
            // The third unit belongs to the hero camp, so the assertions expect backfire to hit
            // units of both camps.
            startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
            startData[2].customize = chessmanData(0, 4, 4, damage).toJson();

        resetBattlefield(startData);
        
        // The units are looked up after resetBattlefield, because the start data only describes
        // them; the references stay valid for the hp reads after the skill coroutines finish.
        var c1 = gm.bf.unitController.getChessman(points[0]);
        var c2 = gm.bf.unitController.getChessman(points[1]);
        var c3 = gm.bf.unitController.getChessman(points[2]);

        if (isDispelled)
        {
            resetHeroHand(null, new List<ChessmanData> { dispelLeaderData() });

            // The test expects this first dispel on c1 to stop its backfire. So c1's hp is read
            // only after this cast, and it must not change on the second cast.
            yield return useLeaderSkillOn(0, points[0], 0);

            var hp = c1.hp;

            yield return useLeaderSkillOn(0, points[0], 0);

            test(c1.hp, hp, "Chessman 1 shouldn't take damage after dispelled");
            // c2 and c3 keep their backfire and take damage on both casts: 4 - 1 * 2 = 2.
            test(c2.hp, c2.maxHp - damage * 2, "Chessman 2 should take damage after used leader skill");
            test(c3.hp, c3.maxHp - damage * 2, "Chessman 3 should take damage after used leader skill");
        }
        else
        {
            resetHeroHand(null, new List<ChessmanData> { castTauntLeaderData() });

            yield return useLeaderSkillOn(0, points[0], 0);

            // One taunt cast takes each unit from 4 to 3, whichever camp owns it.
            test(c1.hp, c1.maxHp - damage, "Chessman 1 should take damage after used leader skill");
            test(c2.hp, c2.maxHp - damage, "Chessman 2 should take damage after used leader skill");
            test(c3.hp, c3.maxHp - damage, "Chessman 3 should take damage after used leader skill");
        }
    }


    /// <summary>
    /// This mirrors the hero version, but the dungeon leader casts through useDungeonSkillOn. The
    /// expected hp values are the same, so backfire should not depend on which side used the skill.
    /// </summary>
    private IEnumerator testBackfireWhenEnemyHeroUsesSkill(bool isDispelled)
    {
        var points = new Vector3[] { 
            new Vector3(0, 0),
            new Vector3(0, 1),
            new Vector3(1, 0),
        };
        var damage = 1.0f;

        var startData = new DungeonChessmanStartData[3];
            startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
            startData[0].customize = chessmanData(0, 4, 4, damage).toJson();
            startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
            startData[1].customize = chessmanData(0, 4, 4, damage).toJson();
            startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
            startData[2].customize = chessmanData(0, 4, 4, damage).toJson();

        resetBattlefield(startData);

        // The hero hand is cleared before the dungeon leader is set.
        resetHeroHand(null, null);
        
        var c1 = gm.bf.unitController.getChessman(points[0]);
        var c2 = gm.bf.unitController.getChessman(points[1]);
        var c3 = gm.bf.unitController.getChessman(points[2]);

        if (isDispelled)
        {
            resetDungeonHand(null, new List<ChessmanData> { dispelLeaderData() });

            yield return useDungeonSkillOn(0, points[0], 0);

            var hp = c1.hp;

            yield return useDungeonSkillOn(0, points[0], 0);

            test(c1.hp, hp, "Chessman 1 shouldn't take damage after dispelled");
            test(c2.hp, c2.maxHp - damage * 2, "Chessman 2 should take damage after used leader skill");
            test(c3.hp, c3.maxHp - damage * 2, "Chessman 3 should take damage after used leader skill");
        }
        else
        {
            resetDungeonHand(null, new List<ChessmanData> { castTauntLeaderData() });

            yield return useDungeonSkillOn(0, points[0], 0);

            test(c1.hp, c1.maxHp - damage, "Chessman 1 should take damage after used leader skill");
            test(c2.hp, c2.maxHp - damage, "Chessman 2 should take damage after used leader skill");
            test(c3.hp, c3.maxHp - damage, "Chessman 3 should take damage after used leader skill");
        }
    }

    /// <summary>
    /// Each unit starts with hp and maxHp 1 and Backfire damage 1, so one cast should take both to
    /// 0. The assertions still read hp through references taken before the cast.
    /// </summary>
    private IEnumerator testBackfireWhenUnitsDead(bool isTriggeredByDungeon)
    {
        var points = new Vector3[] { 
            new Vector3(0, 0),
            new Vector3(0, 1),
        };
        var damage = 1.0f;

        var startData = new DungeonChessmanStartData[2];
            startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
            startData[0].customize = chessmanData(0, 1, 1, damage).toJson();
            startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
            startData[1].customize = chessmanData(0, 1, 1, damage).toJson();

        resetBattlefield(startData);

        var c1 = gm.bf.unitController.getChessman(points[0]);
        var c2 = gm.bf.unitController.getChessman(points[1]);

        // In the dungeon branch the hero hand is cleared first. The hero branch leaves the dungeon
        // hand as resetBattlefield left it.
        if (isTriggeredByDungeon)
        {
            resetHeroHand(null, null);
            resetDungeonHand(null, new List<ChessmanData> { castTauntLeaderData() });

            yield return useDungeonSkillOn(0, points[0], 0);
        }
        else
        {
            resetHeroHand(null, new List<ChessmanData> { castTauntLeaderData() });

            yield return useLeaderSkillOn(0, points[0], 0);
        }

        // With maxHp 1 and damage 1, both expected values are 0.
        test(c1.hp, c1.maxHp - damage, "Chessman 1 should take damage after used leader skill");
        test(c2.hp, c2.maxHp - damage, "Chessman 2 should take damage after used leader skill");
    }

    /// <summary>
    /// Fills a 5x5 grid. The centre unit carries SuperBackfire, and all others have hp 4 and no
    /// backfire component. Camps alternate by index parity.
    /// </summary>
    private IEnumerator testSuperBackfire()
    {
        var points = new Vector3[25];
        var center = new Vector3(2, 2);
        var startData = new DungeonChessmanStartData[25];
        for (int i = 0; i < 25; ++i)
        {
            // Column is i % 5 and row is i / 5. For example, i = 7 gives (2,1) and i = 12 gives
            // the centre (2,2).
            points[i] = new Vector3((float)(i % 5), (float)(i / 5));
            // The centre index 12 is even, so this check must come before the parity branch, or
            // the centre would get plain default data.
            if (points[i] == center)
            {
                startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
                startData[i].customize = superBackfireData(4, 1).toJson();
            }
            else if (i % 2 == 0)
            {
                startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
                startData[i].customize = defaultChessmanData(4).toJson();
            }
            else
            {
                startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
                startData[i].customize = defaultChessmanData(4).toJson();
            }
        }
        resetBattlefield(startData);

        // Both leaders cast the same taunt, so the only difference between the two steps below is
        // which camp uses the skill.
        resetDungeonHand(null, new List<ChessmanData> { castTauntLeaderData() });
        resetHeroHand(null, new List<ChessmanData> { castTauntLeaderData() });

        // The dungeon leader casts first, on the hero-owned centre, and every unit must still be
        // at full hp.
        yield return useDungeonSkillOn(0, center, 0);
        for (int i = 0; i < points.Length; ++i)
        {
            var c = gm.bf.unitController.getChessman(points[i]);
            test(c.hp, c.maxHp, "should not trigger with enemy leader");
        }

        // The hero leader casts next. Every unit, the centre included, is expected to drop by
        // SuperBackfire's damage of 1, from 4 to 3.
        yield return useLeaderSkillOn(0, center, 0);
        for (int i = 0; i < points.Length; ++i)
        {
            var c = gm.bf.unitController.getChessman(points[i]);
            test(c.hp, c.maxHp - 1.0f, "should trigger with ally leader");
        }
    }

    /// <summary>
    /// A lone hero unit with hp 4 and SuperBackfire damage 99 is the only unit on the board.
    /// </summary>
    private IEnumerator testSuperBackfireNoOthers()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
            startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
            startData[0].customize = superBackfireData(4, 99.0f).toJson();

        resetBattlefield(startData);

        resetHeroHand(null, new List<ChessmanData> { castTauntLeaderData() });

        yield return useLeaderSkillOn(0, points[0], 0);

        // The board should hold no units afterwards, so SuperBackfire is expected to hit its owner
        // even with no other units to hit.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 0, "should kill itself");
    }

    /// <summary>
    /// A unit with Backfire damage 1 and hp 1 also gets a SuperBackfire component added at runtime.
    /// The test then expects the combined triggers to remove it.
    /// </summary>
    private IEnumerator testBackfirePlusSuper()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
            startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
            // Power 0 keeps AttackNearOne off, so Backfire is the unit's only component before
            // SuperBackfire is added.
            startData[0].customize = chessmanData(0, 1, 1, 1).toJson();

        resetBattlefield(startData);

        resetHeroHand(null, new List<ChessmanData> { castTauntLeaderData() });

        var c = gm.bf.unitController.getChessman(points[0]);
        // The component is built by hand with the same fields superBackfireData uses, and
        // addComponent attaches it to the live unit instead of going through the start data.
        var data = new ChessmanComponentData();
        data.type = ChessmanComponent.Type.OnLeaderSkill;
        data.name = "SuperBackfire";
        data.param = new Dictionary<string, string>();
        data.param["damage"] = "1";
        c.addComponent(data, null);

        yield return useLeaderSkillOn(0, points[0], 0);

        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 0, "should kill itself");
    }








    /// <summary>
    /// This overload takes the parameterless defaultChessmanData and sets hp and maxHp to the same
    /// value, so units start at full health.
    /// </summary>
    private ChessmanData defaultChessmanData(float hp)
    {
        var cd = defaultChessmanData();

        cd.hp = cd.maxHp = hp;

        return cd;
    }

    /// <summary>
    /// Builds a unit whose components always include Backfire, with the given damage. The
    /// UnitCombat component AttackNearOne is added only when power is above zero, and every call in
    /// this class passes 0.
    /// </summary>
    private ChessmanData chessmanData(float power, float hp, float maxHp, float damage)
    {
        var chessmanData = new ChessmanData();
            chessmanData.id = "0";
            chessmanData.type = Chessman.ChessmanType.Unit;

            chessmanData.atlas = "chessman atlas 0";
            chessmanData.sprite = "chessman 0";

            // power and originalPower are set to the same value.
            chessmanData.power = chessmanData.originalPower = power;

            chessmanData.hp = hp;
            chessmanData.maxHp = maxHp;

        var list = new List<ChessmanComponentData>();

        list.Add(new ChessmanComponentData());
        list[list.Count - 1].type = ChessmanComponent.Type.OnLeaderSkill;
        list[list.Count - 1].name = "Backfire";
        list[list.Count - 1].param = new Dictionary<string, string>();
        // The damage is stored as text, because component parameters are a string-to-string
        // dictionary.
        list[list.Count - 1].param["damage"] = damage.ToString();

        if (power > 0)
        {
            list.Add(new ChessmanComponentData());
            list[list.Count - 1].type = ChessmanComponent.Type.UnitCombat;
            list[list.Count - 1].name = "AttackNearOne";
        }

        if (list.Count > 0)
        {
            chessmanData.components = list.ToArray();
        }

        return chessmanData;
    }

    /// <summary>
    /// Builds a leader with 99 sp whose single ActionOnPoint component names the ImpCastTaunt
    /// action. Its inner JSON parameter sets actionSP to 1, so one leader holds enough sp for many
    /// casts.
    /// </summary>
    private ChessmanData castTauntLeaderData()
    {
        var leaderData = new ChessmanData();

        leaderData.type = Chessman.ChessmanType.Leader;

        leaderData.atlas = "chessman atlas 0";
        leaderData.sprite = "head hero mage";
        leaderData.type = Chessman.ChessmanType.Leader;

        leaderData.sp = leaderData.maxSp = 99;

        leaderData.components = new ChessmanComponentData[1];
        leaderData.components[0] = new ChessmanComponentData();
        leaderData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        leaderData.components[0].name = "ActionOnPoint";
        leaderData.components[0].param = new Dictionary<string, string>();
        leaderData.components[0].param["name"] = "ImpCastTaunt";
        leaderData.components[0].param["param"] = "{\"actionSP\": \"1\"}";

        return leaderData;
    }

    /// <summary>
    /// Same as castTauntLeaderData except that the action name is ImpDispel.
    /// </summary>
    private ChessmanData dispelLeaderData()
    {
        var leaderData = new ChessmanData();

        leaderData.type = Chessman.ChessmanType.Leader;

        leaderData.atlas = "chessman atlas 0";
        leaderData.sprite = "head hero mage";
        leaderData.type = Chessman.ChessmanType.Leader;

        leaderData.sp = leaderData.maxSp = 99;

        leaderData.components = new ChessmanComponentData[1];
        leaderData.components[0] = new ChessmanComponentData();
        leaderData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        leaderData.components[0].name = "ActionOnPoint";
        leaderData.components[0].param = new Dictionary<string, string>();
        leaderData.components[0].param["name"] = "ImpDispel";
        leaderData.components[0].param["param"] = "{\"actionSP\": \"1\"}";

        return leaderData;
    }

    /// <summary>
    /// Starts from the parameterless default unit and replaces all of its components with a single
    /// SuperBackfire, so the unit has no Backfire of its own.
    /// </summary>
    private ChessmanData superBackfireData(float hp, float damge)
    {
        var data = defaultChessmanData();
            data.hp = data.maxHp = hp;

            data.components = new ChessmanComponentData[1];
            data.components[0] = new ChessmanComponentData();
            data.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
            data.components[0].name = "SuperBackfire";
            data.components[0].param = new Dictionary<string, string>();
            data.components[0].param["damage"] = damge.ToString();

        return data;
    }
}
