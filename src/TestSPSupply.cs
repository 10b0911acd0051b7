/*
 * Scripted play-through checking a hand chessman that gains an "SPSupply" component, of type
 * DidEnterBattlefield, just before it is played. Each case puts hero units on the board, resets
 * the hero hand and leaders, passes to heroIdle, adds the component to the first hand chessman and
 * plays it at a chosen point. It then checks leader sp against the expected total. startTest runs
 * the cases in order inside named groups. Each case rebuilds its own board and hand, so no case
 * depends on the state another left behind.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TestSPSupply : GamePlayTestScript {

    public TestSPSupply (){}

    // ========== Test Function ==========

    public override IEnumerator startTest ()
    {
        // Nothing is reset or played until the game reports heroIdle, so the first case starts
        // from that state.
        yield return waitForState("heroIdle");
        startTestCaseGroup("Test no match condition");
        yield return StartCoroutine(testNoMatch());
        endTestCaseGroup();
        startTestCaseGroup("Test match condition");
        yield return StartCoroutine(testMatch1());
        // One second of real time separates the two match cases before testMatch2 resets the same
        // layout again.
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(testMatch2());
        endTestCaseGroup();
    }

    /// <summary>
    /// Two hero units stand at (3,2) and (4,2), and the card is played at (0,2), away from both.
    /// The expected sum is amount once: leaders start at 0, so 0 + 2 = 2.
    /// </summary>
    IEnumerator testNoMatch ()
    {
        float amount = 2;
        Vector3[] points = new Vector3[] {
            new Vector3(3,2),
            new Vector3(4,2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2,4,4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(2,4,4).toJson();
        resetBattlefield(startData);

        // The hand holds one 0-power unit, and both leaders come from leaderData at sp 0, so any
        // SP counted later was added during this case.
        resetHeroHand(new List<ChessmanData>(){defaultData(0,2,2)}, new List<ChessmanData>(){leaderData(), leaderData()});
        yield return pass("heroIdle");

        // The component goes onto the live hand chessman, not into its ChessmanData, so the card
        // enters the hand plain and carries the supply effect only from here.
        gm.hero.hand[0].addComponent(supplyData(amount));
        yield return playHandChessmanOn(0, new Vector3(0,2), 0);
        
        // Both leaders are summed because the check does not fix which one receives the SP; 2 + 0
        // and 0 + 2 both pass.
        test(gm.hero.leader[0].sp + gm.hero.leader[1].sp, amount, "Should add SP for a leader");
    }

    /// <summary>
    /// Units at (2,3) and (2,4) join those at (3,2) and (4,2), and the card is played at (2,2),
    /// which shares a row with two units and a column with the other two. The expected total
    /// doubles to 2 + 2 = 4.
    /// </summary>
    IEnumerator testMatch1 ()
    {
        float amount = 2;
        Vector3[] points = new Vector3[] {
            new Vector3(3,2),
            new Vector3(4,2),
            new Vector3(2,3),
            new Vector3(2,4)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2,4,4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(2,4,4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData(2,4,4).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData(2,4,4).toJson();
        resetBattlefield(startData);
        resetHeroHand(new List<ChessmanData>(){defaultData(0,2,2)}, new List<ChessmanData>(){leaderData(), leaderData()});
        yield return pass("heroIdle");

        gm.hero.hand[0].addComponent(supplyData(amount));
        yield return playHandChessmanOn(0, new Vector3(2,2), 0);
        
        test(gm.hero.leader[0].sp + gm.hero.leader[1].sp, amount + amount, "Should add SP for all leader");
    }

    IEnumerator testMatch2 ()
    {
        float amount = 2;
        Vector3[] points = new Vector3[] {
            new Vector3(3,2),
            new Vector3(4,2),
            new Vector3(2,3),
            new Vector3(2,4)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2,4,4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(2,4,4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData(2,4,4).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData(2,4,4).toJson();
        resetBattlefield(startData);
        // Only one leader is supplied here, so the check reads leader[0] alone. On the same layout
        // it must equal amount (2), not 4.
        resetHeroHand(new List<ChessmanData>(){defaultData(0,2,2)}, new List<ChessmanData>(){leaderData()});
        yield return pass("heroIdle");

        gm.hero.hand[0].addComponent(supplyData(amount));
        yield return playHandChessmanOn(0, new Vector3(2,2), 0);
        
        test(gm.hero.leader[0].sp, amount, "Should be ok if there is only one leader");
    }

    /// <summary>
    /// Builds a unit whose only component is a MoveToBattlefield action with param id "0". power
    /// sets originalPower too, while hp and maxHp are separate arguments. The cases pass (2,4,4)
    /// for board units and (0,2,2) for the hand card.
    /// </summary>
    ChessmanData defaultData (float power, float hp, float maxHp)
    {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = power;
        d.hp = hp;
        d.maxHp = maxHp;
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.components[0].param = new Dictionary<string, string>();
        d.components[0].param["id"] = "0";
        return d;
    }

    /// <summary>
    /// Leader with sp 0 and maxSp 99, so the largest tested sum of 4 stays far below maxSp.
    /// </summary>
    ChessmanData leaderData ()
    {
        ChessmanData d = new ChessmanData();
        d.type = Chessman.ChessmanType.Leader;
        d.atlas = "chessman atlas 0";
        d.sprite = "head hero mage";
        d.type = Chessman.ChessmanType.Leader;
        d.sp = 0;
        d.maxSp = 99;
        return d;
    }

    ChessmanComponentData supplyData (float amount)
    {
        ChessmanComponentData d = new ChessmanComponentData();
        d.type = ChessmanComponent.Type.DidEnterBattlefield;
        d.name = "SPSupply";
        d.param = new Dictionary<string, string>();
        // The amount is stored as text; a float of 2 becomes "2".
        d.param["amount"] = amount.ToString();
        return d;
    }
}
