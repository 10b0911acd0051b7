/*
 * When its own chessman, still alive, hits a target through a combat addon, it flashes at the
 * target's square. It then strips that target's components and conditions and waits 0.25 s. The
 * "eternal" parameter decides whether this component reports itself as dispellable and which
 * localized title and description are shown. Listening runs from _activate to _deactivate on
 * DidTakeDamage.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class DispelStrike : ChessmanComponent , IDidTakeDamage
{
    private bool eternal;
    
    public DispelStrike()
    {
    }
    
    // ChessmanComponent
    protected override void initParam ( Dictionary<string, string> param )
    {
        if (param != null)
        {
            // bool.Parse reads "true" or "false" in any letter case and throws on other text;
            // without the key, eternal stays false.
            if (param.ContainsKey("eternal")) eternal = bool.Parse(param["eternal"]);
        }
    }

    public override bool canBeDispelled ()
    {
        return !eternal;
    }
    
    public override string getBattleTitle ()
    {
        DCLocalization loc = DCLocalization.instance;
        
        if (eternal) return loc.Get("battleinfo_dispel_strike_eternal_title");
        
        return loc.Get("battleinfo_dispel_strike_title");
    }

    public override string getBattleDescription ()
    {
        DCLocalization loc = DCLocalization.instance;

        if (eternal)
        {
            // The eternal text is the normal description with the no-dispel note appended.
            return loc.Get("battleinfo_dispel_strike_desc") + loc.Get("battleinfo_no_dispel");
        }
        
        return loc.Get("battleinfo_dispel_strike_desc");
    }

    // AddonBase
    protected override void _activate ()
    {
        GamePlayManager component = GamePlayManager.instance;
        component.eventCenter.register(Type.DidTakeDamage, this);
    }

    protected override void _deactivate ()
    {
        GamePlayManager component = GamePlayManager.instance;
        component.eventCenter.unregister(Type.DidTakeDamage, this);
    }

    // ChessmanAddon
    public override IEnumerator onReceiveEvent ( GPEvent e )
    {
        // 已經受到傷害的卡牌
        Chessman target = e.sender as Chessman;

        // The check uses the hp from before the hit, so a target killed by this very hit still
        // gets stripped; "oldHp" must be present as a boxed float.
        float oldHp = (float)e.data["oldHp"];
        
        if (e.type == Type.DidTakeDamage && _chessman.hp > 0 && oldHp > 0)
        {
            // 造成這個傷害事件的攻擊者
            Chessman attacker = null;
            
            if (e.data.Contains("attacker")) attacker = e.data["attacker"] as Chessman;
            
            IUnitCombat actionCombat = null;

            if (e.data.Contains("attackerAddon")) actionCombat = e.data["attackerAddon"] as IUnitCombat;

            // As in the poison effect, only hits this chessman makes through an IUnitCombat addon
            // count.
            if (_chessman == attacker && actionCombat != null)
            {
                GamePlayManager gm = GamePlayManager.instance;
                WaitForSeconds delay = new WaitForSeconds(0.25f);

                // 我攻擊時, 把被攻擊者, 清空加成
                // 在被攻擊者位置插入清除效果
                Vector3 targetPosition = gm.bf.pointToLocalPosition(target.point, 0);
                GameObject fx = gm.resourcePool.getNextObject("flash");
                
                fx.placeIn(gm.bf.effectFolder , targetPosition);

                // Components are cleared first, then the target's conditions.
                target.clearComponents(false);
                target.cm.clearConditions(false);
                
                yield return delay;
            }
        }
        
        yield return null;
    }
}
