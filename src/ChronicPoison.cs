/*
 * Registering for BattleEnd happens only while the condition is active, and each BattleEnd event
 * then runs onReceiveEvent, which deals damage through takeDamage with no attacking chessman;
 * AcutePoison reuses this flow and removes itself afterwards.
 */
using System.Collections;

/// <summary>
/// Poison that deals its damage, 1 unless the data gives another value, at every battle end
/// until it is removed. Each dose is a condition of its own, so doses add up.
/// </summary>
public class ChronicPoison : Condition, IPoison, IGPEventHandler {
    protected float damage = 1;

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
        // float.Parse throws on a damage param that is not a number.
        if (_conditionData.param != null && _conditionData.param.ContainsKey("damage")) {
            damage = float.Parse(_conditionData.param["damage"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_chronic_poison_title").Replace("{num}", damage.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_chronic_poison_desc").Replace("{num}", damage.ToString());
    }

    public override Condition.Category getCategory() {
        return Condition.Category.Poison;
    }

    public override int getWeight() {
        return WChronicPoison;
    }

    protected override void _activate() {
        // Each dose registers itself, so two doses deal two separate hits.
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate() {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }

    public bool shouldExecuteEvent(GPEvent e) {
        // A unit already at 0 hp takes no more poison.
        return _chessman.hp > 0;
    }

    public virtual IEnumerator onReceiveEvent(GPEvent e) {
        GamePlayManager gm = GamePlayManager.instance;
        // The condition is the damage source and the chessman is null; power is then set to this
        // dose, e.g. 2 for the param "2".
        Hashtable damageData = gm.eventCenter.getDefaultDamageData(null, this, _chessman);
        damageData["power"] = damage;
        yield return _chessman.takeDamage((Chessman)null, damageData);
    }
}
