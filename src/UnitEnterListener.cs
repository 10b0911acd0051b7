/*
 * Base for reacting when some other chessman enters the battlefield. shouldExecuteEvent passes an
 * event from any chessman but this one while this one is alive and checkTarget accepts the
 * newcomer. onReceiveEvent then runs perform to completion. As written, checkTarget accepts
 * everyone and perform waits one frame; subclasses override both.
 */
using System;
using System.Collections;

using UnityEngine;

public class UnitEnterListener : ChessmanComponent , IDidEnterBattlefield
{
    public UnitEnterListener()
    {
    }
    
    // ChessmanComponent
    protected override void _activate ()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.DidEnterBattlefield , this);
    }

    protected override void _deactivate ()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.DidEnterBattlefield , this);
    }

    
    public override bool shouldExecuteEvent ( GPEvent e )
    {
        Chessman who = e.sender as Chessman;
        
        if (who == null) return false;
        
        // This chessman's own entry never triggers the listener.
        if (who == _chessman) return false;
        
        if (_chessman.hp <= 0) return false;
        
        if (!checkTarget(who)) return false;
        
        return true;
    }
    
    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        Chessman target = e.sender as Chessman;
        
        // Yielding on perform keeps the event handling open until the subclass's effect has
        // finished.
        yield return StartCoroutine(perform(GamePlayManager.instance , target));
    }
    
    
    // handler
    protected virtual bool checkTarget ( Chessman target )
    {
        return true;
    }

    protected virtual IEnumerator perform ( GamePlayManager gm , Chessman target )
    {
        yield return null;
    }
}
