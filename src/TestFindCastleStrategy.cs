/*
 * Tests "FindCastleStrategy" placing hand pieces on castles. testCastle creates three castles and
 * styles the two at (1,1) and (3,3) as Castle0 and the one at the origin as None. It then installs
 * the strategy and gives the dungeon two hand pieces. After two "heroIdle" passes it expects a
 * piece on each Castle0 point. The defaultChessmanData override gives those pieces 99 hp and a
 * MoveToBattlefield action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 策略监听器重构
/// 改造 FindCastleStrategy
/// </summary>
public class TestFindCastleStrategy : GamePlayTestScript {
  public TestFindCastleStrategy()     
  {
  }

  
  public override IEnumerator startTest()
  {
    yield return waitForState("heroIdle");
    startTestCaseGroup("base test");
    yield return StartCoroutine(testCastle());
    endTestCaseGroup();
    yield return pass("heroIdle");
  }

  IEnumerator testCastle()
  {
    //Arrange
    var points = new Vector3[] {new Vector3(1, 1), new Vector3(3, 3)};
    resetBattlefield();
    createCastle(points[0]); createCastle(points[1]); createCastle(Vector3.zero);
    GamePlayCastle c;
    // The same variable c is reused for each lookup, so each setStyle call applies to the castle
    // just found at that point.
    gm.bf.castleController.tryGetCastle(points[0], out c);
    c.setStyle(GamePlayCastle.Style.Castle0);
    gm.bf.castleController.tryGetCastle(points[1], out c);
    c.setStyle(GamePlayCastle.Style.Castle0);
    gm.bf.castleController.tryGetCastle(Vector3.zero, out c);
    c.setStyle(GamePlayCastle.Style.None);

    var s = new DungeonData.StrategyData[1];
    s[0] = getStrategyData();
    resetDungeonStrategy(s);

    var h = new List<ChessmanData>();
    h.Add(defaultChessmanData()); h.Add(defaultChessmanData());
    resetDungeonHand(h);

    //Act
    yield return pass("heroIdle");
    // The second pass gives the second hand piece its turn. The asserts then require both Castle0
    // points to be occupied and do not check the origin castle, whose style is None.
    yield return pass("heroIdle");
    Chessman o = null;
    //Assert
    test(gm.bf.unitController.tryGetChessman(points[0], out o), true, "should play on point[0]");
    test(gm.bf.unitController.tryGetChessman(points[1], out o), true, "should play on point[1]");
  }

  DungeonData.StrategyData getStrategyData()
  {
    var d = new DungeonData.StrategyData();
    d.name = "FindCastleStrategy";
    return d;
  }

  protected override ChessmanData defaultChessmanData()
  {
    var d = base.defaultChessmanData();
    // hp and maxHp are both set to 99, so the pieces start at full health.
    d.hp=d.maxHp=99;
    d.components = new ChessmanComponentData[1];
    d.components[0] = new ChessmanComponentData {type=ChessmanComponent.Type.ChessmanAction,name="MoveToBattlefield"};
    return d;
  }
}
