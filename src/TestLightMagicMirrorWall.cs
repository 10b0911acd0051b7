/*
 * Tests the ImpLightMagicMirrorWall leader skill, which is supplied as the param of a single
 * ActionOnPoint component on the leader. The targeting cases rebuild the board and hand several
 * times within one coroutine, and they re-read the leader's action after each hand reset. The
 * effect cases use the skill on a hero unit. They expect a Shield condition with the configured
 * number of uses, plus an enchantment of the unit's camp on each surrounding cell, where Eternal
 * enchantments stay in place and Overwritable ones are taken over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestLightMagicMirrorWall : GamePlayTestScript
{
    public TestLightMagicMirrorWall()
    {
    }

    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("test target");
        yield return StartCoroutine(testTarget1());
        yield return StartCoroutine(testTarget2());
        endTestCaseGroup();
        startTestCaseGroup("base test");
        yield return StartCoroutine(testShield());
        yield return StartCoroutine(testOutside());
        yield return StartCoroutine(testOverwrite());
        endTestCaseGroup();
        yield return pass("heroIdle");
    }

    /// <summary>
    /// Dungeon leader targeting. A hero unit alone gives no target, a dungeon unit with
    /// ImmuneLeaderSkill is allowed, and a dungeon Mascot is not.
    /// </summary>
    IEnumerator testTarget1()
    {
        Vector3[] points = { new Vector3(2, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData(1));
        resetDungeonHand(null, hand);

        IChessmanAction action = gm.dungeon.leader[0].getComponents<IChessmanAction>()[0];
        test(action.getValidPoints().Count, 0, "No allies to be a target");

        // The same startData array is reused: element 0 is replaced and resetBattlefield is called
        // again, so the board holds only the new unit.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = immuneSkillChessmanData().toJson();
        resetBattlefield(startData);
        hand = new List<ChessmanData>();
        hand.Add(leaderData(1));
        resetDungeonHand(null, hand);
        // The action is read again after the hand reset, so the check uses the leader built from
        // this hand and not the earlier reference.
        action = gm.dungeon.leader[0].getComponents<IChessmanAction>()[0];
        test(action.getValidPoints().Count, 1, "dungeon leader can target an immune skill unit");

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = mascotChessmanData().toJson();
        resetBattlefield(startData);
        hand = new List<ChessmanData>();
        hand.Add(leaderData(1));
        resetDungeonHand(null, hand);
        action = gm.dungeon.leader[0].getComponents<IChessmanAction>()[0];
        test(action.getValidPoints().Count, 0, "Cannot target masot");
        // The method needs at least one yield to be an iterator; this one waits a frame and then
        // ends the case.
        yield return null;
    }

    /// <summary>
    /// Hero leader targeting. An enemy dungeon unit gives no target and a plain hero ally gives
    /// one. Hero allies with ImmuneLeaderSkill or Mascot give none, unlike the dungeon leader's
    /// immune case in testTarget1.
    /// </summary>
    IEnumerator testTarget2()
    {
        Vector3[] points = { new Vector3(2, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData(1));
        resetHeroHand(null, hand);

        IChessmanAction action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
        test(action.getValidPoints().Count, 0, "No allies to be a target");

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);
        hand = new List<ChessmanData>();
        hand.Add(leaderData(1));
        resetHeroHand(null, hand);
        action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
        test(action.getValidPoints().Count, 1, "An ally can be a target");

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = immuneSkillChessmanData().toJson();
        resetBattlefield(startData);
        hand = new List<ChessmanData>();
        hand.Add(leaderData(1));
        resetHeroHand(null, hand);
        action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
        test(action.getValidPoints().Count, 0, "player leader cannot target an immune skill unit");

        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = mascotChessmanData().toJson();
        resetBattlefield(startData);
        hand = new List<ChessmanData>();
        hand.Add(leaderData(1));
        resetHeroHand(null, hand);
        action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
        test(action.getValidPoints().Count, 0, "Cannot target masot");
        yield return null;
    }

    /// <summary>
    /// A shield of 5 on a hero unit at (2,3), placed so that all eight of its neighbours are
    /// expected to lie on the board.
    /// </summary>
    IEnumerator testShield()
    {
        int shield = 5;
        Vector3[] points = { new Vector3(2, 3) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData(shield));
        resetHeroHand(null, hand);
        // ACT
        yield return useLeaderSkillOn(0, points[0]);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        // Takes the first ILateModifyDamage condition on the unit and expects it to be the Shield
        // that the skill added.
        Shield addon = c0.cm.getConditions<ILateModifyDamage>()[0] as Shield;
        test(addon.getAvailableTimes(), shield, "Shield should be added to chessman");
        // Walks the 3 by 3 block centred on the target: for (2,3) that is x from 1 to 3 and y from
        // 2 to 4. The centre is skipped, which leaves eight cells that must each hold an
        // enchantment of the target's camp.
        for (int c = (int)points[0].x - 1; c <= (int)points[0].x + 1; c++)
            for (int r = (int)points[0].y - 1; r <= (int)points[0].y + 1; r++)
            {
                // ASSERT: There's mirror wall at points p
                Vector3 p = new Vector3(c, r);
                if (p == points[0])
                    continue;
                Enchantment e = gm.bf.enchantmentController.getEnchantment(p);
                test(e.camp, c0.camp, "should create enchantment with correct camp");
            }
    }

    /// <summary>
    /// Target in the corner at (0,0). Of its eight neighbours, only (1,0), (1,1) and (0,1) have
    /// non-negative coordinates, and the test expects exactly three walls. The count covers the
    /// whole field, so it also depends on resetBattlefield having removed the walls left by
    /// testShield.
    /// </summary>
    IEnumerator testOutside()
    {
        int shield = 5;
        Vector3[] points = { new Vector3(0, 0) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData(shield));
        resetHeroHand(null, hand);
        // ACT
        yield return useLeaderSkillOn(0, points[0]);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Shield addon = c0.cm.getConditions<ILateModifyDamage>()[0] as Shield;
        test(addon.getAvailableTimes(), shield, "Shield should be added to chessman");
        test(gm.bf.enchantmentController.getEnchantments().Count, 3, "should create 3 enchantments");
    }

    /// <summary>
    /// Fills the corner's three neighbours before the skill is used. The Eternal Neutral
    /// enchantment at (1,0) must keep its camp, while the Overwritable Dungeon ones at (1,1) and
    /// (0,1) must become Hero.
    /// </summary>
    IEnumerator testOverwrite()
    {
        Vector3[] points = { new Vector3(0, 0) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(leaderData(3));
        resetHeroHand(null, hand);
        // Create conflict enchantment here!
        Vector3[] enchantmentPoints = { new Vector3(1, 0), new Vector3(1, 1), new Vector3(0, 1) };
        createEnchantment(getEnchantmentData(Enchantment.ReplaceMethod.Eternal),
            enchantmentPoints[0], DCPlayer.Camp.Neutral);
        createEnchantment(getEnchantmentData(Enchantment.ReplaceMethod.Overwritable),
            enchantmentPoints[1], DCPlayer.Camp.Dungeon);
        createEnchantment(getEnchantmentData(Enchantment.ReplaceMethod.Overwritable),
            enchantmentPoints[2], DCPlayer.Camp.Dungeon);
        // ACT
        yield return useLeaderSkillOn(0, points[0]);
        test(gm.bf.enchantmentController.getEnchantment(enchantmentPoints[0]).camp,
            DCPlayer.Camp.Neutral, "cannot overwrite Eternal");
        test(gm.bf.enchantmentController.getEnchantment(enchantmentPoints[1]).camp,
            DCPlayer.Camp.Hero, "can overwrite");
        test(gm.bf.enchantmentController.getEnchantment(enchantmentPoints[2]).camp,
            DCPlayer.Camp.Hero, "can overwrite");

    }

    /// <summary>
    /// Base unit from defaultChessmanData with only a Mascot condition; neither leader is expected
    /// to pick it as a target.
    /// </summary>
    ChessmanData mascotChessmanData()
    {
        ChessmanData cd = defaultChessmanData();
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = new ConditionData();
        cd.conditions[0].name = "Mascot";
        return cd;
    }

    /// <summary>
    /// Same base unit carrying ImmuneLeaderSkill; only the dungeon leader is expected to accept it.
    /// </summary>
    ChessmanData immuneSkillChessmanData()
    {
        ChessmanData cd = defaultChessmanData();
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = new ConditionData();
        cd.conditions[0].name = "ImmuneLeaderSkill";
        return cd;
    }

    /// <summary>
    /// Leader from defaultLeaderData with its components replaced by one ActionOnPoint for
    /// ImpLightMagicMirrorWall. For shield 5 the param is {"shield": "5"}, which testShield and
    /// testOutside compare against Shield.getAvailableTimes.
    /// </summary>
    ChessmanData leaderData(int shield)
    {
        ChessmanData cd = defaultLeaderData();
        cd.components = new ChessmanComponentData[1];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "ActionOnPoint";
        cd.components[0].param = new Dictionary<string, string>();
        cd.components[0].param["name"] = "ImpLightMagicMirrorWall";
        cd.components[0].param["param"] = "{\"shield\": \"" + shield + "\"}";
        return cd;
    }

    /// <summary>
    /// Default enchantment data with only replaceMethod changed, so the three enchantments in
    /// testOverwrite differ only in their replace rule and camp.
    /// </summary>
    EnchantmentData getEnchantmentData(Enchantment.ReplaceMethod replace)
    {
        EnchantmentData data = defaultEnchantmentData();
        data.replaceMethod = replace;
        return data;
    }
}
