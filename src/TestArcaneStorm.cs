/*
 * Tests an area leader skill that deals one amount of damage at the chosen point and another
 * amount to each other unit, and checks how an ImmuneLeaderSkill target reacts from either camp.
 * leaderData writes both amounts into the skill's JSON param, so leaderData(3, 1) means 3 at the
 * target and 1 elsewhere, and the checks compare hp with maxHp minus those numbers. Inside a case,
 * each shot runs on a freshly rebuilt battlefield so damage from the previous shot does not carry
 * over. startTest runs the two damage cases and then the camp case twice.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TestArcaneStorm : GamePlayTestScript {

  public override IEnumerator startTest () {
    yield return waitForState("heroIdle");
    startTestCaseGroup("Test Arcane storm");
    yield return StartCoroutine(testStorm1());
    yield return StartCoroutine(testStorm2());
    endTestCaseGroup();

    startTestCaseGroup("Test with different camp");
    yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Hero));
    yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Dungeon));
    endTestCaseGroup();
  }

  private IEnumerator testStorm1() {
    // A full 5×5 grid of dungeon units indexed as x * 5 + y; for example (2, 3) lands at index 13.
    Vector3[] points = new Vector3[25];
    Vector3[] targets = new Vector3[5] {
      new Vector3(2f, 2f), new Vector3(0f, 0f), new Vector3(4f, 0f), new Vector3(4f, 4f), new Vector3(0f, 4f)
    };
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
    for (int x = 0; x < 5; x++)
      for (int y = 0; y < 5; y++) {
        int index = x * 5 + y;
        points[index] = new Vector3(x, y);
        startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Dungeon);
        // Power 0 and hp 99 keep every unit alive after 3 damage, so all 25 can still be looked up
        // and checked.
        startData[index].customize = defaultData(0, 99, 99).toJson();
      }
    List<ChessmanData> heroHand = new List<ChessmanData>();
    // The hand is set once outside the target loop; with sp 99 and actionSP 1 the five shots use 5
    // of it.
    heroHand.Add(leaderData(3f, 1f));
    resetHeroHand(null, heroHand);

    // Targets are the centre and the four corners. For target (0,0), the unit there should end at
    // 99 - 3 = 96 and the other 24 at 98.
    for (int t = 0; t < targets.Length; t++) {
      resetBattlefield(startData);
      yield return useLeaderSkillOn(0, targets[t], 0);
      for (int x = 0; x < 5; x++)
        for (int y = 0; y < 5; y++) {
          Vector3 testPoint = new Vector3(x, y);
          Chessman c = gm.bf.unitController.getChessman(testPoint);
          if (testPoint == targets[t])
            test(c.hp, c.maxHp - 3f, "target should be hurt");
          else
            test(c.hp, c.maxHp - 1f, "other should be hurt");
        }
    }
  }

  private IEnumerator testStorm2() {
    Vector3[] points =  new Vector3[5] {
      new Vector3(2f, 2f), new Vector3(0f, 0f), new Vector3(4f, 0f), new Vector3(4f, 4f), new Vector3(0f, 4f)
    };

    // Five 1-hp units on the centre and corners, so either amount of damage brings every unit to 0
    // hp or lower.
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[5];
    for (int i = 0; i < points.Length; i++) {
      startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
      startData[i].customize = defaultData(0, 1f, 1f).toJson();
    }

    for (int t = 0; t < points.Length; t++) {
      resetBattlefield(startData);
      yield return useLeaderSkillOn(0, points[t], 0);
      // After each shot, the chessman list at the ImmuneLeaderSkill filter level must be empty.
      test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 0, "arcane should all enemies");
    }
  }

  private IEnumerator testWithDifferentCamp(DCPlayer.Camp camp) {
    Vector3[] points = new Vector3[1] {
      new Vector3(2f, 2f)
    };

    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];

    // Hero branch: the immune unit is on the dungeon side and the hero leader's storm must leave
    // it at full hp 4.
    if (camp == DCPlayer.Camp.Hero) {
      startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
      startData[0].customize = immuneSkillChessmanData().toJson();
      resetBattlefield(startData);
      resetDungeonHand();
      List<ChessmanData> heroHand = new List<ChessmanData>();
      heroHand.Add(leaderData(3f, 1f));
      resetHeroHand(null, heroHand);
      yield return useLeaderSkillOn(0, points[0], 0);
      Chessman c = gm.bf.unitController.getChessman(points[0]);
      test(c.hp, c.maxHp, "Chessman should not be hurt");

    } else {
      // Dungeon branch: the immune unit is on the hero side and the storm comes from the dungeon
      // hand, so it should take the full target damage: 4 - 3 = 1.
      startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
      startData[0].customize = immuneSkillChessmanData().toJson();
      resetBattlefield(startData);
      resetHeroHand();
      List<ChessmanData> heroHand = new List<ChessmanData>();
      heroHand.Add(leaderData(3f, 1f));
      resetDungeonHand(null, heroHand);
      yield return useDungeonSkillOn(0, points[0], 0);
      Chessman c = gm.bf.unitController.getChessman(points[0]);
      test(c.hp, c.maxHp - 3f, "Chessman should be hurt");
    }

    yield return pass("heroIdle");
  }


  private ChessmanData defaultData(float power, float hp, float maxHp) {
    ChessmanData data = new ChessmanData();
    data.id = "0";
    data.type = Chessman.ChessmanType.Unit;
    data.atlas = "chessman atlas 0";
    data.sprite = "chessman 0";
    data.power = data.originalPower = power;
    data.hp = hp;
    data.maxHp = maxHp;
    return data;
  }

  private ChessmanData immuneSkillChessmanData() {
    ChessmanData data = new ChessmanData();
    data.id = "0";
    data.type = Chessman.ChessmanType.Unit;
    data.atlas = "chessman atlas 0";
    data.sprite = "chessman 0";
    data.power = data.originalPower = 2f;
    data.hp = data.maxHp = 4f;
    data.conditions = new ConditionData[1];
    data.conditions[0] = new ConditionData();
    data.conditions[0].name = "ImmuneLeaderSkill";
    return data;
  }

  /// <summary>
  /// target and other become the damage at the chosen point and the damage to the rest; SP is fixed
  /// at 99 and the action cost at 1.
  /// </summary>
  private ChessmanData leaderData(float target, float other) {
    ChessmanData data = new ChessmanData();
    data.type = Chessman.ChessmanType.Leader;
    data.atlas = "chessman atlas 0";
    data.sprite = "head hero mage";
    data.type = Chessman.ChessmanType.Leader;
    data.sp = data.maxSp = 99;
    data.components = new ChessmanComponentData[1];
    data.components[0] = new ChessmanComponentData();
    data.components[0].type = ChessmanComponent.Type.ChessmanAction;
    data.components[0].name = "ActionOnPoint";
    data.components[0].param = new Dictionary<string, string>();
    data.components[0].param["name"] = "ImpArcaneStorm";
    // With leaderData(3, 1) this builds {"actionSP": "1", "target": "3", "other": "1"}, since
    // ToString on 3f and 1f gives "3" and "1".
    data.components[0].param["param"] = "{\"actionSP\": \"1\", \"target\": \"" + target.ToString() +
        "\", \"other\": \"" + other.ToString() + "\"}";
    return data;
  }

}
