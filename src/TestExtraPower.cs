/*
 * Runs gameplay checks on how condition-based power bonuses change the power of a single hero-camp
 * chessman placed at (2, 2). startTest waits for heroIdle and then runs each case inside a named
 * test-case group. Every case rebuilds the board with resetBattlefield, passes to heroIdle, reads
 * the chessman back from gm.bf.unitController and records its power. It then adds or removes
 * conditions through the chessman's cm and compares power or condition counts with test. The
 * private builders at the end produce the chessman and condition payloads, and each condition
 * carries its amount as a string under the additionPower key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestExtraPower : GamePlayTestScript {

	public TestExtraPower() { }

	/// <summary>
	/// Each StartCoroutine is yielded, so a case finishes before the next one starts, and each
	/// group is closed with endTestCaseGroup before the next group opens.
	/// </summary>
	public override IEnumerator startTest() {
		// Waits for the first heroIdle state before any case resets the board.
		yield return waitForState("heroIdle");
        
        startTestCaseGroup("Test add and remove power");
		// Runs the same add-then-remove check at three sizes: with 100, the first assertion
		// expects oldPower + 100 and the second expects oldPower again.
		yield return StartCoroutine(testChangePower(1));
		yield return StartCoroutine(testChangePower(10));
		yield return StartCoroutine(testChangePower(100));
        endTestCaseGroup();

        startTestCaseGroup("Test merge");
		yield return StartCoroutine(testMerge());
        endTestCaseGroup();

        startTestCaseGroup("Test when dispelled");
        yield return StartCoroutine(testWhenDispelled());
        endTestCaseGroup();

        startTestCaseGroup("Test with power aura effect");
        yield return StartCoroutine(testwithPowerAuraEffect1());
        yield return StartCoroutine(testwithPowerAuraEffect2());
        yield return StartCoroutine(testwithPowerAuraEffect3());
        yield return StartCoroutine(testwithPowerAuraEffect4());
        endTestCaseGroup();

        startTestCaseGroup("Test power up one turn");
        yield return StartCoroutine(testPowerUpOneTurn(1));
        endTestCaseGroup();

        startTestCaseGroup("Test power up one turn with extra power");
        yield return StartCoroutine(testPowerUpOneTurnWithExtraPower1());
        yield return StartCoroutine(testPowerUpOneTurnWithExtraPower2());
        endTestCaseGroup();

        startTestCaseGroup("Test power up one turn with power aura effect");
        yield return StartCoroutine(testPowerUpOneTurnWithPowerAuraEffect1());
        yield return StartCoroutine(testPowerUpOneTurnWithPowerAuraEffect2());
        endTestCaseGroup();
	}

	/// <summary>
	/// Adds one ExtraPower condition and then removes it through the handle that addCondition
	/// returned. The case passes if power rises by exactly powerAmount and then returns to the
	/// value read before the add.
	/// </summary>
	private IEnumerator testChangePower(float powerAmount) {
		var points = new Vector3[] { new Vector3(2, 2) };
		var amount = powerAmount;
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// Power 1, hp 4 and maxHp 4, serialized to JSON because customize holds the chessman's
		// data as text.
		startData[0].customize = defaultData(1, 4, 4).toJson();
		resetBattlefield(startData);
		// The chessman is looked up only after this pass, once the reset board has reached
		// heroIdle.
		yield return pass("heroIdle");
		var c = gm.bf.unitController.getChessman(points[0]);
		// The baseline is read from the live chessman rather than taken from defaultData, so every
		// check compares a change against this value.
		float oldPower = c.power;
		// The returned Condition is kept because removeCondition below needs that same handle.
		Condition extraPower = c.cm.addCondition(extraPowerData(amount), null);
		// One-second pause between changing conditions and reading power; every check in this file
		// follows such a wait or a pass.
		yield return new WaitForSeconds(1);
		test(c.power, oldPower + amount, "Chessman's power should be increased");
		c.cm.removeCondition(extraPower);
		yield return new WaitForSeconds(1);
		test(c.power, oldPower, "Chessman's power should be reverted");
    }

	/// <summary>
	/// Adds two ExtraPower conditions of 1 each. It expects power at oldPower + 2 and two separate
	/// IModifyPower conditions, meaning the second add stacks instead of merging into the first.
	/// </summary>
	private IEnumerator testMerge() {
		var points = new Vector3[] { new Vector3(2, 2) };
		var amount = 1;
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(1, 4, 4).toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");
		var c = gm.bf.unitController.getChessman(points[0]);
        float oldPower = c.power;
		c.cm.addCondition(extraPowerData(amount), null);
		yield return new WaitForSeconds(1);
        c.cm.addCondition(extraPowerData(amount), null);
        yield return new WaitForSeconds(1);
        test(c.power, oldPower + amount * 2, "Should add max hp twice");
        test(c.cm.getConditions<IModifyPower>().Count, 2, "There should be 2 conditions");
	}

    /// <summary>
    /// Applies ExtraPower, then uses the hero's dispel leader on the chessman's square. It expects
    /// power back at the baseline and no IModifyPower condition left.
    /// </summary>
    private IEnumerator testWhenDispelled()
    {
		var points = new Vector3[] { new Vector3(2, 2) };
		var amount = 1;
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        // Puts the leader built by dispelLeaderData into the hero's hand setup, so
        // useLeaderSkillOn has a dispel skill to fire.
        resetHeroHand(null, new List<ChessmanData> { dispelLeaderData() });
        yield return pass("heroIdle");
        var c = gm.bf.unitController.getChessman(points[0]);
        float oldPower = c.power;
        c.cm.addCondition(extraPowerData(amount), null);
        yield return new WaitForSeconds(1);
        // Targets points[0], the chessman holding the ExtraPower condition; both checks run right
        // after this yield, with no extra wait.
        yield return useLeaderSkillOn(0, points[0]);
        test(c.power, oldPower, "Chessman's power should be reverted");
        test(c.cm.getConditions<IModifyPower>().Count, 0, "There should be no condition");
    }

    /// <summary>
    /// Adds ExtraPower 1 first and then PowerAuraEffect 2, and expects oldPower + 3. After only the
    /// ExtraPower handle is removed, it expects oldPower + 2.
    /// </summary>
    private IEnumerator testwithPowerAuraEffect1() {
        var points = new Vector3[] { new Vector3(2, 2) };
        var amountOfExtraPower = 1;
        var amountOfPowerAuraEffect = 2;
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        resetHeroHand(null, new List<ChessmanData> { dispelLeaderData() });
        yield return pass("heroIdle");
        var c = gm.bf.unitController.getChessman(points[0]);
        var oldPower = c.power;
        Condition extraPower = c.cm.addCondition(extraPowerData(amountOfExtraPower), null);
        yield return new WaitForSeconds(1);
        c.cm.addCondition(powerAuraEffectData(amountOfPowerAuraEffect), null);
        yield return new WaitForSeconds(1);
        test(c.power, oldPower + amountOfExtraPower + amountOfPowerAuraEffect, "Should add 2 kinds of hp");
        c.cm.removeCondition(extraPower);
        yield return new WaitForSeconds(1);
        test(c.power, oldPower + amountOfPowerAuraEffect, "Should remove extra power");
    }

    /// <summary>
    /// Uses the same add order as the first aura case but removes the PowerAuraEffect handle
    /// instead. The final check expects power to stay at oldPower + 3, so removing this condition
    /// through removeCondition is asserted to leave power unchanged.
    /// </summary>
    private IEnumerator testwithPowerAuraEffect2()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var amountOfExtraPower = 1;
        var amountOfPowerAuraEffect = 2;
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        resetHeroHand(null, new List<ChessmanData> { dispelLeaderData() });
        yield return pass("heroIdle");
        var c = gm.bf.unitController.getChessman(points[0]);
        var oldPower = c.power;
        c.cm.addCondition(extraPowerData(amountOfExtraPower), null);
        yield return new WaitForSeconds(1);
        Condition powerAuraEffect = c.cm.addCondition(powerAuraEffectData(amountOfPowerAuraEffect), null);
        yield return new WaitForSeconds(1);
        test(c.power, oldPower + amountOfExtraPower + amountOfPowerAuraEffect, "Should add 2 kinds of hp");
        c.cm.removeCondition(powerAuraEffect);
        yield return new WaitForSeconds(1);
        test(c.power, oldPower + amountOfExtraPower + amountOfPowerAuraEffect, "Shouldn't remove power aura effect");
    }

    /// <summary>
    /// Reverses the add order, with PowerAuraEffect 2 and then ExtraPower 1. It expects oldPower +
    /// 3, then oldPower + 2 once the ExtraPower handle is removed.
    /// </summary>
    private IEnumerator testwithPowerAuraEffect3()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var amountOfExtraPower = 1;
        var amountOfPowerAuraEffect = 2;
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        resetHeroHand(null, new List<ChessmanData> { dispelLeaderData() });
        yield return pass("heroIdle");
        var c = gm.bf.unitController.getChessman(points[0]);
        var oldPower = c.power;
        c.cm.addCondition(powerAuraEffectData(amountOfPowerAuraEffect), null);
        yield return new WaitForSeconds(1);
        Condition extraPower = c.cm.addCondition(extraPowerData(amountOfExtraPower), null);
        yield return new WaitForSeconds(1);
        test(c.power, oldPower + amountOfPowerAuraEffect + amountOfExtraPower, "Should add 2 kinds of hp");
        c.cm.removeCondition(extraPower);
        yield return new WaitForSeconds(1);
        test(c.power, oldPower + amountOfPowerAuraEffect, "Should remove extra power");
    }

    /// <summary>
    /// Uses the reversed order and removes the aura handle. As in the second aura case, power is
    /// expected to remain at oldPower + 3 after the removal.
    /// </summary>
    private IEnumerator testwithPowerAuraEffect4()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var amountOfExtraPower = 1;
        var amountOfPowerAuraEffect = 2;
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        resetHeroHand(null, new List<ChessmanData> { dispelLeaderData() });
        yield return pass("heroIdle");
        var c = gm.bf.unitController.getChessman(points[0]);
        var oldPower = c.power;
        Condition powerAuraEffect = c.cm.addCondition(powerAuraEffectData(amountOfPowerAuraEffect), null);
        yield return new WaitForSeconds(1);
        c.cm.addCondition(extraPowerData(amountOfExtraPower), null);
        yield return new WaitForSeconds(1);
        test(c.power, oldPower + amountOfPowerAuraEffect + amountOfExtraPower, "Should add 2 kinds of hp");
        c.cm.removeCondition(powerAuraEffect);
        yield return new WaitForSeconds(1);
        test(c.power, oldPower + amountOfPowerAuraEffect + amountOfExtraPower, "Shouldn't remove power aura effect");
    }

    /// <summary>
    /// Adds a PowerUpOneTurn bonus and expects power at oldPower + amount after one second. After
    /// the following pass to heroIdle, power is expected back at oldPower.
    /// </summary>
    private IEnumerator testPowerUpOneTurn(float powerAmount)
    {
		var points = new Vector3[] { new Vector3(2, 2) };
		var amount = powerAmount;
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(1, 4, 4).toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");
		var c = gm.bf.unitController.getChessman(points[0]);
		float oldPower = c.power;
		c.cm.addCondition(powerUpOneTurnData(amount), null);
		yield return new WaitForSeconds(1);
		test(c.power, oldPower + amount, "Chessman's power should be increased");
        // No removeCondition is called, so this second pass is what the test expects to end the
        // one-turn bonus.
        yield return pass("heroIdle");
        test(c.power, oldPower, "Chessman's power should be reverted");
    }

    /// <summary>
    /// Adds PowerUpOneTurn 1 and then ExtraPower 2, with no pause between them, and expects
    /// oldPower + 3. After the next heroIdle it expects oldPower + 2, so only the one-turn part
    /// should expire.
    /// </summary>
    private IEnumerator testPowerUpOneTurnWithExtraPower1()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var amountOfPowerUpOneTurn = 1;
        var amountOfExtraPower = 2;
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        yield return pass("heroIdle");
        var c = gm.bf.unitController.getChessman(points[0]);
        var oldPower = c.power;
        c.cm.addCondition(powerUpOneTurnData(amountOfPowerUpOneTurn), null);
        c.cm.addCondition(extraPowerData(amountOfExtraPower), null);
        yield return new WaitForSeconds(1);
        test(c.power, oldPower + amountOfPowerUpOneTurn + amountOfExtraPower, "Chessman's power should be increased");
        yield return pass("heroIdle");
        test(c.power, oldPower + amountOfExtraPower, "PowerUpOneTurn should be removed");
    }

    /// <summary>
    /// Uses the same amounts as the previous case with the add order swapped, so a result that
    /// depends on which condition arrives first would fail here.
    /// </summary>
    private IEnumerator testPowerUpOneTurnWithExtraPower2()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var amountOfPowerUpOneTurn = 1;
        var amountOfExtraPower = 2;
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        yield return pass("heroIdle");
        var c = gm.bf.unitController.getChessman(points[0]);
        var oldPower = c.power;
        c.cm.addCondition(extraPowerData(amountOfExtraPower), null);
        c.cm.addCondition(powerUpOneTurnData(amountOfPowerUpOneTurn), null);
        yield return new WaitForSeconds(1);
        test(c.power, oldPower + amountOfPowerUpOneTurn + amountOfExtraPower, "Chessman's power should be increased");
        yield return pass("heroIdle");
        test(c.power, oldPower + amountOfExtraPower, "PowerUpOneTurn should be removed");
    }

    /// <summary>
    /// Adds PowerUpOneTurn 1 and then a second condition worth 2. It expects oldPower + 3, then
    /// oldPower + 2 after the next heroIdle.
    /// </summary>
    private IEnumerator testPowerUpOneTurnWithPowerAuraEffect1()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var amountOfPowerUpOneTurn = 1;
        var amountOfPowerAuraEffect = 2;
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        yield return pass("heroIdle");
        var c = gm.bf.unitController.getChessman(points[0]);
        var oldPower = c.power;
        c.cm.addCondition(powerUpOneTurnData(amountOfPowerUpOneTurn), null);
        c.cm.addCondition(extraPowerData(amountOfPowerAuraEffect), null);
        yield return new WaitForSeconds(1);
        test(c.power, oldPower + amountOfPowerUpOneTurn + amountOfPowerAuraEffect, "Chessman's power should be increased");
        yield return pass("heroIdle");
        test(c.power, oldPower + amountOfPowerAuraEffect, "PowerUpOneTurn should be removed");
    }

    /// <summary>
    /// Swaps the order of the previous case, adding the 2-point condition first and PowerUpOneTurn
    /// 1 second, with the same expectations of oldPower + 3 and then oldPower + 2.
    /// </summary>
    private IEnumerator testPowerUpOneTurnWithPowerAuraEffect2()
    {
        var points = new Vector3[] { new Vector3(2, 2) };
        var amountOfPowerUpOneTurn = 1;
        var amountOfPowerAuraEffect = 2;
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        yield return pass("heroIdle");
        var c = gm.bf.unitController.getChessman(points[0]);
        var oldPower = c.power;
        c.cm.addCondition(extraPowerData(amountOfPowerAuraEffect), null);
        c.cm.addCondition(powerUpOneTurnData(amountOfPowerUpOneTurn), null);
        yield return new WaitForSeconds(1);
        test(c.power, oldPower + amountOfPowerUpOneTurn + amountOfPowerAuraEffect, "Chessman's power should be increased");
        yield return pass("heroIdle");
        test(c.power, oldPower + amountOfPowerAuraEffect, "PowerUpOneTurn should be removed");
    }

    /// <summary>
    /// Builds a plain unit chessman whose power and originalPower get the same value, so its
    /// current and original power start out equal.
    /// </summary>
    private ChessmanData defaultData(float power, float hp, float maxHp) {
		var d = new ChessmanData();
		d.id = "0";
		d.type = Chessman.ChessmanType.Unit;
		d.atlas = "chessman atlas 0";
		d.sprite = "chessman 0";
        d.power = d.originalPower = power;
		d.hp = hp;
		d.maxHp = maxHp;
		return d;
	}

    /// <summary>
    /// Builds the ExtraPower payload, writing the amount with float.ToString under additionPower,
    /// so 1f is stored as "1".
    /// </summary>
    private ConditionData extraPowerData(float power) {
        var d = new ConditionData();
        d.name = "ExtraPower";
        d.param = new Dictionary<string, string>();
        d.param.Add("additionPower", power.ToString());
        return d;
    }

    /// <summary>
    /// Uses the same additionPower layout as extraPowerData; only the condition name differs.
    /// </summary>
    private ConditionData powerUpOneTurnData(float power)
    {
        var d = new ConditionData();
        d.name = "PowerUpOneTurn";
        d.param = new Dictionary<string, string>();
        d.param.Add("additionPower", power.ToString());
        return d;
    }

    /// <summary>
    /// Builds the PowerAuraEffect payload in the same single-entry additionPower layout.
    /// </summary>
    private ConditionData powerAuraEffectData(float power) {
        var d = new ConditionData();
        d.name = "PowerAuraEffect";
        d.param = new Dictionary<string, string>();
        d.param.Add("additionPower", power.ToString());
        return d;
    }

    /// <summary>
    /// Builds a Leader with sp and maxSp set to 99 and one ChessmanAction component, ActionOnPoint.
    /// Its param names the ImpDispel action and passes that action its own settings;
    /// testWhenDispelled fires this through useLeaderSkillOn.
    /// </summary>
    private ChessmanData dispelLeaderData()
    {
        var d = new ChessmanData();
        d.type = Chessman.ChessmanType.Leader;
        d.atlas = "chessman atlas 0";
        d.sprite = "head hero mage";
        d.type = Chessman.ChessmanType.Leader;
        d.sp = d.maxSp = 99;
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.ChessmanAction;
        d.components[0].name = "ActionOnPoint";
        d.components[0].param = new Dictionary<string, string>();
        d.components[0].param["name"] = "ImpDispel";
        // The inner param is itself a JSON string stored inside the dictionary, which is why its
        // quotes are escaped.
        d.components[0].param["param"] = "{\"actionSP\": \"1\"}";
        return d;
    }
}
