/*
 * An aura-applied condition that can turn a hit into a miss. With the configured percent chance,
 * it sets isMiss on damage that would otherwise land. The percent is read from the condition data
 * when the condition is attached.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;

//　呪いのオーラ効果　[一定確率で攻撃が失敗する]
public class CurseAuraEffect : AuraCondition, IModifyDamage
{
    /// <summary>
    /// Chance on a 0–100 scale; stays 50 unless a "percent" parameter is given.
    /// </summary>
    float percent = 50;

    public CurseAuraEffect() : base()
    {
    }

    public override int getWeight()
    {
        return 100;
    }

    public override Category getCategory()
    {
        return Category.ModifyDamage;
    }

    public override void onAddToChessman(Chessman chessman, object data,IAddonSender sender)
    {
        base.onAddToChessman(chessman,data,sender);

        ConditionData conditionData = data as ConditionData;
        if (conditionData.param != null && conditionData.param.ContainsKey("percent"))
        {
            percent = float.Parse(conditionData.param["percent"]);
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_curse_aura_effect_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_curse_aura_effect_desc").Replace("{percent}",percent.ToString());
    }

    public override string getAddonIconName()
    {
        // Returning null gives this condition no icon name.
        return null;
    }

    public Hashtable modifyDamageData(Hashtable damageData)
    {
        // A hit that is already a miss is skipped, so this effect never rolls twice and never
        // turns a miss back into a hit.
        bool isMiss = (bool)damageData["isMiss"];
        if (isMiss == false)
        {
            // Example with percent 50: a roll of 20 makes the attack miss, and a roll of 80 lets
            // it through.
            isMiss = percent > DCUtility.RandomRange(0, 100);
            if (isMiss)
            {
                damageData["isMiss"] = true;
            }
        }
        return damageData;
    }
}
