/*
 * Tests a component that runs when its unit dies and should add sp to the hero leaders only when
 * the dying unit is in the hero camp. Each case places a 1-hp unit with this component at (2,2),
 * deals two leaders with sp 1 and 0 out of 6, kills the unit with leader 0's ImpFireball skill
 * (power 99, actionSP 1), and then reads both leaders' sp. The hero-camp case expects both leaders
 * at 1 and the dungeon-camp case expects both at 0.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TestHeritage : GamePlayTestScript {

  public override IEnumerator startTest () {
    yield return waitForState("heroIdle");
    startTestCaseGroup("Base test");
    yield return StartCoroutine(testPlayerCamp());
    yield return StartCoroutine(testDungeonCamp());
    endTestCaseGroup();
  }

  private IEnumerator testPlayerCamp() {
    float amount = 1f;
    Vector3[] points = new Vector3[1] {
      new Vector3(2f, 2f)
    };

    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = heritageData(amount).toJson();
    resetBattlefield(startData);

    List<ChessmanData> heroHand = new List<ChessmanData>();
    heroHand.Add(leaderData(1f, 6f));
    heroHand.Add(leaderData(0f, 6f));
    resetHeroHand(null, heroHand);

    // Leader 0 pays 1 sp for the shot (1 → 0), so it ends at 1 only if the death gives the amount
    // back; leader 1 goes 0 → 1.
    yield return useLeaderSkillOn(0, points[0], 0);

    test(gm.hero.leader[0].sp, 1f, "Should add sp to leader");
    test(gm.hero.leader[1].sp, 1f, "Should add sp to leader");
  }

  private IEnumerator testDungeonCamp() {
    Vector3[] points = new Vector3[1] {
      new Vector3(2f, 2f)
    };

    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    startData[0].customize = heritageData(1f).toJson();
    resetBattlefield(startData);

    List<ChessmanData> heroHand = new List<ChessmanData>();
    heroHand.Add(leaderData(1f, 6f));
    heroHand.Add(leaderData(0f, 6f));
    resetHeroHand(null, heroHand);

    yield return useLeaderSkillOn(0, points[0], 0);

    // With the unit in the dungeon camp nothing is added: leader 0 stays at 0 after paying for the
    // shot, and leader 1 stays at its starting 0.
    test(gm.hero.leader[0].sp, 0f, "Should not add sp");
    test(gm.hero.leader[1].sp, 0f, "Should not add sp");
  }

  /// <summary>
  /// A 1-hp, 0-power unit with two components: a MoveToBattlefield action and a DidDie component
  /// named Heritage whose "amount" param is amount written as a string, for example "1".
  /// </summary>
  private ChessmanData heritageData(float amount) {
    ChessmanData data = new ChessmanData();

    data.id = "0";
    data.type = Chessman.ChessmanType.Unit;
    data.atlas = "chessman atlas 0";
    data.sprite = "chessman 0";
    data.power = data.originalPower = 0;
    data.hp = data.maxHp = 1f;

    data.components = new ChessmanComponentData[2];
    data.components[0] = new ChessmanComponentData();
    data.components[0].type = ChessmanComponent.Type.ChessmanAction;
    data.components[0].name = "MoveToBattlefield";
    data.components[1] = new ChessmanComponentData();
    data.components[1].type = ChessmanComponent.Type.DidDie;
    data.components[1].name = "Heritage";
    data.components[1].param = new Dictionary<string, string>();
    data.components[1].param["amount"] = amount.ToString();

    return data;
  }

  /// <summary>
  /// sp and maxSp set the leader's starting and maximum SP; the shot costs actionSP 1 and has power
  /// 99, enough to kill the 1-hp target.
  /// </summary>
  private ChessmanData leaderData(float sp, float maxSp) {
    ChessmanData data = new ChessmanData();

    data.type = Chessman.ChessmanType.Leader;
    data.atlas = "chessman atlas 0";
    data.sprite = "head hero mage";

    data.type = Chessman.ChessmanType.Leader;
    data.sp = sp;
    data.maxSp = maxSp;

    data.components = new ChessmanComponentData[1];
    data.components[0] = new ChessmanComponentData();
    data.components[0].type = ChessmanComponent.Type.ChessmanAction;
    data.components[0].name = "ActionOnPoint";
    data.components[0].param = new Dictionary<string, string>();
    data.components[0].param["name"] = "ImpFireball";
    data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";

    return data;
  }

}
