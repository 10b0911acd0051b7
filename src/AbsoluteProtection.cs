/*
 * Caps each incoming hit at a set ceiling. The power and critical parts of a damage table are each
 * lowered to the configured damage value when they exceed it. Late resolution and preview both go
 * through modifyDamage, so the preview shows the same capped numbers. Parameters read when the
 * condition is attached set the ceiling and whether the condition can be dispelled. They also
 * choose between two sets of localization keys for its texts.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;

//　護罩　[守護]
public class AbsoluteProtection : Condition, ILateModifyDamage
{
    /// <summary>
    /// When true, canBeDispelled returns false and the description gets the no-dispel suffix.
    /// </summary>
    bool eternal;
    public bool isForRainyKeelung;
    /// <summary>
    /// Ceiling for both power and critical per hit; defaults to 1 when no "damage" parameter is
    /// given.
    /// </summary>
    float damage = 1f;

    public AbsoluteProtection() : base()
    {
    }

    public override void onAddToChessman(Chessman chessman, object data,IAddonSender sender)
    {
        base.onAddToChessman(chessman, data,sender);

        ConditionData conditionData = data as ConditionData;
        // A null param map keeps all defaults, and each key is optional on its own. A malformed
        // value makes the Parse call throw.
        if (conditionData.param != null)
        {
            if (conditionData.param.ContainsKey("eternal"))
            {
                eternal = bool.Parse(conditionData.param["eternal"]);
            }
            if (conditionData.param.ContainsKey("damage"))
            {
                damage = float.Parse(conditionData.param["damage"]);
            }
            if (conditionData.param.ContainsKey("isForRainyKeelung"))
            {
                isForRainyKeelung = bool.Parse(conditionData.param["isForRainyKeelung"]);
            }
        }
    }

    public override bool canBeDispelled()
    {
        return !eternal;
    }

    public override string getBattleTitle()
    {
        DCLocalization loc = DCLocalization.instance;
        // Four title keys in all, picked by the eternal flag and then by isForRainyKeelung; every
        // one gets the ceiling substituted for {num}.
        if (eternal)
        {
            if (isForRainyKeelung)
            {
                return loc.Get("battleinfo_party_card_eternal_title").Replace("{num}", damage.ToString());
            }
            else
                return loc.Get("battleinfo_absolute_protection_eternal_title").Replace("{num}", damage.ToString());
        }
        else
        {
            if (isForRainyKeelung)
                return loc.Get("battleinfo_party_card_title").Replace("{num}", damage.ToString());
            else
                return loc.Get("battleinfo_absolute_protection_title").Replace("{num}", damage.ToString());
        }
    }

    public override string getBattleDescription()
    {
        DCLocalization loc = DCLocalization.instance;

        string retStr = "";
        if (isForRainyKeelung)
        {
            retStr = loc.Get("battleinfo_party_card_desc").Replace("{num}", damage.ToString());
        }
        else
        {
            retStr = loc.Get("battleinfo_absolute_protection_desc").Replace("{num}", damage.ToString());
        }

        // The no-dispel text is appended after either description, so it follows the dispel rule
        // rather than the wording choice.
        if (eternal)
        {
            retStr += loc.Get("battleinfo_no_dispel");
        }
        return retStr;
    }

    public override string getAddonIconName()
    {
        return "state defense";
    }

    public override Category getCategory()
    {
        return Category.LateModifyDamage;
    }

    public override int getWeight()
    {
        return WAbsoluteProtection;
    }


    //　ILateModifyDamage
    public Hashtable lateModifyDamageData(Hashtable damageData)
    {
        return modifyDamage(damageData);
    }
    public Hashtable preCalculateDamage(Hashtable damageData)
    {
        return modifyDamage(damageData);
    }
    /// <summary>
    /// Empty because this condition keeps no per-hit state between preview and real resolution.
    /// </summary>
    public void preCalculateStart()
    {
    }
    public void preCalculateEnd()
    {
    }

    protected Hashtable modifyDamage(Hashtable damageData)
    {
        // Both values are parsed from ToString, so any boxed numeric type in the table is
        // accepted.
        float power = float.Parse(damageData["power"].ToString());
        float critical = float.Parse(damageData["critical"].ToString());

        // Example with damage 1: power 3 becomes 1 and critical 2 becomes 1, while a power of 0.5
        // is left alone. Each part is capped separately, so a hit can still deal up to twice the
        // ceiling in total.
        if (power > damage)
        {
            damageData["power"] = damage;
        }
        if (critical > damage)
        {
            damageData["critical"] = damage;
        }

        return damageData;
    }
}
