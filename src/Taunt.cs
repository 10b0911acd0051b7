/*
 * Makes its owner a target for combat selection. It does this through the IModifyCombatTarget hook
 * that Stealth also uses, but reports the opposite value.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

//　挑発　[標的化]
public class Taunt : Condition, IModifyCombatTarget
{
    public Taunt() : base()
    {
    }

    public override int getWeight()
    {
        return 100;
    }

    public override Category getCategory()
    {
        return Category.ModifyCombatTarget;
    }

    public override void onAddToChessman(Chessman chessman, object data,IAddonSender sender)
    {
        base.onAddToChessman(chessman,data,sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_taunt_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_taunt_desc");
    }

    public override string getAddonIconName()
    {
        return "state taunt";
    }

    public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight)
    {
        // Stacked conditions of the same weight are reduced through _mergeByFirst.
        return _mergeByFirst(conditionWithSameWeight);
    }

    public int wouldBeTarget()
    {
        // Returns a constant 1, set against Stealth's -1 for removal and 0 for a usual target.
        return 1; //　ターゲットになる。
    }
}
