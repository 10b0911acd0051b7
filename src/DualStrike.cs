using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The unit fights twice in each battle: after its first combat it may fight again once. Repeats
/// merge into one.
/// </summary>
public class DualStrike : Condition, ICanCombatAgain, IGPEventHandler {
    protected bool _struckAgain;

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_dual_strike_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_dual_strike_desc");
    }

    public override Condition.Category getCategory() {
        return Condition.Category.CanCombatAgain;
    }

    public override int getWeight() {
        return WDualStrike;
    }

    public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight) {
        return _mergeByLast(conditionWithSameWeight);
    }

    public bool canCombatAgain() {
        if (_struckAgain) {
            return false;
        }
        _struckAgain = true;
        return true;
    }

    protected override void _activate() {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
    }

    protected override void _deactivate() {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
    }

    public bool shouldExecuteEvent(GPEvent e) {
        return true;
    }

    /// <summary>
    /// Each battle start gives the second combat back.
    /// </summary>
    public virtual IEnumerator onReceiveEvent(GPEvent e) {
        _struckAgain = false;
        yield return null;
    }
}
