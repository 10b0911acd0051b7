/*
 * Strikes the squares in a cross around its own chessman each time that chessman takes damage with
 * power plus critical above zero. shouldExecuteEvent does the filtering. onReceiveEvent then takes
 * the cross points without the centre, sorts them nearest first and walks outward. It waits half a
 * second each time the distance grows, then damages every living enemy found on a square. The hits
 * start as coroutines that are not awaited, so one ring's damage plays out alongside the next
 * wait. BloodExplosion inherits power, initParam and this filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BloodCross : ChessmanComponent , IDidTakeDamage
{
    /// <summary>
    /// Protected so BloodExplosion can use the same damage value; the default of 3 holds when no
    /// "power" parameter is given.
    /// </summary>
    protected float power = 3;
    
    public BloodCross()
    {
    }
    
    // ChessmanComponent
    protected override void initParam ( Dictionary<string, string> param )
    {
        if (param != null)
        {
            if (param.ContainsKey("power")) power = float.Parse(param["power"]);
        }
    }

    public override string getBattleTitle ()
    {
        return DCLocalization.instance.Get("battleinfo_blood_cross_title").Replace("{num}", power.ToString());
    }

    public override string getBattleDescription ()
    {
        return DCLocalization.instance.Get("battleinfo_blood_cross_desc").Replace("{num}" , power.ToString());
    }

    // ChessmanAddon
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

    public override bool shouldExecuteEvent ( GPEvent e )
    {
        Chessman chessman = e.sender as Chessman;
        
        if (chessman == null) return false;
        
        if (chessman != _chessman) return false;
        
        // An inactive game object means the chessman is not on screen, so no cross is triggered.
        if (!NGUITools.GetActive(_chessman.gameObject)) return false;
        
        // should receive event
        float damage = 0f;
        // The event data must hold "power" and "critical" as boxed floats, because each is unboxed
        // directly. For example power 0 with critical 0 sums to 0 and returns false, while power 2
        // with critical 0 triggers.
        damage += (float)e.data["power"];
        damage += (float)e.data["critical"];
        
        if (damage <= 0) return false;
        
        return true;
    }
    
    // AddonBase
    public override IEnumerator onReceiveEvent ( GPEvent e )
    {
        GamePlayManager gm = GamePlayManager.instance;
        Chessman chessman = _chessman;
        
        List<Vector3> points = gm.bf.getSpecialRangePoints(chessman.point, Battlefield.SpecialAddonRange.CrossExceptCenter);
        
        // Sorting by distance from the centre makes the walk go outward, ring by ring.
        points.Sort(( Vector3 x , Vector3 y ) =>
        {
            return Vector3.Distance(x , chessman.point).CompareTo(Vector3.Distance(y , chessman.point));
        });
        
        gm.resourcePool.getNextObject("skull rotate").placeIn(gm.bf.effectFolder , chessman.transform.localPosition);
        
        WaitForSeconds delay = new WaitForSeconds(0.5f);
        
        // Starting at -1 makes the first point, whose distance is at least 0, always cause a wait.
        // For distances 1, 1, 2, 2 there is one wait before the first 1 and one before the first
        // 2, so each ring appears together.
        float minDistance = -1;

        for (int i = 0 ; i < points.Count ; i ++)
        {
            float distance = Vector3.Distance(chessman.point, points[i]);
            
            if (distance > minDistance)
            {
                minDistance = distance;
                
                yield return delay;
            }
            
            Vector3 localPosition = gm.bf.pointToLocalPosition(points[i], 0);
            
            GameObject fx = gm.resourcePool.getNextObject("skull rotate no skull");
            fx.placeIn(gm.bf.effectFolder , localPosition);
            
            // 受到血的十字架攻擊
            Chessman target;
            
            // Every square gets the effect, including empty ones; only an occupied square holding
            // a living enemy takes damage.
            if (gm.bf.unitController.tryGetChessman(points[i] , out target , UnitController.CapabilityFilterLevel.ImmuneLeaderSkill))
            {
                if (target.hp > 0 && chessman.isEnemy(target))
                {
                    // 具有十字架傷害
                    Hashtable damage = gm.eventCenter.getDefaultDamageData(chessman, this, target);
                    damage["power"] = power;
                    
                    GameObject hitFx = gm.resourcePool.getNextObject("hit");
                    hitFx.placeIn(gm.bf.effectFolder , gm.bf.pointToLocalPosition(target.point , 0f));

                    // Not yielded, so the damage runs in parallel with the rest of the loop.
                    StartCoroutine(target.takeDamage(chessman, damage));
                }
            }
        }
        
        // The final wait gives the last ring time to show before the event handling ends.
        yield return delay;
    }
}
