/*
 * Tests MirrorShield, an OnLeaderSkill reaction that heals its holder, together with a Shield
 * condition that blocks fireball damage. One hero chessman starts at 5 of 15 hp with amount 2 and
 * a shield time of 2. Both sides then hit it with one-power fireball leader skills in the order
 * hero, dungeon, hero, and its hp and remaining shield uses are checked along the way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestMirrorShield : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        yield return StartCoroutine(testHealAndShield());
        endTestCaseGroup();
    }

    IEnumerator testHealAndShield()
    {
        var points = new[] {new Vector3(2, 2)};
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = testData(5, 15, 2, 2).toJson();

        resetBattlefield(startData);
        var heroList = new List<ChessmanData>();
        heroList.Add(fireballLeader(1));
        resetHeroHand(null, heroList);

        var dungeonList = new List<ChessmanData>();
        dungeonList.Add(fireballLeader(1));
        resetDungeonHand(null, dungeonList);

        var c = gm.bf.unitController.getChessman(points[0]);

        // Each fireball is expected to be absorbed, so only the heal changes hp: 5 + 2 = 7, then 7
        // + 2 = 9, and the third cast leaves 9.
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c.hp, 7f, "5hp + 2heal - 0fireball");
        yield return useDungeonSkillOn(0, points[0], 0);
        test(c.hp, 9f, "7hp + 2heal - 0fireball");
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c.hp, 9f, "9hp - 0fireball");

        // The shield is read back as the first ILateModifyDamage condition and cast to Shield;
        // after the three casts it is expected to have 1 use left.
        Shield s = c.cm.getConditions<ILateModifyDamage>()[0] as Shield;
        test(s.getAvailableTimes(), 1, "shield should have 1 available time");
    }

    /// <summary>
    /// The Shield condition is added only when shield &gt; 0; amount and shield are written into
    /// the params as strings through ToString.
    /// </summary>
    ChessmanData testData(float hp, float maxHp, float amount, float shield)
    {
        var r = defaultChessmanData();
        r.hp = hp;
        r.maxHp = maxHp;

        r.components = new ChessmanComponentData[1];
        r.components[0] = new ChessmanComponentData();
        r.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
        r.components[0].name = "MirrorShield";
        r.components[0].param = new Dictionary<string, string>();
        r.components[0].param["amount"] = amount.ToString();

        if (shield > 0)
        {
            r.conditions = new ConditionData[1];
            r.conditions[0] = new ConditionData();
            r.conditions[0].name = "Shield";
            r.conditions[0].param = new Dictionary<string, string>();
            r.conditions[0].param["time"] = shield.ToString();
        }

        return r;
    }

    /// <summary>
    /// Unlike the leaders in the miasma tests, the fireball power goes straight into param["power"]
    /// rather than into a nested JSON param.
    /// </summary>
    ChessmanData fireballLeader(float power)
    {
        var r = defaultLeaderData();

        r.components = new ChessmanComponentData[1];
        r.components[0] = new ChessmanComponentData();
        r.components[0].type = ChessmanComponent.Type.ChessmanAction;
        r.components[0].name = "ActionOnPoint";
        r.components[0].param = new Dictionary<string, string>();
        r.components[0].param["name"] = "ImpFireball";
        r.components[0].param["power"] = power.ToString();

        return r;
    }
}
