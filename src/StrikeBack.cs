using System.Collections.Generic;

/// <summary>
/// The unit strikes back at every attacker within its combat's reach. Repeats merge into one.
/// </summary>
public class StrikeBack : Condition, ICanCounterAttack {
    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_strike_back_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_strike_back_desc");
    }

    public override Condition.Category getCategory() {
        return Condition.Category.CanCounterAttack;
    }

    public override int getWeight() {
        return WStrikeBack;
    }

    public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight) {
        return _mergeByLast(conditionWithSameWeight);
    }

    public bool canCounterAttack() {
        return true;
    }
}
