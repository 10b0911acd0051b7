/*
 * Plays through gameplay cases for a leader skill aimed at one board point, mostly by counting the
 * IDisableCombat conditions on the chessman standing there afterwards. startTest waits for
 * heroIdle and then runs each case coroutine in turn inside a named test case group. Most cases
 * rebuild the board with resetBattlefield, deal the skill holder into a hand, fire the skill at
 * (2,2), assert, and call pass("heroIdle") to move play on. Each case's setup is picked by which
 * builder method's ChessmanData is turned into JSON for the customize string of a start entry. The
 * board and hand must be reset before the skill is used.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TestAmazingStrike : GamePlayTestScript {


  /// <summary>
  /// The first waitForState gives every case a settled heroIdle turn to start from; later cases
  /// rely on the previous one ending with pass("heroIdle").
  /// </summary>
  public override IEnumerator startTest () {
    yield return waitForState("heroIdle");
    startTestCaseGroup("Test with enemies");
    yield return StartCoroutine(testWithEnemies());
    endTestCaseGroup();
    startTestCaseGroup("Test with friends");
    yield return StartCoroutine(testWithFriends());
    endTestCaseGroup();
    startTestCaseGroup("Test with mascots");
    yield return StartCoroutine(testWithMascots());
    endTestCaseGroup();
    startTestCaseGroup("Test with stunned");
    yield return StartCoroutine(testWithStunned());
    endTestCaseGroup();
    startTestCaseGroup("Test with different camp");
    // The camp case runs twice, first with the skill in the hero's leader hand against a dungeon
    // chessman and then from the dungeon hand against a hero chessman.
    yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Hero));
    yield return StartCoroutine(testWithDifferentCamp(DCPlayer.Camp.Dungeon));
    endTestCaseGroup();
  }

  private IEnumerator testWithEnemies() {
    Vector3[] points = new Vector3[1] {
      new Vector3(2f, 2f)
    };

    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    // defaultData(2, 4, 4) is a plain unit with power 2 and full hp 4 and no conditions, so any
    // IDisableCombat found later came from the skill.
    startData[0].customize = defaultData(2f, 4f, 4f).toJson();
    resetBattlefield(startData);
    List<ChessmanData> heroHand = new List<ChessmanData>();
    heroHand.Add(amazingStrikeLeaderData());
    resetHeroHand(null, heroHand);

    // Yielding on the skill use lets it resolve before the board is read below.
    yield return useLeaderSkillOn(0, points[0], 0);

    Chessman c = gm.bf.unitController.getChessman(points[0]);
    // The null check comes first because getConditions may give null when a chessman has no such
    // condition; Count == 1 demands exactly one stun.
    test(c.cm.getConditions<IDisableCombat>() != null && c.cm.getConditions<IDisableCombat>().Count == 1, true, "Chessman should be stunned");

    yield return pass("heroIdle");
  }

  private IEnumerator testWithFriends() {
    Vector3[] points = new Vector3[1] {
      new Vector3(2f, 2f)
    };

    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
    // Same setup as the enemy case, but the target stands in the hero's own camp, and a stun is
    // still expected.
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = defaultData(2f, 4f, 4f).toJson();
    resetBattlefield(startData);
    List<ChessmanData> heroHand = new List<ChessmanData>();
    heroHand.Add(amazingStrikeLeaderData());
    resetHeroHand(null, heroHand);

    yield return useLeaderSkillOn(0, points[0], 0);

    Chessman c = gm.bf.unitController.getChessman(points[0]);
    test(c.cm.getConditions<IDisableCombat>() != null && c.cm.getConditions<IDisableCombat>().Count == 1, true, "Chessman should be stunned");

    yield return pass("heroIdle");
  }


  private IEnumerator testWithMascots() {
    Vector3[] points = new Vector3[1] {
      new Vector3(2f, 2f)
    };

    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    startData[0].customize = mascotChessmanData().toJson();
    resetBattlefield(startData);
    List<ChessmanData> heroHand = new List<ChessmanData>();
    heroHand.Add(amazingStrikeLeaderData());
    resetHeroHand(null, heroHand);

    // Takes the first IChessmanAction on leader 0 and asks for its valid points without firing it;
    // this case ends by yielding null for one frame instead of calling pass.
    IChessmanAction action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
    test(action.getValidPoints().Contains(points[0]), false, "Mascot cannot be a target of leader skill");

    yield return null;
  }

  private IEnumerator testWithStunned() {
    Vector3[] points = new Vector3[1] {
      new Vector3(2f, 2f)
    };

    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    // The target starts with a Stunned condition, so after the strike it must still carry exactly
    // one IDisableCombat rather than two; the list is read without a null check because the
    // starting condition is expected to keep it non-null.
    startData[0].customize = stunnedChessmanData(2f, 4f, 4f).toJson();
    resetBattlefield(startData);
    List<ChessmanData> heroHand = new List<ChessmanData>();
    heroHand.Add(amazingStrikeLeaderData());
    resetHeroHand(null, heroHand);

    yield return useLeaderSkillOn(0, points[0], 0);

    Chessman c = gm.bf.unitController.getChessman(points[0]);
    test(c.cm.getConditions<IDisableCombat>().Count, 1, "Two stunned conditions should be merged into one");

    yield return pass("heroIdle");
  }

  private IEnumerator testWithDifferentCamp(DCPlayer.Camp camp) {
    Vector3[] points = new Vector3[1] {
      new Vector3(2f, 2f)
    };

    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];

    // Hero branch: the target is a dungeon unit with ImmuneLeaderSkill, the dungeon hand is reset
    // with no arguments, and the hero leader's strike must leave it unstunned, whether
    // getConditions gives null or an empty list.
    if (camp == DCPlayer.Camp.Hero) {
      startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
      startData[0].customize = immuneSkillChessmanData().toJson();
      resetBattlefield(startData);
      resetDungeonHand();
      List<ChessmanData> heroHand = new List<ChessmanData>();
      heroHand.Add(amazingStrikeLeaderData());
      resetHeroHand(null, heroHand);
      yield return useLeaderSkillOn(0, points[0], 0);
      Chessman c = gm.bf.unitController.getChessman(points[0]);
      test(c.cm.getConditions<IDisableCombat>() == null || c.cm.getConditions<IDisableCombat>().Count == 0, true, "Chessman should not be stunned");

    } else {
      // Dungeon branch: the roles are swapped, the same leader data is dealt into the dungeon hand
      // and fired with useDungeonSkillOn, and the ImmuneLeaderSkill target is expected to be
      // stunned.
      startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
      startData[0].customize = immuneSkillChessmanData().toJson();
      resetBattlefield(startData);
      resetHeroHand();
      List<ChessmanData> heroHand = new List<ChessmanData>();
      heroHand.Add(amazingStrikeLeaderData());
      resetDungeonHand(null, heroHand);
      yield return useDungeonSkillOn(0, points[0], 0);
      Chessman c = gm.bf.unitController.getChessman(points[0]);
      test(c.cm.getConditions<IDisableCombat>().Count, 1, "Chessman should be stunned");
    }

    yield return pass("heroIdle");
  }

  /// <summary>
  /// Every unit builder in this class sets id "0", Unit type, and the same atlas and sprite; they
  /// differ only in stats and conditions.
  /// </summary>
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

  private ChessmanData stunnedChessmanData(float power, float hp, float maxHp) {
    ChessmanData data = new ChessmanData();
    data.id = "0";
    data.type = Chessman.ChessmanType.Unit;
    data.atlas = "chessman atlas 0";
    data.sprite = "chessman 0";
    data.power = data.originalPower = power;
    data.hp = hp;
    data.maxHp = maxHp;
    // The condition is given only by name; the rest of the ConditionData is left at its defaults.
    data.conditions = new ConditionData[1];
    data.conditions[0] = new ConditionData();
    data.conditions[0].name = "Stunned";
    return data;
  }

  private ChessmanData mascotChessmanData() {
    ChessmanData data = new ChessmanData();
    data.id = "0";
    data.type = Chessman.ChessmanType.Unit;
    data.atlas = "chessman atlas 0";
    data.sprite = "chessman 0";
    data.power = data.originalPower = 0;
    data.hp = data.maxHp = 99;
    data.conditions = new ConditionData[1];
    data.conditions[0] = new ConditionData();
    data.conditions[0].name = "Mascot";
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
  /// A leader with sp and maxSp of 99, so SP cost never blocks a case, and one ActionOnPoint
  /// component whose "name" param selects ImpAmazingStrike and whose "param" is a JSON string
  /// setting actionSP to "1".
  /// </summary>
  private ChessmanData amazingStrikeLeaderData() {
    ChessmanData data = new ChessmanData();
    data.type = Chessman.ChessmanType.Leader;
    data.atlas = "chessman atlas 0";
    data.sprite = "head hero mage";
    data.sp = data.maxSp = 99;
    data.components = new ChessmanComponentData[1];
    data.components[0] = new ChessmanComponentData();
    data.components[0].type = ChessmanComponent.Type.ChessmanAction;
    data.components[0].name = "ActionOnPoint";
    data.components[0].param = new Dictionary<string, string>();
    data.components[0].param["name"] = "ImpAmazingStrike";
    data.components[0].param["param"] = "{\"actionSP\": \"1\"}";
    return data;
  }

}
