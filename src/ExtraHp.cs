 
/// <summary>
/// Raises its chessman's max hp by additionMaxHp, 1 unless the "additionMaxHp" param gives another
/// value. updateMaxHp adds that amount to the value passed in, and activation and deactivation both
/// ask the chessman to update its max hp so the change takes and leaves effect. updateMaxHp is
/// virtual so subclasses such as Cover can put conditions around the bonus.
/// </summary>
public class ExtraHp : Condition, IModifyMaxHp {
    protected float additionMaxHp = 1;

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
        ConditionData conditionData = data as ConditionData;
        if (conditionData.param != null && conditionData.param.ContainsKey("additionMaxHp")) {
            additionMaxHp = float.Parse(conditionData.param["additionMaxHp"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_extra_hp_title").Replace("{num}", additionMaxHp.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_extra_hp_desc").Replace("{num}", additionMaxHp.ToString());
    }

    public override Condition.Category getCategory() {
        return Condition.Category.ModifyMaxHp;
    }

    public override int getWeight() {
        return 101;
    }

    protected override void _activate() {
        _chessman.updateMaxHp();
    }

    protected override void _deactivate() {
        _chessman.updateMaxHp();
    }

    public virtual float updateMaxHp(float oldMaxHp) {
        return oldMaxHp + additionMaxHp;
    }
}
