/*
 * A Dodging condition that lasts one battle. Its chance defaults to 100 percent. It listens for
 * BattleEnd while active and removes itself from its owner on the first one it receives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

//　回避[一回]　[一回回避]
public class DodgingOneTurn : Dodging, IGPEventHandler
{
    public DodgingOneTurn() : base()
    {
    }

    public override int getWeight()
    {
        return 103;
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_dodging_oneturn_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_dodging_oneturn_desc").Replace("{percent}",percent.ToString());
    }

    protected override void initParam(Dictionary<string, string> param)
    {
        //　一回分の効果です。
        percent = 100;
        // Percent is set before the base parse, so a "percent" parameter still overrides the
        // default of 100.
        base.initParam(param);
    }

    protected override void _activate()
    {
        // The base activation runs before the BattleEnd subscription, and the base deactivation
        // runs before the unsubscription.
        base._activate();
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate()
    {
        base._deactivate();
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }

    //　IGPEventHandler
    public bool shouldExecuteEvent(GPEvent e)
    {
        // Every delivered event is accepted, so any BattleEnd removes the condition.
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
