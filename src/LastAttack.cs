/*
 * A battle-order modifier that gives its owner the WShield constant as its order offset.
 * Activating it re-sorts the battlefield's unit order immediately.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

//　ラストアタック　[後攻]
public class LastAttack : Condition, IModifyBattleOrder
{
    public LastAttack() : base()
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
        return DCLocalization.instance.Get("battleinfo_lastattack_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_lastattack_desc");
    }

    //　interface
    public int getOrderOffset()
    {
        // The offset value is the WShield constant from the base class.
        return WShield;
    }

    //　override
    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        // Re-sorting on activation applies the offset to the current order.
        gm.bf.unitController.sortByOrder();
    }
}
