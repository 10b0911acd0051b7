/*
 * Tests the Hypnosis component, which a hero unit carries under OnLeaderSkill alongside an
 * AttackNearOne combat component. startTest waits for heroIdle, runs three cases in one group,
 * each rebuilding the board and hands first, then passes back to heroIdle. Each case aims a leader
 * card's ActionOnPoint at the Hypnosis unit's cell, then checks the conditions and hp of the units
 * around it. The expectations show that Hypnosis fires only on the ally leader's skill, puts one
 * condition on nearby enemies, and instead deals damage equal to power to an enemy that is already
 * stunned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestHypnosis : GamePlayTestScript {
    public TestHypnosis() {
    }
    
    public override System.Collections.IEnumerator startTest() {
        yield return waitForState("heroIdle");
        
        startTestCaseGroup("base test");
        yield return StartCoroutine(testLeader());
        yield return StartCoroutine(testStunnedAndAttack());
        yield return StartCoroutine(checkIndex());
        endTestCaseGroup();
        
        yield return pass("heroIdle");
    }
    
    /// <summary>
    /// One hero Hypnosis unit sits at (2,2) and one enemy at (3,3). Both camps hold the same leader
    /// card, so the enemy's skill can be tried on the same cell first.
    /// </summary>
    private System.Collections.IEnumerator testLeader() {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),  // me
            new Vector3(3, 3)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);
        
        List<ChessmanData> cm = new List<ChessmanData>();
        cm.Add(leaderData());
        // The card list goes in as the second argument, with null as the first.
        resetDungeonHand(null, cm);
        cm = new List<ChessmanData>();
        cm.Add(leaderData());
        resetHeroHand((List<ChessmanData>)null, cm);
        
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        yield return useDungeonSkillOn(0, points[0]);
        // Per this expectation, a unit with no IDisableCombat condition returns null rather than
        // an empty list.
        test(c1.cm.getConditions<IDisableCombat>(), null, "Should not trigger when enemy leader using skill");
        yield return useLeaderSkillOn(0, points[0]);
        test(c1.cm.getConditions<IDisableCombat>().Count, 1, "Should trigger when ally leader using skill");
    }
    
    /// <summary>
    /// Enemies at (1,1) and (3,1), an ally at (2,1) and a mascot enemy at (3,3) all sit around the
    /// Hypnosis unit at (2,2). c3 is stunned by hand before the skill is used.
    /// </summary>
    private System.Collections.IEnumerator testStunnedAndAttack() {
        float power = 1;
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),  // me
            new Vector3(1, 1),
            new Vector3(2, 1),
            new Vector3(3, 1),
            new Vector3(3, 3)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(power).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData().toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultChessmanData().toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultChessmanData().toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
        startData[4].customize = mascotData().toJson();
        resetBattlefield(startData);
        
        List<ChessmanData> cm = new List<ChessmanData>();
        cm.Add(leaderData());
        resetHeroHand((List<ChessmanData>)null, cm);
        
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);
        Chessman c4 = gm.bf.unitController.getChessman(points[4]);
        ConditionData stunned = new ConditionData();
        stunned.name = "Stunned";
        // Stunning c3 in advance sets up the already-disabled case: it should keep a single
        // condition and lose power hp, leaving 4 - 1 = 3.
        c3.cm.addCondition(stunned);
        yield return useLeaderSkillOn(0, points[0]);
        test(c1.cm.getConditions().Count, 1, "should stunned enemy");
        test(c2.cm.getConditions(), null, "should stunned ally");
        test(c3.cm.getConditions().Count, 1, "stunned still there");
        test(c3.hp, c3.maxHp - power, "c3 should take damage since it already have stunned");
        // The mascot is in the same 3x3 block as the others, so its exclusion comes from the
        // Mascot condition, not from distance.
        test(c4.cm.getConditions<IDisableCombat>(), null, "mascot cannot be target");
        test(c4.maxHp, c4.hp, "mascot cannot be target");
    }
    
    /// <summary>
    /// The skill is used twice on one enemy: the first use leaves hp at maxHp, and the second finds
    /// the enemy already affected and deals power damage, leaving 4 - 1 = 3.
    /// </summary>
    private System.Collections.IEnumerator checkIndex() {
        float power = 1;
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),  // me
            new Vector3(1, 1)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(power).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData().toJson();
        resetBattlefield(startData);
        
        List<ChessmanData> cm = new List<ChessmanData>();
        cm.Add(leaderData());
        resetHeroHand((List<ChessmanData>)null, cm);
        
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        yield return useLeaderSkillOn(0, points[0]);
        test(c1.hp, c1.maxHp, "c1 should not take damage");
        yield return useLeaderSkillOn(0, points[0]);
        test(c1.hp, c1.maxHp - power, "c1 should not take damage");
    }
    
    /// <summary>
    /// Sets hp and maxHp to 4 on top of the base defaults, so 1 damage shows as 3. mascotData and
    /// testData build on this override.
    /// </summary>
    protected override ChessmanData defaultChessmanData() {
        ChessmanData cm = base.defaultChessmanData();
        cm.maxHp = cm.hp = 4;
        return cm;
    }
    
    private ChessmanData mascotData() {
        ChessmanData cm = defaultChessmanData();
        cm.conditions = new ConditionData[1];
        cm.conditions[0] = new ConditionData();
        cm.conditions[0].name = "Mascot";
        return cm;
    }
    
    /// <summary>
    /// Replaces the components entirely. power is stored as text in the Hypnosis parameter and is
    /// the damage the cases check against hp.
    /// </summary>
    private ChessmanData testData(float power) {
        ChessmanData cm = defaultChessmanData();
        cm.components = new ChessmanComponentData[2];
        cm.components[0] = new ChessmanComponentData();
        cm.components[0].type = ChessmanComponent.Type.UnitCombat;
        cm.components[0].name = "AttackNearOne";
        cm.components[1] = new ChessmanComponentData();
        cm.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
        cm.components[1].name = "Hypnosis";
        cm.components[1].param = new Dictionary<string, string>();
        cm.components[1].param["power"] = power.ToString();
        return cm;
    }
    
    /// <summary>
    /// Builds the leader card, whose ActionOnPoint runs ImpCastTaunt. Its own param is a nested
    /// JSON string with actionSP set to 1.
    /// </summary>
    private ChessmanData leaderData() {
        ChessmanData cm = defaultLeaderData();
        cm.components = new ChessmanComponentData[1];
        cm.components[0] = new ChessmanComponentData();
        cm.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cm.components[0].name = "ActionOnPoint";
        cm.components[0].param = new Dictionary<string, string>();
        cm.components[0].param["name"] = "ImpCastTaunt";
        cm.components[0].param["param"] = @"{""actionSP"": ""1""}";
        return cm;
    }
}
