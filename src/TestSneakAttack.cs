/*
 * Tests the "SneakAttack" battle-start skill against three kinds of target. Each coroutine resets
 * the board with a SneakAttack Hero piece at (2,2) and one other piece at (4,4), then passes
 * "endOfBattleStart". It then counts all pieces with the All filter: 2 means nothing was killed
 * and 1 means the target was. The runs cover an ally, an enemy and an enemy mascot, in that order.
 * Each run ends by waiting for "heroIdle", so the next reset starts from the same state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 偷袭技能，不再有作用范围，直接处决场上的一个敌方棋子。
/// </summary>
public class TestSneakAttack : GamePlayTestScript {
  public TestSneakAttack()     
  {
  }

  
  public override IEnumerator startTest()
  {
    yield return waitForState("heroIdle");
    startTestCaseGroup("Base test");
    yield return StartCoroutine(testAlly());
    yield return StartCoroutine(testEnemy());
    yield return StartCoroutine(testMascot());
    endTestCaseGroup();
  }


  IEnumerator testAlly()
  {
    var points = new Vector3[] {new Vector3(2, 2), new Vector3(4, 4)};
    var startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = sneakAttackData().toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = defaultData().toJson();
    resetBattlefield(startData);
    // The skill is a BattleStart component, so its effect is checked once battle start has been
    // passed.
    yield return pass("endOfBattleStart");
    List<Chessman> l = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
    // Both pieces are in the Hero camp, so the count must stay at 2.
    test(l.Count, 2, "Should not kill ally");
    yield return waitForState("heroIdle");
  }


  IEnumerator testEnemy()
  {
    var points = new Vector3[] {new Vector3(2, 2), new Vector3(4, 4)};
    var startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = sneakAttackData().toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
    startData[1].customize = defaultData().toJson();
    resetBattlefield(startData);
    yield return pass("endOfBattleStart");
    List<Chessman> l = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
    // A count of 1 means one of the two pieces is gone, which the message expects to be the
    // Dungeon piece at (4,4).
    test(l.Count, 1, "Should kill enemy");
    yield return waitForState("heroIdle");
  }

  IEnumerator testMascot()
  {
    var points = new Vector3[] {new Vector3(2, 2), new Vector3(4, 4)};
    var startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = sneakAttackData().toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
    startData[1].customize = mascotData().toJson();
    resetBattlefield(startData);
    yield return pass("endOfBattleStart");
    List<Chessman> l = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
    // The mascot has the same 1 hp as the enemy in testEnemy and also adds power 1, a
    // MoveToBattlefield action and the Mascot condition. The assert expects it to survive, keeping
    // the count at 2.
    test(l.Count, 2, "Should not attack mascot");
    yield return waitForState("heroIdle");
  }

  ChessmanData defaultData()
  {
    var data = new ChessmanData();
    data.id="0"; data.type=Chessman.ChessmanType.Unit;
    data.atlas="chessman atlas 0"; data.sprite="chessman 0"; data.power=0; data.originalPower=0;
    data.hp=1; data.maxHp=1;
    // No components are set, so these pieces have no action or skill of their own.
    return data;
  }

  ChessmanData sneakAttackData()
  {
    // The attacker reuses defaultData, with hp 1 and power 0; only its component list is replaced.
    var d=defaultData();
    d.components = new ChessmanComponentData[1];
    d.components[0] = new ChessmanComponentData {type=ChessmanComponent.Type.BattleStart, name="SneakAttack",
      param = new Dictionary<string, string> { {"power", "99"} } };
    return d;
  }

  ChessmanData mascotData()
  {
    var data = new ChessmanData();
    data.id="0"; data.type=Chessman.ChessmanType.Unit;
    data.atlas="chessman atlas 0"; data.sprite="chessman 0"; data.power=1; data.originalPower=1;
    data.hp=1; data.maxHp=1;
    data.components = new ChessmanComponentData[1];
    data.components[0] = new ChessmanComponentData {type=ChessmanComponent.Type.ChessmanAction,name="MoveToBattlefield"};
    data.conditions = new ConditionData[1];
    data.conditions[0] = new ConditionData {name="Mascot"};
    return data;
  }
}
