/*
 * Checks the "AwayButCombatStrategy" placement rule on a board with no free cell. startTest waits
 * for "heroIdle" and then runs testWithFullBoard inside a named test case group. That coroutine
 * fills the grid with Hero pieces and gives the dungeon hand one more piece with the same id. It
 * then installs the strategy, passes "battleStart" and checks the camp of the last unit in sort
 * order. defaultData builds every piece used, both on the board and in the hand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 新魔盒：良机与盟军
/// 如果棋盘已满，棋子会被放到其他地点；如果棋盘已满且非放到其他地点时出现战斗，棋子会留在手牌中。
/// 策略标签：if the battlefield is full, put the chessman to another position
/// </summary>
public class TestAwayButCombatStrategy : GamePlayTestScript {
  public TestAwayButCombatStrategy()     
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
    // Index i = x*5+y maps the 5×5 coordinates 0–4 onto 0–24 with no gaps or repeats, e.g. x=2,
    // y=3 gives 13, so every slot of both arrays is filled.
    for(int x=0;x<5;++x) for(int y=0;y<5;++y)
    {
      var i = x*5+y;
      points[i] = new Vector3(x,y);
      startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
      startData[i].customize = defaultData(id:"0",power:2,hp:4,maxHp:4).toJson();
    }
    resetBattlefield(startData);

    var h = new List<ChessmanData>();
    h.Add(defaultData("0",2,4,4));
    resetDungeonHand(h);

    var s = new DungeonData.StrategyData[1];
    // The chesspieces id "0" is the same id as the hand piece built just above.
    s[0] = new DungeonData.StrategyData {name="AwayButCombatStrategy",chesspieces= new string[] {"0"}};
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
