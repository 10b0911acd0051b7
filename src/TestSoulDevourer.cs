/*
 * Tests the "SoulDevourer" DidDie effect that heals a piece. testHeal places a Dungeon attacker
 * with power 3 next to a Hero piece. The Hero piece has 99 hp, 99 power, AttackNearOne, and
 * SoulDevourer with "amount" 1. The test passes "heroIdle", then checks the Hero piece's hp and
 * that only one piece remains.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TestSoulDevourer : GamePlayTestScript {
  public TestSoulDevourer()     
  {
  }

  
  public override IEnumerator startTest()
  {
    yield return waitForState("heroIdle");
    startTestCaseGroup("test heal");
    yield return StartCoroutine(testHeal());
    endTestCaseGroup();
  }

  IEnumerator testHeal()
  {
    // The two points are one column apart in the same row, so each piece is next to the other for
    // AttackNearOne.
    var points = new Vector3[] {new Vector3(1, 2), new Vector3(2, 2)};
    var startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    startData[0].customize = combatData(3).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = testData(1, 99, 99).toJson();
    resetBattlefield(startData);
    // Arrange
    Chessman c1=gm.bf.unitController.getChessman(points[1]);
    // Act
    yield return pass("heroIdle");
    // Assert
    test(c1.hp, c1.maxHp-3+1, "should heal itself after one unit was dead");
    test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "only one unit alive");
  }

  ChessmanData combatData(float power)
  {
    // This class has no defaultChessmanData override, so the base data is used and only power and
    // components are replaced.
    var data = defaultChessmanData();
    data.power = power; data.originalPower = power;
    data.components = new ChessmanComponentData[1];
    data.components[0] = new ChessmanComponentData {type=ChessmanComponent.Type.UnitCombat,name="AttackNearOne"};
    return data;
  }

  ChessmanData testData(float amount, float hp, float maxHp)
  {
    var data = defaultChessmanData();
    data.hp=hp; data.maxHp=maxHp; data.power=99; data.originalPower=99;
    data.components = new ChessmanComponentData[2];
    data.components[0] = new ChessmanComponentData{type=ChessmanComponent.Type.UnitCombat, name="AttackNearOne"};
    data.components[1] = new ChessmanComponentData {type=ChessmanComponent.Type.DidDie,name="SoulDevourer",
      param=new Dictionary<string, string> { {"amount", amount.ToString()}	} };
    return data;
  }
}
