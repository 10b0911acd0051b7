/*
 * Checks the "Cover" condition, which raises a unit's max hp or hp when a unit carrying a matching
 * tag is on the board. Units are built from defaultData with an optional tag, and coverData adds a
 * Cover condition naming that tag plus a flag that limits it to the cover unit's own camp. Each
 * case either places units directly with resetBattlefield or plays them from a hand, then compares
 * maxHp or hp with originalHp. One case also uses a leader skill to remove the tagged unit and
 * expects the bonus to go away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestCover : GamePlayTestScript {

    public TestCover() {}
	
    public override IEnumerator startTest () {
        // wait for game start
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base test");
        yield return StartCoroutine(testNoTag());
        yield return StartCoroutine(testAlly());
        yield return StartCoroutine(testEnemy());
        endTestCaseGroup();

        startTestCaseGroup("test camp");
        yield return StartCoroutine(testCamp());
        endTestCaseGroup();
    }

    private IEnumerator testNoTag() {
        Vector3[] points = new Vector3[]{new Vector3(2, 2), new Vector3(3, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // A null tag gives the board unit no tag, so the Cover unit played next has nothing to
        // match.
        startData[0].customize = defaultData(null).toJson();
        resetBattlefield(startData);

        List<ChessmanData> heroCards = new List<ChessmanData>();
        ChessmanData transform = coverData("tag_test");
        heroCards.Add(transform);
        resetHeroHand(heroCards);

        yield return heroDrawFullHand();
        // The Cover card is played next to the untagged unit; max hp is expected to stay at its
        // original value.
        yield return playHandChessmanOn(0, points[1]);

        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        test(c1.maxHp, c1.originalHp, "Should not increase max hp without correct tag");
    }

    private IEnumerator testAlly() {
        Vector3[] points = new Vector3[]{new Vector3(2, 2), new Vector3(3, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // Both units start on the board in the same camp, and the first carries the tag the Cover
        // condition looks for.
        startData[0].customize = defaultData("tag_test").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = coverData("tag_test").toJson();
        resetBattlefield(startData);

        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        test(c1.maxHp > c1.originalHp, true, "Should increase max hp with correct tag");

        yield return null;
    }

    private IEnumerator testEnemy() {
        Vector3[] points = new Vector3[]{new Vector3(2, 2), new Vector3(3, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData("tag_test").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        // The Cover unit is in the Dungeon camp and limitCamp is false, so the Hero-camp tagged
        // unit should still raise its max hp.
        startData[1].customize = coverData("tag_test").toJson();
        resetBattlefield(startData);

        List<ChessmanData> heroSkills = new List<ChessmanData>();
        heroSkills.Add(leaderData());
        // A null card list with one skill, so the hero gets only the leader skill.
        resetHeroHand(null, heroSkills);

        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        test(c1.maxHp > c1.originalHp, true, "Should increase max hp with correct tag");

        // The skill in leaderData carries power 99, enough to remove the one-hp tagged unit at
        // (2,2).
        yield return useLeaderSkillOn(0, points[0]);

        test(c1.maxHp, c1.originalHp, "Max hp should return to original value after tag chessman was killed");
    }

    private IEnumerator testCamp() {
        Vector3[] points = new Vector3[]{new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // limitCamp is true, so only tagged units of the Cover unit's own Hero camp should count.
        startData[0].customize = coverData("tag_test", true).toJson();
        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        List<ChessmanData> dungeonCards = new List<ChessmanData>();
        dungeonCards.Add(defaultData("tag_test"));
        resetDungeonHand(dungeonCards);

        List<ChessmanData> heroCards = new List<ChessmanData>();
        heroCards.Add(defaultData("tag_test"));
        resetHeroHand(heroCards, null);

        yield return pass("heroIdle");

        // A tagged Dungeon unit enters at (1,1); with the camp limit, c0's hp is expected to stay
        // at originalHp.
        yield return playDungeonHandOn(0, new Vector3(1, 1), 0);
        test(c0.hp, c0.originalHp, "cannot add hp with enemies");

        // A tagged Hero unit enters at (3,3); now c0's hp is expected to rise above originalHp.
        yield return playHandChessmanOn(0, new Vector3(3, 3));
        test(c0.hp > c0.originalHp, true, "should add hp with allies");
    }

    /// <summary>
    /// Builds a zero-power, one-hp unit that can only move onto the board; a null or empty tag
    /// leaves data.tag unset.
    /// </summary>
    private ChessmanData defaultData(string tagName) {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;
        if(!string.IsNullOrEmpty(tagName)) {
            data.tag = new string[]{tagName};
        }

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        return data;
    }

    /// <summary>
    /// Reuses defaultData with the same tag, so a Cover unit also carries the tag it looks for;
    /// limitCamp is stored with bool.ToString, giving "True" or "False".
    /// </summary>
    private ChessmanData coverData(string tagName, bool limitCamp = false) {
        ChessmanData data = defaultData(tagName);
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Cover";
        data.conditions[0].param = new Dictionary<string, string>();
        data.conditions[0].param["tag"] = tagName;
        data.conditions[0].param["limitCamp"] = limitCamp.ToString();
        return data;
    }

    private ChessmanData transformData(string tagName) {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;
        data.tag = new string[]{tagName};
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.BattleEnd;
        data.components[1].name = "UnitTransform";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["transformId"] = "12";
        return data;
    }

    /// <summary>
    /// The leader has 99 sp, and its single action fires an ImpFireball whose JSON parameters set
    /// an sp cost of 1 and a power of 99.
    /// </summary>
    private ChessmanData leaderData() {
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
        data.components[0].name = "ActionOnBattlefield";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpFireball";
        data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";
        return data;
    }
}
