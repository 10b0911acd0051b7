/*
 * Alternates its chessman between fighting and resting across battles by listening to combat and
 * battle-end events from the game's event center. A UnitCombat event from its own chessman marks
 * it HadAttacked. At BattleEnd, HadAttacked becomes Resting and Resting becomes Attackable, while
 * Attackable stays as it is. combatDisabled is true only while Resting, and the addon icon is
 * shown only then. Example: a chessman that fights in battle 1 sits out battle 2 and can fight
 * again in battle 3.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Intermittent : Condition, IDisableCombat, IGPEventHandler
{
    #region Local Static Variables
    // Constants
    public enum IntermittentState { Attackable, HadAttacked, Resting }

    // Static Readonly

    // Static Variables
    #endregion

    #region Instance Variables
    private IntermittentState intermittentState;
    #endregion

    #region Properties
    #endregion

    #region Local Static Methods
    #endregion

    #region Static Methods
    #endregion

    #region Methods
    public override void onAddToChessman (Chessman chessman, System.Object data, IAddonSender sender)
    {
        base.onAddToChessman (chessman, data, sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_intermittent_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_intermittent_desc");
    }

    public override string getAddonIconName ()
    {
        if (getState() == IntermittentState.Resting)
        {
            return "state intermittent";
        }
        else
        {
            return null;
        }
    }

    public override Category getCategory()
    {
        return Category.DisableCombat;
    }

    /// <summary>
    /// Weight 100 shares the DisableCombat list with Defenders at 103.
    /// </summary>
    public override int getWeight ()
    {
        return 100;
    }

    public bool shouldExecuteEvent(GPEvent e)
    {
        return true;
    }

    /// <summary>
    /// Handles both registered event types. The combat check compares the sending component's
    /// chessman with this one, so fights by other units are ignored.
    /// </summary>
    public IEnumerator onReceiveEvent(GPEvent e)
    {
        ChessmanComponent cComp = e.sender as ChessmanComponent;
        if (e.type == ChessmanComponent.Type.UnitCombat && cComp.getChessman() == _chessman)
        {
            setState(IntermittentState.HadAttacked);
        }
        if (e.type == ChessmanComponent.Type.BattleEnd)
        {
            if (getState() == IntermittentState.HadAttacked)
            {
                setState(IntermittentState.Resting);
            }
            else if (getState() == IntermittentState.Resting)
            {
                setState(IntermittentState.Attackable);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Registration and the reset to Attackable happen together, so each activation starts with the
    /// chessman able to fight.
    /// </summary>
    protected override void _activate()
    {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);

        intermittentState = IntermittentState.Attackable;
    }

    protected override void _deactivate()
    {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }

    public bool combatDisabled()
    {
        if (intermittentState == IntermittentState.Attackable || intermittentState == IntermittentState.HadAttacked)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public IntermittentState getState(){
        return intermittentState;
    }

    /// <summary>
    /// Every state change refreshes the chessman's icon, since the icon depends on whether the
    /// state is Resting.
    /// </summary>
    private void setState(IntermittentState newState)
    {
        intermittentState = newState;
        _chessman.updateAddonIcon();
    }
    #endregion
}
