/*
 * Makes a PowerReduction last one battle turn. Activating also subscribes to BattleEnd, and any
 * event that reaches the handler removes the condition through its chessman's cm.
 */
using System.Collections;

/// <summary>
/// A power reduction that removes itself when the battle turn ends.
/// </summary>
public class PowerReductionOneTurn : PowerReduction, IGPEventHandler {
    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_power_reduction_one_turn_title").Replace("{num}", reductionPower.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_power_reduction_one_turn_desc").Replace("{num}", reductionPower.ToString());
    }

    public override int getWeight() {
        return WPowerReductionOneTurn;
    }

    protected override void _activate() {
        base._activate();
        // Registered after base._activate, which has already had the chessman recompute power with
        // the reduction applied.
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate() {
        base._deactivate();
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }

    /// <summary>
    /// Only BattleEnd is registered here, so that is the event this accepts without checking.
    /// </summary>
    public bool shouldExecuteEvent(GPEvent e) {
        return true;
    }

    public IEnumerator onReceiveEvent(GPEvent e) {
        _chessman.cm.removeCondition(this);
        yield return null;
    }
}
