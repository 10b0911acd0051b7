/*
 * Gives the owner a set chance to dodge hits. During late damage modification, an attack from an
 * IUnitCombat attacker that has not already missed can be turned into a miss with the set chance.
 * Both the preview path and the real path call modifyDamage, so each makes its own random roll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

//　回避　[一定の失敗率で攻撃が失敗する]
public class Dodging : Condition , ILateModifyDamage
{
    /// <summary>
    /// Dodge chance on a 0–100 scale.
    /// </summary>
    protected float percent = 50;

    public Dodging() : base()
    {
    }

    public override int getWeight()
    {
        return 102;
    }

    public override Category getCategory()
    {
        return Category.LateModifyDamage;
    }

    /// <summary>
    /// Only "percent" is read; Parse throws on malformed text.
    /// </summary>
    protected override void initParam(Dictionary<string, string> param)
    {
        if (param != null)
        {
            if (param.ContainsKey("percent"))
            {
                percent = float.Parse(param["percent"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_dodging_title");
    }

    public override string getBattleDescription()
    {
        string retStr = DCLocalization.instance.Get("battleinfo_dodging_desc");
        return retStr.Replace("{percent}",percent.ToString());
    }

    public override string getAddonIconName()
    {
        return null;
    }

    //　for ILateModifyDamageインターフェイス
    public Hashtable lateModifyDamageData(Hashtable damageData)
    {
        return modifyDamage(damageData);
    }
    /// <summary>
    /// The preview rolls independently of the real hit, so a previewed result may differ from the
    /// one that lands.
    /// </summary>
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

    /// <summary>
    /// Calls straight through to the base merge.
    /// </summary>
    public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight)
    {
        return base.mergeSameWeight(conditionWithSameWeight);
    }

    protected Hashtable modifyDamage(Hashtable damageData)
    {
        // With no IUnitCombat attacker in the table, the hit is never dodged.
        IUnitCombat attackerAddon = damageData["attackerAddon"] as IUnitCombat;
        if (attackerAddon != null)
        {
            // The unboxing cast requires isMiss to be a boxed bool. An existing miss is kept as it
            // is, with no roll.
            bool isMiss = (bool)damageData["isMiss"];
            if (isMiss == false)
            {
                // Example with percent 50: a roll of 10 sets isMiss, and a roll of 60 leaves it
                // false.
                bool getValue = percent > DCUtility.RandomRange(0, 100);
                if (getValue)
                {
                    damageData["isMiss"] = getValue;
                }
            }
        }
        return damageData;
    }
}
