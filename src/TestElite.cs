/// <summary>
/// Checks the "Elite" condition: isElite() should turn true after the condition is added, and a
/// leader's dispel should leave an elite's condition in place. Each case builds a one-chessman
/// battlefield at (2, 2) from DungeonChessmanStartData whose customize field holds chessman data
/// serialized with toJson. It reads that chessman back from the unit controller and asserts after a
/// wait or an awaited action. The two cases run in order inside startTest, each in its own test
/// case group.
/// </summary>
public class TestElite : GamePlayTestScript {
    public override System.Collections.IEnumerator startTest() {
        // wait for battle start
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test if is elite");
        yield return StartCoroutine(testIfIsElite());
        endTestCaseGroup();

        startTestCaseGroup("Test when dispelled");
        yield return StartCoroutine(testWhenDispelled());
        endTestCaseGroup();
    }

    System.Collections.IEnumerator testIfIsElite() {
        UnityEngine.Vector3[] points = { new UnityEngine.Vector3(2.0f, 2.0f) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[] {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero),
        };
        // The customize JSON carries power 2, hp 4 and maxHp 4 with no conditions, so the chessman
        // starts without Elite.
        startData[0].customize = defaultData(2, 4, 4).toJson();
        resetBattlefield(startData);

        // The chessman is fetched right after resetBattlefield, and the same reference is checked
        // before and after the condition is added.
        Chessman c = gm.bf.unitController.getChessman(points[0]);

        yield return new UnityEngine.WaitForSeconds(1.0f);
        test(c.cm.isElite(), false, "Chessman shouldn't be an elite");

        // Adds a bare "Elite" ConditionData with no param; the second argument is null.
        c.cm.addCondition(eliteData(), null);

        yield return new UnityEngine.WaitForSeconds(1.0f);
        test(c.cm.isElite(), true, "Chessman should be an elite");
    }

    System.Collections.IEnumerator testWhenDispelled() {
        UnityEngine.Vector3[] points = { new UnityEngine.Vector3(2.0f, 2.0f) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[] {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
        };
        // Here the Elite condition is part of the starting data, and the chessman is on the
        // Dungeon side rather than the Hero side.
        startData[0].customize = eliteChessmanData(2, 4, 4).toJson();
        resetBattlefield(startData);
        // No hand cards are dealt; the second list holds only dispelLeaderData, whose skill
        // useLeaderSkillOn uses below.
        resetHeroHand(null, new System.Collections.Generic.List<ChessmanData>() {
            dispelLeaderData()
        });

        Chessman c = gm.bf.unitController.getChessman(points[0]);

        // The dispel skill is aimed at the elite's cell, points[0].
        yield return useLeaderSkillOn(0, points[0], 0);

        // Exactly one condition remaining means the Elite condition from eliteChessmanData
        // survived the dispel.
        test(c.cm.getConditions().Count, 1, "Elite shouldn't be dispelled");
        test(c.cm.isElite(), true, "Chessman should be an elite");
    }

    ChessmanData defaultData(float power, float hp, float maxHp) {
        ChessmanData data = new ChessmanData();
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
        return data;
    }

    /// <summary>
    /// Same fields as defaultData, plus a single "Elite" condition.
    /// </summary>
    ChessmanData eliteChessmanData(float power, float hp, float maxHp) {
        ChessmanData data = new ChessmanData();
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
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Elite";
        return data;
    }

    /// <summary>
    /// Builds an ActionOnPoint component whose "name" param selects "ImpDispel" and whose "param"
    /// holds JSON with actionSP "1". SP and maxSp of 99 are far above that cost.
    /// </summary>
    ChessmanData dispelLeaderData() {
        ChessmanData data = new ChessmanData();
        data.type = Chessman.ChessmanType.Leader;
        data.atlas = "chessman atlas 0";
        data.sprite = "head hero mage";
        data.type = Chessman.ChessmanType.Leader;
        data.sp = data.maxSp = 99f;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
        data.components[0].param["name"] = "ImpDispel";
        data.components[0].param["param"] = "{\"actionSP\": \"1\"}";
        return data;
    }

    ConditionData eliteData() {
        ConditionData data = new ConditionData();
        data.name = "Elite";
        return data;
    }
}
