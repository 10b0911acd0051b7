/*
 * Absorbs a fixed number of hit components. Each non-miss positive power and each positive
 * critical spends one charge and is set to zero, power first. Previews spend a separate counter
 * that is copied from the real one in preCalculateStart, so a preview never uses up real charges.
 * After damage to its owner, the condition removes itself once no charges remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

//　シールド　[一定回数攻撃を防ぐ]
public class Shield : Condition, ILateModifyDamage, IGPEventHandler
{
    /// <summary>
    /// Preview-only charge count; meaningful only after preCalculateStart has copied availableTimes
    /// into it.
    /// </summary>
    int availableTimesPre;
    /// <summary>
    /// Configured number of charges; availableTimes is the live count that hits use up.
    /// </summary>
    int time = 1;
    int availableTimes = 1;

    public Shield() : base()
    {
    }

    public override void onAddToChessman(Chessman chessman, object data,IAddonSender sender)
    {
        base.onAddToChessman(chessman, data,sender);

        ConditionData conditionData = data as ConditionData;
        if (conditionData.param != null && conditionData.param.ContainsKey("time"))
        {
            time = int.Parse(conditionData.param["time"]);
        }
        // The live count is reset to time even when no "time" parameter is given, so it starts at
        // 1 by default.
        availableTimes = time;
    }

    public override string getBattleTitle()
    {
        // The title and description show the remaining charges, not the configured total.
        string retStr = DCLocalization.instance.Get("battleinfo_shield_title");
        return retStr.Replace("{num}", availableTimes.ToString());
    }
    public override string getBattleDescription()
    {
        string retStr = DCLocalization.instance.Get("battleinfo_shield_desc");
        return retStr.Replace("{num}", availableTimes.ToString());
    }

    public override string getAddonIconName()
    {
        return "state defense one turn";
    }

    public override Category getCategory()
    {
        return Category.LateModifyDamage; //　守护
    }

    public override int getWeight()
    {
        return WShield;
    }

    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.DidTakeDamage, this);
        // Activation refills the charges from time.
        availableTimes = time;
    }

    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.DidTakeDamage, this);
    }

    public bool shouldExecuteEvent(GPEvent e)
    {
        Chessman chessman = e.sender as Chessman;
        // Only damage events sent by the owner are handled, and none once its hp has reached 0 or
        // below.
        if (chessman != _chessman || _chessman.hp <= 0)
        {
            return false;
        }
        return true;
    }

    public IEnumerator onReceiveEvent(GPEvent e)
    {
        // The condition is removed only when the charges are used up; a shield with charges left
        // stays.
        if (availableTimes <= 0)
        {
            _chessman.cm.removeCondition(this);
        }
        yield return null;
    }

    //　ILateModifyDamage implement
    public Hashtable lateModifyDamageData(Hashtable damageData)
    {
        return modifyDamage(damageData,false);
    }
    public Hashtable preCalculateDamage(Hashtable damageData)
    {
        return modifyDamage(damageData, true);
    }
    public void preCalculateStart()
    {
        // Starts the preview from the current real count; without this call the preview uses a
        // stale value.
        availableTimesPre = availableTimes;
    }
    public void preCalculateEnd()
    {
    }

    protected Hashtable modifyDamage(Hashtable damageData,bool pre)
    {
        // Power and critical are parsed through ToString, but isMiss must be a boxed bool or the
        // cast throws.
        float power = float.Parse(damageData["power"].ToString());
        float critical = float.Parse(damageData["critical"].ToString());
        bool isMiss = (bool)damageData["isMiss"];

        if (pre)
        {
            if (availableTimesPre <= 0)//シールドがなくなったら。
            {
                return damageData;
            }

            // Example with 1 charge: power 2 and critical 1 on a hit → power becomes 0, the count
            // drops to 0, and the early return lets critical 1 through. With 2 charges, both parts
            // become 0.
            if (isMiss == false && power > 0)
            {
                availableTimesPre--;
                damageData["power"] = 0f;
            }

            if (availableTimesPre <= 0)//シールドがなくなったら。
            {
                return damageData;
            }

            // Critical is checked whether or not the hit missed, so a positive critical on a miss
            // still spends a charge.
            if (critical > 0)
            {
                availableTimesPre--;
                damageData["critical"] = 0f;
            }
            return damageData;
        }

        // The real path repeats the preview logic on availableTimes, which onReceiveEvent checks
        // for removal.
        if (availableTimes <= 0)//シールドがなくなったら。
        {
            return damageData;
        }

        if (isMiss == false && power > 0)
        {
            availableTimes--;
            damageData["power"] = 0f;
        }

        if (availableTimes <= 0)//シールドがなくなったら。
        {
            return damageData;
        }

        if (critical > 0)
        {
            availableTimes--;
            damageData["critical"] = 0f;
        }

        return damageData;
    }

    /// <summary>
    /// Exposes the live charge count to other code.
    /// </summary>
    public int getAvailableTimes()
    {
        return availableTimes;
    }
}
