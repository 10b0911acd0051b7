/*
 * Drives the ImpMerryXmas skill, which testData installs as an ActionOnBattlefield component on a
 * leader. testChest and testAnimation only run plays and the skill to completion; the sole
 * assertion between them is the chest count. testConscription fills a board so that a Conscription
 * component on one hero unit, triggered by the leader skill, summons units into the two cells left
 * free.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestMerryXmas : GamePlayTestScript
{
    public TestMerryXmas()
    {
    }

    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("test chest");
        yield return StartCoroutine(testChest());
        yield return StartCoroutine(testAnimation());
        endTestCaseGroup();
        startTestCaseGroup("test conscription");
        yield return StartCoroutine(testConscription());
        endTestCaseGroup();
        yield return pass("heroIdle");
    }

    /// <summary>
    /// Places three chests on an empty board, then plays two dungeon hand entries and one hero hand
    /// entry onto them, one per chest. Only the chest count is asserted, so the rest of the case
    /// passes as long as the plays complete.
    /// </summary>
    IEnumerator testChest()
    {
        resetBattlefield(null);
        Vector3[] points = { new Vector3(2, 2), new Vector3(3, 2), new Vector3(4, 2) };
        resetChestMap(points);
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(defaultData());
        hand.Add(defaultData());
        resetDungeonHand(hand, null);
        hand = new List<ChessmanData>();
        hand.Add(defaultData());
        // This single-unit list becomes the first argument of resetHeroHand; the second argument
        // carries the ImpMerryXmas leader.
        List<ChessmanData> dungHand = hand;
        hand = new List<ChessmanData>();
        hand.Add(testData());
        resetHeroHand(dungHand, hand);

        yield return pass("heroIdle");

        test(gm.bf.chestController.getChestDataOnField().Count, 3, "3 chest in battlefield");
        yield return playDungeonHandOn(0, points[0], 0);
        yield return playDungeonHandOn(1, points[1], 0);
        yield return playHandChessmanOn(0, points[2], 0);
    }

    /// <summary>
    /// Uses the skill from a dungeon leader on an empty board at Vector3.zero. There is no
    /// assertion, so this case checks only that the skill runs through.
    /// </summary>
    IEnumerator testAnimation()
    {
        resetBattlefield(null);
       
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(testData());
        resetDungeonHand(null, hand);
        yield return useDungeonSkillOn(0, Vector3.zero);
    }

    IEnumerator testConscription()
    {
        
        // Twenty-three units cover every cell with x and y from 0 to 4, except (1,0) and (0,1),
        // the two neighbours of (0,0) left free for the summons.
        Vector3[] points = { new Vector3(0, 0),   new  Vector3(2, 0),new  Vector3(3, 0),new  Vector3(4, 0),new  Vector3(1, 1),
            new  Vector3(2, 1),new  Vector3(3, 1),new  Vector3(4, 1), new  Vector3(0, 2),new  Vector3(1, 2),
            new  Vector3(2, 2),new  Vector3(3, 2),new  Vector3(4, 2), new  Vector3(0, 3),new  Vector3(1, 3),
            new  Vector3(2, 3),new  Vector3(3, 3),new  Vector3(4, 3), new  Vector3(0, 4),new  Vector3(1, 4),
            new  Vector3(2, 4),new  Vector3(3, 4),new  Vector3(4, 4) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        // Only the unit at (0,0) carries Conscription; the rest are plain units that fill the
        // grid.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = conscriptionData().toJson();
        for (int i = 1; i < points.Length; i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultData().toJson();
        }
        resetBattlefield(startData);
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(testData());
        resetHeroHand(null, hand);
        yield return useLeaderSkillOn(0, Vector3.zero);
        // The 23 placed units plus the two summoned ones give the expected 25.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 25, "should summon units (conscription)");
        test(gm.bf.unitController.getChessman(new Vector3(1, 0)).id, "1", "summoned by conscription");
        test(gm.bf.unitController.getChessman(new Vector3(0, 1)).id, "1", "summoned by conscription");
    }

    protected ChessmanData defaultData()
    {
        ChessmanData cd = defaultChessmanData();
        cd.components = new ChessmanComponentData[1];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "MoveToBattlefield";
        return cd;
    }

    /// <summary>
    /// Hero unit whose OnLeaderSkill component runs Conscription with range Near and summonData
    /// [["1"],["1"]]. testConscription expects units with id "1" to appear next to it.
    /// </summary>
    ChessmanData conscriptionData()
    {
        ChessmanData cd = defaultChessmanData();
        cd.components = new ChessmanComponentData[1];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
        cd.components[0].name = "Conscription";
        cd.components[0].param = new Dictionary<string, string>();
        cd.components[0].param["range"] = "Near";
        cd.components[0].param["summonData"] = "[[\"1\"],[\"1\"]]";
        return cd;
    }

    ChessmanData testData()
    {
        ChessmanData cd = defaultLeaderData();
        cd.components = new ChessmanComponentData[1];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "ActionOnBattlefield";
        cd.components[0].param = new Dictionary<string, string>();
        cd.components[0].param["name"] = "ImpMerryXmas";
        // summonData is a JSON array held as a string inside the param JSON, which is why it is
        // escaped twice; actionSP is 0.
        cd.components[0].param["param"] = "{\"actionSP\":\"0\",\"summonData\":\"[[\\\"0\\\"],[\\\"0\\\"]]\"}";
        return cd;
    }
}
