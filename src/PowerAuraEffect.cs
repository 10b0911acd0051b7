/// <summary>
/// The power aura's effect: raises power by additionPower, 1 unless the data gives another value.
/// </summary>
public class PowerAuraEffect : AuraCondition, IModifyPower {
    /// <summary>
    /// Read from the condition data's param in onAddToChessman; the default of 1 holds when param
    /// is missing or has no additionPower key.
    /// </summary>
    protected float additionPower = 1;

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
        ConditionData conditionData = data as ConditionData;
        if (conditionData.param != null && conditionData.param.ContainsKey("additionPower")) {
            additionPower = float.Parse(conditionData.param["additionPower"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_power_aura_effect_title").Replace("{num}", additionPower.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_power_aura_effect_desc").Replace("{num}", additionPower.ToString());
    }

    public override Condition.Category getCategory() {
        return Condition.Category.ModifyPower;
    }

    public override int getWeight() {
        return WPowerAuraEffect;
    }

    protected override void _activate() {
        // Activation and deactivation both call the chessman's updatePower, so power is recomputed
        // whenever the aura starts or stops applying.
        _chessman.updatePower();
    }

    protected override void _deactivate() {
        _chessman.updatePower();
    }

    /// <summary>
    /// Being virtual, it can be overridden by a derived aura; with oldPower 5 and additionPower 2
    /// it returns 7.
    /// </summary>
    public virtual float updatePower(float oldPower) {
        return oldPower + additionPower;
    }
}
