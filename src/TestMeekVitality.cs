/*
 * Tests the MeekVitality enter-battlefield effect by building small boards, playing chessmen and
 * comparing the resulting hp with originalHp. startTest waits for heroIdle and then runs four
 * cases in turn inside one test case group. Each case rebuilds the battlefield and hand, so none
 * depends on what an earlier case left behind. The chessman holding the effect comes from
 * testData, the plain cards from the two-argument defaultChessmanData, and the enemy reactor from
 * alertData, all serialized with toJson or passed to the hand helpers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestMeekVitality : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        yield return StartCoroutine(testPower());
        yield return StartCoroutine(testTargetZeroHp());
        yield return StartCoroutine(testCamp());
        yield return StartCoroutine(testSelf());
        endTestCaseGroup();

        yield return pass();
    }

    IEnumerator testPower()
    {
        // The holder sits at the origin on the hero side with power 0 and hp 1, so the cards the
        // hero plays next are its allies.
        var points = new[] {Vector3.zero};
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(0f, 1f).toJson();

        resetBattlefield(startData);

        var a = new List<ChessmanData>();
        a.Add(defaultChessmanData(1f, 2f));
        a.Add(defaultChessmanData(2f, 2f));
        resetHeroHand(a);
        yield return heroDrawFullHand();

        // The two played cards differ only in power: power 1 is expected to get the bonus and
        // power 2 is not, so the cut-off lies between those values.
        var p1 = new Vector3(2, 2);
        var p2 = new Vector3(3, 2);
        yield return playHandChessmanOn(0, p1, 0);
        yield return playHandChessmanOn(1, p2, 0);

        var c1 = gm.bf.unitController.getChessman(p1);
        var c2 = gm.bf.unitController.getChessman(p2);

        // With additionMaxHp "3", c1 goes from originalHp 2 to 2 + 3 = 5, while c2 stays at 2.
        test(c1.hp, c1.originalHp + 3, "valid power, add max hp to c1 (3)");
        test(c2.hp, c2.originalHp, "invalid power, not add to c2");
    }

    IEnumerator testTargetZeroHp()
    {
        // A dungeon chessman with Alert at (0,0) stands next to a hero MeekVitality holder at
        // (1,0), so both react when the hero plays a card.
        var points = new[] {new Vector3(0, 0), new Vector3(1, 0)};
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = alertData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = testData(0f, 2f).toJson();

        resetBattlefield(startData);
        var a = new List<ChessmanData>();
        a.Add(defaultChessmanData(0, 2));
        resetHeroHand(a);
        yield return heroDrawFullHand();

        var p = new Vector3(2, 2);
        yield return playHandChessmanOn(0, p, 0);

        // Two remaining chessmen means only the starting pair survive; had 3 hp been added first,
        // the new card's hp would be 5, above the Alert power of 2.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 2, "should kill new chessman without adding hp");
        yield return pass();
    }

    IEnumerator testCamp()
    {
        var points = new[] {Vector3.zero};
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(0f, 1f).toJson();

        resetBattlefield(startData);

        var a = new List<ChessmanData>();
        a.Add(defaultChessmanData(1f, 2f));
        // This time the power-1 card goes to the dungeon hand, so it enters on the side opposite
        // the hero-owned holder.
        resetDungeonHand(a);
        yield return pass();

        var p1 = new Vector3(2, 2);
        yield return playDungeonHandOn(0, p1, 0);

        var c1 = gm.bf.unitController.getChessman(p1);

        test(c1.hp, c1.originalHp, "invalid camp, not add to c1");
    }

    IEnumerator testSelf()
    {
        // The board starts empty, so the holder itself is the only chessman that enters.
        resetBattlefield();
        var a = new List<ChessmanData>();
        a.Add(testData(1f, 2f));

        resetHeroHand(a);
        yield return heroDrawFullHand();

        var p = Vector3.zero;
        // The holder has power 1, which qualifies in testPower, so an unchanged hp shows that the
        // effect ignores its own entry.
        yield return playHandChessmanOn(0, p, 0);
        var c = gm.bf.unitController.getChessman(p);
        test(c.hp, c.originalHp, "should not add to self");
    }

    /// <summary>
    /// Starts from the parameterless default, sets hp and maxHp to hp and power and originalPower
    /// to power, and keeps only a MoveToBattlefield action, which every card played from hand here
    /// carries.
    /// </summary>
    ChessmanData defaultChessmanData(float power, float hp)
    {
        var r = defaultChessmanData();
        r.hp = r.maxHp = hp;
        r.power = r.originalPower = power;

        r.components = new ChessmanComponentData[1];
        r.components[0] = new ChessmanComponentData();
        r.components[0].type = ChessmanComponent.Type.ChessmanAction;
        r.components[0].name = "MoveToBattlefield";
        return r;
    }

    /// <summary>
    /// Dungeon reactor with a single Alert DidEnterBattlefield component whose power "2" and
    /// percent "100" are passed as strings.
    /// </summary>
    ChessmanData alertData()
    {
        ChessmanData r = defaultChessmanData();
        r.components = new ChessmanComponentData[1];
        r.components[0] = new ChessmanComponentData();
        r.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
        r.components[0].name = "Alert";
        r.components[0].param = new Dictionary<string, string>();
        r.components[0].param["power"] = "2";
        r.components[0].param["percent"] = "100";

        return r;
    }

    /// <summary>
    /// Same stats as the two-argument defaultChessmanData, plus the MeekVitality
    /// DidEnterBattlefield component whose additionMaxHp "3" is the bonus checked above.
    /// </summary>
    ChessmanData testData(float power, float hp)
    {
        var r = defaultChessmanData();
        r.hp = r.maxHp = hp;
        r.power = r.originalPower = power;

        r.components = new ChessmanComponentData[2];
        r.components[0] = new ChessmanComponentData();
        r.components[0].type = ChessmanComponent.Type.ChessmanAction;
        r.components[0].name = "MoveToBattlefield";
        r.components[1] = new ChessmanComponentData();
        r.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        r.components[1].name = "MeekVitality";
        r.components[1].param = new Dictionary<string, string>();
        r.components[1].param["additionMaxHp"] = "3";

        return r;
    }
}
