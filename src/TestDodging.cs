/*
 * Checks the Dodging and DodgingOneTurn conditions. It covers combat attacks of several kinds, a
 * fireball leader action, stacking of repeated conditions, and a 100 percent critical strike. Each
 * scenario rebuilds the board with resetBattlefield from JSON made by the builders at the bottom,
 * lets play run with pass("heroIdle") or a leader skill, and compares hp or condition counts with
 * test. startTest waits for heroIdle once, then runs the scenarios in order inside named groups.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestDodging : GamePlayTestScript {

  public TestDodging () { }

  public override IEnumerator startTest () {
    yield return waitForState ("heroIdle");

    startTestCaseGroup ("Base testing");
    yield return StartCoroutine (testAttackNearOne ());
    yield return StartCoroutine (testPenetrationAttack ());
    yield return StartCoroutine (testRemoteAttack ());
    yield return StartCoroutine (testFireball ());
    endTestCaseGroup ();

    startTestCaseGroup ("Test merge");
    yield return StartCoroutine (testMerge ());
    endTestCaseGroup ();

    startTestCaseGroup ("Test with critical strike");
    yield return StartCoroutine (testWithCriticalStrike ());
    endTestCaseGroup ();

    startTestCaseGroup ("One turn merge");
    yield return StartCoroutine (testMergeOneTurn ());
    endTestCaseGroup ();

    startTestCaseGroup ("test one turn");
    yield return StartCoroutine (testOneTurn ());
    endTestCaseGroup ();
  }

  /// <summary>
  /// The dodging hero has hp 4 and a 100 percent Dodging, and an adjacent dungeon unit attacks with
  /// power 1. Full hp afterwards means every combat hit was dodged.
  /// </summary>
  IEnumerator testAttackNearOne () {
    Vector3 [] points = { new Vector3 (2f, 2f), new Vector3 (3f, 2f) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = dodgingData ().toJson ();
    startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
    startData [1].customize = combatData ("AttackNearOne", 1).toJson ();
    resetBattlefield (startData);

    Chessman c0 = gm.bf.unitController.getChessman (points [0]);

    yield return pass ("heroIdle");

    test (c0.hp, c0.maxHp, "C0 should dodge all combat damages");
  }

  IEnumerator testRemoteAttack () {
    // The attacker sits at (4,4), two steps away on each axis, and its RemoteAttack range is 2.
    Vector3 [] points = { new Vector3 (2f, 2f), new Vector3 (4f, 4f) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = dodgingData ().toJson ();
    startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
    startData [1].customize = combatData ("RemoteAttack", 2).toJson ();
    resetBattlefield (startData);

    Chessman c0 = gm.bf.unitController.getChessman (points [0]);

    yield return pass ("heroIdle");

    test (c0.hp, c0.maxHp, "C0 should dodge all combat damages");
  }

  IEnumerator testPenetrationAttack () {
    // Both dodging heroes sit in the line of a range-2 PenetrationAttack from x=4, so each unit
    // hit by the penetration has to dodge on its own.
    Vector3 [] points = { new Vector3 (2f, 2f), new Vector3 (3f, 2f), new Vector3 (4, 2f) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = dodgingData ().toJson ();
    startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
    startData [1].customize = dodgingData ().toJson ();
    startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Dungeon);
    startData [2].customize = combatData ("PenetrationAttack", 2).toJson ();
    resetBattlefield (startData);

    Chessman c0 = gm.bf.unitController.getChessman (points [0]);
    Chessman c1 = gm.bf.unitController.getChessman (points [1]);

    yield return pass ("heroIdle");

    test (c0.hp, c0.maxHp, "C0 should dodge all combat damages");
    test (c1.hp, c1.maxHp, "C1 should dodge all combat damages");

  }

  /// <summary>
  /// Damage from the ImpFireball leader action (power 1) is expected to bypass Dodging: 4 - 1 = 3.
  /// </summary>
  IEnumerator testFireball () {
    Vector3 [] points = { new Vector3 (2f, 2f) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = dodgingData ().toJson ();
    resetBattlefield (startData);

    Chessman c0 = gm.bf.unitController.getChessman (points [0]);

    List<ChessmanData> l = new List <ChessmanData>();
    l.Add(fireballLeaderData (1));
    resetHeroHand(null, l);

    yield return useLeaderSkillOn (0, points [0], 0);

    test (c0.hp, c0.maxHp - 1, "Dodging does not work on other capabilities");
  }

  /// <summary>
  /// The builder already gives one Dodging, which shows up under ILateModifyDamage. Adding a second
  /// one is expected to stack, giving 2, rather than replace or merge.
  /// </summary>
  IEnumerator testMerge () {
    Vector3 [] points = { new Vector3 (2, 2) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = dodgingData ().toJson ();
    resetBattlefield (startData);

    Chessman c0 = gm.bf.unitController.getChessman (points [0]);

    List<ILateModifyDamage> conditions = c0.cm.getConditions<ILateModifyDamage> ();
    test (conditions.Count, 1, "There should be a condition in LateModifyDamage list");

    ConditionData data = new ConditionData ();
    data.name = "Dodging";
    c0.cm.addCondition (data, null);
    conditions = c0.cm.getConditions<ILateModifyDamage> ();
    test (conditions.Count, 2, "There should be two conditions in LateModifyDamage list");

    // A single yield keeps this method an iterator, so it can run through StartCoroutine like the
    // others.
    yield return null;
  }

  /// <summary>
  /// The attacker gets CriticalStrike with power 1 at 100 percent. The dodging hero is still
  /// expected to lose 1 hp (4 - 1 = 3), even though the normal hit is dodged.
  /// </summary>
  IEnumerator testWithCriticalStrike () {
    Vector3 [] points = { new Vector3 (2, 2), new Vector3 (3f, 2) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = dodgingData ().toJson ();
    startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
    startData [1].customize = combatData ("AttackNearOne", 1).toJson ();
    resetBattlefield (startData);
    Chessman c0 = gm.bf.unitController.getChessman (points [0]);
    Chessman c1 = gm.bf.unitController.getChessman (points [1]);

    ConditionData criticalData = new ConditionData ();
    criticalData.name = "CriticalStrike";
    criticalData.param = new Dictionary <string, string> ();
    // Add throws if the key already exists, which is fine here because param is a fresh
    // dictionary.
    criticalData.param.Add ("power", "1");
    criticalData.param.Add ("percent", "100");
    c1.cm.addCondition (criticalData, null);

    yield return pass ("heroIdle");

    test (c0.hp, c0.maxHp - 1, "Critical strike should work even the damage is MISS");
  }

  /// <summary>
  /// DodgingOneTurn added on top of the one from oneTurnData is expected to give 2 total
  /// conditions. A plain Dodging then makes 3, so none of them replaces another.
  /// </summary>
  IEnumerator testMergeOneTurn () {
    Vector3 [] points = { new Vector3 (2, 2) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [1];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = oneTurnData ().toJson ();
    resetBattlefield (startData);
    Chessman c = gm.bf.unitController.getChessman (points [0]);

    ConditionData d1 = new ConditionData ();
    d1.name = "DodgingOneTurn";
    c.cm.addCondition (d1, null);

    test (c.cm.getConditions ().Count, 2, "keep all one turn conditions");

    ConditionData d2 = new ConditionData ();
    d2.name = "Dodging";
    c.cm.addCondition (d2, null);

    test (c.cm.getConditions ().Count, 3, "keep all conditions");
    yield return null;
  }

  /// <summary>
  /// DodgingOneTurn is expected to block the first turn's hit and then disappear. The second hit
  /// lands: maxHp - c1.power = 4 - 1 = 3, and no conditions remain.
  /// </summary>
  IEnumerator testOneTurn () {
    Vector3 [] points = { new Vector3 (2f, 2f), new Vector3 (3f, 2f) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [2];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = oneTurnData ().toJson ();
    startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
    startData [1].customize = combatData ("AttackNearOne", 1).toJson ();
    resetBattlefield (startData);

    Chessman c0 = gm.bf.unitController.getChessman (points [0]);
    Chessman c1 = gm.bf.unitController.getChessman (points [1]);

    yield return pass ("heroIdle");

    test (c0.hp, c0.maxHp, "dodging first turn");

    yield return pass ("heroIdle");

    test (c0.hp, c0.maxHp - c1.power, "no dodging this turn");
    test (c0.cm.getConditions ().Count, 0, "remove dodging one turn");  
  }

  /// <summary>
  /// This is built field by field instead of from defaultChessmanData. It has power 0, so the hero
  /// deals no damage back. Its one Dodging condition has percent "100", which makes every dodge
  /// roll succeed.
  /// </summary>
  ChessmanData dodgingData () {
    ChessmanData d = new ChessmanData ();
    d.id = "0";
    d.type = Chessman.ChessmanType.Unit;
    d.atlas = "chessman atlas 0";
    d.sprite = "chessman 0";
    d.power = d.originalPower = 0;
    d.hp = d.maxHp = 4;
    d.conditions = new ConditionData [1];
    d.conditions [0] = new ConditionData ();
    d.conditions [0].name = "Dodging";
    d.conditions [0].param = new Dictionary<string, string>();
    d.conditions [0].param.Add ("percent", "100");
    return d;
  }

  /// <summary>
  /// DodgingOneTurn is given no param dictionary at all; only hp 4 is set over the defaults.
  /// </summary>
  ChessmanData oneTurnData () {
    ChessmanData d = defaultChessmanData ();
    d.hp = d.maxHp = 4;
    d.conditions = new ConditionData [1];
    d.conditions [0] = new ConditionData ();
    d.conditions [0].name = "DodgingOneTurn";
    return d;
  }

  /// <summary>
  /// A single combat component of the given name with power 1 and hp 4. The int range becomes its
  /// "range" parameter, for example 2 becomes "2".
  /// </summary>
  ChessmanData combatData (string combatName, int range) {
    ChessmanData d = new ChessmanData ();
    d.id = "0";
    d.type = Chessman.ChessmanType.Unit;
    d.atlas = "chessman atlas 0";
    d.sprite = "chessman 0";
    d.power = d.originalPower = 1;
    d.hp = d.maxHp = 4;
    d.components = new ChessmanComponentData [1];
    d.components [0] = new ChessmanComponentData ();
    d.components [0].type = ChessmanComponent.Type.UnitCombat;
    d.components [0].name = combatName;
    d.components [0].param = new Dictionary <string, string> ();
    d.components [0].param.Add ("range", range.ToString ());
    return d;
  }

  /// <summary>
  /// The leader gets sp 99, and its action's param field is a JSON string with actionSP "1" and the
  /// given power. For example, power 1f produces a power value of "1" inside that string.
  /// </summary>
  ChessmanData fireballLeaderData (float power) {
    ChessmanData d = new ChessmanData ();
    d.type = Chessman.ChessmanType.Leader;
    d.atlas = "chessman atlas 0";
    d.sprite = "head hero mage";
    d.type = Chessman.ChessmanType.Leader;
    d.sp = d.maxSp = 99;
    d.components = new ChessmanComponentData [1];
    d.components [0] = new ChessmanComponentData ();
    d.components [0].type = ChessmanComponent.Type.ChessmanAction;
    d.components [0].name = "ActionOnPoint";
    d.components [0].param = new Dictionary <string, string> ();
    d.components [0].param ["name"] = "ImpFireball";
    d.components [0].param ["param"] = "{\"actionSP\": \"1\", \"power\": \"" + power.ToString () + "\"}";
    return d;
  }

}
