/*
 * An enemy filter that removes the camp check entirely, so the owner may pick any unit, friend or
 * foe, as a combat target.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

//　混乱　[敵味方の区別なく攻撃対象にする]
public class Chaos : Condition, IEnemyFilter
{
    public Chaos() : base()
    {
    }

    public override int getWeight()
    {
        return 105;
    }

    public override Category getCategory()
    {
        return Category.EnemyFilter;
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman,data,sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_chaos_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_chaos_desc");
    }

    public override string getAddonIconName()
    {
        return "state chaos";
    }

    /// <summary>
    /// Stacked conditions of the same weight are reduced through _mergeByFirst.
    /// </summary>
    public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight)
    {
        return _mergeByFirst(conditionWithSameWeight);
    }

    //　IEnemyFilter
    public bool canBeCombatTarget(Chessman target)
    {
        // Every candidate is accepted, with no look at camp or tags.
        return true;
    }
}
