/*
 * Tests the Modulate enter-battlefield effect, which these cases expect to damage chessmen at full
 * hp and heal wounded ones. Each case places two chessmen at (0,4) and (4,4), plays a Modulate
 * card from the hero hand at (2,2) and compares hp afterwards. The three cases run in separate
 * test case groups after startTest waits for heroIdle. Targets come from defaultData and the
 * played card from modulateData, with damage 2 and heal 1 every time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestModulate : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test health team");
        yield return StartCoroutine(testHealthTeam());
        endTestCaseGroup();

        startTestCaseGroup("Test hurt team");
        yield return StartCoroutine(testHurtTeam());
        endTestCaseGroup();

        startTestCaseGroup("Test mix team");
        yield return StartCoroutine(testMixTeam());
        endTestCaseGroup();
    }

    IEnumerator testHealthTeam()
    {
        // Both targets sit two columns and two rows from the play point (2,2), one hero and one
        // dungeon, so the case covers both camps.
        var points = new[] {new Vector3(0, 4), new Vector3(4, 4)};
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(4, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(4, 4).toJson();

        resetBattlefield(startData);

        var heroList = new List<ChessmanData>();
        heroList.Add(modulateData(2,1));
        resetHeroHand(heroList);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, new Vector3(2, 2), 0);

        var c1 = gm.bf.unitController.getChessman(points[0]);
        var c2 = gm.bf.unitController.getChessman(points[1]);

        // Both start at 4 of 4 hp and are expected to drop by the damage of 2, to 2.
        test(c1.hp, c1.maxHp - 2, "c1 should take damage");
        test(c2.hp, c2.maxHp - 2, "c2 should take damage");
    }

    IEnumerator testHurtTeam()
    {
        var points = new[] {new Vector3(0, 4), new Vector3(4, 4)};
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(2, 4).toJson();

        resetBattlefield(startData);

        var heroList = new List<ChessmanData>();
        heroList.Add(modulateData(2,1));
        resetHeroHand(heroList);

        // hp is captured before the play so the expected value comes from the starting state: 2 +
        // 1 = 3 for each target.
        var c1 = gm.bf.unitController.getChessman(points[0]);
        var c2 = gm.bf.unitController.getChessman(points[1]);
        var oldHp1 = c1.hp;
        var oldHp2 = c2.hp;

        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, new Vector3(2, 2), 0);

        test(c1.hp, oldHp1+1, "c1 should be healed");
        test(c2.hp, oldHp2+1, "c2 should be healed");
    }

    IEnumerator testMixTeam()
    {
        var points = new[] {new Vector3(0, 4), new Vector3(4, 4)};
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(4, 4).toJson();
        // Both targets are hero chessmen here and differ only in hp: 4 of 4 against 2 of 4.
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(2, 4).toJson();

        resetBattlefield(startData);

        var heroList = new List<ChessmanData>();
        heroList.Add(modulateData(2,1));
        resetHeroHand(heroList);

        var c1 = gm.bf.unitController.getChessman(points[0]);
        var c2 = gm.bf.unitController.getChessman(points[1]);
        var oldHp2 = c2.hp;

        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, new Vector3(2, 2), 0);

        // In the same play, the full target takes 2 damage (4 to 2) while the wounded one is
        // healed by 1 (2 to 3).
        test(c1.hp, c1.maxHp - 2, "c1 should take damage");
        test(c2.hp, oldHp2+1, "c2 should be healed");
    }

    /// <summary>
    /// hp and maxHp are set separately so that a target can start wounded.
    /// </summary>
    ChessmanData defaultData(float hp, float maxHp)
    {
        var r = new ChessmanData();
        r.id = "0";
        r.type = Chessman.ChessmanType.Unit;
        r.atlas = "chessman atlas 0";
        r.sprite = "chessman 0";
        r.power = r.originalPower = 2;
        r.hp = hp;
        r.maxHp = maxHp;

        r.components = new ChessmanComponentData[1];
        r.components[0] = new ChessmanComponentData();
        r.components[0].type = ChessmanComponent.Type.ChessmanAction;
        r.components[0].name = "MoveToBattlefield";

        return r;
    }

    /// <summary>
    /// The played card has power 0, hp 1, the MoveToBattlefield action and a DidEnterBattlefield
    /// Modulate component whose damage and heal integers are written as strings.
    /// </summary>
    ChessmanData modulateData(int damage, int heal)
    {
        var r = new ChessmanData();
        r.id = "0";
        r.type = Chessman.ChessmanType.Unit;
        r.atlas = "chessman atlas 0";
        r.sprite = "chessman 0";
        r.power = r.originalPower = 0;
        r.hp = r.maxHp = 1;

        r.components = new ChessmanComponentData[2];
        r.components[0] = new ChessmanComponentData();
        r.components[0].type = ChessmanComponent.Type.ChessmanAction;
        r.components[0].name = "MoveToBattlefield";
        r.components[1] = new ChessmanComponentData();
        r.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        r.components[1].name = "Modulate";
        r.components[1].param = new Dictionary<string, string>();
        r.components[1].param["damage"] = damage.ToString();
        r.components[1].param["heal"] = heal.ToString();

        return r;
    }
}
