using System.Collections;

/// <summary>
/// Strike back that removes itself when the battle turn ends.
/// </summary>
public class StrikeBackOneTurn : StrikeBack, IGPEventHandler {
    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_strike_back_one_turn_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_strike_back_one_turn_desc");
    }

    public override int getWeight() {
        return WStrikeBackOneTurn;
    }

    protected override void _activate() {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate() {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }

    public bool shouldExecuteEvent(GPEvent e) {
        return true;
    }

    public IEnumerator onReceiveEvent(GPEvent e) {
        // Asks the chessman's condition manager to drop this condition, then yields once and
        // finishes.
        _chessman.cm.removeCondition(this);
        yield return null;
    }
}
