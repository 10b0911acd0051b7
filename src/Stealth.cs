/*
 * Keeps its owner out of target selection until the owner attacks. The owner's own UnitCombat
 * event marks it as found, and its shadow tint is removed. Every other event it gets resets the
 * flag and reapplies the tint. Since it subscribes only to UnitCombat and BattleEnd, that other
 * event is BattleEnd, so each battle starts hidden again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

//　隠密　[被攻撃対象にならない]
public class Stealth : Condition, IModifyCombatTarget, IGPEventHandler
{
    /// <summary>
    /// True after the owner has fought in the current battle; wouldBeTarget reads it.
    /// </summary>
    protected bool gotMe;
    /// <summary>
    /// Semi-transparent black tint applied under the "Stealth" effect name.
    /// </summary>
    protected Color effectColor = new Color(0, 0, 0, 0.5f);

    public Stealth() : base()
    {
    }

    public override int getWeight()
    {
        return 101;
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
        return DCLocalization.instance.Get("battleinfo_stealth_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_stealth_desc");
    }

    public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight)
    {
        // Stacked conditions of the same weight are reduced through _mergeByFirst.
        return _mergeByFirst(conditionWithSameWeight);
    }

    /// <summary>
    /// -1 (Remove) keeps the unit out of the targets until it attacks; 0 leaves it a usual target.
    /// </summary>
    public int wouldBeTarget()
    {
        if (gotMe)
        {
            return 0;
        }
        return -1;
    }

    public bool shouldExecuteEvent(GPEvent e)
    {
        return true; //　BattleEnd時に選択状態リセット。
    }

    public virtual IEnumerator onReceiveEvent(GPEvent e)
    {
        ChessmanComponent c = e.sender as ChessmanComponent;
        if (e.type == ChessmanComponent.Type.UnitCombat)
        {
            // UnitCombat events from other units, or without a ChessmanComponent sender, change
            // nothing.
            if (c != null && ((Chessman)c.getChessman()).Equals(_chessman))
            {
                gotMe = true;
                _chessman.removeEffect("Stealth");
            }
 
        }else{
            gotMe = false;
            // The tint is reapplied only while the owner has an effect sprite.
            if(_chessman.effectSprite != null){
                _chessman.addEffect("Stealth", effectColor);
            }
        }
        yield return null;
    }

    protected override void _activate()
    {
        // The flag is cleared on each activation, so the owner starts out hidden.
        gotMe = false;
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
        gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
        // The tint is added here, and both the tint and the subscriptions are removed in
        // _deactivate.
        _chessman.addEffect("Stealth", effectColor);
    }
    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
        _chessman.removeEffect("Stealth");
    }
}
