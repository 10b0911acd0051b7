/*
 * Two gameplay test scripts. Each waits for the hero idle state, runs its case groups as nested
 * coroutines, then yields pass("heroIdle"). Every case rebuilds the battlefield from
 * DungeonChessmanStartData whose customize field holds a ChessmanData serialized with toJson. It
 * then resets the hero hand, triggers a hand play or a leader skill, and compares chessman state
 * through test. TestRaspberry tracks power changes on two units, and TestRebirth tracks the
 * battlefield unit count when a unit carrying a Rebirth death component is on the field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Checks that playing a card carrying MoveToBattlefield and Raspberry components lowers an enemy
/// unit's power, and that a leader fireball on the same point lowers it again, while an ally's
/// power stays unchanged throughout.
/// </summary>
public class TestRaspberry : GamePlayTestScript
{
    public TestRaspberry() { }

    public override IEnumerator startTest()
    {
        // No case group starts until waitForState("heroIdle") has yielded.
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        // Yielding the StartCoroutine handle waits for the whole case to finish, so
        // endTestCaseGroup closes the group only after all its checks have run.
        yield return StartCoroutine(testEvent());
        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    private IEnumerator testEvent()
    {
        // The played card lands on the empty square (2,2), and the fireball is later aimed at the
        // same square.
        var targetPoint = new Vector3(2, 2);
        var points = new Vector3[]{ new Vector3(2, 0), new Vector3(4, 0)};     // target, attacker
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // Both units start at power 10 with originalPower equal to it, so the expected values
        // below are plain subtractions from 10.
        startData[0].customize = defaultChessmanData(10).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultChessmanData(10).toJson();
        resetBattlefield(startData);

        // The hand holds only testData(3), so playHandChessmanOn(0, ...) plays that card, and the
        // leader list holds the single fireball entry.
        resetHeroHand(new List<ChessmanData>() {testData(3)}, new List<ChessmanData>() {leaderData()});
        yield return heroDrawFullHand();

        // The references are taken before any action, so the later checks read the same chessman
        // objects after their state has changed.
        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c1 = gm.bf.unitController.getChessman(points[1]);

        yield return playHandChessmanOn(0, targetPoint);   // play 'testData' at targetPoint
        // With originalPower 10 and amount 3, the enemy is expected at 10 - 3 = 7 and the
        // hero-camp unit stays at 10.
        test(c0.power, c0.originalPower - 3, "should reduce power after enter battlefield");
        test(c1.power, c1.originalPower, "should not apply on ally");

        yield return useLeaderSkillOn(0, targetPoint, 0);  // cast fireball at targetPoint
        // The second drop of 3 takes the enemy from 7 to 10 - 3 - 3 = 4, again leaving the ally at
        // its original power.
        test(c0.power, c0.originalPower - 3 - 3, "should reduce again");
        test(c1.power, c1.originalPower, "should not apply on ally");
    }

    /// <summary>
    /// Setting power and originalPower to the same value keeps the originalPower-based expectations
    /// equal to the real starting power.
    /// </summary>
    private ChessmanData defaultChessmanData(float power)
    {
        var data = defaultChessmanData();
        data.power = data.originalPower = power;
        return data;
    }

    /// <summary>
    /// Builds a card with two components: a MoveToBattlefield chessman action and a DidDie
    /// component named Raspberry. The amount is passed as its string form, so 3 becomes "3".
    /// </summary>
    private ChessmanData testData(float amount)
    {
        ChessmanData data = defaultChessmanData();
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidDie;
        data.components[1].name = "Raspberry";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["amount"] = amount.ToString();
        return data;
    }

    /// <summary>
    /// The leader skill is an ActionOnPoint naming ImpFireball, and its own settings travel as a
    /// nested JSON string in the "param" entry.
    /// </summary>
    private ChessmanData leaderData()
    {
        var data = defaultLeaderData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpFireball";
        data.components[0].param["param"] = "{\"power\":\"99\"}";  // cast through point
        return data;
    }
}

/// <summary>
/// Covers the Rebirth death component across four cases: summoning after its owner dies, a zero-hp
/// outcome, tag matching and camp matching. Each case checks only how many chessmen remain on the
/// field.
/// </summary>
public class TestRebirth : GamePlayTestScript
{
    public TestRebirth() { }

    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("test summon");
        yield return StartCoroutine(testSummon());
        endTestCaseGroup();

        startTestCaseGroup("test zero hp");
        yield return StartCoroutine(testZeroHp());
        endTestCaseGroup();

        startTestCaseGroup("test tag");
        yield return StartCoroutine(testTag());
        endTestCaseGroup();

        startTestCaseGroup("test camp");
        yield return StartCoroutine(testCamp());
        endTestCaseGroup();

        yield return pass("heroIdle");
    }

    /// <summary>
    /// All four units are hero camp and tagged tag_1. Casting the fireball on the detonation unit
    /// at (2,2) should leave 4 units counted at the end.
    /// </summary>
    private IEnumerator testSummon()
    {
        var points = new Vector3[]{ Vector3.zero, // target
                                    new Vector3(2,2), new Vector3(3,2), new Vector3(1,2) };    // attacker
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData("tag_1").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = detonationData("tag_1", 99).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultChessmanData("tag_1").toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultChessmanData("tag_1").toJson();
        resetBattlefield(startData);

        resetHeroHand(null, new List<ChessmanData>() {fireballLeader()});
        yield return useLeaderSkillOn(0, points[1], 0);   // cast skill on attacker
        // The count uses CapabilityFilterLevel.All, so it covers every chessman the unit
        // controller lists at that level.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 4, "should summon 3 units");
    }

    /// <summary>
    /// Only the Rebirth unit and a power-99 detonation unit are placed, and no unit is expected to
    /// remain after the cast.
    /// </summary>
    private IEnumerator testZeroHp()
    {
        var points = new Vector3[]{ Vector3.zero, // target
                                    new Vector3(1,1)  };     // attacker
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData("tag_1").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = detonationData("tag_1", 99).toJson();
        resetBattlefield(startData);

        resetHeroHand(null, new List<ChessmanData>() {fireballLeader()});
        yield return useLeaderSkillOn(0, points[1], 0);   // cast skill on attacker
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "should not summon when hp is zero");
    }

    /// <summary>
    /// One tag_1 enemy of the Dungeon camp stands among two hero allies that are also tagged tag_1,
    /// so the field starts with 4 units.
    /// </summary>
    private IEnumerator testCamp()
    {
        var points = new Vector3[]{ Vector3.zero, // target
                                    new Vector3(2,2), new Vector3(3,2), new Vector3(4,2) };    // attacker
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData("tag_1").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultChessmanData("tag_1").toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultChessmanData("tag_1").toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultChessmanData("tag_1").toJson();
        resetBattlefield(startData);

        resetHeroHand(null, new List<ChessmanData>() {fireballLeader()});

        yield return useLeaderSkillOn(0, points[1], 0);   // cast skill on enemy
        // Killing the enemy is expected to leave 4 - 1 = 3 units.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 3, "should not summon when enemy die");

        yield return useLeaderSkillOn(0, points[2], 0);   // cast skill on ally
        // The count is expected to stay at 3 after a tag_1 ally is hit.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 3, "should summon when ally die");

        yield return useLeaderSkillOn(0, points[3], 0);   // cast skill on ally
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 3, "should summon when ally die");
    }

    /// <summary>
    /// Two hero allies, one tagged tag_2 and one tagged tag_1, stand next to the Rebirth unit
    /// watching tag_1, so the field starts with 3 units.
    /// </summary>
    private IEnumerator testTag()
    {
        var points = new Vector3[]{ Vector3.zero, // target
                                    new Vector3(2,2), new Vector3(3,2) };    // attacker
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData("tag_1").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultChessmanData("tag_2").toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultChessmanData("tag_1").toJson();
        resetBattlefield(startData);

        resetHeroHand(null, new List<ChessmanData>() {fireballLeader()});

        yield return useLeaderSkillOn(0, points[1], 0);   // cast skill on incorrect tag
        // Hitting the tag_2 unit is expected to drop the count from 3 to 2.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 2, "should not summon with incorrect tag");

        yield return useLeaderSkillOn(0, points[2], 0);   // cast skill on correct tag
        // Hitting the tag_1 unit is expected to keep the count at 2.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 2, "should summon with correct tag");
    }

    /// <summary>
    /// Replaces the base data's tags with a single-element array holding tagName.
    /// </summary>
    private ChessmanData defaultChessmanData(string tagName)
    {
        var data = defaultChessmanData();
        data.tag = new string[]{tagName};
        return data;
    }

    /// <summary>
    /// The tag is set only for a non-empty tagName, so a null or empty one keeps the base tags. The
    /// power goes in as its string form, so 99 becomes "99".
    /// </summary>
    private ChessmanData detonationData(string tagName, float power)
    {
        ChessmanData data = defaultChessmanData();
        if (!string.IsNullOrEmpty(tagName))
            data.tag = new string[]{tagName};
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.DidDie;
        data.components[0].name = "Detonation";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["power"] = power.ToString();
        return data;
    }

    /// <summary>
    /// The Rebirth component carries the tag it reacts to and a summonData JSON string that is
    /// passed through unchanged.
    /// </summary>
    private ChessmanData testData(string tagName)
    {
        ChessmanData data = defaultChessmanData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.DidDie;
        data.components[0].name = "Rebirth";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["tag"] = tagName;
        data.components[0].param["summonData"] = "[[\"1\"]]";
        return data;
    }

    /// <summary>
    /// Unlike TestRaspberry's leader, the fireball's power sits directly in the "power" entry
    /// rather than inside a nested "param" JSON string.
    /// </summary>
    private ChessmanData fireballLeader()
    {
        var data = defaultLeaderData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpFireball";
        data.components[0].param["power"] = "99";  // cast on point
        return data;
    }
}
