/*
 * Lowers the power in a damage data table by reduceAmount, 1 unless the param sets it, when the
 * attacker and target stand less than 2 apart.
 */
using System.Collections;
using JsonFx.Json;
using UnityEngine;

public class Shooter : Condition, IModifyDamage {
    private float reduceAmount = 1f;

    public override int getWeight() {
        return 101;
    }

    public override Condition.Category getCategory() {
        return Condition.Category.ModifyDamage;
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
        ConditionData conditionData = data as ConditionData;
        if (conditionData.param != null && conditionData.param.ContainsKey("reduceAmount")) {
            reduceAmount = float.Parse(conditionData.param["reduceAmount"]);
        }
    }

    public override string getBattleTitle() {
        string title = DCLocalization.instance.Get("battleinfo_shooter_title");
        return title.Replace("{num}", System.Convert.ToString(reduceAmount));
    }

    public override string getBattleDescription() {
        string desc = DCLocalization.instance.Get("battleinfo_shooter_desc");
        return desc.Replace("{num}", System.Convert.ToString(reduceAmount));
    }

    public Hashtable modifyDamageData(Hashtable willTakeDamageData) {
        Chessman attacker = willTakeDamageData["attacker"] as Chessman;
        Chessman target = willTakeDamageData["target"] as Chessman;
        // "power" must hold a boxed float; unboxing another type or a missing entry throws.
        float power = (float)willTakeDamageData["power"];
        // Adjacent points at distance 1, and diagonal ones at about 1.41, pass; points 2 apart do
        // not.
        if (attacker != null && target != null && Vector3.Distance(attacker.point, target.point) < 2f) {
            // Clamped at zero: power 3 with reduceAmount 1 gives 2, and power 0.5 gives 0.
            power = Mathf.Clamp(power - reduceAmount, 0, power);
            willTakeDamageData["power"] = power;
        }
        return willTakeDamageData;
    }
}
