/*
 * Extends DualStrike so its effect lasts one battle turn: activating adds a BattleEnd subscription
 * on top of the base activation. The first BattleEnd event then removes this condition from its
 * chessman through the chessman's cm.
 */
using System.Collections;

/// <summary>
/// Dual strike that removes itself when the battle turn ends.
/// </summary>
public class DualStrikeOneTurn : DualStrike {
    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_dual_strike_one_turn_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_dual_strike_one_turn_desc");
    }

    public override int getWeight() {
        return WDualStrikeOneTurn;
    }

    protected override void _activate() {
        base._activate();
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate() {
        base._deactivate();
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        // BattleEnd is handled here and not forwarded; any other event type goes on to
        // DualStrike's own handling.
        if (e.type == ChessmanComponent.Type.BattleEnd) {
            _chessman.cm.removeCondition(this);
        } else {
            yield return base.onReceiveEvent(e);
        }
        yield return null;
    }
}
