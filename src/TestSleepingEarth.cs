/*
 * Tests the "SleepingEarth" battle-start effect. testTargets sets up a sleeping Hero piece at the
 * origin, a plain ally, a plain enemy and an enemy mascot. It passes "endOfBattleStart", then
 * checks the self-damage and which pieces received an IDisableCombat condition. testDie gives the
 * sleeping piece 99 self-damage and checks that it is gone. The three data builders differ only in
 * stats, a Mascot condition, and the SleepingEarth component with its "self" parameter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TestSleepingEarth : GamePlayTestScript {
  public TestSleepingEarth()
  {
  }

  
  public override IEnumerator startTest()
  {
    yield return waitForState("heroIdle");
    startTestCaseGroup("Base test");
    yield return StartCoroutine(testTargets());
    yield return StartCoroutine(testDie());
    endTestCaseGroup();
  }

  IEnumerator testTargets()
  {
    // There is one point per piece along the diagonal: the sleeping piece at the origin, the ally
    // at (2,2), the enemy at (3,3) and the enemy mascot at (4,4).
    var points = new Vector3[] {Vector3.zero,new Vector3(2,2),new Vector3(3,3),new Vector3(4,4)};
    var startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = sleepingData(1).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = defaultData().toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
    startData[2].customize = defaultData().toJson();
    startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
    startData[3].customize = mascotData().toJson();
    resetBattlefield(startData);
    // Act
    Chessman c0=gm.bf.unitController.getChessman(points[0]);
    Chessman c1=gm.bf.unitController.getChessman(points[1]);
    Chessman c2=gm.bf.unitController.getChessman(points[2]);
    Chessman c3=gm.bf.unitController.getChessman(points[3]);
    yield return pass("endOfBattleStart");
    //Assert
    test(c0.hp, c0.maxHp-1, "Should take damage from it self");
    test(c0.cm.getConditions<IDisableCombat>().Count, 1, "Sleeping chessman should get stunned");
    test(c1.cm.getConditions<IDisableCombat>().Count, 1, "Allies should get stunned");
    test(c2.cm.getConditions<IDisableCombat>().Count, 1, "Enemies should get stunned");
    test(c3.cm.getConditions<IDisableCombat>(), null, "Mascot should not be a target");
    yield return waitForState("heroIdle");
  }

  IEnumerator testDie()
  {
    Chessman c=null;
    var point = new Vector3(2,2);
    var startData = new DungeonChessmanStartData[1];
    startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
    // Self-damage of 99 is far above the 4 hp that sleepingData sets, so the piece should reach
    // zero hp during battle start.
    startData[0].customize = sleepingData(99).toJson();
    resetBattlefield(startData);
    yield return pass("endOfBattleStart");
    // The lookup uses CapabilityFilterLevel.All, and a false result is read as the piece no longer
    // being on the board.
    var isAlive = gm.bf.unitController.tryGetChessman(point, out c, UnitController.CapabilityFilterLevel.All);
    test(isAlive, false, "Should die when hp is zerp");
    yield return waitForState("heroIdle");
  }

  ChessmanData defaultData()
  {
    var data = new ChessmanData();
    data.id="0"; data.type=Chessman.ChessmanType.Unit;
    data.atlas="chessman atlas 0"; data.sprite="chessman 0";
    data.power=0; data.originalPower=0; data.hp=1; data.maxHp=1;
    data.components = new ChessmanComponentData[1];
    data.components[0] = new ChessmanComponentData {type=ChessmanComponent.Type.ChessmanAction,name="MoveToBattlefield"};
    return data;
  }

  ChessmanData mascotData()
  {
    var data = new ChessmanData();
    data.id="0"; data.type=Chessman.ChessmanType.Unit;
    data.atlas="chessman atlas 0"; data.sprite="chessman 0";
    data.power=0; data.originalPower=0; data.hp=1; data.maxHp=1;
    data.components = new ChessmanComponentData[1];
    data.components[0] = new ChessmanComponentData {type=ChessmanComponent.Type.ChessmanAction,name="MoveToBattlefield"};
    data.conditions = new ConditionData[1];
    // The Mascot condition is the only difference from defaultData.
    data.conditions[0] = new ConditionData {name="Mascot"};
    return data;
  }

  ChessmanData sleepingData(float selfDamage)
  {
    var data = new ChessmanData();
    data.id="0"; data.type=Chessman.ChessmanType.Unit;
    data.atlas="chessman atlas 0"; data.sprite="chessman 0";
    data.power=0; data.originalPower=0; data.hp=4; data.maxHp=4;
    data.components = new ChessmanComponentData[2];
    data.components[0] = new ChessmanComponentData {type=ChessmanComponent.Type.ChessmanAction,name="MoveToBattlefield"};
    // The component has type BattleStart, and the tests read its results after passing
    // "endOfBattleStart".
    data.components[1] = new ChessmanComponentData {type=ChessmanComponent.Type.BattleStart,name="SleepingEarth",
      param = new Dictionary<string, string> { {"self", selfDamage.ToString()} } };
    return data;
  }
}
