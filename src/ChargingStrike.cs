/*
 * Gives its chessman extra power while it has not attacked, tracked per battle through events.
 * BattleStart clears hasAttacked, a UnitCombat event sent by this chessman's own component sets
 * it, and BattleEnd decides whether the idle streak grows or resets and then refreshes power.
 * updatePower adds additionPower whenever hasAttacked is false, so the bonus holds from battle
 * start until the chessman fights.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChargingStrike : Condition, IModifyPower, IGPEventHandler {
    private bool hasAttacked = false;
    /// <summary>
    /// Counts consecutive battle ends without an attack; it only decides whether the aura effect
    /// plays.
    /// </summary>
    private int powerUpTurn;
    private float additionPower = 1f;

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
        ConditionData conditionData = data as ConditionData;
        if (conditionData.param != null && conditionData.param.ContainsKey("additionPower")) {
            additionPower = float.Parse(conditionData.param["additionPower"]);
        }
    }
    
    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_charging_strike_title").Replace("{num}", additionPower.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_charging_strike_desc").Replace("{num}", additionPower.ToString());
    }

    public override string getAddonIconName() {
        return null;
    }

    public override Condition.Category getCategory() {
        return Condition.Category.ModifyPower;
    }

    public override int getWeight() {
        return 102;
    }

    public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight) {
        return conditionWithSameWeight;
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
        gm.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
        gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
        // Starting true means no bonus until the first BattleStart clears the flag.
        hasAttacked = true;
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
        _chessman.updatePower();
    }

    public bool shouldExecuteEvent(GPEvent e) {
        return true;
    }

    public IEnumerator onReceiveEvent(GPEvent e) {
        if (e.type == ChessmanComponent.Type.UnitCombat && _chessman.hp > 0) {
            ChessmanComponent comp = e.sender as ChessmanComponent;
            // Only a UnitCombat event whose sender component belongs to this chessman counts;
            // other units' fights leave the flag alone.
            if (comp.getChessman() == _chessman) {
                hasAttacked = true;
            }
        } else if (e.type == ChessmanComponent.Type.BattleStart && _chessman.hp > 0) {
            hasAttacked = false;
        } else if (e.type == ChessmanComponent.Type.BattleEnd && _chessman.hp > 0) {
            if (!hasAttacked) {
                // The aura effect and the one second wait happen only on the first idle battle end
                // of a streak. Example: idle, idle, then attack gives powerUpTurn 1 with the
                // effect, 2 without it, then 0.
                if (powerUpTurn == 0) {
                    powerUpTurn++;
                    GamePlayManager gm = GamePlayManager.instance;
                    GameObject fx = gm.resourcePool.getNextObject("power aura");
                    fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
                    yield return new WaitForSeconds(1);
                } else {
                    powerUpTurn++;
                }
            } else {
                powerUpTurn = 0;
            }
            // Runs after the counter update whether or not the chessman attacked, so the bonus is
            // recomputed at every battle end.
            _chessman.updatePower();
        }
        yield return null;
    }

    public float updatePower(float oldPower) {
        if (hasAttacked) {
            return oldPower;
        }
        return oldPower + additionPower;
    }
}
