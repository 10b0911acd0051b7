/*
 * Checks the ChronicPoison condition on a single dungeon chessman at (2,2) with power 2 and hp 4
 * of 4. Each case resets the battlefield, adds the condition through the chessman's condition
 * manager c.cm, advances with pass(), and compares hp against the expected loss of the damage
 * value per pass. The four cases cover repeated damage, removal between passes, death when damage
 * equals hp, and two stacked conditions, each in its own test-case group after heroIdle is
 * reached.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TestChronicPoison : GamePlayTestScript {
  public override IEnumerator startTest () {
    yield return waitForState("heroIdle");
    startTestCaseGroup("Test with adding condition");
    yield return StartCoroutine(testWithAddingCondition());
    endTestCaseGroup();
    startTestCaseGroup("Test with removing condition");
    yield return StartCoroutine(testWithRemovingCondition());
    endTestCaseGroup();
    startTestCaseGroup("Test with poisoned to die");
    yield return StartCoroutine(testWithPoisonedToDie());
    endTestCaseGroup();
    startTestCaseGroup("Test merge");
    yield return StartCoroutine(testMerge());
    endTestCaseGroup();
  }

  private IEnumerator testWithAddingCondition () {
    Vector3[] points = new Vector3[] {
      new Vector3(2, 2)
    };
    float damage = 1;
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    startData[0].customize = defaultData(2, 4, 4).toJson();
    resetBattlefield(startData);
    Chessman c = gm.bf.unitController.getChessman(points[0]);
    // With hp 4 and damage 1, the checks expect 3 after the first pass and 2 after the second;
    // oldHp is refreshed between passes so each check measures one pass only.
    c.cm.addCondition(chronicPoisonData(damage), null);
    float oldHp = c.hp;

    yield return pass();
    test(c.hp, oldHp - damage, "Should take damage when battle end");
    oldHp = c.hp;

    yield return pass();
    test(c.hp, oldHp - damage, "Should take damage when battle end");
  }

  private IEnumerator testWithRemovingCondition () {
    Vector3[] points = new Vector3[] {
      new Vector3(2, 2)
    };
    float damage = 1;
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    startData[0].customize = defaultData(2, 4, 4).toJson();
    resetBattlefield(startData);
    Chessman c = gm.bf.unitController.getChessman(points[0]);
    // The Condition returned by addCondition is kept so that this exact instance can be removed
    // later.
    Condition chronicPoison = c.cm.addCondition(chronicPoisonData(damage), null);
    float oldHp = c.hp;

    yield return pass();
    test(c.hp, oldHp - damage, "Should take damage when battle end");
    oldHp = c.hp;

    // Removed between passes, so the first pass still costs 1 hp and the second costs none.
    c.cm.removeCondition(chronicPoison);
    yield return pass();
    test(c.hp, oldHp, "Shouldn't take damage when battle end");
  }

  private IEnumerator testWithPoisonedToDie () {
    Vector3[] points = new Vector3[] {
      new Vector3(2, 2)
    };
    // Damage 4 equals the starting hp 4, so one pass takes hp to 0, and the test expects the
    // square at (2,2) to be empty.
    float damage = 4;
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    startData[0].customize = defaultData(2, 4, 4).toJson();
    resetBattlefield(startData);
    Chessman c = gm.bf.unitController.getChessman(points[0]);
    c.cm.addCondition(chronicPoisonData(damage), null);

    yield return pass();
    test(gm.bf.unitController.getChessman(points[0]), null, "Should take damage when battle end");
  }

  private IEnumerator testMerge () {
    Vector3[] points = new Vector3[] {
      new Vector3(2, 2)
    };
    float damage = 1;
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    startData[0].customize = defaultData(2, 4, 4).toJson();
    resetBattlefield(startData);
    Chessman c = gm.bf.unitController.getChessman(points[0]);
    // Two identical conditions are added, and the test expects them to stack rather than merge: hp
    // 4 - 1 - 1 = 2 after one pass, with two IPoison conditions listed.
    c.cm.addCondition(chronicPoisonData(damage), null);
    c.cm.addCondition(chronicPoisonData(damage), null);
    float oldHp = c.hp;

    yield return pass();
    test(c.hp, oldHp - damage - damage, "Should take damage when battle end");
    test(c.cm.getConditions<IPoison>().Count, 2, "Should exist 2 conditions");
  }

  /// <summary>
  /// Unlike the builders in the other test files, this one sets no components; power, hp and maxHp
  /// come from the arguments, and every case here passes power 2 at full hp 4.
  /// </summary>
  private ChessmanData defaultData (float power, float hp, float maxHp) {
    ChessmanData chessmanData = new ChessmanData();
    chessmanData.id = "0";
    chessmanData.type = Chessman.ChessmanType.Unit;
    chessmanData.atlas = "chessman atlas 0";
    chessmanData.sprite = "chessman 0";
    chessmanData.power = chessmanData.originalPower = power;
    chessmanData.hp = hp;
    chessmanData.maxHp = maxHp;
    return chessmanData;
  }

  /// <summary>
  /// Each call builds a new ConditionData with its own dictionary, so the two conditions in
  /// testMerge share no param object. Damage is stored as text, so 1f gives "1".
  /// </summary>
  private ConditionData chronicPoisonData (float damage) {
    ConditionData conditionData = new ConditionData();
    conditionData.name = "ChronicPoison";
    conditionData.param = new Dictionary<string,string>();
    conditionData.param.Add("damage", damage.ToString());
    return conditionData;
  }
}
