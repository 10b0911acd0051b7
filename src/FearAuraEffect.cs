/// <summary>
/// Lowers its chessman's power by reductionPower, 2 unless the "reductionPower" param sets it,
/// replacing the updatePower of PowerAuraEffect rather than adding to it.
/// </summary>
public class FearAuraEffect : PowerAuraEffect {
    private float reductionPower = 2;

    public override int getWeight() {
        return WFearAuraEffect;
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_fear_aura_effect_title").Replace("{num}", reductionPower.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_fear_aura_effect_desc").Replace("{num}", reductionPower.ToString());
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
        ConditionData conditionData = data as ConditionData;
        if (conditionData.param != null && conditionData.param.ContainsKey("reductionPower")) {
            reductionPower = float.Parse(conditionData.param["reductionPower"]);
        }
    }

    public override float updatePower(float oldPower) {
        // The base result is not used: with the default 2, power 5 becomes 3 and power 1 becomes
        // -1, as nothing clamps at zero.
        return oldPower - reductionPower;
    }
}
