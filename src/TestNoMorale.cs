/*
 * Checks NoMorale against castle scoring. A 1-power hero unit played onto a 10-point castle is
 * expected to cut the dungeon camp hp by 10 + 1 = 11. Adding NoMorale should keep it at maxCampHp
 * − 11 through the next heroIdle pass.
 */
using UnityEngine;

public class TestNoMorale : GamePlayTestScript
{
    override public System.Collections.IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Test no morale");
        yield return StartCoroutine(testNoMorale1());
        endTestCaseGroup();
    }

    System.Collections.IEnumerator testNoMorale1()
    {
        var keepScore = 10f;
        var chessmanPower = 1f;
        var point = new Vector3(2, 2);
        createCastle(point, keepScore, keepScore);
        
        var cl = new System.Collections.Generic.List<ChessmanData>();
        cl.Add(defaultData(chessmanPower, 2, 2));
        resetHeroHand(cl);
        yield return pass("heroIdle");

        yield return playHandChessmanOn(0, point);
        yield return pass("heroIdle");
        test(gm.dungeon.campHp, gm.dungeon.maxCampHp - keepScore - chessmanPower,
            "Should reduce camp hp");

        var c0 = gm.bf.unitController.getChessman(point);
        c0.cm.addCondition(noMoraleData());
        yield return pass("heroIdle");
        test(gm.dungeon.campHp, gm.dungeon.maxCampHp - keepScore - chessmanPower,
            "Should not reduce camp hp");

        // The duplicate is added with no pass in between, so the merge into one IModifyMorale
        // condition is expected to happen inside addCondition itself.
        c0.cm.addCondition(noMoraleData());
        test(c0.cm.getConditions<IModifyMorale>().Count, 1, "Should merge into one");
    }

    ChessmanData defaultData(float power, float hp, float maxHp)
    {
        var data = new ChessmanData();

        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
        // Unlike the other files' builders, this MoveToBattlefield component also gets an "id"
        // parameter of "0".
        data.components[0].param["id"] = "0";

        return data;
    }

    ConditionData noMoraleData()
    {
        return new ConditionData() { name = "NoMorale" };
    }
}
