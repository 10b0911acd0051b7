/*
 * When its own chessman takes damage with power plus critical of at least 1, it adds a red tint
 * effect. On the first such hit after activation, it also adds an ExtraPower condition worth
 * amount. sum records the power already granted: _activate resets it to 0, and _deactivate removes
 * the tint only when sum is above 0. The amount parameter is read in onAddToChessman.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Enrage : ChessmanComponent , IDidTakeDamage
{
    /// <summary>
    /// Stays 0 until the first qualifying hit, then holds amount, which blocks further ExtraPower
    /// grants.
    /// </summary>
    private float sum;
    
    // how many amounts change
    private float amount = 1;

    /// <summary>
    /// Red at 30% opacity.
    /// </summary>
    private Color effectColor = new Color(1f, 0f, 0f, 0.3f);

    public Enrage()
    {
    }
    
    // ChessmanComponent
    public override string getBattleTitle ()
    {
        return DCLocalization.instance.Get("battleinfo_enrage_title").Replace("{num}", amount.ToString());
    }
    
    public override string getBattleDescription ()
    {
        return DCLocalization.instance.Get("battleinfo_enrage_desc").Replace("{num}" , amount.ToString());
    }
    
    public override string getAddonIconName ()
    {
        return "state enrage";
    }

    // AddonBase
    public override void onAddToChessman ( Chessman chessman , object data , IAddonSender sender )
    {
        base.onAddToChessman(chessman , data , sender);

        if (_componentData.param != null)
        {
            if (_componentData.param.ContainsKey("amount")) amount = float.Parse(_componentData.param["amount"]);
        }
    }

    public override IEnumerator onReceiveEvent ( GPEvent e )
    {
        Chessman who = e.sender as Chessman;
        
        if (who != _chessman) yield break;
        
        float totalDamage = 0;
        
        // Missing keys count as 0. For example power 0.5 plus critical 0.5 gives 1 and triggers,
        // but power 0.5 alone does not.
        if (e.data.Contains("power")) totalDamage += (float)e.data["power"];
        
        if (e.data.Contains("critical")) totalDamage += (float)e.data["critical"];
        
        if (totalDamage >= 1)
        {
            // The tint is added on every qualifying hit, while the condition is added only when
            // sum is still 0.
            _chessman.addEffect("Enrage" , effectColor);

            if (sum == 0)
            {
                ConditionData extraPowerData = new ConditionData();

                extraPowerData.name = "ExtraPower";
                extraPowerData.param = new Dictionary<string, string>();
                extraPowerData.param["additionPower"] = amount.ToString();

                _chessman.cm.addCondition(extraPowerData, _chessman);

                // If amount is 0, sum stays 0 and the next qualifying hit adds ExtraPower again.
                sum += amount;
            }
        }
    }

    protected override void _activate ()
    {
        GamePlayManager component = GamePlayManager.instance;
        component.eventCenter.register(Type.DidTakeDamage , this);

        sum = 0;
    }

    protected override void _deactivate ()
    {
        GamePlayManager component = GamePlayManager.instance;
        component.eventCenter.unregister(Type.DidTakeDamage , this);

        // Only the tint is removed here; the ExtraPower condition added earlier is left on the
        // chessman.
        if (sum > 0)
        {
            _chessman.removeEffect("Enrage");
        }
    }
}
