/*
 * Keeps BloodCross's trigger and power but replaces the effect with a burst on the chessmen near
 * its own chessman. It takes the nearby chessmen with hp above zero, shows a skull effect, waits 1
 * s, shows a red splash and waits 0.5 s. Then it damages each of those chessmen with power. Only
 * the first target's damage is awaited; the others run as separate coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BloodExplosion : BloodCross
{
    public BloodExplosion()
    {
    }
    
    // ChessmanComponent
    public override string getBattleTitle ()
    {
        return DCLocalization.instance.Get("battleinfo_blood_explosion_title").Replace("{num}", power.ToString());
    }

    public override string getBattleDescription ()
    {
        return DCLocalization.instance.Get("battleinfo_blood_explosion_desc").Replace("{num}" , power.ToString());
    }
    
    // ChessmanAddon
    public override IEnumerator onReceiveEvent ( GPEvent e )
    {
        GamePlayManager gm = GamePlayManager.instance;

        // get targets
        // targets = chessmen near this one
        List<Chessman> targets = gm.bf.unitController.getNearChessman(_chessman.point , UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // The list is taken before the 1.5 s of effects, so it holds the chessmen that had hp at
        // the moment of the trigger.
        targets = gm.bf.unitController.filterZeroHp(targets);
        
        // skull
        GameObject effectSkullRotate = gm.resourcePool.getNextObject("skull rotate");
        effectSkullRotate.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        
        yield return new WaitForSeconds(1.0f);
        
        // explosion
        GameObject effectExplosion = gm.resourcePool.getNextObject("poison splash red");
        effectExplosion.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        
        yield return new WaitForSeconds(0.5f);
        
        // The loop starts at index 1 because index 0 is handled last and awaited. With three
        // targets, hits on 1 and 2 start together, then the coroutine waits on the hit to 0.
        if (targets.Count > 0)
        {
            for (int i = 1 ; i < targets.Count ; i ++)
            {
                Hashtable dataOfFirstRemove = gm.eventCenter.getDefaultDamageData(_chessman, this, targets[i]);
                dataOfFirstRemove["power"] = this.power;
                // use StartCoroutine, because the type is IEnumerator
                StartCoroutine(targets[i].takeDamage(_chessman, dataOfFirstRemove));
            }

            Hashtable dataOfSecondRemove = gm.eventCenter.getDefaultDamageData(_chessman, this, targets[0]);
            dataOfSecondRemove["power"] = this.power;
            // use yield return StartCoroutine, because the type is IEnumerator
            yield return StartCoroutine(targets[0].takeDamage(_chessman, dataOfSecondRemove));
        }
    }
}
