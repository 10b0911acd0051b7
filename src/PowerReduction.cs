/// <summary>
/// Lowers power by reductionPower, 1 unless the data gives another value.
/// </summary>
public class PowerReduction : Condition, IModifyPower {
    /// <summary>
    /// Read from _conditionData.param in onAddToChessman after the base call; with no param or no
    /// reductionPower key it stays 1.
    /// </summary>
    protected float reductionPower = 1;

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
        if (_conditionData.param != null && _conditionData.param.ContainsKey("reductionPower")) {
            reductionPower = float.Parse(_conditionData.param["reductionPower"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_power_reduction_title").Replace("{num}", reductionPower.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_power_reduction_desc").Replace("{num}", reductionPower.ToString());
    }

    public override Condition.Category getCategory() {
        return Condition.Category.ModifyPower;
    }

    public override int getWeight() {
        return WPowerReduction;
    }

    protected override void _activate() {
        // Activation and deactivation both have the chessman recompute its power, as the reduction
        // starts or stops applying.
        _chessman.updatePower();
    }

    protected override void _deactivate() {
        _chessman.updatePower();
    }

    public float updatePower(float oldPower) {
        // Subtracts with no floor: oldPower 1 and reductionPower 3 give -2.
        return oldPower - reductionPower;
    }
}
