/*
 * Keeps WaterBless's targeting and animation but grants a FirstAttackOnce condition instead of
 * Regeneration. Because getAddonCondition never returns null, the null from getAddonComponent is
 * never reached. The title and description come from their own localization keys.
 */
using System;

using UnityEngine;

public class WindBless : WaterBless
{
    public WindBless()
    {
    }
    
    public override string getBattleTitle ()
    {
        return DCLocalization.instance.Get("battleinfo_wind_bless_title");
    }
    
    public override string getBattleDescription ()
    {
        DCLocalization loc = DCLocalization.instance;
        string firstAttackTitle = loc.Get("battleinfo_firstattack_once_title");
        
        // The description embeds the localized FirstAttackOnce title in place of
        // "{first_attack_once}".
        return loc.Get("battleinfo_wind_bless_desc").Replace("{first_attack_once}" , firstAttackTitle);
    }
    
    protected override ConditionData getAddonCondition ()
    {
        return new ConditionData() { name = "FirstAttackOnce" };
    }
    
    protected override ChessmanComponentData getAddonComponent ()
    {
        return null;
    }
}
