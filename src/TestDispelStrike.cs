/*
 * Builds small battlefields with hero and dungeon chessmen and checks how the DispelStrike
 * damage-taken component interacts with Shield, StrikeBack and DualStrike conditions, with the
 * ImpDispel leader action and with on-death components. startTest waits for heroIdle, then runs
 * each scenario as a coroutine, one after another inside named test case groups. Each scenario
 * rebuilds the board with resetBattlefield from DungeonChessmanStartData whose customize field
 * holds JSON from the ChessmanData builders at the bottom. It then lets play run with
 * pass("heroIdle") and compares hp, condition counts or component counts with test.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestDispelStrike : GamePlayTestScript {

  public TestDispelStrike () { }

  public override IEnumerator startTest () {
    // Every scenario calls resetBattlefield itself, so this wait only has to happen once before
    // the first one.
    yield return waitForState ("heroIdle");

    startTestCaseGroup ("test addons");
    yield return StartCoroutine (testShield ());
    yield return StartCoroutine (testStrikeBack ());
    yield return StartCoroutine (testStrikeBack2 ());
    yield return StartCoroutine (testStrikeBack3 ());
    endTestCaseGroup ();

    startTestCaseGroup ("others");
    yield return StartCoroutine (testPenetrationAttack ());
    yield return StartCoroutine (testDispel ());
    endTestCaseGroup ();

    startTestCaseGroup ("test did die");
    yield return StartCoroutine (testDidDieEvent1 ());
    yield return StartCoroutine (testDidDieEvent2 ());
    endTestCaseGroup ();

    yield return pass ("heroIdle");
  

  }

  /// <summary>
  /// Hero: power 1, hp 2, PenetrationAttack with a non-eternal DispelStrike. Dungeon: hp 3 with a
  /// Shield of time 3. The checks expect the shield to absorb the first hit and all
  /// late-modify-damage conditions to be gone afterwards. Two fresh time-1 shields then absorb one
  /// more hit. The third hit lands: 3 - 1 = 2.
  /// </summary>
  IEnumerator testShield () {
    Vector3 [] points = { new Vector3 (2f, 2f), new Vector3 (4f, 2f) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = testData (1, 2, "PenetrationAttack", false).toJson ();
    startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
    startData [1].customize = shieldData (3, 3).toJson ();
    resetBattlefield (startData);

    // The chessman is looked up by its position after the reset, so each point has to hold exactly
    // the unit placed there.
    Chessman c1 = gm.bf.unitController.getChessman (points [1]);

    yield return pass ("heroIdle");

    test (c1.hp, c1.maxHp, "shield can defence once");
    test (c1.cm.getConditions<ILateModifyDamage> ().Count, 0, "clear others");

    // The same ConditionData instance is added twice, and the check right after expects both adds
    // to be kept as separate conditions (count 2) rather than merged.
    ConditionData shield = new ConditionData ();
    shield.name = "Shield";
    shield.param = new Dictionary <string, string>();
    shield.param["time"] = "1";
    c1.cm.addCondition (shield, null);
    c1.cm.addCondition (shield, null);
    test (c1.cm.getConditions<ILateModifyDamage> ().Count, 2, "add two shield to c1");

    yield return pass ("heroIdle");

    test (c1.hp, c1.maxHp, "shield can defence once");
    test (c1.cm.getConditions<ILateModifyDamage> ().Count, 0, "clear others");

    yield return pass ("heroIdle");

    test (c1.hp, c1.maxHp - 1, "no shield protection");
  }

  /// <summary>
  /// The dungeon unit has StrikeBack and attacks with power 1. The hero (power 1, hp 99) carries a
  /// non-eternal DispelStrike. The expected hero hp is 99 - 1 - 1 = 97: the attack plus the strike
  /// back that still happens in that exchange. The dungeon's StrikeBack is expected to be gone
  /// afterwards.
  /// </summary>
  IEnumerator testStrikeBack () {
    Vector3 [] points = { new Vector3 (1f, 2f), new Vector3 (2f, 2f) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
    startData [0].customize = strikeBackData (1).toJson ();
    startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
    startData [1].customize = testData (1, 99f, "AttackNearOne", false).toJson ();
    resetBattlefield (startData);

    Chessman c0 = gm.bf.unitController.getChessman (points [0]);
    Chessman c1 = gm.bf.unitController.getChessman (points [1]);

    yield return pass ("heroIdle");

    test (c1.hp, c1.maxHp - 1 - 1, "strike back still go on, clear in next turn");
    test (c0.cm.getConditions<ICanCounterAttack> ().Count, 0, "strike back should be removed");

  }

  /// <summary>
  /// Both units get an eternal DispelStrike (testData with eternal true) and a StrikeBack
  /// condition. Expected: hero 99 - 2 = 97 and dungeon 99 - 1 = 98, per the turn breakdown in the
  /// messages. Both StrikeBacks are removed, and both DispelStrike components are kept because they
  /// are eternal.
  /// </summary>
  IEnumerator testStrikeBack2 () {
    Vector3 [] points = { new Vector3 (2f, 2f), new Vector3 (3f, 2f) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = testData (1, 99f, "AttackNearOne", true).toJson ();
    startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
    startData [1].customize = testData (1, 99f, "AttackNearOne", true).toJson ();
    resetBattlefield (startData);

    Chessman c0 = gm.bf.unitController.getChessman (points [0]);
    Chessman c1 = gm.bf.unitController.getChessman (points [1]);

    // StrikeBack is added after resetBattlefield instead of through the builder, so testData's
    // two-component layout stays the same across the three strike-back cases.
    ConditionData strikeBack = new ConditionData ();
    strikeBack.name = "StrikeBack";
    c0.cm.addCondition (strikeBack, null);
    c1.cm.addCondition (strikeBack, null);

    yield return pass ("heroIdle");

    test (c0.hp, c0.maxHp - 1 - 1, "Turn1 strike back damage + Turn2 attack ; clear enemy strike back in Turn1 " + c0.hp);
    test (c1.hp, c1.maxHp - 1, "Turn1 attack, clear enemy strike back in Turn1 ; Turn2 got no strike back damage from enemy " + c1.hp);
    test (c0.cm.getConditions<ICanCounterAttack> ().Count, 0, "strike back should be removed");
    test (c1.cm.getConditions<ICanCounterAttack> ().Count, 0, "strike back should be removed");
    test (c0.getComponents<IDidTakeDamage> ().Count, 1, "should not be removed");
    test (c1.getComponents<IDidTakeDamage> ().Count, 1, "should not be removed");
  }

  /// <summary>
  /// Same setup as testStrikeBack2, but DispelStrike is non-eternal on both sides. Now both units
  /// are expected at 97. The hero keeps its StrikeBack while the dungeon loses its own. The
  /// dungeon's DispelStrike component count drops to 0, while the hero's stays 1.
  /// </summary>
  IEnumerator testStrikeBack3 () {
    Vector3 [] points = { new Vector3 (2f, 2f), new Vector3 (3f, 2f) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = testData (1, 99f, "AttackNearOne", false).toJson ();
    startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
    startData [1].customize = testData (1, 99f, "AttackNearOne", false).toJson ();
    resetBattlefield (startData);

    Chessman c0 = gm.bf.unitController.getChessman (points [0]);
    Chessman c1 = gm.bf.unitController.getChessman (points [1]);

    ConditionData strikeBack = new ConditionData ();
    strikeBack.name = "StrikeBack";
    c0.cm.addCondition (strikeBack, null);
    c1.cm.addCondition (strikeBack, null);

    yield return pass ("heroIdle");

    test (c0.hp, c0.maxHp - 1 - 1, "Turn1 strike back damage + Turn2 attack ; clear enemy strike back in Turn1 " + c0.hp);
    test (c1.hp, c1.maxHp - 1 - 1, "Turn1 attack, not clear enemy strike back in Turn1 ; Turn2 got strike back damage from enemy " + c1.hp);
    test (c0.cm.getConditions<ICanCounterAttack> ().Count, 1, "strike back should not be removed");
    test (c1.cm.getConditions<ICanCounterAttack> ().Count, 0, "strike back should be removed");
    test (c0.getComponents<IDidTakeDamage> ().Count, 1, "should not be removed");
    test (c1.getComponents<IDidTakeDamage> ().Count, 0, "should be removed");
  }

  /// <summary>
  /// The hero at x=0 has a PenetrationAttack with range 4 (from testData) plus an added DualStrike.
  /// Four dungeon units with hp 1 and a time-1 Shield line up at x=1 to 4. The single remaining
  /// chessman expected afterwards is the outcome the "should kill all" message names.
  /// </summary>
  IEnumerator testPenetrationAttack () {
    Vector3 [] points = { new Vector3 (0, 2f), new Vector3 (1f, 2f), new Vector3 (2f, 2f), new Vector3 (3f, 2f), new Vector3 (4f, 2f) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = testData (1, 99f, "PenetrationAttack", false).toJson ();
    startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
    startData [1].customize = shieldData (1, 1).toJson ();
    startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Dungeon);
    startData [2].customize = shieldData (1, 1).toJson ();
    startData [3] = new DungeonChessmanStartData ("0", points [3], DCPlayer.Camp.Dungeon);
    startData [3].customize = shieldData (1, 1).toJson ();
    startData [4] = new DungeonChessmanStartData ("0", points [4], DCPlayer.Camp.Dungeon);
    startData [4].customize = shieldData (1, 1).toJson ();
    resetBattlefield (startData);

    Chessman c0 = gm.bf.unitController.getChessman (points [0]);

    ConditionData dualData = new ConditionData ();
    dualData.name = "DualStrike";
    c0.cm.addCondition (dualData, null);

    yield return pass ("heroIdle");

    test (gm.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.All).Count, 1, "should kill all");

  }

  /// <summary>
  /// A lone hero with a non-eternal DispelStrike is targeted twice by the ImpDispel leader action
  /// at its own point. The first use is expected to strip the component (count 0). After an eternal
  /// copy is attached by hand, the second use is expected to leave it in place (count 1).
  /// </summary>
  IEnumerator testDispel () {
    Vector3 [] points = { new Vector3 (2, 2) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = testData (1, 1, "AttackNearOne", false).toJson ();
    resetBattlefield (startData);

    List<ChessmanData> l = new List <ChessmanData>();
    l.Add(dispelLeader());
    // The dispel leader is passed as the second argument of resetHeroHand, and the first
    // useLeaderSkillOn argument is 0, so that leader has to be the first in the list.
    resetHeroHand(null, l);

    Chessman c0 = gm.bf.unitController.getChessman (points [0]);
    yield return useLeaderSkillOn (0, points [0], 0);

    test (c0.getComponents<IDidTakeDamage> ().Count, 0, "should be removed " + c0.getComponents <IDidTakeDamage> ().Count);

    ChessmanComponentData data = new ChessmanComponentData ();
    data.type = ChessmanComponent.Type.DidTakeDamage;
    data.name = "DispelStrike";
    data.param = new Dictionary <string, string> ();
    // This is written as lowercase "true", while testData writes eternal through bool.ToString,
    // which gives "True" or "False".
    data.param["eternal"] = "true";
    c0.addComponent (data, null);
    yield return useLeaderSkillOn (0, points [0], 0);
  
    test (c0.getComponents<IDidTakeDamage> ().Count, 1, "should not be removed");
  }

  /// <summary>
  /// The hero (power 99, hp 1, penetrating) kills a dungeon unit that carries a Descendant die
  /// component with range "Self". The expected count of 1 remaining chessman matches the message
  /// that the descendant summon must not take effect.
  /// </summary>
  IEnumerator testDidDieEvent1 () {
    Vector3 [] points = { new Vector3 (2, 2), new Vector3 (4f, 2) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = testData (99, 1, "PenetrationAttack", false).toJson ();
    startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
    // The summonData literal is passed through unchanged as the Descendant component's summonData
    // parameter.
    startData [1].customize = descendantChessman ("Self", "[[\"1\"]]").toJson ();
    resetBattlefield (startData);
    yield return pass ("heroIdle");
    test (gm.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.All).Count, 1, "descendant should not work");
  }

  /// <summary>
  /// The hero (power 99, hp 1) kills an adjacent dungeon unit that has a power-99 Detonation die
  /// component. Expecting 1 chessman left is how the test checks the message that detonation must
  /// not work.
  /// </summary>
  IEnumerator testDidDieEvent2 () {
    Vector3 [] points = { new Vector3 (2, 2), new Vector3 (3f, 2) };
    DungeonChessmanStartData [] startData = new DungeonChessmanStartData [points.Length];
    startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
    startData [0].customize = testData (99, 1, "AttackNearOne", false).toJson ();
    startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
    startData [1].customize = detonationChessman ().toJson ();
    resetBattlefield (startData);
    yield return pass ("heroIdle");
    test (gm.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.All).Count, 1, "detonation should not work");
  }


  /// <summary>
  /// Starts from defaultChessmanData and sets both hp and maxHp to hp. It adds one Shield condition
  /// whose time parameter is the float rendered as a string, for example 3f becomes "3".
  /// </summary>
  ChessmanData shieldData (float hp, float time) {
    ChessmanData d = defaultChessmanData ();
    d.hp = d.maxHp = hp;
    d.conditions = new ConditionData [1];
    d.conditions [0] = new ConditionData ();
    d.conditions [0].name = "Shield";
    d.conditions [0].param = new Dictionary <string, string> ();
    d.conditions [0].param ["time"] = time.ToString ();
    return d;
  }

  /// <summary>
  /// Replaces any default components and conditions with exactly one AttackNearOne combat
  /// component, given no param dictionary, and one parameterless StrikeBack condition. hp is fixed
  /// at 99.
  /// </summary>
  ChessmanData strikeBackData (float power) {
    ChessmanData d = defaultChessmanData ();
    d.power = d.originalPower = power;
    d.hp = d.maxHp = 99f;
    d.components = new ChessmanComponentData [1];
    d.components [0] = new ChessmanComponentData ();
    d.components [0].type = ChessmanComponent.Type.UnitCombat;
    d.components [0].name = "AttackNearOne";
    d.conditions = new ConditionData [1];
    d.conditions [0] = new ConditionData ();
    d.conditions [0].name = "StrikeBack";
    return d;
  }

  /// <summary>
  /// Always produces exactly two components, and several tests depend on that. Index 0 is the
  /// combat component with range "4". Index 1 is the DispelStrike damage-taken component. Its
  /// eternal flag is bool.ToString, so true becomes "True".
  /// </summary>
  ChessmanData testData (float power, float hp, string combatName, bool eternal) {
    ChessmanData d = defaultChessmanData ();
    d.power = d.originalPower = power;
    d.hp = d.maxHp = hp;
    d.components = new ChessmanComponentData [2];
    d.components [0] = new ChessmanComponentData ();
    d.components [0].type = ChessmanComponent.Type.UnitCombat;
    d.components [0].name = combatName;
    d.components [0].param = new Dictionary <string, string> ();
    d.components [0].param ["range"] = "4";
    d.components [1] = new ChessmanComponentData ();
    d.components [1].type = ChessmanComponent.Type.DidTakeDamage;
    d.components [1].name = "DispelStrike";
    d.components [1].param = new Dictionary <string, string> ();
    d.components [1].param ["eternal"] = eternal.ToString();
    return d;
  }

  /// <summary>
  /// The leader's only component is an ActionOnPoint action naming ImpDispel, so useLeaderSkillOn
  /// with component index 0 runs that action.
  /// </summary>
  ChessmanData dispelLeader() {
    ChessmanData d = defaultLeaderData ();
    d.components = new ChessmanComponentData [1];
    d.components [0] = new ChessmanComponentData ();
    d.components [0].type = ChessmanComponent.Type.ChessmanAction;
    d.components [0].name = "ActionOnPoint";
    d.components [0].param = new Dictionary <string, string> ();
    d.components [0].param ["name"] = "ImpDispel";
    return d;
  }

  /// <summary>
  /// MoveToBattlefield sits first and the DidDie component second. The range and summonData strings
  /// are stored as given, with no validation.
  /// </summary>
  ChessmanData descendantChessman (string range, string summonData) {
    ChessmanData d = defaultChessmanData ();
    d.components = new ChessmanComponentData [2];
    d.components [0] = new ChessmanComponentData ();
    d.components [0].type = ChessmanComponent.Type.ChessmanAction;
    d.components [0].name = "MoveToBattlefield";
    d.components [1] = new ChessmanComponentData ();
    d.components [1].type = ChessmanComponent.Type.DidDie;
    d.components [1].name = "Descendant";
    d.components [1].param = new Dictionary <string, string> ();
    d.components [1].param ["range"] = range;
    d.components [1].param ["summonData"] = summonData;
    return d;
  }

  /// <summary>
  /// Gives the unit only a MoveToBattlefield action and a Detonation DidDie component with power
  /// "99". No conditions are set beyond whatever defaultChessmanData supplies.
  /// </summary>
  ChessmanData detonationChessman () {
    ChessmanData d = defaultChessmanData ();
    d.components = new ChessmanComponentData [2];
    d.components [0] = new ChessmanComponentData ();
    d.components [0].type = ChessmanComponent.Type.ChessmanAction;
    d.components [0].name = "MoveToBattlefield";
    d.components [1] = new ChessmanComponentData ();
    d.components [1].type = ChessmanComponent.Type.DidDie;
    d.components [1].name = "Detonation";
    d.components [1].param = new Dictionary <string, string> ();
    d.components [1].param ["power"] = "99";
    return d;
  }
}
