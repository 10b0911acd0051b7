/*
 * Keeps the ExtraPower bonus for a single turn. Activation registers this condition with the
 * game's event center for BattleEnd, and deactivation unregisters it. The first event delivered
 * removes the condition from its chessman. The title and description fill {num} with
 * additionPower.
 */
using System.Collections;

/// <summary>
/// A power bonus that removes itself when the battle turn ends.
/// </summary>
public class PowerUpOneTurn : ExtraPower, IGPEventHandler {
    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_power_up_one_turn_title").Replace("{num}", additionPower.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_power_up_one_turn_desc").Replace("{num}", additionPower.ToString());
    }

    public override int getWeight() {
        return WPowerUpOneTurn;
    }

    protected override void _activate() {
        // The base activation runs before registering, and the base deactivation before
        // unregistering, so ExtraPower itself sets up and tears down the inherited bonus.
        base._activate();
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate() {
        base._deactivate();
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }

    public bool shouldExecuteEvent(GPEvent e) {
        // Every event is accepted. This condition registers only for BattleEnd, so whatever
        // reaches it ends the bonus.
        return true;
    }

    public IEnumerator onReceiveEvent(GPEvent e) {
        _chessman.cm.removeCondition(this);
        yield return null;
    }
}
