/*
 * An enemy filter that widens whom the owner may fight. Units that carry a configured tag become
 * valid targets even when they are in the owner's own camp. Units of any other camp stay valid as
 * before.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

//　宿敵　[指定タグを持つ対象も攻撃対象にする]
public class Archenemy : Condition, IEnemyFilter
{
    /// <summary>
    /// Both defaults are replaced only when the matching parameter key is present.
    /// </summary>
    protected string targetTagName = "tag";
    protected float additionPower = 1f;

    public Archenemy() : base()
    {
    }

    public override int getWeight()
    {
        return 100;
    }

    public override Category getCategory()
    {
        return Category.EnemyFilter;
    }

    protected override void initParam(Dictionary<string, string> param)
    {
        if (param != null)
        {
            if (param.ContainsKey("tag"))
            {
                targetTagName = param["tag"];
            }
            if (param.ContainsKey("additionPower"))
            {
                // Parse throws on a value that is not a number.
                additionPower = float.Parse(param["additionPower"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_archenemy_title");
    }

    public override string getBattleDescription()
    {
        DCLocalization loc = DCLocalization.instance;
        string format = loc.Get("tag_format");
        // The tag name is itself a localization key; its text is wrapped in the shared tag format
        // before being placed into {tag}.
        string tag = string.Format(format, loc.Get(targetTagName));
        return loc.Get("battleinfo_archenemy_desc").Replace("{num}", additionPower.ToString()).Replace("{tag}", tag);
    }

    //　IEnemyFilter
    public bool canBeCombatTarget(Chessman target)
    {
        // The tag check comes first, so a tagged ally passes. Without the tag, only units whose
        // camp differs from the owner's are accepted.
        if (target.hasTag(targetTagName))
        {
            return true;
        }
        if (target.camp != _chessman.camp)
        {
            return true;
        }
        return false;
    }
}
