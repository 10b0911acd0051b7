/*
 * A battle-order modifier that moves its owner forward by the PWIP order offset. Activating it
 * re-sorts the battlefield's unit order at once, so the new offset takes effect without waiting
 * for another sort.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

//　ファーストアタック　[先制]
public class FirstAttack : Condition, IModifyBattleOrder
{
    public FirstAttack() : base()
    {
    }

    public override int getWeight()
    {
        return 100;
    }

    public override Category getCategory()
    {
        return Category.ModifyBattleOrder;
    }

    public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight)
    {
        // Stacked conditions of the same weight are reduced through _mergeByLast.
        return _mergeByLast(conditionWithSameWeight);
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman,data,sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_firstattack_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_firstattack_desc");
    }

    //　interface
    public int getOrderOffset()
    {
        // The offset is the PWIP constant from the base class.
        return PWIP;
    }

    //　override
    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        // Re-sorting here is what applies the offset to the current order.
        gm.bf.unitController.sortByOrder();
    }

}
