/*
 * Gives its chessman extra power only during a battle, driven by BattleStart and BattleEnd events.
 * Activation clears isBattleTurn and subscribes, BattleStart sets it and plays an aura effect, any
 * other received event clears it, and each event ends with a power refresh that reads the flag
 * through updatePower. The eternal param makes the condition undispellable, switches its title and
 * appends a no-dispel note to its description.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Focus : Condition, IModifyPower, IGPEventHandler {
    private bool isBattleTurn;
    private float additionPower = 1f;
    private bool eternal;

    protected override void initParam(Dictionary<string, string> param) {
        if (param != null) {
            if (param.ContainsKey("eternal")) {
                eternal = bool.Parse(param["eternal"]);
            }

            if (param.ContainsKey("additionPower")) {
                additionPower = float.Parse(param["additionPower"]);
            }
        }
    }

    /// <summary>
    /// Without the "eternal" param the field stays false, so the condition can be dispelled.
    /// </summary>
    public override bool canBeDispelled() {
        return !eternal;
    }

    public override string getBattleTitle() {
        DCLocalization dc = DCLocalization.instance;
        if (eternal) {
            return dc.Get("battleinfo_focus_eternal_title").Replace("{num}", additionPower.ToString());
        } else {
            return dc.Get("battleinfo_focus_title").Replace("{num}", additionPower.ToString());
        }
    }

    public override string getBattleDescription() {
        DCLocalization dc = DCLocalization.instance;
        if (eternal) {
            return dc.Get("battleinfo_focus_desc").Replace("{num}", additionPower.ToString()) + dc.Get("battleinfo_no_dispel");
        } else {
            return dc.Get("battleinfo_focus_desc").Replace("{num}", additionPower.ToString());
        }
    }

    public override Condition.Category getCategory() {
        return Condition.Category.ModifyPower;
    }

    public override int getWeight() {
        return 109;
    }

    protected override void _activate() {
        isBattleTurn = false;
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
        gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
        _chessman.updatePower();
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
        _chessman.updatePower();
    }

    public bool shouldExecuteEvent(GPEvent e) {
        // A chessman with no hp left returns false here, which is the only hp check in this class.
        return _chessman.hp > 0;
    }

    public IEnumerator onReceiveEvent(GPEvent e) {
        if (e.type == ChessmanComponent.Type.BattleStart) {
            isBattleTurn = true;
            GamePlayManager gm = GamePlayManager.instance;
            GameObject fx = gm.resourcePool.getNextObject("power aura");
            fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
            // The one second wait comes before the power refresh, so the bonus applies after the
            // effect starts.
            yield return new WaitForSeconds(1);
        } else {
            // Only BattleStart and BattleEnd are registered, so this branch handles BattleEnd.
            isBattleTurn = false;
        }
        _chessman.updatePower();
        yield return null;
    }
    
    public float updatePower(float oldPower) {
        return isBattleTurn ? oldPower + additionPower : oldPower;
    }
}
