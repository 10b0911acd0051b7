/*
 * A Chaos condition that lasts only until a battle ends. Activation subscribes it to BattleEnd and
 * deactivation unsubscribes it. The first BattleEnd it receives makes it remove itself from its
 * owner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

//　混乱１ターン　[一回混乱]
public class ChaosOneTurn : Chaos, IGPEventHandler
{
    public ChaosOneTurn() : base()
    {
    }

    public override int getWeight()
    {
        return 106;
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_chaos_one_turn_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_chaos_one_turn_desc");
    }

    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        // Registration is global, so BattleEnd events are delivered here whichever unit they
        // concern.
        gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }
    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }

    //　IGPEventHandler
    public bool shouldExecuteEvent(GPEvent e)
    {
        // No filtering is done, so any BattleEnd it receives ends the condition.
        return true;
    }

    //　IGPEventHandler
    public IEnumerator onReceiveEvent(GPEvent e)
    {
        // Removal goes through the owner's condition manager.
        _chessman.cm.removeCondition(this);
        yield return null;
    }
}
