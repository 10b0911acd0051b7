/*
 * Gameplay test for ranged attacks. Each case puts a hero attacker with a RemoteAttack combat
 * component at the origin and a dungeon unit with AttackNearOne at (2,2), yields pass("heroIdle"),
 * and expects the defender to have lost exactly the attacker's power in hp. The effect group runs
 * this case once for each effect name, placed in the attacker's effect parameter. The
 * remote-target group runs it again with the fireball effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestRemoteAttack : GamePlayTestScript
{
  public TestRemoteAttack() { }

  public override IEnumerator startTest()
  {
    yield return waitForState("heroIdle");

    startTestCaseGroup("Test effect");
    yield return StartCoroutine(testEffect("arrow"));
    yield return StartCoroutine(testEffect("fireball"));
    yield return StartCoroutine(testEffect("big fireball"));
    yield return StartCoroutine(testEffect("sprite ball"));
    yield return StartCoroutine(testEffect("rock"));
    yield return StartCoroutine(testEffect("shell"));
    yield return StartCoroutine(testEffect("iceball"));
    yield return StartCoroutine(testEffect("light ball"));
    yield return StartCoroutine(testEffect("pink"));
    yield return StartCoroutine(testEffect("lightning"));
    yield return StartCoroutine(testEffect("knife"));
    endTestCaseGroup();

    startTestCaseGroup("Test remote target");
    yield return StartCoroutine(testRemoteTarget1());
    endTestCaseGroup();
  }

  private IEnumerator testEffect(string effectName)
  {
    // The two units are two squares apart on both axes, which is the gap the ranged attacker has
    // to cover.
    Vector3[] points = new Vector3[]{ Vector3.zero, new Vector3(2, 2) };     // attacker, attacked chessman
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = chessmanData(effect:effectName).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
    // The defender gets the near-attack combat type, while the attacker keeps the default
    // RemoteAttack.
    startData[1].customize = chessmanData(combat:"AttackNearOne", effect:"fireball").toJson();
    resetBattlefield(startData);

    // The references are taken right after the reset, so the check after pass reads the same
    // units.
    Chessman c1 = gm.bf.unitController.getChessman(points[0]);
    Chessman c2 = gm.bf.unitController.getChessman(points[1]);

    yield return pass("heroIdle");
    // With the defaults of power 2 and hp 4, the defender is expected at 4 - 2 = 2.
    test(c2.hp, c2.maxHp - c1.power, "Chessman 1 should attack Chessman 2");
  }

  private IEnumerator testRemoteTarget1()
  {
    Vector3[] points = new Vector3[]{ Vector3.zero, new Vector3(2, 2) };     // attacker, attacked chessman
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = chessmanData(effect:"fireball").toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
    startData[1].customize = chessmanData(combat:"AttackNearOne", effect:"fireball").toJson();
    resetBattlefield(startData);

    Chessman c1 = gm.bf.unitController.getChessman(points[0]);
    Chessman c2 = gm.bf.unitController.getChessman(points[1]);

    yield return pass("heroIdle");
    test(c2.hp, c2.maxHp - c1.power, "Chessman 1 should attack Chessman 2");
  }

  /// <summary>
  /// Builds a chessman from scratch instead of from defaultChessmanData, with hp and maxHp set to
  /// the same value and sp set to 0.
  /// </summary>
  private ChessmanData chessmanData(string combat = "RemoteAttack",
                                            float power = 2,
                                            float hp = 4,
                                            string effect = "fireball")
  {
    ChessmanData data = new ChessmanData();
    data.id = "0";
    data.atlas = "chessman atlas 0";
    data.sprite = "chessman 0";
    data.power = data.originalPower = power;
    data.hp = hp;
    data.maxHp = hp;
    data.sp = 0;
    // A combat component is attached only when power is above zero. At power 0 or below,
    // components stays at whatever a new ChessmanData holds.
    if (power > 0)
    {
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.UnitCombat;
        data.components[0].name = combat;
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["effect"] = effect;
    }
    return data;
  }
}
