/*
 * Lowers its chessman's power by reductionPower until the next battle end, when the condition
 * removes itself through _chessman.cm. Activation refreshes power before subscribing to BattleEnd;
 * deactivation unsubscribes and refreshes again.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Hibernation : Condition, IModifyPower, IGPEventHandler {
    private float reductionPower = 1f;

    protected override void initParam(Dictionary<string, string> param) {
        if (param != null && param.ContainsKey("reductionPower")) {
            reductionPower = float.Parse(param["reductionPower"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_hibernation_title").Replace("{num}", reductionPower.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_hibernation_desc").Replace("{num}", reductionPower.ToString());
    }

    public override Condition.Category getCategory() {
        return Condition.Category.ModifyPower;
    }

    public override int getWeight() {
        return 108;
    }

    protected override void _activate() {
        _chessman.updatePower();
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
        _chessman.updatePower();
    }

    public bool shouldExecuteEvent(GPEvent e) {
        return true;
    }

    public IEnumerator onReceiveEvent(GPEvent e) {
        // Any received event removes the condition without checking its type; only BattleEnd is
        // registered.
        _chessman.cm.removeCondition(this);
        yield return null;
    }
    
    public float updatePower(float oldPower) {
        // With the default 1, power 4 becomes 3; the result is not clamped, so power 0 becomes -1.
        return oldPower - reductionPower;
    }
}
