/*
 * Keeps its owner from fighting for as long as it is attached. It reports combat as disabled and
 * subscribes to no events. It never removes itself, so it ends only when other code removes it.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

//　束縛　[攻撃できない]
public class Shackled : Condition, IDisableCombat
{
    public Shackled() : base()
    {
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_shackled_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_shackled_desc");
    }

    public override string getAddonIconName()
    {
        return "state shackled";
    }

    public override int getWeight()
    {
        // Weight 101 within the DisableCombat category.
        return 101;
    }

    public override Category getCategory()
    {
        return Category.DisableCombat;
    }

    public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight)
    {
        // Same-weight entries are returned as they are, with no merging.
        return conditionWithSameWeight;
    }

    /// <summary>
    /// Empty: nothing is registered, so nothing needs to be undone in _deactivate.
    /// </summary>
    protected override void _activate()
    {
    }

    protected override void _deactivate()
    {
    }

    //　IDisableCombat
    public bool combatDisabled()
    {
        // Always true while the condition is attached.
        return true;
    }
}
