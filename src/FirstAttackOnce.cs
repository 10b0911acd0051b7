/*
 * A FirstAttack that lasts until its owner has actually fought. While active, it listens for
 * BattleEnd and UnitCombat and records whether the owner entered combat. At a BattleEnd it removes
 * itself only if the owner did. A battle in which the owner never attacked therefore leaves the
 * effect in place. Deactivation re-sorts the unit order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

//　ファーストアタック一回　[一回先制]
public class FirstAttackOnce : FirstAttack, IGPEventHandler
{
    public FirstAttackOnce() : base()
    {
    }

    public override int getWeight()
    {
        return 101;
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_firstattack_once_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_firstattack_once_desc");
    }

    protected override void _activate()
    {
        base._activate();
        // The flag is cleared on each activation, so an attack made before the condition was
        // activated is not counted.
        attackThisTurn = false;
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
        // UnitCombat is received for every unit, which is why the handler compares the sender's
        // chessman to the owner.
        gm.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
        gm.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
        // Re-sorting after unsubscribing updates the unit order when this condition is
        // deactivated.
        gm.bf.unitController.sortByOrder();
    }

    /// <summary>
    /// Set by the owner's UnitCombat event; read at BattleEnd.
    /// </summary>
    private bool attackThisTurn;

    //　IGPEventHandler
    public bool shouldExecuteEvent(GPEvent e)
    {
        return true; //　BattleEndで自己削除
    }

    //　IGPEventHandler
    public IEnumerator onReceiveEvent(GPEvent e)
    {
        if (e.type == ChessmanComponent.Type.UnitCombat)
        {
            // Another unit's combat event leaves the flag as it is.
            ChessmanComponent comp = e.sender as ChessmanComponent;
            if (comp.getChessman() == _chessman)
            {
                attackThisTurn = true;
            }
        }
        else if (e.type == ChessmanComponent.Type.BattleEnd)
        {
            // Removed only when the owner fought; otherwise the flag stays false and the condition
            // waits for a later BattleEnd.
            if (attackThisTurn)
            {
                _chessman.cm.removeCondition(this);
            }
        }

        yield return null;
    }

}
