/*
 * Tests "AwayEnemyStrategy" when no cell can take a new piece. Both cases run in one group after
 * "heroIdle". testWithFullBoard fills every grid cell with a Hero piece. testFullEnchantment keeps
 * one Hero piece but covers every column and row with a neutral obstruction enchantment. Both give
 * the dungeon one hand piece with id "0", install the strategy for that id and pass "battleStart"
 * before asserting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 良机与盟军：如果没有可放置棋子的空地（非回合惩罚），盟友会被放到敌人边上。（需处理不可放置棋子的效果）
/// policy：away enemy
/// </summary>
public class TestAwayEnemyStrategy : GamePlayTestScript {
  public TestAwayEnemyStrategy()     
  {
  }

  
  public override IEnumerator startTest()
  {
    yield return waitForState("heroIdle");
    startTestCaseGroup("Test with full board");
    yield return StartCoroutine(testWithFullBoard());
    yield return StartCoroutine(testFullEnchantment());
    endTestCaseGroup();
  }


  IEnumerator testWithFullBoard()
  {
    var points = new Vector3[25];
    var startData = new DungeonChessmanStartData[25];
    for(int x=0;x<5;++x) for(int y=0;y<5;++y)
    {
      var i = x*5+y;
      points[i] = new Vector3(x,y);
      startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
      startData[i].customize = defaultData(id:"0",power:2,hp:4,maxHp:4).toJson();
    }
    resetBattlefield(startData);

    var h = new List<ChessmanData>();
    h.Add(defaultData("0",2,4,4)); resetDungeonHand(h);

    var s = new DungeonData.StrategyData[1];
    s[0] = new DungeonData.StrategyData {name="AwayEnemyStrategy",chesspieces= new string[] {"0"}};
    resetDungeonStrategy(s);

    yield return pass("battleStart");
    var l = gm.bf.unitController.sortByOrder();
    test(l[l.Count-1].camp, DCPlayer.Camp.Hero, "Should not put if the board is full");
    yield return waitForState("heroIdle");
  }

  void createObstructionFull(DCPlayer.Camp camp)
  {
    // The bounds come from the battlefield's columnNum and rowNum, not a fixed 5, so the loop
    // covers the whole board at any size. A 5×5 board gets 25 enchantments, one per cell,
    // including the cell that already holds a piece.
    for(int x=0;x<gm.bf.columnNum;++x)
      for(int y=0;y<gm.bf.rowNum;++y)
          createEnchantment(obstructionEnchantmentData(), new Vector3(x,y), camp);
  }

  /// <summary>
  /// Unlike testWithFullBoard, this case starts with a single piece, so the only thing blocking
  /// placement is the enchantments.
  /// </summary>
  IEnumerator testFullEnchantment()
  {
    var points = new Vector3[] {new Vector3(1,1)};
    var startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = defaultData(id:"1",power:2,hp:4,maxHp:4).toJson();
    resetBattlefield(startData);
    createObstructionFull(DCPlayer.Camp.Neutral);


    var h = new List<ChessmanData>();
    h.Add(defaultData("0",2,4,4)); resetDungeonHand(h);

    var s = new DungeonData.StrategyData[1];
    s[0] = new DungeonData.StrategyData {name="AwayEnemyStrategy",chesspieces= new string[] {"0"}};
    resetDungeonStrategy(s);
    yield return pass("battleStart");
    // The board starts with one piece, so a count of 1 under the All filter means the hand piece
    // was added nowhere on the obstructed board.
    test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1,"Cannot summon on an obstruction enchantment");
  }

  ChessmanData defaultData(string id, float power, float hp, float maxHp)
  {
    var data = new ChessmanData();
    data.id=id; data.type=Chessman.ChessmanType.Unit;
    data.atlas="chessman atlas 0"; data.sprite="chessman 0"; data.power=power; data.originalPower=power;
    data.hp=hp; data.maxHp=maxHp;
    data.components = new ChessmanComponentData[1];
    data.components[0] = new ChessmanComponentData {type=ChessmanComponent.Type.ChessmanAction,name="MoveToBattlefield"};
    return data;
  }

  EnchantmentData obstructionEnchantmentData()
  {
    var d=defaultEnchantmentData();
    // The single "Obstruction" condition is the only change made to the default enchantment data.
    d.conditions = new ConditionData[1];
    d.conditions[0] = new ConditionData {name="Obstruction"};
    return d;
  }
}
