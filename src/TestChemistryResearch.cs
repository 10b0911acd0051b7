/*
 * Checks the ChemistryResearch component, which is expected to raise its holder's power and max hp
 * when a chessman with a Detonation or Miasma addon dies, whichever camp that chessman is in. Each
 * case resets the battlefield with c0 holding ChemistryResearch and fills the hero hand with one
 * leader card. It then kills a target with useLeaderSkillOn(0, point) and compares c0's power and
 * maxHp with originalPower and originalHp. The four cases run in order in one test-case group
 * after heroIdle is reached, and the ChessmanData builders at the end supply every chessman and
 * the leader.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TestChemistryResearch : GamePlayTestScript {
  public override IEnumerator startTest () {
    yield return waitForState("heroIdle");
    startTestCaseGroup("Base test");
    yield return StartCoroutine(testDetonation());
    yield return StartCoroutine(testDetonationButDie());
    yield return StartCoroutine(testMiasma());
    yield return StartCoroutine(testCamp());
    endTestCaseGroup();
  }

  private IEnumerator testDetonation () {
    Vector3[] points = new Vector3[] {
      Vector3.zero,
      new Vector3(2, 2),
      new Vector3(4, 4)
    };
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
    // c0 at the origin holds ChemistryResearch. The plain defaultData chessman at (2,2) and the
    // Detonation chessman at (4,4) are both allies, so the two skill uses differ only in the dead
    // chessman's addons.
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = chemistryData().toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = defaultData().toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
    startData[2].customize = detonationChessman().toJson();
    resetBattlefield(startData);
    // The hand becomes a single leader card whose ImpFireball action has power 99 against targets
    // with hp 1; the tests expect each useLeaderSkillOn(0, point) to kill the chessman on that
    // point.
    resetHeroHand(null, new List<ChessmanData>(){leaderData()});
    Chessman c0 = gm.bf.unitController.getChessman(points[0]);

    // First use is the control case: the dead chessman has only MoveToBattlefield, so c0.power
    // must stay at originalPower.
    yield return useLeaderSkillOn(0, points[1]);
    test(c0.power, c0.originalPower, "Do nothing if the dead chessman doesn't contain any correct addons");

    yield return useLeaderSkillOn(0, points[2]);
    // Only growth is checked, not the exact gain from the amount "10" set in chemistryData.
    test(c0.power > c0.originalPower, true, "Should increase power when detonation chessman die");
    test(c0.maxHp > c0.originalHp, true, "Should increase hp when detonation chessman die");
  }

  private IEnumerator testDetonationButDie () {
    Vector3[] points = new Vector3[] {
      new Vector3(2, 2),
      new Vector3(3, 3)
    };
    // Here the Detonation chessman stands at (3,3), diagonally next to c0 at (2,2), instead of two
    // squares away. The assertion's message states that c0, which starts at hp 1, is at 0 hp after
    // the kill, and that it then gains nothing.
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = chemistryData().toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = detonationChessman().toJson();
    resetBattlefield(startData);
    resetHeroHand(null, new List<ChessmanData>(){leaderData()});
    Chessman c0 = gm.bf.unitController.getChessman(points[0]);

    yield return useLeaderSkillOn(0, points[1]);
    // The test treats a null result, rather than an empty list, as no power-modifying condition
    // having been added.
    test(c0.cm.getConditions<IModifyPower>(), null, "Do nothing if hp is 0");
  }

  private IEnumerator testMiasma () {
    Vector3[] points = new Vector3[] {
      Vector3.zero,
      new Vector3(3, 3)
    };
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = chemistryData().toJson();
    // Miasma on the dead ally takes the place of Detonation, and the same growth in power and max
    // hp is expected.
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = miasmaData().toJson();
    resetBattlefield(startData);
    resetHeroHand(null, new List<ChessmanData>(){leaderData()});
    Chessman c0 = gm.bf.unitController.getChessman(points[0]);

    yield return useLeaderSkillOn(0, points[1]);
    test(c0.power > c0.originalPower, true, "Should increase power when miasma chessman die");
    test(c0.maxHp > c0.originalHp, true, "Should increase hp when miasma chessman die");
  }

  private IEnumerator testCamp () {
    Vector3[] points = new Vector3[] {
      Vector3.zero,
      new Vector3(3, 3)
    };
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = chemistryData().toJson();
    // Identical to testMiasma except that the Miasma chessman belongs to the Dungeon camp,
    // checking that an enemy's death gives the same gain.
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
    startData[1].customize = miasmaData().toJson();
    resetBattlefield(startData);
    resetHeroHand(null, new List<ChessmanData>(){leaderData()});
    Chessman c0 = gm.bf.unitController.getChessman(points[0]);

    yield return useLeaderSkillOn(0, points[1]);
    test(c0.power > c0.originalPower, true, "Both camp trigger chemistry research");
    test(c0.maxHp > c0.originalHp, true, "Both camp trigger chemistry research");
  }

  /// <summary>
  /// Control chessman: power 0, hp and maxHp 1, and only a MoveToBattlefield action, so it has no
  /// DidDie component at all.
  /// </summary>
  private ChessmanData defaultData () {
    ChessmanData chessmanData = new ChessmanData();
    chessmanData.id = "0";
    chessmanData.type = Chessman.ChessmanType.Unit;
    chessmanData.atlas = "chessman atlas 0";
    chessmanData.sprite = "chessman 0";
    chessmanData.power = chessmanData.originalPower = 0;
    chessmanData.hp = chessmanData.maxHp = 1;
    chessmanData.components = new ChessmanComponentData[1];
    chessmanData.components[0] = new ChessmanComponentData();
    chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
    chessmanData.components[0].name = "MoveToBattlefield";
    return chessmanData;
  }

  /// <summary>
  /// Same base as defaultData, plus a DidDie component named Detonation with power "99".
  /// </summary>
  private ChessmanData detonationChessman () {
    ChessmanData chessmanData = new ChessmanData();
    chessmanData.id = "0";
    chessmanData.type = Chessman.ChessmanType.Unit;
    chessmanData.atlas = "chessman atlas 0";
    chessmanData.sprite = "chessman 0";
    chessmanData.power = chessmanData.originalPower = 0;
    chessmanData.hp = chessmanData.maxHp = 1;
    chessmanData.components = new ChessmanComponentData[2];
    chessmanData.components[0] = new ChessmanComponentData();
    chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
    chessmanData.components[0].name = "MoveToBattlefield";
    chessmanData.components[1] = new ChessmanComponentData();
    chessmanData.components[1].type = ChessmanComponent.Type.DidDie;
    chessmanData.components[1].name = "Detonation";
    chessmanData.components[1].param = new System.Collections.Generic.Dictionary<string, string>();
    chessmanData.components[1].param["power"] = "99";
    return chessmanData;
  }

  /// <summary>
  /// Power starts at 0, so originalPower is 0 and any gain makes power &gt; originalPower true.
  /// ChemistryResearch is itself registered as a DidDie component, with amount "10".
  /// </summary>
  private ChessmanData chemistryData () {
    ChessmanData chessmanData = new ChessmanData();
    chessmanData.id = "0";
    chessmanData.type = Chessman.ChessmanType.Unit;
    chessmanData.atlas = "chessman atlas 0";
    chessmanData.sprite = "chessman 0";
    chessmanData.power = chessmanData.originalPower = 0;
    chessmanData.hp = chessmanData.maxHp = 1;
    chessmanData.components = new ChessmanComponentData[2];
    chessmanData.components[0] = new ChessmanComponentData();
    chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
    chessmanData.components[0].name = "MoveToBattlefield";
    chessmanData.components[1] = new ChessmanComponentData();
    chessmanData.components[1].type = ChessmanComponent.Type.DidDie;
    chessmanData.components[1].name = "ChemistryResearch";
    chessmanData.components[1].param = new System.Collections.Generic.Dictionary<string, string>();
    chessmanData.components[1].param["amount"] = "10";
    return chessmanData;
  }

  /// <summary>
  /// Miasma takes powerReduction and poisonDamage, both "1", stored as strings like every other
  /// component parameter here.
  /// </summary>
  private ChessmanData miasmaData () {
    ChessmanData chessmanData = new ChessmanData();
    chessmanData.id = "0";
    chessmanData.type = Chessman.ChessmanType.Unit;
    chessmanData.atlas = "chessman atlas 0";
    chessmanData.sprite = "chessman 0";
    chessmanData.power = chessmanData.originalPower = 0;
    chessmanData.hp = chessmanData.maxHp = 1;
    chessmanData.components = new ChessmanComponentData[2];
    chessmanData.components[0] = new ChessmanComponentData();
    chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
    chessmanData.components[0].name = "MoveToBattlefield";
    chessmanData.components[1] = new ChessmanComponentData();
    chessmanData.components[1].type = ChessmanComponent.Type.DidDie;
    chessmanData.components[1].name = "Miasma";
    chessmanData.components[1].param = new System.Collections.Generic.Dictionary<string, string>();
    chessmanData.components[1].param["powerReduction"] = "1";
    chessmanData.components[1].param["poisonDamage"] = "1";
    return chessmanData;
  }

  /// <summary>
  /// Leader card with sp and maxSp 99 and no id. Its single ActionOnBattlefield component names the
  /// ImpFireball action in param["name"] and passes that action's settings as a JSON string in
  /// param["param"], with actionSP "1" and power "99".
  /// </summary>
  private ChessmanData leaderData () {
    ChessmanData chessmanData = new ChessmanData();
    chessmanData.type = Chessman.ChessmanType.Leader;
    chessmanData.atlas = "chessman atlas 0";
    chessmanData.sprite = "head hero mage";
    chessmanData.type = Chessman.ChessmanType.Leader;
    chessmanData.sp = 99;
    chessmanData.maxSp = 99;
    chessmanData.components = new ChessmanComponentData[1];
    chessmanData.components[0] = new ChessmanComponentData();
    chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
    chessmanData.components[0].name = "ActionOnBattlefield";
    chessmanData.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
    chessmanData.components[0].param["name"] = "ImpFireball";
    chessmanData.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";
    return chessmanData;
  }
}
