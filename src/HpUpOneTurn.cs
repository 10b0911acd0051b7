/*
 * Raises its chessman's max hp by the ExtraHp amount for a single battle. base._activate applies
 * the bonus before subscribing to BattleEnd, and on that event the condition removes itself
 * through _chessman.cm; deactivation lets the base refresh max hp and then unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;

public class HpUpOneTurn : ExtraHp, IGPEventHandler {
    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_hp_up_one_turn_title").Replace("{num}", additionMaxHp.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_hp_up_one_turn_desc").Replace("{num}", additionMaxHp.ToString());
    }

    public override int getWeight() {
        return 102;
    }

    protected override void _activate() {
        base._activate();
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate() {
        base._deactivate();
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }

    public bool shouldExecuteEvent(GPEvent e) {
        return true;
    }

    public IEnumerator onReceiveEvent(GPEvent e) {
        // The type check keeps any other event from removing the condition.
        if (e.type == ChessmanComponent.Type.BattleEnd) {
            _chessman.cm.removeCondition(this);
        }
        yield return null;
    }
}
