/*
 * Tests that the Obstruction enchantment condition blocks every way a unit can be put on the
 * board. Each case covers the whole board with obstruction enchantments through
 * createObstructionFull. It then sets up a hand card or leader skill that would place a unit and
 * checks canPlay, the number of valid points, or the resulting unit count. Several cases then
 * remove the enchantment at (2,2) to check that exactly one free point is used. The remaining
 * private methods build the ChessmanData or EnchantmentData each case needs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestObstruction : GamePlayTestScript {
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

        // The three cases test an obstruction of each camp.
        startTestCaseGroup("move to battlefield");
        yield return StartCoroutine(testMoveToBattlefield(DCPlayer.Camp.Dungeon));
        yield return StartCoroutine(testMoveToBattlefield(DCPlayer.Camp.Hero));
        yield return StartCoroutine(testMoveToBattlefield(DCPlayer.Camp.Neutral));
        endTestCaseGroup();

        startTestCaseGroup("summon reinforcements");
        yield return StartCoroutine(testSummonReinforcements());
        endTestCaseGroup();

        startTestCaseGroup("summon unit");
        yield return StartCoroutine(testSummonUnit());
        endTestCaseGroup();

        startTestCaseGroup("summon retinue");
        yield return StartCoroutine(testSummonRetinue("All"));
        yield return StartCoroutine(testSummonRetinue("Near"));
        endTestCaseGroup();

        startTestCaseGroup("descendant");
        yield return StartCoroutine(testDescendant("Self"));
        yield return StartCoroutine(testDescendant("Near"));
        yield return StartCoroutine(testDescendant("All"));
        endTestCaseGroup();

        startTestCaseGroup("rush to battlefield");
        yield return StartCoroutine(testRush());
        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    /// <summary>
    /// Places one enchantment on every cell, so a board of c columns and r rows receives c*r
    /// enchantments.
    /// </summary>
    private void createObstructionFull(DCPlayer.Camp camp) {
        for (int c = 0; c < gm.bf.columnNum; c++) {
            for (int r = 0; r < gm.bf.rowNum; r++) {
                createEnchantment(obstructionEnchantmentData(), new Vector3(c, r), camp);
            }
        }
    }

    private IEnumerator testMoveToBattlefield(DCPlayer.Camp enchantmentCamp) {
        resetBattlefield(null);

        // The obstruction is created before any hand is set, so the card is checked against a
        // fully covered board.
        createObstructionFull(enchantmentCamp);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(moveToBattiefieldData());

        Chessman theChess;
        if (enchantmentCamp == DCPlayer.Camp.Dungeon) {
            // A Dungeon obstruction is checked against a hero hand card.
            resetHeroHand(handData);
            yield return heroDrawFullHand();
            theChess = gm.hero.hand[0];
        } else if (enchantmentCamp == DCPlayer.Camp.Hero) {
            // A Hero obstruction is checked against a dungeon hand card, which is read after the
            // pass instead of after a hero draw.
            resetDungeonHand(handData, null);
            yield return pass("heroIdle");
            theChess = gm.dungeon.hand[0];
        } else {
            // A Neutral obstruction is checked against a hero hand card.
            resetHeroHand(handData);
            yield return heroDrawFullHand();
            theChess = gm.hero.hand[0];
        }

        // Only the first IChessmanAction is read; moveToBattiefieldData gives the card just one,
        // MoveToBattlefield.
        IChessmanAction action = theChess.getComponents<IChessmanAction>()[0];
        test(action.canPlay(), false, "Cannot play hand chessman on obstruction");
        // Both checks must hold: the card cannot be played and it offers no points.
        test(action.getValidPoints().Count, 0, "No valid points");
    }

    private IEnumerator testSummonReinforcements() {
        resetBattlefield(null);
        createObstructionFull(DCPlayer.Camp.Neutral);
        // Waits after covering the board so the enchantments are in place before the leader is set
        // up.
        yield return new WaitForSeconds(1.0f);

        string summonData = "[[\"0\"], [\"0\"]]";
        List<ChessmanData> datas = new List<ChessmanData>();
        datas.Add(leaderSummonReinforcements(summonData));
        resetHeroHand(null, datas);

        IChessmanAction action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];

        // The skill is expected to stay playable on a fully covered board. The blocking shows in
        // the unit count instead.
        test(action.canPlay(), true, "Can use skill if there's any empty point");
        yield return useLeaderSkillOn(0, Vector3.zero, 0);
        // After using the skill on Vector3.zero, no unit is expected to appear, even though
        // summonData has two entries.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "no reinforcement enter battlefield");

        Vector3 p = new Vector3(2, 2);
        // Removing the enchantment at (2,2) leaves exactly one free point on the board.
        gm.bf.enchantmentController.destroyEnchantment(p);
        test(action.canPlay(), true, "Exist one point to summon");
        yield return useLeaderSkillOn(0, Vector3.zero, 0);
        // Two entries are requested but only one point is free, so the count is expected to be 1.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "only one unit get valid point");
    }

    private IEnumerator testSummonUnit() {
        resetBattlefield(null);
        createObstructionFull(DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);

        List<ChessmanData> datas = new List<ChessmanData>();
        datas.Add(leaderSummonUnit());
        resetHeroHand(null, datas);

        IChessmanAction action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
        // Unlike SummonReinforcements, SummonUnit is expected to be unplayable when no empty point
        // exists.
        test(action.canPlay(), false, "No valid empty points to summon");
        test(action.getValidPoints().Count, 0, "No valid points");
    }

    private IEnumerator testSummonRetinue(string range) {
        resetBattlefield(null);
        createObstructionFull(DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);

        List<ChessmanData> handData = new List<ChessmanData>();
        // The retinue data is a single group with two ids, and it is placed by the
        // DidEnterBattlefield component.
        handData.Add(summonRetinueData(range, "[[\"0\", \"0\"]]"));
        resetHeroHand(handData, null);
        yield return heroDrawFullHand();

        IChessmanAction action = gm.hero.hand[0].getComponents<IChessmanAction>()[0];
        test(action.canPlay(), false, "No empty point to summon");

        Vector3 p = new Vector3(2, 2);
        gm.bf.enchantmentController.destroyEnchantment(p);
        // Freeing one point is enough to make the card playable.
        test(action.canPlay(), true, "Exist one point to summon");

        // The card itself takes (2,2), the only free point, so the retinue has no room. The count
        // of 1 is the card's own unit.
        yield return playHandChessmanOn(0, p, 0, null);
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "No space to summon retinue");
    }

    private IEnumerator testDescendant(string range) {
        Vector3[] points = {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // The Descendant component runs on DidDie and summons one unit within the given range.
        startData[0].customize = descendantData(range, "[[\"1\"]]").toJson();
        resetBattlefield(startData);

        // The obstruction is created after the unit is placed, so it also covers the unit's own
        // point. This is why the Self range is blocked too.
        createObstructionFull(DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);

        List<ChessmanData> datas = new List<ChessmanData>();
        datas.Add(fireballLeader());
        resetHeroHand(null, datas);

        // The fireball has power 99 and is aimed at the unit's point.
        yield return useLeaderSkillOn(0, points[0], 0);
        // A count of 0 means the unit died and no descendant was placed in any of the three
        // ranges.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "no space to summon descendant");
    }

    private IEnumerator testRush() {
        resetBattlefield(null);
        createObstructionFull(DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1.0f);

        List<ChessmanData> datas = new List<ChessmanData>();
        datas.Add(leaderRushData());
        resetHeroHand(null, datas);

        IChessmanAction action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
        test(action.canPlay(), false, "No empty point to summon");
    }

    private ChessmanData moveToBattiefieldData() {
        ChessmanData data = defaultChessmanData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        return data;
    }

    private ChessmanData summonRetinueData(string range, string summonData) {
        ChessmanData data = defaultChessmanData();
        // MoveToBattlefield makes the card playable from the hand, and SummonRetinue acts only
        // after the card enters the board.
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "SummonRetinue";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["range"] = range;
        data.components[1].param["summonData"] = summonData;
        return data;
    }

    private ChessmanData descendantData(string range, string summonData) {
        ChessmanData data = defaultChessmanData();
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidDie;
        data.components[1].name = "Descendant";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["range"] = range;
        data.components[1].param["summonData"] = summonData;
        return data;
    }

    private ChessmanData fireballLeader() {
        ChessmanData data = defaultLeaderData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpFireball";
        // The skill's own parameters are passed as JSON text inside a single string value.
        data.components[0].param["param"] =  "{\"actionSP\": \"1\", \"power\":\"99\"}";
        return data;
    }

    private ChessmanData leaderSummonReinforcements(string summonData) {
        ChessmanData data = defaultLeaderData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "SummonReinforcements";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["summonData"] = summonData;
        return data;
    }

    private ChessmanData leaderSummonUnit() {
        ChessmanData data = defaultLeaderData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "SummonUnit";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["summonId"] = "0";
        return data;
    }

    private ChessmanData leaderRushData() {
        ChessmanData data = defaultLeaderData();
        // The backslash-quote pairs stay escaped in this C# string. This lets the whole object sit
        // inside the JSON string built below as the value of id.
        string summonData = "{\\\"id\\\": \\\"0\\\", \\\"hp\\\":\\\"2\\\", \\\"maxHp\\\":\\\"2\\\", \\\"components\\\": [{ \\\"type\\\" : \\\"LeaveBattlefield\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnLeave\\\"}, { \\\"type\\\" : \\\"BattleEnd\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnBattleEnd\\\"}]}";
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpRushToBattlefield";
        // The result is outer JSON whose id field holds the escaped inner object as a string.
        data.components[0].param["param"] = "{\"id\": \"" + summonData + "\"}";
        return data;
    }

    private EnchantmentData obstructionEnchantmentData() {
        EnchantmentData data = defaultEnchantmentData();
        // Obstruction is set as a condition with no components, unlike the other enchantments in
        // these tests.
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Obstruction";
        return data;
    }
}
