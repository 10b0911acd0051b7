/*
 * Exercises the BuildCastles component, which runs when its chessman enters the battlefield,
 * against three starting boards: no castle, a castle whose style is None, and a castle already
 * styled Castle1. Each case resets the battlefield and both hands, waits for heroIdle, plays the
 * hero's BuildCastles unit on (2,2), and reads camp hp after the next heroIdle to see which keep
 * score applied. The first two cases then aim the leader's action at the same point and let the
 * dungeon play its unit there. They expect the hero camp to lose the dungeon keep score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestBuildCastles : GamePlayTestScript {
    #region override
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base test");
        yield return StartCoroutine(testNoCastle());
        yield return StartCoroutine(testNoneStyleCastle());
        yield return StartCoroutine(testSummonOnACastle());
        endTestCaseGroup();
    }
    #endregion override

    IEnumerator testNoCastle() {
        float heroKeepScore = 10;
        float dungeonKeepScore = 10;

        resetBattlefield();
        Vector3 point = new Vector3(2, 2);
        List<ChessmanData> heroCards = new List<ChessmanData>();
        heroCards.Add(buildCastlesData(1, heroKeepScore, dungeonKeepScore));
        resetHeroHand(heroCards, new List<ChessmanData> { leaderData() });
        // The dungeon's only card is a 1-power, 1-hp unit, played onto the castle point later in
        // the case.
        resetDungeonHand(new List<ChessmanData> { defaultData(1, 1) }, null);
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, point, 0);
        
        GamePlayCastle castle = null;
        test(gm.bf.castleController.tryGetCastle(point, out castle), true, "Should create a castle");
        yield return pass("heroIdle");
        // With heroKeepScore 10, the dungeon camp is expected at maxCampHp − 11, which is the keep
        // score plus a further 1.
        test(gm.dungeon.campHp, gm.dungeon.maxCampHp - heroKeepScore - 1f, "Chessman should take the castle and have keep score");
        // The leader's ImpFireball action (power 99) is aimed at the occupied castle point, and
        // then the dungeon plays its unit onto the same point. The hero camp is then expected at
        // maxCampHp − 11, from dungeonKeepScore 10 plus 1.
        yield return useLeaderSkillOn(0, point, 0);
        yield return playDungeonHandOn(0, point, 0);
        yield return pass("heroIdle");
        test(gm.hero.campHp, gm.hero.maxCampHp - dungeonKeepScore - 1f, "Enemy can take the castle, too");
    }

    IEnumerator testNoneStyleCastle() {
        float heroKeepScore = 10;
        float dungeonKeepScore = 10;
        Vector3 point = new Vector3(2, 2);
        GamePlayCastle castle = null;

        resetBattlefield();
        // Creates an existing castle with keep scores of −1; tryGetCastle's bool is not checked,
        // and the castle is used only to set its style to None.
        createCastle(point, -1f, -1f);
        gm.bf.castleController.tryGetCastle(point, out castle);
        castle.setStyle(GamePlayCastle.Style.None);
        List<ChessmanData> heroCards = new List<ChessmanData>();
        heroCards.Add(buildCastlesData(1, heroKeepScore, dungeonKeepScore));
        resetHeroHand(heroCards, new List<ChessmanData> { leaderData() });
        resetDungeonHand(new List<ChessmanData> { defaultData(1, 1) }, null);
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, point, 0);

        test(gm.bf.castleController.tryGetCastle(point, out castle), true, "Should create a castle");
        // The point must now hold a castle whose style is other than None, and the loss of 11
        // checked next shows that the card's keep score of 10 took the place of −1.
        test(castle.getStyle() != GamePlayCastle.Style.None, true, "Castle style should not be None");
        yield return pass("heroIdle");
        test(gm.dungeon.campHp, gm.dungeon.maxCampHp - heroKeepScore - 1f, "Chessman should take the castle and have keep score");
        yield return useLeaderSkillOn(0, point, 0);
        yield return playDungeonHandOn(0, point, 0);
        yield return pass("heroIdle");
        test(gm.hero.campHp, gm.hero.maxCampHp - dungeonKeepScore - 1f, "Enemy can take the castle, too");
    }

    IEnumerator testSummonOnACastle() {
        float oldKeepScore = 1;
        float heroKeepScore = 10;
        float dungeonKeepScore = 10;
        Vector3 point = new Vector3(2, 2);
        GamePlayCastle castle = null;

        resetBattlefield();
        // Creates an existing castle with keep score 1 for both camps, styled Castle1 rather than
        // None.
        createCastle(point, oldKeepScore, oldKeepScore);
        gm.bf.castleController.tryGetCastle(point, out castle);
        castle.setStyle(GamePlayCastle.Style.Castle1);
        List<ChessmanData> heroCards = new List<ChessmanData>();
        heroCards.Add(buildCastlesData(1, heroKeepScore, dungeonKeepScore));
        resetHeroHand(heroCards, new List<ChessmanData> { leaderData() });
        resetDungeonHand(new List<ChessmanData> { defaultData(1, 1) }, null);
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, point, 0);
        yield return pass("heroIdle");
        // The expected loss is oldKeepScore + 1 = 2 rather than 11, so the card's keep scores of
        // 10 must not overwrite an existing styled castle.
        test(gm.dungeon.campHp, gm.dungeon.maxCampHp - oldKeepScore - 1f, "Shouldn't create a castle if there's already a castle");
    }

    ChessmanData defaultData(float power, float hp) {
        ChessmanData c = new ChessmanData();
        c.id = "0";
        c.type = Chessman.ChessmanType.Unit;
        c.atlas = "chessman atlas 0";
        c.sprite = "chessman 0";
        c.power = c.originalPower = power;
        c.hp = c.maxHp = hp;
        c.components = new ChessmanComponentData[1];
        c.components[0] = new ChessmanComponentData();
        c.components[0].type = ChessmanComponent.Type.ChessmanAction;
        c.components[0].name = "MoveToBattlefield";
        return c;
    }

    /// <summary>
    /// Unit with hp 1 and the given power. Its second component runs on DidEnterBattlefield and
    /// stores both keep scores as strings, so 10 becomes "10".
    /// </summary>
    ChessmanData buildCastlesData(float power, float heroKeepScore, float dungeonKeepScore) {
        ChessmanData c = new ChessmanData();
        c.id = "0";
        c.type = Chessman.ChessmanType.Unit;
        c.atlas = "chessman atlas 0";
        c.sprite = "chessman 0";
        c.power = c.originalPower = power;
        c.hp = c.maxHp = 1;
        c.components = new ChessmanComponentData[2];
        c.components[0] = new ChessmanComponentData();
        c.components[0].type = ChessmanComponent.Type.ChessmanAction;
        c.components[0].name = "MoveToBattlefield";
        c.components[1] = new ChessmanComponentData();
        c.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        c.components[1].name = "BuildCastles";
        c.components[1].param = new Dictionary<string, string>();
        c.components[1].param["heroKeepScore"] = heroKeepScore.ToString();
        c.components[1].param["dungeonKeepScore"] = dungeonKeepScore.ToString();
        return c;
    }

    /// <summary>
    /// Leader with 99 sp whose ActionOnPoint component names ImpFireball; the nested param value is
    /// a JSON string giving actionSP 1 and power 99, with its quotes escaped inside the C# literal.
    /// </summary>
    ChessmanData leaderData() {
        ChessmanData c = new ChessmanData();
        c.type = Chessman.ChessmanType.Leader;
        c.atlas = "chessman atlas 0";
        c.sprite = "head hero mage";
        c.type = Chessman.ChessmanType.Leader;
        c.sp = c.maxSp = 99;
        c.components = new ChessmanComponentData[1];
        c.components[0] = new ChessmanComponentData();
        c.components[0].type = ChessmanComponent.Type.ChessmanAction;
        c.components[0].name = "ActionOnPoint";
        c.components[0].param = new Dictionary<string, string>();
        c.components[0].param["name"] = "ImpFireball";
        c.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";
        return c;
    }
}
