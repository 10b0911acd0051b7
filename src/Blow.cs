/*
 * A critical strike that fires only against a wounded target. It checks the target's hp first and
 * hands the random roll and bonus to CriticalStrike.modifyDamageData. The title and description
 * keys can be replaced through parameters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

//　打撃　[相手の体力が減っていると発動]
public class Blow : CriticalStrike
{
    protected string battleTitleKey = "battleinfo_blow_title_50";
    protected string battleDescKey = "battleinfo_blow_desc";

    public Blow() : base()
    {

    }

    public override int getWeight()
    {
        return 104;
    }

    protected override void initParam(Dictionary<string, string> param)
    {
        // The base call runs first so that power and percent are parsed before the key overrides
        // are read.
        base.initParam(param);
        if (param != null)
        {
            if (param.ContainsKey("battleTitleKey"))
            {
                battleTitleKey = param["battleTitleKey"];
            }
            if (param.ContainsKey("battleDescKey"))
            {
                battleDescKey = param["battleDescKey"];
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get(battleTitleKey).Replace("{num}", power.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get(battleDescKey).Replace("{num}", power.ToString()).Replace("{percent}", percent.ToString());
    }

    public override Hashtable modifyDamageData(Hashtable willTakeDamageData)
    {
        Chessman damageTarget = null;
        // A missing "target" entry, or one that is not a Chessman, leaves damageTarget null and
        // the data unchanged.
        if (willTakeDamageData.Contains("target"))
        {
            damageTarget = willTakeDamageData["target"] as Chessman;
        }

        if (damageTarget == null)
        {
            return willTakeDamageData;
        }

        // Example: at 9/10 hp the base roll runs, while at 10/10 hp the damage data passes through
        // with no critical chance.
        if (damageTarget.hp < damageTarget.maxHp)
        {
            return base.modifyDamageData(willTakeDamageData);
        }

        return willTakeDamageData;
    }
}
