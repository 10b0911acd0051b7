/*
 * Checks the Chase battle-end component: each case builds a small battlefield from
 * DungeonChessmanStartData, lets battles run with pass(), and asserts enemy counts, hp or
 * positions. startTest waits for the heroIdle state, then runs testMoveAttack, testZeroHp and
 * testNoEnemies one after another inside one test-case group, followed by a final pass(). Every
 * case calls resetBattlefield first, so the cases share only the game manager gm and find chessmen
 * through gm.bf.unitController by board point.
 */
using UnityEngine;
using System.Collections;

public class TestChase : GamePlayTestScript {
  public override IEnumerator startTest () {
    // wait for hero to be ready
    yield return waitForState("heroIdle");

    startTestCaseGroup("base test");
    // Each case is started with StartCoroutine and awaited, so the next case resets the
    // battlefield only after the previous one has finished.
    yield return StartCoroutine(testMoveAttack());
    yield return StartCoroutine(testZeroHp());
    yield return StartCoroutine(testNoEnemies());
    endTestCaseGroup();

    // end
    yield return pass();
  }

  private IEnumerator testMoveAttack () {
    Vector3[] points = new Vector3[] {
      new Vector3(2, 2),
      new Vector3(0, 0),
      new Vector3(4, 0),
      new Vector3(0, 4),
      new Vector3(4, 4)
    };
    // Index 0 is the hero in the middle at (2,2), carrying a Chase component with power 99 and the
    // "bats cloud" effect. Indexes 1 to 4 are plain dungeon chessmen on the four corners (0,0),
    // (4,0), (0,4) and (4,4).
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = testData(99f, "bats cloud").toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
    startData[1].customize = defaultChessmanData().toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
    startData[2].customize = defaultChessmanData().toJson();
    startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
    startData[3].customize = defaultChessmanData().toJson();
    startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
    startData[4].customize = defaultChessmanData().toJson();
    resetBattlefield(startData);

    // kill 4 enemies step by step
    test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 4, "4 enemies");
    // The count is read before each pass(), so the five checks expect 4, 3, 2, 1 and 0 enemies:
    // exactly one dungeon chessman removed per pass, four passes in all.
    yield return pass();
    test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 3, "3 enemies");
    yield return pass();
    test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 2, "2 enemies");
    yield return pass();
    test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 1, "1 enemies");
    yield return pass();
    test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 0, "0 enemies");
  }

  private IEnumerator testZeroHp () {
    Vector3[] points = new Vector3[] {
      new Vector3(2, 2),
      Vector3.zero
    };
    // A dungeon chessman at (2,2) carries KeelungFirestorm with every power bound at 99, and the
    // hero at (0,0) carries Chase with the drop effect. After one pass, the test expects the hero
    // at zero hp and the firestorm holder untouched at max hp.
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    startData[0].customize = firestormData(99f, 99f, 99f, 99f).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = testData(99f, "drop").toJson();
    resetBattlefield(startData);
    // References are taken before the pass so that c1's hp can still be read after it reaches
    // zero.
    Chessman c0 = gm.bf.unitController.getChessman(points[0]);
    Chessman c1 = gm.bf.unitController.getChessman(points[1]);

    yield return pass();
    test(c0.hp, c0.maxHp, "should not be attacked");
    test(c1.hp, 0f, "killed by firestorm");
  }

  private IEnumerator testNoEnemies () {
    Vector3[] points = new Vector3[] {
      new Vector3(2, 2),
      new Vector3(4, 4)
    };
    // Both chessmen are heroes, so the Chase holder at (2,2) has no enemy. After a pass, the case
    // expects both chessmen still present and c0 still on its start point.
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = testData(99f, "drop").toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = defaultChessmanData().toJson();
    resetBattlefield(startData);
    Chessman c0 = gm.bf.unitController.getChessman(points[0]);

    yield return pass();
    test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 2, "should not attack allies");
    test(c0.point, points[0], "should not move when there isn't any enemy");
  }

  /// <summary>
  /// Starts from defaultChessmanData and replaces its whole components array with a single
  /// BattleEnd component named Chase. Power is stored as text via ToString, so 99f becomes "99";
  /// effect is passed through unchanged.
  /// </summary>
  private ChessmanData testData (float power, string effect = "drop") {
    ChessmanData chessmanData = defaultChessmanData();
    chessmanData.components = new ChessmanComponentData[1];
    chessmanData.components[0] = new ChessmanComponentData();
    chessmanData.components[0].type = ChessmanComponent.Type.BattleEnd;
    chessmanData.components[0].name = "Chase";
    chessmanData.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
    chessmanData.components[0].param["power"] = power.ToString();
    chessmanData.components[0].param["effect"] = effect;
    return chessmanData;
  }

  /// <summary>
  /// Like testData but with two components: MoveToBattlefield as a ChessmanAction, then a
  /// KeelungFirestorm BattleEnd component. Its four power bounds are stored as strings under
  /// minPower, maxPower, newMinPower and newMaxPower.
  /// </summary>
  private ChessmanData firestormData (float min, float max, float newMin, float newMax) {
    ChessmanData chessmanData = defaultChessmanData();
    chessmanData.components = new ChessmanComponentData[2];
    chessmanData.components[0] = new ChessmanComponentData();
    chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
    chessmanData.components[0].name = "MoveToBattlefield";
    chessmanData.components[1] = new ChessmanComponentData();
    chessmanData.components[1].type = ChessmanComponent.Type.BattleEnd;
    chessmanData.components[1].name = "KeelungFirestorm";
    chessmanData.components[1].param = new System.Collections.Generic.Dictionary<string, string>();
    chessmanData.components[1].param["minPower"] = min.ToString();
    chessmanData.components[1].param["maxPower"] = max.ToString();
    chessmanData.components[1].param["newMinPower"] = newMin.ToString();
    chessmanData.components[1].param["newMaxPower"] = newMax.ToString();
    return chessmanData;
  }
}
