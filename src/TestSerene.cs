/*
 * Tests the Serene battle-end component on a hero chessman, which is expected to give each hero
 * leader a fixed amount of SP. Two cases reset the battlefield with one Serene chessman and set
 * the hero leaders through the second list of resetHeroHand. Each case records every leader's sp,
 * runs one step, and compares the result with the recorded value plus the amount, or with the
 * recorded value when SP is full.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestSerene : GamePlayTestScript
{
    public TestSerene()
    {

    }

    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Test with empty SP");
        yield return StartCoroutine(testWithEmptySp());
        endTestCaseGroup();
        startTestCaseGroup("Test with full SP");
        yield return StartCoroutine(testWithFullSp());
        endTestCaseGroup();
    }

    private IEnumerator testWithEmptySp()
    {
        var points = new Vector3[] {
            new Vector3(2f, 2f)
        };
        var amount = 1f;
        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // amount 1 is written into the component params and also used in the expected values, so
        // the two stay in step.
        startData[0].customize = sereneChessmanData(2f, 4f, 4f, amount).toJson();
        resetBattlefield(startData);
        var handData = new List<ChessmanData>();
        // The leaders start at sp 0 and 3 with maxSp 99, so the expected results are 1 and 4.
        handData.Add(leaderData(0f));
        handData.Add(leaderData(3f));
        // The first list is null and the leader data goes in the second list, which fills
        // gm.hero.leader read below.
        resetHeroHand(null, handData);
        var leader1 = gm.hero.leader[0];
        // sp is copied before the step because the same leader is read again after it.
        var oldSp1 = leader1.sp;
        var leader2 = gm.hero.leader[1];
        var oldSp2 = leader2.sp;
        yield return pass("heroIdle");
        // Exact float equality holds here because every value is a whole number.
        test(leader1.sp, oldSp1 + amount, "Should add SP for leader 1");
        test(leader2.sp, oldSp2 + amount, "Should add SP for leader 2");
    }

    private IEnumerator testWithFullSp()
    {
        var points = new Vector3[] {
            new Vector3(2f, 2f)
        };
        var amount = 1f;
        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = sereneChessmanData(2f, 4f, 4f, amount).toJson();
        resetBattlefield(startData);
        var handData = new List<ChessmanData>();
        // Both leaders already sit at maxSp 99, so the test expects no gain and sp to stay at 99.
        handData.Add(leaderData(99f));
        handData.Add(leaderData(99f));
        resetHeroHand(null, handData);
        var leader1 = gm.hero.leader[0];
        var oldSp1 = leader1.sp;
        var leader2 = gm.hero.leader[1];
        var oldSp2 = leader2.sp;
        yield return pass("heroIdle");
        test(leader1.sp, oldSp1, "Shouldn't add SP when SP is full");
        test(leader2.sp, oldSp2, "Shouldn't add SP when SP is full");
    }

    private ChessmanData sereneChessmanData(float power, float hp, float maxHp, float amount)
    {
        var d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = power;
        d.hp = hp;
        d.maxHp = maxHp;
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.BattleEnd;
        d.components[0].name = "Serene";
        d.components[0].param = new Dictionary<string,string>();
        d.components[0].param["amount"] = amount.ToString();
        return d;
    }

    /// <summary>
    /// Leader data sets no id, power or hp; sp and maxSp are the only stats these cases depend on.
    /// </summary>
    private ChessmanData leaderData(float sp)
    {
        var d = new ChessmanData();
        d.type = Chessman.ChessmanType.Leader;
        d.atlas = "chessman atlas 0";
        d.sprite = "head hero mage";
        d.type = Chessman.ChessmanType.Leader;
        d.sp = sp;
        d.maxSp = 99f;
        return d;
    }
}
