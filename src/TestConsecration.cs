/*
 * Checks the Consecration component, which fires when a unit enters the battlefield. Each
 * coroutine places units through start data, fills a hand and plays a card or uses a leader skill.
 * It then reads hp and maxHp at fixed points. The scenarios cover a friendly unit entering, an
 * enemy unit entering, the holder itself entering, the holder being dispelled before or after an
 * entry, and a holder with only 1 hp. All units come from chessmanData, danceFlameChessmanData or
 * dispelLeaderData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestConsecration : GamePlayTestScript
{
    /// <summary>
    /// Waits for heroIdle, then runs the scenarios in named groups one after another. Both dispel
    /// variants share one group.
    /// </summary>
    public override IEnumerator startTest() 
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test consecration with friends entering");
        yield return StartCoroutine(testConsecrationWithFriendsEntering());
        endTestCaseGroup();

        startTestCaseGroup("Test consecration with enemies entering");
        yield return StartCoroutine(testConsecrationWithEnemiesEntering());
        endTestCaseGroup();

        startTestCaseGroup("Test consecration with self entering");
        yield return StartCoroutine(testConsecrationWithSelfEntering());
        endTestCaseGroup();

        startTestCaseGroup("Test consecration when dispelled");
        yield return StartCoroutine(testConsecrationWhenDispelled1());
        yield return StartCoroutine(testConsecrationWhenDispelled2());
        endTestCaseGroup();

        startTestCaseGroup("Test consecration when hit to die");
        yield return StartCoroutine(testConsecrationWhenHitToDie());
        endTestCaseGroup();
    }

    /// <summary>
    /// One Consecration holder is placed in each camp, and a hero-camp unit without Consecration is
    /// played next to them.
    /// </summary>
    IEnumerator testConsecrationWithFriendsEntering()
    {
        Vector3[] points = new Vector3[]{new Vector3(0, 0),
                                         new Vector3(0, 1),
                                         new Vector3(1, 0)};
        // hp 4 and maxHp 4. damage and additionMaxHp must match what chessmanData writes into the
        // Consecration params.
        float originalHp = 4;
        float damage = 1;
        float additionMaxHp = 3;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = chessmanData(0, 4, originalHp, damage, true).toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = chessmanData(0, 4, originalHp, damage, true).toJson();

        resetBattlefield(startData);

        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(chessmanData(0, 4, originalHp, 0, false));
        // Only the hero hand is reset, with a unit whose damage is 0 and which has no
        // Consecration.
        resetHeroHand(hand);

        // The turn is passed from heroIdle before the card is played onto 1,0.
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[2], 0);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        Chessman c3 = gm.bf.unitController.getChessman(points[2]);

        // Only the hero-camp holder should pay the cost. For c2 that is 4 - 1 = 3, and the dungeon
        // holder stays at 4.
        test(c1.hp, c1.maxHp, "Chessman 1 shouldn't take damage when Chessman 3 enters");
        test(c2.hp, c2.maxHp - damage, "Chessman 2 should take damage when Chessman 3 enters");
        // The entering unit's maxHp becomes 4 + 3 = 7.
        test(c3.maxHp, originalHp + additionMaxHp, "Chessman 3 should be added HP");
    }

    /// <summary>
    /// Mirrors the friendly case, but the new unit comes from the dungeon hand, so the dungeon-camp
    /// holder should pay the cost.
    /// </summary>
    IEnumerator testConsecrationWithEnemiesEntering()
    {
        Vector3[] points = new Vector3[]{new Vector3(0, 0),
                                         new Vector3(0, 1),
                                         new Vector3(1, 0)};
        float originalHp = 4;
        float damage = 1;
        float additionMaxHp = 3;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = chessmanData(0, 4, originalHp, damage, true).toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = chessmanData(0, 4, originalHp, damage, true).toJson();

        resetBattlefield(startData);

        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(chessmanData(0, 4, originalHp, 0, false));
        resetDungeonHand(hand, null);

        yield return pass("heroIdle");

        yield return playDungeonHandOn(0, points[2], 0);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        Chessman c3 = gm.bf.unitController.getChessman(points[2]);

        // Expected 4 - 1 = 3 for the dungeon holder, while the hero holder keeps 4.
        test(c1.hp, c1.maxHp - damage, "Chessman 1 should take damage when chessman 3 enters");
        test(c2.hp, c2.maxHp, "Chessman 2 shouldn't take damage when chessman 3 enters");
        test(c3.maxHp, originalHp + additionMaxHp, "Chessman 3 should be added HP");
    }

    /// <summary>
    /// The board starts empty and the played unit carries Consecration itself, so no other holder
    /// is present.
    /// </summary>
    IEnumerator testConsecrationWithSelfEntering()
    {
        Vector3[] points = new Vector3[]{new Vector3(0, 0) };
        float originalHp = 4;
        float damage = 1;

        resetBattlefield(null);

        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(chessmanData(0, 4, originalHp, damage, true));
        resetHeroHand(hand);

        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[0], 0);

        Chessman c = gm.bf.unitController.getChessman(points[0]);

        // A holder entering does not trigger its own cost or bonus, so both hp and maxHp stay at
        // 4.
        test(c.hp, originalHp, "Shouldn't take damage");
        test(c.maxHp, originalHp, "Shouldn't be added HP");
    }

    /// <summary>
    /// The holder is dispelled before the other unit enters.
    /// </summary>
    IEnumerator testConsecrationWhenDispelled1()
    {
        Vector3[] points = new Vector3[]{new Vector3(0, 0),
                                         new Vector3(0, 1)};
        float originalHp = 4;
        float damage = 1;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData(0, 4, originalHp, damage, true).toJson();

        resetBattlefield(startData);

        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(chessmanData(0, 4, originalHp, 0, false));
        
        List<ChessmanData> dungeonHand = new List<ChessmanData>();
        dungeonHand.Add(dispelLeaderData());
        // The dispel leader list goes to resetHeroHand's second argument, the slot that supplies
        // the leader for useLeaderSkillOn, whatever the variable is called.
        resetHeroHand(heroHand, dungeonHand);

        // The skill is used on the holder at 0,0 before the turn passes, so its Consecration is
        // gone when the new unit is played.
        yield return useLeaderSkillOn(0, points[0], 0);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[1], 0);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);

        // With the component removed, the holder stays at full hp and the new unit keeps maxHp 4.
        test(c1.hp, c1.maxHp, "Chessman 1 shouldn't take damage when dispelled");
        test(c2.maxHp, originalHp, "Chessman 2 shouldn't be added HP");
    }

    /// <summary>
    /// The order is reversed: the unit enters first, and then the dispel targets the unit that
    /// received the bonus.
    /// </summary>
    IEnumerator testConsecrationWhenDispelled2()
    {
        Vector3[] points = new Vector3[]{new Vector3(0, 0),
                                         new Vector3(0, 1)};
        float originalHp = 4;
        float damage = 1;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData(0, 4, originalHp, damage, true).toJson();

        resetBattlefield(startData);

        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(chessmanData(0, 4, originalHp, 0, false));

        List<ChessmanData> dungeonHand = new List<ChessmanData>();
        dungeonHand.Add(dispelLeaderData());
        resetHeroHand(heroHand, dungeonHand);

        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[1], 0);

        // The dispel targets the entered unit at 0,1, not the holder.
        yield return useLeaderSkillOn(0, points[1], 0);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);

        // The holder already paid 1 when the unit entered (4 - 1 = 3). The later dispel does not
        // give that hp back.
        test(c1.hp, c1.maxHp - damage, "Chessman 1 should take damage when chessman 2 enters");
        // The unit got 4 + 3 = 7 on entering, and the dispel takes its maxHp back to 4.
        test(c2.maxHp, originalHp, "Chessman 2's HP should return to original");
    }

    /// <summary>
    /// The holder starts with 1 hp and 1 maxHp, the same as its Consecration damage. The entering
    /// unit carries DanceFlame instead of being a plain unit.
    /// </summary>
    IEnumerator testConsecrationWhenHitToDie()
    {
        Vector3[] points = new Vector3[]{new Vector3(0, 0),
                                         new Vector3(0, 1)};
        float originalHp = 4;
        float damage = 1;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData(0, 1, 1, damage, true).toJson();

        resetBattlefield(startData);

        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(danceFlameChessmanData(0, 4, originalHp));
        resetHeroHand(hand);

        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, points[1], 0);

        Chessman c = gm.bf.unitController.getChessman(points[1]);

        // The entered unit is expected to keep maxHp 4 and get no +3.
        test(c.maxHp, originalHp, "Shouldn't be added HP");
    }

    /// <summary>
    /// Every unit built here gets MoveToBattlefield so it can be played from a hand. Consecration
    /// is added only when the flag asks for it.
    /// </summary>
    ChessmanData chessmanData(float power, float hp, float maxHp, float damage, bool withConsecration)
    {
        ChessmanData cmd = new ChessmanData();
        cmd.id = "0";
        cmd.type = Chessman.ChessmanType.Unit;
        cmd.atlas = "chessman atlas 0";
        cmd.sprite = "chessman 0";
        cmd.power = cmd.originalPower = power;
        cmd.hp = hp;
        cmd.maxHp = maxHp;

        List<ChessmanComponentData> comps = new List<ChessmanComponentData>();

        comps.Add(new ChessmanComponentData());
        comps[comps.Count - 1] = new ChessmanComponentData();
        comps[comps.Count - 1].type = ChessmanComponent.Type.ChessmanAction;
        comps[comps.Count - 1].name = "MoveToBattlefield";

        if (withConsecration)
        {
            comps.Add(new ChessmanComponentData());
            comps[comps.Count - 1] = new ChessmanComponentData();
            comps[comps.Count - 1].type = ChessmanComponent.Type.DidEnterBattlefield;
            comps[comps.Count - 1].name = "Consecration";
            comps[comps.Count - 1].param = new Dictionary<string, string>();
            // damage is written as text through float ToString, so 1f becomes "1".
            comps[comps.Count - 1].param["damage"] = damage.ToString();
            // additionMaxHp is fixed at "3" here. The tests' local additionMaxHp of 3 must be kept
            // in step with it.
            comps[comps.Count - 1].param["additionMaxHp"] = "3";
        }

        if (comps.Count > 0)
        {
            cmd.components = comps.ToArray();
        }

        return cmd;
    }

    /// <summary>
    /// Same unit shape as chessmanData, but the DidEnterBattlefield component is DanceFlame instead
    /// of Consecration.
    /// </summary>
    ChessmanData danceFlameChessmanData(float power, float hp, float maxHp)
    {
        ChessmanData cmd = new ChessmanData();
        cmd.id = "0";
        cmd.type = Chessman.ChessmanType.Unit;
        cmd.atlas = "chessman atlas 0";
        cmd.sprite = "chessman 0";
        cmd.power = cmd.originalPower = power;
        cmd.hp = hp;
        cmd.maxHp = maxHp;
        cmd.components = new ChessmanComponentData[2];

        cmd.components[0] = new ChessmanComponentData();
        cmd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cmd.components[0].name = "MoveToBattlefield";

        cmd.components[1] = new ChessmanComponentData();
        cmd.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        cmd.components[1].name = "DanceFlame";

        return cmd;
    }

    /// <summary>
    /// Builds a leader with 99 sp and maxSp and a single ActionOnPoint running ImpDispel. Its extra
    /// param is passed as a JSON string that sets actionSP to "1".
    /// </summary>
    ChessmanData dispelLeaderData()
    {
        ChessmanData cmd = new ChessmanData();
        cmd.type = Chessman.ChessmanType.Leader;
        cmd.atlas = "chessman atlas 0";
        cmd.sprite = "head hero mage";
        cmd.type = Chessman.ChessmanType.Leader;
        cmd.sp = cmd.maxSp = 99;
        cmd.components = new ChessmanComponentData[1];

        cmd.components[0] = new ChessmanComponentData();
        cmd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cmd.components[0].name = "ActionOnPoint";
        cmd.components[0].param = new Dictionary<string, string>();
        cmd.components[0].param["name"] = "ImpDispel";
        cmd.components[0].param["param"] = "{\"actionSP\": \"1\"}";

        return cmd;
    }
}
