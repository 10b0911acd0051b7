/*
 * Reacts whenever a living chessman of the same camp enters the battlefield carrying an addon
 * whose class name is listed in targetAddons. The entering chessman can be this component's own
 * one. It plays an attack animation and effects, then gives that chessman an addon. A condition
 * from getAddonCondition wins when it is non-null; otherwise the component from getAddonComponent
 * is used, which here is Regeneration with amount. Subclasses such as WindBless swap the addon by
 * overriding these two methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class WaterBless : ChessmanComponent , IDidEnterBattlefield
{
    /// <summary>
    /// Null until a non-empty "targetAddons" parameter arrives; while null, shouldExecuteEvent
    /// rejects every event.
    /// </summary>
    protected string[] targetAddons;
    
    protected float amount;
    
    public WaterBless()
    {
    }
    
    // IaddonBase
    protected override void initParam ( Dictionary<string, string> param )
    {
        if (param != null)
        {
            if (param.ContainsKey("targetAddons"))
            {
                if (!string.IsNullOrEmpty(param["targetAddons"]))
                {
                    // Splits on commas without trimming: "Regeneration,Stealth" gives two names,
                    // but "Regeneration, Stealth" gives " Stealth", which matches no class name.
                    targetAddons = param["targetAddons"].Split(new char[] { ',' });
                }
            }

            // Without the key, amount stays at the float default of 0.
            if (param.ContainsKey("amount")) amount = float.Parse(param["amount"]);
        }
    }

    public override string getBattleTitle ()
    {
        return DCLocalization.instance.Get("battleinfo_water_bless_title");
    }
    
    public override string getBattleDescription ()
    {
        DCLocalization loc = DCLocalization.instance;
        string regenerationTitle = loc.Get("battleinfo_regeneration_title").Replace("{num}" , amount.ToString());
        
        // The description embeds the regeneration title, which already has amount filled in.
        return loc.Get("battleinfo_water_bless_desc").Replace("{regeneration}" , regenerationTitle);
    }
    
    // ChessmanComponent
    protected override void _activate ()
    {
        GamePlayManager gm = GamePlayManager.instance;
        
        gm.eventCenter.register(Type.DidEnterBattlefield , this);
    }

    protected override void _deactivate ()
    {
        GamePlayManager gm = GamePlayManager.instance;

        gm.eventCenter.unregister(Type.DidEnterBattlefield , this);
    }

    public override bool shouldExecuteEvent ( GPEvent e )
    {
        Chessman target = e.sender as Chessman;
        
        // is not interested
        if (target == null) return false;

        // can't do anything to the dead one
        if (target.hp <= 0) return false;
        
        // is not important
        if (targetAddons == null) return false;
        
        // Runs after the null check because checkTarget searches targetAddons.
        if (!checkTarget(target)) return false;
        
        return true;
    }
    
    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        Chessman target = e.sender as Chessman;
        
        yield return StartCoroutine(performAnimation(GamePlayManager.instance , target));
        
        ConditionData conditionData = getAddonCondition();
        ChessmanComponentData componentData = getAddonComponent();
        
        // If both methods returned data, only the condition would be added.
        if (conditionData != null)
        {
            target.cm.addCondition(conditionData , _chessman);
        }
        else if (componentData != null)
        {
            target.addComponent(componentData , _chessman);
        }
        else
        {
            Debug.LogError("WaterBless no addon data");
        }
    }
    
    // command handler
    protected virtual ConditionData getAddonCondition ()
    {
        return null;
    }
    
    protected virtual ChessmanComponentData getAddonComponent()
    {
        ChessmanComponentData data = new ChessmanComponentData();
        
        // The data object is built fresh on each call, so every target gets its own parameter
        // dictionary.
        data.type = Type.BattleEnd;
        data.name = "Regeneration";
        
        data.param = new Dictionary<string, string>();
        data.param["amount"] = amount.ToString();
        
        return data;
    }
    
    // handler
    protected virtual IEnumerator performAnimation ( GamePlayManager gm , Chessman target )
    {
        _chessman.attackingDepth();
        
        // Waits for the attack animation to finish before showing the aura on this chessman.
        yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
        
        GameObject fx = gm.resourcePool.getNextObject("power aura");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        yield return new WaitForSeconds(0.5f);

        GameObject targetFx = gm.resourcePool.getNextObject("pickup smiley");
        targetFx.placeIn(gm.bf.effectFolder, target.transform.localPosition);
        yield return new WaitForSeconds(0.7f);
        
        // The aura's particles stop once the target's effect has played.
        fx.GetComponent<ParticleSystem >().Stop();
        
        // The sprite reverts over 0.2 s, with depth reset as the callback; the 0.21 s wait runs
        // just past that.
        _chessman.revertSpriteFolder(0.2f , new Action(_chessman.resetDepth));
        yield return new WaitForSeconds(0.21f);
    }
    
    // handler
    protected virtual bool checkTarget ( Chessman target )
    {
        if (target.camp != _chessman.camp) return false;
        
        List<IAddon> addons = target.getAllAddons();
        
        for (int i = 0 ; i < addons.Count ; i ++)
        {
            // Array.IndexOf compares exact, case-sensitive class names, so each listed name must
            // equal the addon's type name.
            if (Array.IndexOf(targetAddons , addons[i].GetType().Name) >= 0) return true;
        }
        
        return false;
    }
}
