/*
 * Exercises the TagPowerAura component. It raises the power of chessmen that carry a matching tag,
 * optionally only for those in the aura owner's camp. Most cases place an enchantment whose aura
 * range is Self, then play a tagged or untagged unit on or away from the enchantment's cell and
 * compare power with original power. Later cases combine the tag aura with a map-wide PowerAura, a
 * dispel, a self-destroying enchantment, and a chessman that carries the aura itself. The builder
 * methods at the end produce all the chessman, leader and enchantment data. Cases run in sequence,
 * and each one resets the battlefield first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestTagPowerAura : GamePlayTestScript {
    /// <summary>
    /// Runs the three case groups in a fixed order. A final pass waits for the heroIdle state once
    /// more after the last case.
    /// </summary>
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        yield return StartCoroutine(testNoTag());
        yield return StartCoroutine(testNoCorrectTag());
        yield return StartCoroutine(testCorrectTag());
        yield return StartCoroutine(testIncorrectPosition());
        yield return StartCoroutine(testMoveUnit());
        yield return StartCoroutine(testCamp());
        endTestCaseGroup();

        startTestCaseGroup("integration test");
        yield return StartCoroutine(testPowerAura());
        yield return StartCoroutine(testDispel());
        yield return StartCoroutine(testDestroy());
        endTestCaseGroup();

        startTestCaseGroup("TagPowerAura on chessman");
        yield return StartCoroutine(testTagPowerAuraChessman1());
        yield return StartCoroutine(testTagPowerAuraChessman2());
        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    IEnumerator testNoTag() {
        Vector3 p = new Vector3(2, 1);
        resetBattlefield();

        // The enchantment sits on p with range Self, so only a chessman standing on p is a
        // candidate. Its tag is tag_name and its bonus is 1.
        createEnchantment(enchantmentData("tag_name", 1), p, DCPlayer.Camp.Hero);

        // Calling the builder with no arguments gives the unit an empty tag array, so it has no
        // tag for the aura to match.
        resetHeroHand(new List<ChessmanData>{ moveToBattiefieldData() });
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, p, 0, null);

        Chessman c = gm.bf.unitController.getChessman(p);
        test(c.power, c.originalPower, "should not add power without correct tag");
    }

    IEnumerator testNoCorrectTag() {
        Vector3 p = new Vector3(2, 1);
        resetBattlefield();

        createEnchantment(enchantmentData("tag_name", 1), p, DCPlayer.Camp.Hero);

        // The unit carries only tag_incorrect. A name that differs from the aura's tag must not
        // count.
        resetHeroHand(new List<ChessmanData>{ moveToBattiefieldData("tag_incorrect") });
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, p, 0, null);

        Chessman c = gm.bf.unitController.getChessman(p);
        test(c.power, c.originalPower, "should not add power without correct tag");
    }

    IEnumerator testCorrectTag() {
        Vector3 p = new Vector3(2, 1);
        resetBattlefield();

        createEnchantment(enchantmentData("tag_name", 1), p, DCPlayer.Camp.Hero);

        // The unit's tag equals the enchantment's tag, so a unit with power 1 on p should read 2.
        resetHeroHand(new List<ChessmanData>{ moveToBattiefieldData("tag_name") });
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, p, 0, null);

        Chessman c = gm.bf.unitController.getChessman(p);
        test(c.power, c.originalPower + 1, "should add power with correct tag");
    }

    IEnumerator testIncorrectPosition() {
        Vector3 p = new Vector3(2, 1);
        resetBattlefield();

        createEnchantment(enchantmentData("tag_name", 1), p, DCPlayer.Camp.Hero);

        resetHeroHand(new List<ChessmanData>{ moveToBattiefieldData("tag_name") });
        yield return heroDrawFullHand();
        // The same tagged unit is played on Vector3.zero instead of p. It lies outside the Self
        // range, so its power stays at the original value.
        yield return playHandChessmanOn(0, Vector3.zero, 0, null);

        Chessman c = gm.bf.unitController.getChessman(Vector3.zero);
        test(c.power, c.originalPower, "should not add power without correct position");
    }

    IEnumerator testMoveUnit() {
        Vector3 p = new Vector3(2, 1);
        resetBattlefield();

        createEnchantment(enchantmentData("tag_name", 1), p, DCPlayer.Camp.Hero);

        resetHeroHand(new List<ChessmanData>{ moveToBattiefieldData("tag_name") }, new List<ChessmanData>{ moveLeader() });
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, p, 0, null);

        Chessman c = gm.bf.unitController.getChessman(p);
        test(c.power, c.originalPower + 1, "should add power with correct tag");

        Vector3 nextPoint = new Vector3(4, 4);
        // The leader's first action component is cast to SelectThenActionOnPoint so the test can
        // preset the unit to move. This stands in for a player's selection step.
        var action = gm.hero.leader[0].getComponents<IChessmanAction>()[0] as SelectThenActionOnPoint;
        action.setSelectedPoint(p);
        // Moves the unit from p to (4,4), away from the enchantment. The same Chessman reference c
        // is read afterwards, and the bonus must be gone.
        yield return useLeaderSkillOn(0, nextPoint, 0);
        test(c.power, c.originalPower, "should revert original power after moved");

        // Selects the unit at its new cell and moves it back onto p. The bonus must be applied
        // again on arrival.
        action.setSelectedPoint(nextPoint);
        yield return useLeaderSkillOn(0, p, 0);
        test(c.power, c.originalPower + 1, "should add power after moved");
    }

    IEnumerator testCamp() {
        Vector3 p = new Vector3(2, 1);
        resetBattlefield();

        // limitCamp is true and the enchantment belongs to the Hero camp. A unit with the right
        // tag from the Dungeon camp must therefore get no bonus.
        createEnchantment(enchantmentData("tag_name", 1, true), p, DCPlayer.Camp.Hero);
        resetDungeonHand(new List<ChessmanData>{ moveToBattiefieldData("tag_name") }, null);
        // The tagged unit is then played from the dungeon hand, so pass is awaited first.
        yield return pass("heroIdle");

        yield return playDungeonHandOn(0, p, 0, null);
        Chessman c = gm.bf.unitController.getChessman(p);
        test(c.power, c.originalPower, "should not add power for different camp");
    }

    IEnumerator testPowerAura() {
        // The two bonus sizes are different so that the sum shows both were applied. The expected
        // power is 1 + 1 + 3 = 5.
        float powerAura = 1;
        float tagAura = 3;
        Vector3[] points = {
            new Vector3(2, 2),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = moveToBattiefieldData("tag_name").toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        resetHeroHand(new List<ChessmanData>{ powerAuraData(powerAura) });
        yield return heroDrawFullHand();
        // The PowerAura has range Map, so playing its holder on Vector3.zero still reaches the
        // unit already standing on (2,2).
        yield return playHandChessmanOn(0, Vector3.zero, 0, null);
        test(c0.power, c0.originalPower + powerAura, "should add power by power aura");

        // This enchantment belongs to the Dungeon camp, and limitCamp keeps its default of false,
        // so the hero unit still qualifies. createEnchantment is not awaited, so the test waits
        // one second before reading power.
        createEnchantment(enchantmentData("tag_name", tagAura), points[0], DCPlayer.Camp.Dungeon);
        yield return new WaitForSeconds(1);
        test(c0.power, c0.originalPower + powerAura + tagAura, "should add power together");
    }

    IEnumerator testDispel() {
        float tagAura = 3;
        Vector3[] points = {
            new Vector3(2, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = moveToBattiefieldData("tag_name").toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        resetHeroHand(null, new List<ChessmanData>{ dispelLeader() });
        // A Neutral enchantment adds 3 to the tagged unit, which gives it power 4. The dispel
        // leader then targets that unit, and power must stay at 4 because the aura condition
        // survives the dispel.
        createEnchantment(enchantmentData("tag_name", tagAura), points[0], DCPlayer.Camp.Neutral);
        yield return new WaitForSeconds(1);
        test(c0.power, c0.originalPower + tagAura, "should add tag power");

        yield return useLeaderSkillOn(0, points[0], 0);
        test(c0.power, c0.originalPower + tagAura, "should not clear aura condition");
    }

    IEnumerator testDestroy() {
        Vector3 p = new Vector3(2, 1);
        resetBattlefield();

        // The enchantment carries DestroyOnStageStart next to its tag aura. No limitCamp parameter
        // is given here.
        createEnchantment(enchantmentOneTurnData("tag_name", 1), p, DCPlayer.Camp.Hero);

        resetHeroHand(new List<ChessmanData>{ moveToBattiefieldData("tag_name") });
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, p, 0, null);

        Chessman c = gm.bf.unitController.getChessman(p);
        test(c.power, c.originalPower + 1, "should add power with correct tag");

        // The test expects the enchantment to be destroyed by the time this pass returns. Its
        // bonus must then be reverted, leaving the unit at its original power.
        yield return pass("heroIdle");
        test(c.power, c.originalPower, "should revert power after destroy");
    }

    /// <summary>
    /// The aura holder carries tag_1 itself, and its range is MapExceptSelf. Two tagged units wait
    /// on (1,2) for the Hero camp and on (3,2) for the Dungeon camp. With limitCamp true, only the
    /// Hero unit gains 1; the enemy and the holder itself stay at their original power.
    /// </summary>
    IEnumerator testTagPowerAuraChessman1() {
        Vector3[] points = {
            new Vector3(1, 2),
            new Vector3(3, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = moveToBattiefieldData("tag_1").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = moveToBattiefieldData("tag_1").toJson();
        resetBattlefield(startData);

        resetHeroHand(new List<ChessmanData>{ tagPowerAuraChessman(1, "tag_1", true) });
        yield return heroDrawFullHand();
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        yield return playHandChessmanOn(0, Vector3.zero, 0, null);
        Chessman c3 = gm.bf.unitController.getChessman(Vector3.zero);
        test(c0.power, c0.originalPower + 1, "add power to ally");
        test(c1.power, c1.originalPower, "do not add power to enemy");
        test(c3.power, c3.originalPower, "do not add power to self");
    }

    /// <summary>
    /// The setup matches the previous case, but limitCamp is false. Both the Hero and the Dungeon
    /// tagged unit must gain 1, while the holder is still skipped because of MapExceptSelf.
    /// </summary>
    IEnumerator testTagPowerAuraChessman2() {
        Vector3[] points = {
            new Vector3(1, 2),
            new Vector3(3, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = moveToBattiefieldData("tag_1").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = moveToBattiefieldData("tag_1").toJson();
        resetBattlefield(startData);

        resetHeroHand(new List<ChessmanData>{ tagPowerAuraChessman(1, "tag_1", false) });
        yield return heroDrawFullHand();
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        yield return playHandChessmanOn(0, Vector3.zero, 0, null);
        Chessman c3 = gm.bf.unitController.getChessman(Vector3.zero);
        test(c0.power, c0.originalPower + 1, "add power to ally");
        test(c1.power, c1.originalPower + 1, "add power to enemy");
        test(c3.power, c3.originalPower, "do not add power to self");
    }

    /// <summary>
    /// Starts from the shared default chessman and replaces its components with a single
    /// MoveToBattlefield action. The params array becomes the tag list directly, so several tags or
    /// none can be passed.
    /// </summary>
    ChessmanData moveToBattiefieldData(params string[] tags) {
        ChessmanData d = defaultChessmanData();
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.tag = tags;
        return d;
    }

    /// <summary>
    /// Builds a chessman with a PowerAura whose range parameter is Map, so its bonus is not limited
    /// to neighbouring cells. The bonus float is stored as text, so 1 becomes "1".
    /// </summary>
    ChessmanData powerAuraData(float power) {
        ChessmanData d = defaultChessmanData();
        d.components = new ChessmanComponentData[2];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.components[0].param = new Dictionary<string, string>();
        d.components[0].param["id"] = "0";
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.Aura;
        d.components[1].name = "PowerAura";
        d.components[1].param = new Dictionary<string, string>();
        d.components[1].param.Add("range", "Map");
        d.components[1].param.Add("additionPower", power.ToString());
        return d;
    }

    /// <summary>
    /// Builds a unit tagged with tagName that carries a TagPowerAura for that same tag. Booleans
    /// are stored through ToString, so the value reads "True" or "False".
    /// </summary>
    ChessmanData tagPowerAuraChessman(float power, string tagName, bool limitCamp) {
        var d = defaultChessmanData();
        d.tag = new string[]{ tagName };
        d.components = new ChessmanComponentData[2];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "MoveToBattlefield";
        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.Aura;
        d.components[1].name = "TagPowerAura";
        d.components[1].param = new Dictionary<string, string>();
        d.components[1].param["range"] = "MapExceptSelf";
        d.components[1].param["additionPower"] = power.ToString();
        d.components[1].param["tag"] = tagName;
        d.components[1].param["limitCamp"] = limitCamp.ToString();
        return d;
    }

    /// <summary>
    /// Builds a leader whose skill uses SelectThenActionOnPoint with ImpMoveUnit. testMoveUnit sets
    /// the selected point before each use.
    /// </summary>
    ChessmanData moveLeader() {
        ChessmanData d = defaultLeaderData();
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "SelectThenActionOnPoint";
        d.components[0].param = new Dictionary<string, string>();
        d.components[0].param["name"] = "ImpMoveUnit";
        return d;
    }

    /// <summary>
    /// Builds a leader whose skill applies ImpDispel on a target point.
    /// </summary>
    ChessmanData dispelLeader() {
        ChessmanData d = defaultLeaderData();
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "ActionOnPoint";
        d.components[0].param = new Dictionary<string, string>();
        d.components[0].param["name"] = "ImpDispel";
        return d;
    }

    /// <summary>
    /// Builds an enchantment whose only component is a TagPowerAura with range Self. A call that
    /// omits limitCamp stores "False", so units of either camp qualify.
    /// </summary>
    EnchantmentData enchantmentData(string tagName, float power, bool limitCamp = false) {
        EnchantmentData d = defaultEnchantmentData();
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.Aura;
        d.components[0].name = "TagPowerAura";
        d.components[0].param = new Dictionary<string, string>();
        d.components[0].param["range"] = "Self";
        d.components[0].param["additionPower"] = power.ToString();
        d.components[0].param["tag"] = tagName;
        d.components[0].param["limitCamp"] = limitCamp.ToString();
        return d;
    }

    /// <summary>
    /// Builds the same tag aura with range Self, plus a DestroyOnStageStart component listed first.
    /// testDestroy relies on this pairing to remove the enchantment after a pass.
    /// </summary>
    EnchantmentData enchantmentOneTurnData(string tagName, float power) {
        EnchantmentData d = defaultEnchantmentData();
        d.components = new ChessmanComponentData[2];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.Aura;
        d.components[0].name = "DestroyOnStageStart";

        d.components[1] = new ChessmanComponentData();
        d.components[1].type = ChessmanComponent.Type.Aura;
        d.components[1].name = "TagPowerAura";
        d.components[1].param = new Dictionary<string, string>();
        d.components[1].param["range"] = "Self";
        d.components[1].param["additionPower"] = power.ToString();
        d.components[1].param["tag"] = tagName;
        return d;
    }
}
