/*
 * A Defense that drops off after one battle. It uses its own weight, icon and texts. It also
 * subscribes to BattleEnd while active and removes itself from its owner on the first BattleEnd it
 * receives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

//　防具[一回]　[一回防禦]
public class DefenseOneTurn : Defense, IGPEventHandler
{
    public DefenseOneTurn() : base()
    {
    }

    public override int getWeight()
    {
        return 101;
    }

    public override string getAddonIconName()
    {
        return "state defense one turn";
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_defense_oneturn_title").Replace("{num}", reduceAmount.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_defense_oneturn_desc").Replace("{num}", reduceAmount.ToString());
    }

    //　IGPEventHandler
    public bool shouldExecuteEvent(GPEvent e)
    {
        // No filter is applied, so any BattleEnd ends this condition.
        return true;
    }

    //　IGPEventHandler
    public IEnumerator onReceiveEvent(GPEvent e)
    {
        // Removal goes through the owner's condition manager.
        _chessman.cm.removeCondition(this);
        yield return null;
    }

    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        // Registered globally; unregistered again in _deactivate so no handler is left behind.
        gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }
}
