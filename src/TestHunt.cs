/*
 * Runs gameplay test cases for the Hunt component, which is attached under DidEnterBattlefield to
 * a hero card played from hand. startTest waits for the heroIdle state, then runs each case as a
 * nested coroutine inside its own named group, so one case finishes before the next rebuilds the
 * board. Every case follows the same order: resetBattlefield with customized start data,
 * resetHeroHand with one hunter card, pass back to heroIdle, play that card, then count one camp's
 * units and compare the count with the expected number. The private builders return ChessmanData,
 * which is serialized with toJson into each start entry's customize field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Derives from GamePlayTestScript, from which gm, the board and hand reset helpers, pass,
/// playHandChessmanOn and the test assertion are inherited.
/// </summary>
public class TestHunt : GamePlayTestScript {
    public TestHunt() {
    }
    
    public override System.Collections.IEnumerator startTest() {
        // The first reset must not run before the game reaches heroIdle, so the whole run waits
        // for that state first.
        yield return waitForState("heroIdle");
        startTestCaseGroup("Test with all higher-power enemies");
        // Yielding on StartCoroutine suspends here until the case coroutine finishes, so
        // endTestCaseGroup closes the group only after the case's assertion has run.
        yield return StartCoroutine(testWithAllHigherPowerEnemies());
        endTestCaseGroup();
        
        startTestCaseGroup("Test with all lower-power enemies");
        yield return StartCoroutine(testWithAllLowerPowerEnemies());
        endTestCaseGroup();
        
        startTestCaseGroup("Test with all identical-power enemies");
        yield return StartCoroutine(testWithAllIdenticalPowerEnemies());
        endTestCaseGroup();
        
        startTestCaseGroup("Test with all higher-power friends");
        yield return StartCoroutine(testWithAllHigherPowerFriends());
        endTestCaseGroup();
        
        startTestCaseGroup("Test with no enemy around");
        yield return StartCoroutine(testWithNoEnemyAround());
        endTestCaseGroup();
        
        startTestCaseGroup("Test with all mascots");
        yield return StartCoroutine(testWithAllMascots());
        endTestCaseGroup();
        
        startTestCaseGroup("Test with power aura");
        yield return StartCoroutine(testWithPowerAura());
        endTestCaseGroup();
        
        startTestCaseGroup("Test with enrage");
        yield return StartCoroutine(testWithEnrage());
        endTestCaseGroup();
        
        startTestCaseGroup("Test with elite");
        yield return StartCoroutine(testWithElite());
        endTestCaseGroup();
    }
    
    /// <summary>
    /// Eight dungeon units of power 4 surround the center cell, and a hunter of power 1 is played
    /// on (2,2). The expected count of 7 means Hunt removes exactly one of the eight stronger
    /// neighbours, not all of them.
    /// </summary>
    private System.Collections.IEnumerator testWithAllHigherPowerEnemies() {
        // Indices 0 to 7 are the eight cells around (2,2) in a 3x3 block, and index 8 is the
        // center, which is left empty for the played card.
        Vector3[] points = new Vector3[] {
            new Vector3(1, 1),
            new Vector3(2, 1),
            new Vector3(3, 1),
            new Vector3(1, 2),
            new Vector3(3, 2),
            new Vector3(1, 3),
            new Vector3(2, 3),
            new Vector3(3, 3),
            new Vector3(2, 2)
        };
        // Using length 8 rather than points.Length keeps the center point out of the loop, so no
        // unit is placed on the landing cell.
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
        for (int i = 0; i < startData.Length; ++i) {
            // Every unit shares id "0", and its stats and components come from the customize JSON
            // set on the next line.
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(4, 4, 4).toJson();
        }
        resetBattlefield(startData);
        
        var cm = new List<ChessmanData>();
        // The hunter has power 1, against neighbours of power 4.
        cm.Add(huntChessmanData(1, 4, 4));
        resetHeroHand(cm);
        
        // pass drives the game back to heroIdle, the state in which a hand card can be played.
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[8]);
        
        // Units are counted at the ImmuneLeaderSkill filter level, like every case here except the
        // mascot case.
        var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // 8 placed minus 1 hunted leaves 7.
        test(cList.Count, startData.Length - 1, "Should destroy enemies with higher power");
    }
    
    /// <summary>
    /// The ring is the same as before, but the neighbours have power 1 and the hunter has power 4.
    /// All 8 must remain, so Hunt takes no target that is weaker than the hunter.
    /// </summary>
    private System.Collections.IEnumerator testWithAllLowerPowerEnemies() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 1),
            new Vector3(2, 1),
            new Vector3(3, 1),
            new Vector3(1, 2),
            new Vector3(3, 2),
            new Vector3(1, 3),
            new Vector3(2, 3),
            new Vector3(3, 3),
            new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
        for (int i = 0; i < startData.Length; ++i) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(1, 4, 4).toJson();
        }
        resetBattlefield(startData);
        
        var cm = new List<ChessmanData>();
        cm.Add(huntChessmanData(4, 4, 4));
        resetHeroHand(cm);
        
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[8]);
        
        var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // The expected value is the full 8, meaning nothing was removed.
        test(cList.Count, startData.Length, "Shouldn't destroy one enemy with lower power");
    }
    
    /// <summary>
    /// Both sides have power 4, and all 8 enemies must stay, so equal power does not make a unit a
    /// target.
    /// </summary>
    private System.Collections.IEnumerator testWithAllIdenticalPowerEnemies() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 1),
            new Vector3(2, 1),
            new Vector3(3, 1),
            new Vector3(1, 2),
            new Vector3(3, 2),
            new Vector3(1, 3),
            new Vector3(2, 3),
            new Vector3(3, 3),
            new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
        for (int i = 0; i < startData.Length; ++i) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(4, 4, 4).toJson();
        }
        resetBattlefield(startData);
        
        var cm = new List<ChessmanData>();
        cm.Add(huntChessmanData(4, 4, 4));
        resetHeroHand(cm);
        
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[8]);
        
        var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        test(cList.Count, startData.Length, "Shouldn't destroy enemies with identical power");
    }
    
    /// <summary>
    /// The ring of power-4 units belongs to the hero camp, so the power-1 hunter is surrounded by
    /// stronger units that are all allies.
    /// </summary>
    private System.Collections.IEnumerator testWithAllHigherPowerFriends() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 1),
            new Vector3(2, 1),
            new Vector3(3, 1),
            new Vector3(1, 2),
            new Vector3(3, 2),
            new Vector3(1, 3),
            new Vector3(2, 3),
            new Vector3(3, 3),
            new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
        for (int i = 0; i < startData.Length; ++i) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultData(4, 4, 4).toJson();
        }
        resetBattlefield(startData);
        
        var cm = new List<ChessmanData>();
        cm.Add(huntChessmanData(1, 4, 4));
        resetHeroHand(cm);
        
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[8]);
        
        // The hero camp is counted here, not the dungeon camp, because the ring units are allies.
        var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // The hero count is the 8 pre-placed allies plus the hunter itself, which makes 9.
        test(cList.Count, startData.Length + 1, "Shouldn't destroy friends");
    }
    
    /// <summary>
    /// Five power-4 enemies fill row y=0 from x=0 to x=4, while the hunter lands at (2,2), two rows
    /// from the nearest of them. All five must survive, so Hunt does not reach that far.
    /// </summary>
    private System.Collections.IEnumerator testWithNoEnemyAround() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),
            new Vector3(1, 0),
            new Vector3(2, 0),
            new Vector3(3, 0),
            new Vector3(4, 0),
            new Vector3(2, 2)
        };
        // With length 5, points[5] is left over as the landing cell.
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[5];
        for (int i = 0; i < startData.Length; ++i) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(4, 4, 4).toJson();
        }
        resetBattlefield(startData);
        
        var cm = new List<ChessmanData>();
        cm.Add(huntChessmanData(1, 4, 4));
        resetHeroHand(cm);
        
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[5]);
        
        var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // The expected value is the full 5, meaning no distant enemy was removed.
        test(cList.Count, startData.Length, "Shouldn't destroy remote enemies");
    }
    
    /// <summary>
    /// Eight mascots with power 5 and 99 hp surround the power-1 hunter. They outpower it, yet none
    /// may be taken.
    /// </summary>
    private System.Collections.IEnumerator testWithAllMascots() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 1),
            new Vector3(2, 1),
            new Vector3(3, 1),
            new Vector3(1, 2),
            new Vector3(3, 2),
            new Vector3(1, 3),
            new Vector3(2, 3),
            new Vector3(3, 3),
            new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
        for (int i = 0; i < startData.Length; ++i) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            // Mascot units are built without the MoveToBattlefield action, unlike defaultData.
            startData[i].customize = mascotChessmanData().toJson();
        }
        resetBattlefield(startData);
        
        var cm = new List<ChessmanData>();
        cm.Add(huntChessmanData(1, 4, 4));
        resetHeroHand(cm);
        
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[8]);
        
        // This case counts with the All level rather than ImmuneLeaderSkill, the level every other
        // case in this class uses.
        var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All);
        test(cList.Count, startData.Length, "Shouldn't destroy mascot");
    }
    
    /// <summary>
    /// A power-2 enemy at (1,2) and a hero-camp aura unit at (3,2) sit on either side of the
    /// hunter's landing cell at (2,2). The expected result is that no dungeon unit remains.
    /// </summary>
    private System.Collections.IEnumerator testWithPowerAura() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 2),
            new Vector3(3, 2),
            new Vector3(2, 2)
        };
        // Only two entries are placed, so points[2] stays free for the hunter.
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(2, 4, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        // The argument 2 becomes the aura's additionPower; the aura unit's own power stays fixed
        // at 4.
        startData[1].customize = powerAuraChessmanData(2).toJson();
        resetBattlefield(startData);
        
        var cm = new List<ChessmanData>();
        cm.Add(huntChessmanData(1, 4, 4));
        resetHeroHand(cm);
        
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[2]);
        
        var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        test(cList.Count, 0, "Should destroy enemies");
    }
    
    /// <summary>
    /// A single power-4 enemy carrying Enrage (amount 2) sits next to the landing cell. The power-1
    /// hunter must still remove it, leaving 1 - 1 = 0.
    /// </summary>
    private System.Collections.IEnumerator testWithEnrage() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 2),
            new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // Enrage is attached under DidTakeDamage, so this case checks that Hunt removes the unit
        // outright.
        startData[0].customize = enrageChessmanData(2).toJson();
        resetBattlefield(startData);
        
        var cm = new List<ChessmanData>();
        cm.Add(huntChessmanData(1, 4, 4));
        resetHeroHand(cm);
        
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[1]);
        
        var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        test(cList.Count, startData.Length - 1, "Should destroy one enemy");
    }
    
    /// <summary>
    /// A single power-4 enemy carrying the Elite condition is placed next to the landing cell. A
    /// plain unit in the same setup is removed, but this one must stay, so the expected count is 1.
    /// </summary>
    private System.Collections.IEnumerator testWithElite() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 2),
            new Vector3(2, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // Apart from the Elite condition, eliteChessmanData builds the same stats and action as
        // defaultData.
        startData[0].customize = eliteChessmanData(4, 4, 4).toJson();
        resetBattlefield(startData);
        
        var cm = new List<ChessmanData>();
        cm.Add(huntChessmanData(1, 4, 4));
        resetHeroHand(cm);
        
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[1]);
        
        var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        test(cList.Count, startData.Length, "Shouldn't destroy elite");
    }
    
    /// <summary>
    /// Builds a plain unit with a single MoveToBattlefield action and no conditions.
    /// </summary>
    private ChessmanData defaultData(float power, float hp, float maxHp) {
        ChessmanData cData = new ChessmanData();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        // power and originalPower are set together, so both start at the same value.
        cData.power = cData.originalPower = power;
        cData.hp = hp;
        cData.maxHp = maxHp;
        
        cData.components = new ChessmanComponentData[1];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cData.components[0].name = "MoveToBattlefield";
        
        return cData;
    }
    
    /// <summary>
    /// Builds the same unit as defaultData plus a Hunt component under DidEnterBattlefield. The
    /// action sits at index 0 and Hunt at index 1.
    /// </summary>
    private ChessmanData huntChessmanData(float power, float hp, float maxHp) {
        ChessmanData cData = new ChessmanData();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        cData.power = cData.originalPower = power;
        cData.hp = hp;
        cData.maxHp = maxHp;
        
        cData.components = new ChessmanComponentData[2];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cData.components[0].name = "MoveToBattlefield";
        cData.components[1] = new ChessmanComponentData();
        cData.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        cData.components[1].name = "Hunt";
        
        return cData;
    }
    
    /// <summary>
    /// The power argument is the aura bonus, not the unit's own power; the unit's power and hp are
    /// fixed at 4.
    /// </summary>
    private ChessmanData powerAuraChessmanData(float power) {
        ChessmanData cData = new ChessmanData();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        cData.power = cData.originalPower = 4;
        cData.hp = cData.maxHp = 4;
        
        cData.components = new ChessmanComponentData[2];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cData.components[0].name = "MoveToBattlefield";
        cData.components[0].param = new Dictionary<string, string>();
        // Only this builder gives MoveToBattlefield an id parameter.
        cData.components[0].param["id"] = "0";
        cData.components[1] = new ChessmanComponentData();
        cData.components[1].type = ChessmanComponent.Type.Aura;
        cData.components[1].name = "PowerAura";
        cData.components[1].param = new Dictionary<string, string>();
        // Component parameters are string-valued, so the float is stored as text.
        cData.components[1].param["additionPower"] = power.ToString();
        
        return cData;
    }
    
    /// <summary>
    /// Builds a unit with no MoveToBattlefield action, only the Enrage component; amount is stored
    /// as text in its parameter.
    /// </summary>
    private ChessmanData enrageChessmanData(float amount) {
        ChessmanData cData = new ChessmanData();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        cData.power = cData.originalPower = 4;
        cData.hp = cData.maxHp = 4;
        
        cData.components = new ChessmanComponentData[1];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.DidTakeDamage;
        cData.components[0].name = "Enrage";
        cData.components[0].param = new Dictionary<string, string>();
        cData.components[0].param["amount"] = amount.ToString();
        
        return cData;
    }
    
    /// <summary>
    /// Builds a unit with no components at all; the Mascot condition, power 5 and 99 hp are all
    /// that define it.
    /// </summary>
    private ChessmanData mascotChessmanData() {
        ChessmanData cData = new ChessmanData();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        cData.power = cData.originalPower = 5;
        cData.hp = cData.maxHp = 99;
        
        cData.conditions = new ConditionData[1];
        cData.conditions[0] = new ConditionData();
        cData.conditions[0].name = "Mascot";
        
        return cData;
    }
    
    /// <summary>
    /// Returns defaultData's fields plus an Elite condition, so the elite case differs from a plain
    /// higher-power target only by that condition.
    /// </summary>
    private ChessmanData eliteChessmanData(float power, float hp, float maxHp) {
        ChessmanData cData = new ChessmanData();
        cData.id = "0";
        cData.type = Chessman.ChessmanType.Unit;
        cData.atlas = "chessman atlas 0";
        cData.sprite = "chessman 0";
        cData.power = cData.originalPower = power;
        cData.hp = hp;
        cData.maxHp = maxHp;
        
        cData.components = new ChessmanComponentData[1];
        cData.components[0] = new ChessmanComponentData();
        cData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cData.components[0].name = "MoveToBattlefield";
        
        cData.conditions = new ConditionData[1];
        cData.conditions[0] = new ConditionData();
        cData.conditions[0].name = "Elite";
        
        return cData;
    }
}
