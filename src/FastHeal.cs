/*
 * A Heal whose effect is triggered by BattleStart. While active it is registered with the event
 * center for that event, and its title and description put the inherited amount into {num}.
 */
using UnityEngine;
using System;

//战斗阶段开始时，与角色处于同一阵营且存活的从者回复体力(回复量由addon参数决定)
public class FastHeal : Heal, IBattleStart
{
    public override string getBattleTitle()
    {
        string result = DCLocalization.instance.Get("battleinfo_fast_heal_title");
        return result.Replace("{num}", Convert.ToString(amount));
    }

    public override string getBattleDescription()
    {
        string result = DCLocalization.instance.Get("battleinfo_fast_heal_desc");
        return result.Replace("{num}", Convert.ToString(amount));
    }
    
    protected override void _activate()
    {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
    }
}
