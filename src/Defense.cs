/*
 * Reduces the plain power of a hit by a flat amount during late damage modification. The critical
 * part is left untouched. Reduction applies only when the damage table's attackerAddon is an
 * IUnitCombat. Late resolution and preview share modifyDamage, so both show the same result.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;

//　ディフェンス　[攻撃を減弱させる]

public class Defense : Condition, ILateModifyDamage
{
    /// <summary>
    /// Flat amount subtracted from power; replaced by the "reduceAmount" parameter on attach.
    /// </summary>
    protected float reduceAmount = 1f;

    public Defense() : base()
    {
    }

    public override int getWeight()
    {
        return 100;
    }

    public override Category getCategory()
    {
        return Category.LateModifyDamage;
    }

    public override void onAddToChessman(Chessman chessman, object data,IAddonSender sender)
    {
        base.onAddToChessman(chessman,data,sender);

        ConditionData conditionData = data as ConditionData;
        // Parse throws on a malformed value; a missing key keeps 1.
        if (conditionData.param != null && conditionData.param.ContainsKey("reduceAmount"))
        {
            reduceAmount = float.Parse(conditionData.param["reduceAmount"]);
        }

    }

    public override string getBattleTitle()
    {
        string retStr = DCLocalization.instance.Get("battleinfo_defense_title");
        return retStr.Replace("{num}", System.Convert.ToString(reduceAmount));
    }

    public override string getBattleDescription()
    {
        string retStr = DCLocalization.instance.Get("battleinfo_defense_desc");
        return retStr.Replace("{num}", System.Convert.ToString(reduceAmount));
    }

    public override string getAddonIconName()
    {
        return "state defense";
    }

    //　for ILateModifyDamageインターフェイス
    public Hashtable lateModifyDamageData(Hashtable damageData)
    {
        return modifyDamage(damageData);
    }
    public Hashtable preCalculateDamage(Hashtable damageData)
    {
        return modifyDamage(damageData);
    }
    public void preCalculateStart()
    {
    }
    public void preCalculateEnd()
    {
    }

    protected Hashtable modifyDamage(Hashtable damageData)
    {
        // A missing key gives null from the Hashtable indexer, and a value of another type fails
        // the as-cast. Either way no reduction is made.
        IUnitCombat attackerAddon = damageData["attackerAddon"] as IUnitCombat;
        if (attackerAddon != null)
        {
            float power = (float)damageData["power"];
            // Example with reduceAmount 1: power 3 becomes 2 and power 0.5 becomes 0. Because
            // power is the upper bound, a negative reduceAmount can never raise the damage.
            power = Mathf.Clamp(power - reduceAmount, 0, power);
            damageData["power"] = power;
        }
        return damageData;
    }

    /// <summary>
    /// Exposes the configured reduction to other code.
    /// </summary>
    public float getReduceAmount()
    {
        return reduceAmount;
    }
}
