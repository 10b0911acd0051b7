/*
 * Adds a flat critical bonus to an attack with a set chance. On a successful roll, the power value
 * is added to the table's critical entry and hasCritical is set. A short aura effect is also
 * started on the owner. The roll happens on each call to modifyDamageData, so every call is an
 * independent chance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

//　クリティカル　[攻撃で追加ダメージ]
public class CriticalStrike : Condition, IModifyDamage
{
    /// <summary>
    /// A percentage compared against DCUtility.RandomRange(0, 100); power is the flat amount added
    /// to critical.
    /// </summary>
    protected float percent = 50;
    protected float power = 1;

    public CriticalStrike() : base()
    {

    }

    public override int getWeight()
    {
        return 102;
    }

    public override Category getCategory()
    {
        return Category.ModifyDamage;
    }

    /// <summary>
    /// Each key is optional; a missing one keeps the default of 50 percent or 1 power.
    /// </summary>
    protected override void initParam(Dictionary<string, string> param)
    {
        if (param != null)
        {
            if (param.ContainsKey("power"))
            {
                power = float.Parse(param["power"]);
            }
            if (param.ContainsKey("percent"))
            {
                percent = float.Parse(param["percent"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        string retStr = DCLocalization.instance.Get("battleinfo_critical_strike_title");
        return retStr.Replace("{num}", power.ToString());
    }

    public override string getBattleDescription()
    {
        string retStr = DCLocalization.instance.Get("battleinfo_critical_strike_desc");
        return retStr.Replace("{percent}", percent.ToString()).Replace("{num}", power.ToString());
    }


    public virtual Hashtable modifyDamageData(Hashtable willTakeDamageData)
    {
        // Example with percent 50: a roll of 30 triggers the bonus, and a roll of 70 leaves the
        // data unchanged.
        bool getValue = percent > DCUtility.RandomRange(0, 100);
        if (getValue)
        {
            GamePlayManager gm = GamePlayManager.instance;
            // The effect runs as a coroutine on the manager, so this method returns the modified
            // data at once, without waiting for it.
            gm.StartCoroutine(showEffect());

            // The unboxing cast requires the critical entry to be a boxed float; any other type
            // throws. Example: critical 0 with power 1 becomes 1.
            float tmpDamage = (float)willTakeDamageData["critical"];
            willTakeDamageData["critical"] = tmpDamage + power;
            willTakeDamageData["hasCritical"] = true;
        }
        return willTakeDamageData;
    }

    private IEnumerator showEffect()
    {
        GamePlayManager gm = GamePlayManager.instance;
        // The owner's position is read after the 0.3-second delay, when the pooled "power aura"
        // object is placed in the effect folder.
        yield return new WaitForSeconds(0.3f);
        GameObject fx = gm.resourcePool.getNextObject("power aura");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0));
    }
}
