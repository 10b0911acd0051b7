/*
 * A Stealth that does not return for a later battle. Its handler removes it from its owner when
 * the owner fights or when a battle ends, whichever comes first, instead of resetting the flag.
 * The subscriptions and tint handling are inherited from Stealth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

//　隠密[一回行動]　[一回隠密]
public class StealthOneTurn : Stealth
{
    public StealthOneTurn() : base()
    {
    }

    public override int getWeight()
    {
        return 102;
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_stealth_oneturn_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_stealth_oneturn_desc");
    }

    //　for IGPEventHandler
    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        ChessmanComponent c = e.sender as ChessmanComponent;
        if (e.type == ChessmanComponent.Type.UnitCombat)
        {
            // The owner's own attack ends the stealth at once rather than only lifting the tint.
            if (c != null && ((Chessman)c.getChessman()).Equals(_chessman))
            {
                gotMe = true;
                _chessman.cm.removeCondition(this);
            }
        }
        else
        {
            // A BattleEnd also removes it, so it never lasts past the battle in which it was
            // active.
            _chessman.cm.removeCondition(this);
        }
        yield return null;
    }
}
