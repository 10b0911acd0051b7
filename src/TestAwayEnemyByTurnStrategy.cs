/*
 * Runs the same full-board check as the away-but-combat test, but for "AwayEnemyByTurnStrategy"
 * with a "turns" parameter. startTest waits for "heroIdle" and wraps testWithFullBoard in a test
 * case group. The coroutine puts Hero pieces on all 25 grid positions and hands one piece with id
 * "0" to the dungeon. It then installs the strategy, passes "battleStart" and checks the camp of
 * the last unit that sortByOrder returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 新魔盒：良机与盟军
/// 另一个放置棋子时的备选项，还带了回合惩罚。
/// 策略标签：put the chessman to another position in X turn
/// </summary>
public class TestAwayEnemyByTurnStrategy : GamePlayTestScript {
  public TestAwayEnemyByTurnStrategy()     
  {
  }

  
  public override IEnumerator startTest()
  {
    yield return waitForState("heroIdle");
    startTestCaseGroup("Test with full board");
    yield return StartCoroutine(testWithFullBoard());
    endTestCaseGroup();
  }


  IEnumerator testWithFullBoard()
  {
    var points = new Vector3[25];
    var startData = new DungeonChessmanStartData[25];
    for(int x=0;x<5;++x) for(int y=0;y<5;++y)
    {
      // Same row-major mapping as the grid loop elsewhere: x=4, y=4 gives the last index, 24.
      var i = x*5+y;
      points[i] = new Vector3(x,y);
      startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
      startData[i].customize = defaultData(id:"0",power:2,hp:4,maxHp:4).toJson();
    }
    resetBattlefield(startData);

    var h = new List<ChessmanData>();
    h.Add(defaultData("0",2,4,4)); resetDungeonHand(h);

    var s = new DungeonData.StrategyData[1];
    s[0] = new DungeonData.StrategyData
          {name="AwayEnemyByTurnStrategy",chesspieces= new string[] {"0"},param= new Dictionary<string, string>()};
    // The turn count is stored as the string "1", like every param value in these tests.
    s[0].param.Add("turns","1");
    resetDungeonStrategy(s);
    yield return pass("battleStart");
    List< Chessman> l = gm.bf.unitController.sortByOrder();
    test(l[l.Count - 1].camp, DCPlayer.Camp.Hero, "Should not put if the board is full");
    yield return waitForState("heroIdle");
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
}
