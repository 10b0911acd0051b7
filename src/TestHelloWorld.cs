/*
 * Tests a battle-start component that steps through five elements, each giving a different effect
 * to its carrier's allies or enemies. testOrder checks the cycle Wind, Fire, Water, Earth, Ether
 * and back to Wind over successive pass calls. The other cases force one element with setCurrent
 * and check its effect after a single phase, with the carrier and one ally in the hero camp and
 * one enemy in the dungeon camp. testData gives the carrier the three numbers the effects use,
 * additionPower, heal and reduceAmount. The Wind and Water cases pass to heroIdle; Fire, Earth and
 * Ether pass to endOfBattleStart, check their conditions, then wait for heroIdle so the next case
 * starts from the same state.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TestHelloWorld : GamePlayTestScript {

  public override IEnumerator startTest () {
    yield return waitForState("heroIdle");
    startTestCaseGroup("test elements");
    yield return StartCoroutine(testOrder());
    yield return StartCoroutine(testWind());
    yield return StartCoroutine(testFire());
    yield return StartCoroutine(testWater());
    yield return StartCoroutine(testEarth());
    yield return StartCoroutine(testEther());
    endTestCaseGroup();
  }

  private IEnumerator testOrder() {
    Vector3[] points = new Vector3[1] {
      new Vector3(2f, 2f)
    };

    // The start data array is sized from points, so adding a point here also grows the array.
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = testData(3f, 3f, 3f).toJson();
    resetBattlefield(startData);

    // Before any pass the element is already Wind, and each pass("heroIdle") moves it one step on.
    Chessman c = gm.bf.unitController.getChessman(points[0]);
    // The component is taken as the first IBattleStart and cast with as, so a carrier whose first
    // battle-start component is something else would give null here.
    HelloWorld w = c.getComponents<IBattleStart>()[0] as HelloWorld;

    // order 1
    test(w.getCurrentElement(), HelloWorld.Element.Wind, "order 1 - wind");
    yield return pass("heroIdle");

    // order 2
    test(w.getCurrentElement(), HelloWorld.Element.Fire, "order 2 - fire");
    yield return pass("heroIdle");

    // order 3
    test(w.getCurrentElement(), HelloWorld.Element.Water, "order 3 - water");
    yield return pass("heroIdle");

    // order 4
    test(w.getCurrentElement(), HelloWorld.Element.Earth, "order 4 - earth");
    yield return pass("heroIdle");

    // order 5
    test(w.getCurrentElement(), HelloWorld.Element.Ether, "order 5 - ether");
    yield return pass("heroIdle");

    // order 6
    test(w.getCurrentElement(), HelloWorld.Element.Wind, "order 1 - wind");
  }

  private IEnumerator testWind() {
    Vector3[] points = new Vector3[3] {
      new Vector3(2f, 2f),
      new Vector3(3f, 3f),
      new Vector3(4f, 4f)
    };

    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = testData(3f, 3f, 3f).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = defaultChessmanData().toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
    startData[2].customize = defaultChessmanData().toJson();
    resetBattlefield(startData);

    Chessman c0 = gm.bf.unitController.getChessman(points[0]);
    Chessman c1 = gm.bf.unitController.getChessman(points[1]);
    Chessman c2 = gm.bf.unitController.getChessman(points[2]);

    HelloWorld w = c0.getComponents<IBattleStart>()[0] as HelloWorld;
    // setCurrent takes an index in the cycle order checked above: 0 Wind, 1 Fire, 2 Water, 3
    // Earth, 4 Ether.
    w.setCurrent(0);
    yield return pass("heroIdle");

    // The carrier c0 counts as an ally and gets the condition too; the enemy's condition list is
    // expected to stay null.
    test(c0.cm.getConditions()[0] is FirstAttackOnce, true, "should add first attack once to allies");
    test(c1.cm.getConditions()[0] is FirstAttackOnce, true, "should add first attack once to allies");
    test(c2.cm.getConditions(), null, "should not add first attack once to enemies");
  }

  private IEnumerator testFire() {
    Vector3[] points = new Vector3[3] {
      new Vector3(2f, 2f),
      new Vector3(3f, 3f),
      new Vector3(4f, 4f)
    };

    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = testData(3f, 3f, 3f).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = defaultChessmanData().toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
    startData[2].customize = defaultChessmanData().toJson();
    resetBattlefield(startData);

    Chessman c0 = gm.bf.unitController.getChessman(points[0]);
    Chessman c1 = gm.bf.unitController.getChessman(points[1]);
    Chessman c2 = gm.bf.unitController.getChessman(points[2]);

    HelloWorld w = c0.getComponents<IBattleStart>()[0] as HelloWorld;
    w.setCurrent(1);
    yield return pass("endOfBattleStart");

    // "3" is the text of additionPower 3f from testData, carried into the condition's param.
    test((c0.cm.getConditions()[0] as PowerUpOneTurn).getConditionData().param["additionPower"], "3", "should add power up one turn to allies");
    test((c1.cm.getConditions()[0] as PowerUpOneTurn).getConditionData().param["additionPower"], "3", "should add power up one turn to allies");
    test(c2.cm.getConditions(), null, "should not add power up one turn to enemies");

    yield return waitForState("heroIdle");
  }

  private IEnumerator testWater() {
    Vector3[] points = new Vector3[3] {
      new Vector3(2f, 2f),
      new Vector3(3f, 3f),
      new Vector3(4f, 4f)
    };

    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = testData(3f, 3f, 3f).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    // Ally and enemy start at 1 of 5 hp, so there is room to heal: with heal 3 the ally should
    // reach 4 while the enemy stays at 1.
    startData[1].customize = defaultChessmanData(1f, 5f).toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
    startData[2].customize = defaultChessmanData(1f, 5f).toJson();
    resetBattlefield(startData);

    Chessman c0 = gm.bf.unitController.getChessman(points[0]);
    Chessman c1 = gm.bf.unitController.getChessman(points[1]);
    Chessman c2 = gm.bf.unitController.getChessman(points[2]);

    HelloWorld w = c0.getComponents<IBattleStart>()[0] as HelloWorld;
    w.setCurrent(2);
    yield return pass("heroIdle");

    test(c1.hp, 4f, "should heal allies");
    test(c2.hp, 1f, "should not heal enemies");
  }

  private IEnumerator testEarth() {
    Vector3[] points = new Vector3[3] {
      new Vector3(2f, 2f),
      new Vector3(3f, 3f),
      new Vector3(4f, 4f)
    };

    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = testData(3f, 3f, 3f).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = defaultChessmanData().toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
    startData[2].customize = defaultChessmanData().toJson();
    resetBattlefield(startData);

    Chessman c0 = gm.bf.unitController.getChessman(points[0]);
    Chessman c1 = gm.bf.unitController.getChessman(points[1]);
    Chessman c2 = gm.bf.unitController.getChessman(points[2]);

    HelloWorld w = c0.getComponents<IBattleStart>()[0] as HelloWorld;
    w.setCurrent(3);
    yield return pass("endOfBattleStart");

    // reduceAmount 3f from testData should reach each ally's condition as the string "3".
    test((c0.cm.getConditions()[0] as DefenseOneTurn).getConditionData().param["reduceAmount"], "3", "should add defense one turn to allies");
    test((c1.cm.getConditions()[0] as DefenseOneTurn).getConditionData().param["reduceAmount"], "3", "should add defense one turn to allies");
    test(c2.cm.getConditions(), null, "should not add defense one turn to enemies");

    yield return waitForState("heroIdle");
  }

  private IEnumerator testEther() {
    Vector3[] points = new Vector3[3] {
      new Vector3(2f, 2f),
      new Vector3(3f, 3f),
      new Vector3(4f, 4f)
    };

    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = testData(3f, 3f, 3f).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = defaultChessmanData().toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
    startData[2].customize = defaultChessmanData().toJson();
    resetBattlefield(startData);

    Chessman c0 = gm.bf.unitController.getChessman(points[0]);
    Chessman c1 = gm.bf.unitController.getChessman(points[1]);
    Chessman c2 = gm.bf.unitController.getChessman(points[2]);

    HelloWorld w = c0.getComponents<IBattleStart>()[0] as HelloWorld;
    w.setCurrent(4);
    yield return pass("endOfBattleStart");

    test(c0.cm.getConditions(), null, "should not add stunned to allies");
    test(c1.cm.getConditions(), null, "should not add stunned to allies");
    // Ether works the other way round from the other elements: the enemy gets Stunned and both
    // hero-camp units keep a null condition list.
    test(c2.cm.getConditions()[0] is Stunned, true, "should add stunned to enemies");

    yield return waitForState("heroIdle");
  }

  /// <summary>
  /// Starts from the no-argument defaultChessmanData and overrides only hp and maxHp, so the Water
  /// case can place damaged units.
  /// </summary>
  private ChessmanData defaultChessmanData(float hp, float maxHp) {
    ChessmanData data = defaultChessmanData();
    data.hp = hp;
    data.maxHp = maxHp;
    return data;
  }

  /// <summary>
  /// Adds one BattleStart component named HelloWorld on top of the default data; all three numbers
  /// are stored as strings, so 3f becomes "3", the value the Fire and Earth checks compare against.
  /// </summary>
  private ChessmanData testData(float additionPower, float heal, float reduceAmount) {
    ChessmanData data = defaultChessmanData();
    data.components = new ChessmanComponentData[1];
    data.components[0] = new ChessmanComponentData();
    data.components[0].type = ChessmanComponent.Type.BattleStart;
    data.components[0].name = "HelloWorld";
    data.components[0].param = new Dictionary<string, string>();
    data.components[0].param["additionPower"] = additionPower.ToString();
    data.components[0].param["heal"] = heal.ToString();
    data.components[0].param["reduceAmount"] = reduceAmount.ToString();
    return data;
  }

}
