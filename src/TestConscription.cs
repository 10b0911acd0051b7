/*
 * Runs the Conscription component through a series of gameplay scenarios and checks the board
 * after each leader skill. startTest waits for the heroIdle state and then runs each scenario
 * coroutine in turn, in named test-case groups. Each scenario resets the hands and the battlefield
 * itself. It places a unit carrying Conscription, triggers a leader skill and then compares unit
 * counts, hit points, conditions or which of the leader's actions are active. The builder methods
 * at the end make the ChessmanData that the scenarios turn into JSON for the start data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TestConscription : GamePlayTestScript
{
    /// <summary>
    /// Each group is opened and closed around its coroutines, and each coroutine is awaited to the
    /// end before the next group starts, so scenarios never overlap on the shared battlefield. The
    /// final pass hands the turn on from heroIdle once every group has run.
    /// </summary>
    public override IEnumerator startTest() 
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("test camp");
        yield return StartCoroutine(testCamp());
        endTestCaseGroup();

        startTestCaseGroup("test hp");
        yield return StartCoroutine(testZeroHp());
        endTestCaseGroup();

        startTestCaseGroup("test summon");
        yield return StartCoroutine(testSummon());
        endTestCaseGroup();

        startTestCaseGroup("test dispel");
        yield return StartCoroutine(testDispel());
        endTestCaseGroup();

        startTestCaseGroup("test asaku");
        yield return StartCoroutine(testAsakuTwoUnitAuraBreak());
        yield return StartCoroutine(testAsakuTwoUnitShield());
        yield return StartCoroutine(testAsakuOneUnitAuraBreak());
        yield return StartCoroutine(testAsakuOneUnitShield());
        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    /// <summary>
    /// Checks that Conscription reacts only to its own camp's leader. The same hero-camp holder is
    /// targeted first by the dungeon leader and then by the hero leader.
    /// </summary>
    IEnumerator testCamp()
    {
        List<ChessmanData> dungeonHand = new List<ChessmanData>();
        dungeonHand.Add(tauntLeader());
        resetDungeonHand(null, dungeonHand);

        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(tauntLeader());
        resetHeroHand(null, heroHand);

        Vector3[] points = new Vector3[]{
            new Vector3(2f,2f),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        // The holder is in the hero camp, so only the hero leader's skill should trigger its
        // summons.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData().toJson();

        resetBattlefield(startData);
        // The dungeon leader uses its skill first. The unit count that follows must still be the
        // single starting unit.
        yield return useDungeonSkillOn(0, points[0], 0);

        test(gm.bf.unitController.getChessmanList().Count, 1, "do not create units when enemy leader using skill");

        yield return useLeaderSkillOn(0, points[0], 0);
        // 3 is the holder plus one unit for each of the two entries in testData's summonData.
        test(gm.bf.unitController.getChessmanList().Count, 3, "create units when player leader using skill");
    }

    /// <summary>
    /// Checks that a Conscription holder whose hp falls to zero from the same leader skill adds no
    /// units.
    /// </summary>
    IEnumerator testZeroHp()
    {
        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(tauntLeader());
        resetHeroHand(null, heroHand);

        Vector3[] points = new Vector3[]{
            new Vector3(1f,1f),
            new Vector3(2f,2f),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // The dungeon unit reacts to the leader skill with Resonance at power 99, well above the
        // holder's hp, so the holder is expected to end at 0 hp.
        startData[0].customize = resonanceData().toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testData().toJson();

        resetBattlefield(startData);

        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        // Using the hero leader's skill sets off both the enemy Resonance and the holder's
        // Conscription.
        yield return useLeaderSkillOn(0, points[1], 0);
        test(c1.hp, 0f, "c1 should be hit by resonance");
        // Two units start on the board and the test expects 1 afterwards, so no summoned unit may
        // appear and the zero-hp holder is not counted either.
        test(gm.bf.unitController.getChessmanList().Count, 1, "should not create units when hp is zero");
    }

    /// <summary>
    /// Checks that Conscription is not used up after its first trigger.
    /// </summary>
    IEnumerator testSummon()
    {
        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(tauntLeader());
        resetHeroHand(null, heroHand);

        Vector3[] points = new Vector3[]{
            new Vector3(2f,2f),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData().toJson();

        resetBattlefield(startData);


        yield return useLeaderSkillOn(0, points[0], 0);
        test(gm.bf.unitController.getChessmanList().Count, 3, "create units when player leader using skill");

        yield return useLeaderSkillOn(0, points[0], 0);
        // Each skill use adds two units: 1 + 2 = 3 after the first, then 3 + 2 = 5 after the
        // second.
        test(gm.bf.unitController.getChessmanList().Count, 5, "can summon more than once");
    }

    /// <summary>
    /// Checks the ordering between the summons and a dispel aimed at the holder by the same leader
    /// skill.
    /// </summary>
    IEnumerator testDispel()
    {
        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(dispelLeader());
        resetHeroHand(null, heroHand);

        Vector3[] points = new Vector3[]{
            new Vector3(2f,2f),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData().toJson();

        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        yield return useLeaderSkillOn(0, points[0], 0);
        // The summons still appear even though the skill dispels the holder, so Conscription fires
        // before the dispel takes effect.
        test(gm.bf.unitController.getChessmanList().Count, 3, "create units when player leader using skill");

        // The OnLeaderSkill components are read from the holder captured before the skill. None
        // should be left after the dispel.
        test(c0.getComponents<IOnLeaderSkill>().Count, 0, "conscription should be removed");
    }

    /// <summary>
    /// Uses the hero_12 leader, whose first four actions the checks treat as two "even" (indexes 0
    /// and 1) and two "odd" (indexes 2 and 3). Three units start on the board, and two-entry
    /// Conscription adds two more.
    /// </summary>
    IEnumerator testAsakuTwoUnitAuraBreak()
    {
        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(ResourceLoader.instance.getChessmanData("hero_12"));
        resetHeroHand(null, heroHand);

        Vector3[] points = new Vector3[]{
            new Vector3(0f, 0f),
            new Vector3(1f, 1f),
            new Vector3(4f, 4f),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData().toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        // Giving the dungeon units 99 hp keeps them alive, so their hp can be compared exactly
        // after the skill.
        startData[1].customize = defaultChessmanData(99f).toJson();

        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultChessmanData(99f).toJson();

        resetBattlefield(startData);
        // Runs the position-change handling for the freshly placed units before the first isActive
        // checks read the leader's actions.
        gm.bf.unitController.postUnitPositionChange();

        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        // The action list is fetched once and reused, so the checks after the skill look at the
        // same component objects.
        List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();

        // With three units on the board, the even pair is expected inactive and the odd pair
        // active.
        test((actions[0] as ChessmanComponent).isActive(), false, "even");
        test((actions[1] as ChessmanComponent).isActive(), false, "even");
        test((actions[2] as ChessmanComponent).isActive(), true, "odd");
        test((actions[3] as ChessmanComponent).isActive(), true, "odd");

        // The last argument is 2, one of the indexes reported active just above.
        yield return useLeaderSkillOn(0, points[1], 2);
        // With 99 max hp the expected value is 99 - 1 - 3 = 95. The extra 3 is reached only if the
        // two summons exist before the skill's damage is applied.
        test(c1.hp, c1.maxHp - 1f - 3f, "should create units before skill");

        // Two summons take the count from 3 to 5, so the parity and the active pairs stay as
        // before.
        test((actions[0] as ChessmanComponent).isActive(), false, "even");
        test((actions[1] as ChessmanComponent).isActive(), false, "even");
        test((actions[2] as ChessmanComponent).isActive(), true, "odd");
        test((actions[3] as ChessmanComponent).isActive(), true, "odd");
    }

    /// <summary>
    /// Starts from two units, so the even pair is active, and index 0 is used to shield the
    /// hero-camp holder.
    /// </summary>
    IEnumerator testAsakuTwoUnitShield()
    {
        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(ResourceLoader.instance.getChessmanData("hero_12"));
        resetHeroHand(null, heroHand);

        Vector3[] points = new Vector3[]{
            new Vector3(0f, 0f),
            new Vector3(1f, 1f),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData().toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData(99f).toJson();

        resetBattlefield(startData);
        gm.bf.unitController.postUnitPositionChange();

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();

        test((actions[0] as ChessmanComponent).isActive(), true, "even");
        test((actions[1] as ChessmanComponent).isActive(), true, "even");
        test((actions[2] as ChessmanComponent).isActive(), false, "odd");
        test((actions[3] as ChessmanComponent).isActive(), false, "odd");

        // Targets the holder itself with action 0, which the checks above report as active.
        yield return useLeaderSkillOn(0, points[0], 0);
        // The shield is counted as one ILateModifyDamage condition on the target.
        test(c0.cm.getConditions<ILateModifyDamage>().Count, 1, "should add shield to target");

        // Two summons take the count from 2 to 4, so the even pair remains active.
        test((actions[0] as ChessmanComponent).isActive(), true, "even");
        test((actions[1] as ChessmanComponent).isActive(), true, "even");
        test((actions[2] as ChessmanComponent).isActive(), false, "odd");
        test((actions[3] as ChessmanComponent).isActive(), false, "odd");
    }

    /// <summary>
    /// Same layout as the two-unit aura-break case, but the holder uses testDataOne and so summons
    /// only one unit.
    /// </summary>
    IEnumerator testAsakuOneUnitAuraBreak()
    {
        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(ResourceLoader.instance.getChessmanData("hero_12"));
        resetHeroHand(null, heroHand);

        Vector3[] points = new Vector3[]{
            new Vector3(0f, 0f),
            new Vector3(1f, 1f),
            new Vector3(4f, 4f),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testDataOne().toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData(99f).toJson();

        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultChessmanData(99f).toJson();

        resetBattlefield(startData);
        gm.bf.unitController.postUnitPositionChange();

        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();

        test((actions[0] as ChessmanComponent).isActive(), false, "even");
        test((actions[1] as ChessmanComponent).isActive(), false, "even");
        test((actions[2] as ChessmanComponent).isActive(), true, "odd");
        test((actions[3] as ChessmanComponent).isActive(), true, "odd");

        yield return useLeaderSkillOn(0, points[1], 2);
        // 99 - 1 - 2 = 96. With one summon the extra damage is 2 where two summons gave 3.
        test(c1.hp, c1.maxHp - 1f - 2f, "should create an unit before skill");

        // One summon takes the count from 3 to 4, so the active pairs flip: even becomes active
        // and odd inactive.
        test((actions[0] as ChessmanComponent).isActive(), true, "even");
        test((actions[1] as ChessmanComponent).isActive(), true, "even");
        test((actions[2] as ChessmanComponent).isActive(), false, "odd");
        test((actions[3] as ChessmanComponent).isActive(), false, "odd");
    }

    /// <summary>
    /// Two units start on the board with a one-entry Conscription holder, so the skill leaves an
    /// odd count.
    /// </summary>
    IEnumerator testAsakuOneUnitShield()
    {
        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(ResourceLoader.instance.getChessmanData("hero_12"));
        resetHeroHand(null, heroHand);

        Vector3[] points = new Vector3[]{
            new Vector3(0f, 0f),
            new Vector3(1f, 1f),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testDataOne().toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData(99f).toJson();

        resetBattlefield(startData);
        gm.bf.unitController.postUnitPositionChange();

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();

        test((actions[0] as ChessmanComponent).isActive(), true, "even");
        test((actions[1] as ChessmanComponent).isActive(), true, "even");
        test((actions[2] as ChessmanComponent).isActive(), false, "odd");
        test((actions[3] as ChessmanComponent).isActive(), false, "odd");

        yield return useLeaderSkillOn(0, points[0], 0);
        test(c0.cm.getConditions<ILateModifyDamage>().Count, 1, "should add shield to target");

        // The count goes from 2 to 3, so the even pair turns inactive and the odd pair active, the
        // opposite of the two-summon shield case.
        test((actions[0] as ChessmanComponent).isActive(), false, "even");
        test((actions[1] as ChessmanComponent).isActive(), false, "even");
        test((actions[2] as ChessmanComponent).isActive(), true, "odd");
        test((actions[3] as ChessmanComponent).isActive(), true, "odd");
    }

    /// <summary>
    /// Builds on the base default data and sets hp and maxHp to the same value, so the unit starts
    /// at full health.
    /// </summary>
    ChessmanData defaultChessmanData(float hp)
    {
        ChessmanData cmd = defaultChessmanData();
        cmd.hp = cmd.maxHp = hp;
        return cmd;
    }

    /// <summary>
    /// Gives a unit a single OnLeaderSkill Conscription component with range Near. Each inner list
    /// in summonData produced one unit in the tests above.
    /// </summary>
    ChessmanData testData()
    {
        ChessmanData cmd = defaultChessmanData();

        cmd.components = new ChessmanComponentData[1];
        cmd.components[0] = new ChessmanComponentData();
        cmd.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
        cmd.components[0].name = "Conscription";
        cmd.components[0].param = new Dictionary<string, string>();
        cmd.components[0].param["range"] = "Near";
        // Two inner lists, so one trigger adds two units, as the counts in testCamp and testSummon
        // expect.
        cmd.components[0].param["summonData"] = "[[\"1\"],[\"1\"]]";

        return cmd;
    }

    /// <summary>
    /// Same as testData except that summonData has one inner list, so one unit is added per
    /// trigger.
    /// </summary>
    ChessmanData testDataOne()
    {
        ChessmanData cmd = defaultChessmanData();

        cmd.components = new ChessmanComponentData[1];
        cmd.components[0] = new ChessmanComponentData();
        cmd.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
        cmd.components[0].name = "Conscription";
        cmd.components[0].param = new Dictionary<string, string>();
        cmd.components[0].param["range"] = "Near";
        cmd.components[0].param["summonData"] = "[[\"1\"]]";

        return cmd;
    }

    /// <summary>
    /// The AttackNearOne combat component is paired with Resonance at power 99. In testZeroHp this
    /// is enough to bring the 2,2 holder to 0 hp.
    /// </summary>
    ChessmanData resonanceData()
    {
        ChessmanData cmd = defaultChessmanData();

        cmd.components = new ChessmanComponentData[2];
        cmd.components[0] = new ChessmanComponentData();
        cmd.components[0].type = ChessmanComponent.Type.UnitCombat;
        cmd.components[0].name = "AttackNearOne";

        cmd.components[1] = new ChessmanComponentData();
        cmd.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
        cmd.components[1].name = "Resonance";
        cmd.components[1].param = new Dictionary<string, string>();
        cmd.components[1].param["power"] = "99";

        return cmd;
    }

    /// <summary>
    /// Builds a leader whose only component is an ActionOnPoint running ImpCastTaunt. It is used
    /// where the skill should only start the Conscription reaction.
    /// </summary>
    ChessmanData tauntLeader()
    {
        ChessmanData data = defaultLeaderData();

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpCastTaunt";

        return data;
    }

    /// <summary>
    /// Same leader shape as tauntLeader, but the point action is ImpDispel, which removes the
    /// holder's Conscription in testDispel.
    /// </summary>
    ChessmanData dispelLeader()
    {
        ChessmanData data = defaultLeaderData();

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpDispel";

        return data;
    }
}
