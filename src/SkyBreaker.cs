/*
 * Adds a power bonus that depends on the board. While active, it listens for the "on enchantment
 * change" notification and recomputes its chessman's power each time one arrives. updatePower, the
 * IModifyPower hook, adds the bonus only while the unit's own camp has at least one enchantment.
 * The size of the bonus comes from the condition data when that data gives one.
 */
using System.Collections.Generic;
using Quaritix;

/// <summary>
/// Raises power by additionPower, 1 unless the data gives another value, while an enchantment
/// of the unit's own camp is on the board. Each copy adds its own bonus.
/// </summary>
public class SkyBreaker : Condition, IModifyPower {
    private float additionPower = 1;

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
        // An "additionPower" parameter replaces the default of 1. float.Parse throws on text that
        // is not a number and reads the decimal separator of the current culture.
        if (_conditionData.param != null && _conditionData.param.ContainsKey("additionPower")) {
            additionPower = float.Parse(_conditionData.param["additionPower"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_sky_breaker_title").Replace("{num}", additionPower.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_sky_breaker_desc").Replace("{num}", additionPower.ToString());
    }

    public override Condition.Category getCategory() {
        return Condition.Category.ModifyPower;
    }

    public override int getWeight() {
        return WSkyBreaker;
    }

    protected override void _activate() {
        NotificationCenter.DefaultCenter().onNotification("on enchantment change", null, onEnchantmentChange);
        // Power is recomputed at once on activation, and again after unsubscribing on
        // deactivation, so the bonus changes without waiting for the next enchantment change.
        _chessman.updatePower();
    }

    protected override void _deactivate() {
        NotificationCenter.DefaultCenter().offNotification("on enchantment change", onEnchantmentChange);
        _chessman.updatePower();
    }

    private bool onEnchantmentChange(string notification, object sender, Dictionary<string, object> info) {
        _chessman.updatePower();
        // The handler always returns true to the notification center.
        return true;
    }

    public float updatePower(float oldPower) {
        List<Enchantment> own = GamePlayManager.instance.bf.enchantmentController.getEnchantments(_chessman.camp);
        // A null or empty list gives no bonus. Example: oldPower 3 and additionPower 1 with one
        // own enchantment gives 4; with none it gives 3.
        if (own != null && own.Count > 0) {
            return oldPower + additionPower;
        }
        return oldPower;
    }
}
