/*
 * Keeps its owner from fighting until a battle ends. Combat is reported as disabled, and the
 * condition subscribes to BattleEnd while active. On the first BattleEnd it receives, it removes
 * itself from its owner's DisableCombat category.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

//　気絶　[１ターン行動不可]
public class Stunned : Condition, IDisableCombat, IGPEventHandler
{
    public Stunned() : base()
    {
    }

    public override int getWeight()
    {
        // Weight 102, which sets it apart from Shackled's 101 in the same DisableCombat category.
        return 102;
    }

    public override Category getCategory()
    {
        return Category.DisableCombat;
    }

    public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight)
    {
        // Stacked conditions of the same weight are reduced through _mergeByFirst.
        return _mergeByFirst(conditionWithSameWeight);
    }

    public override void onAddToChessman(Chessman chessman, object data ,IAddonSender sender)
    {
        base.onAddToChessman(chessman,data,sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_stunned_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_stunned_desc");
    }

    public override string getAddonIconName()
    {
        return "state stunned";
    }

    //　IDisableCombat
    public bool combatDisabled()
    {
        return true;
    }

    public bool shouldExecuteEvent(GPEvent e)
    {
        // Any delivered BattleEnd, whatever unit it concerns, ends the stun.
        return true;
    }

    public IEnumerator onReceiveEvent(GPEvent e)
    {
        // This removal goes through the category-taking overload, which the other self-removing
        // conditions do not use.
        _chessman.cm.removeCondition(Category.DisableCombat, this);
        yield return null;
    }

    protected override void _activate()
    {
        // Registered on activation and unregistered on deactivation, so a stun that is removed
        // early stops receiving events.
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }
}
