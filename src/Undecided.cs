/*
 * When its own chessman enters the battlefield alive, plays an effect and waits 1 s. It then
 * counts the living chessmen of its camp that carry tag1 and those that carry tag2. Drak is chosen
 * only when the tag2 count is strictly larger; otherwise it is HolyLight. HolyLight adds
 * FirstAttack and ExtraHp, and Drak adds Stealth and ExtraPower, each bonus worth amount. The
 * chosen type drives the title while the chessman is in battle, and the description fills in both
 * tag names through the localized "tag_format".
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

// 抉擇不定
public class Undecided : ChessmanComponent , IDidEnterBattlefield
{
    public enum UndecidedType
    {
        HolyLight , Drak ,
    }
    
    /// <summary>
    /// Holds HolyLight, the first enum member, until setType runs, so an in-battle title read
    /// before the event shows the light text.
    /// </summary>
    private UndecidedType undecidedType ;
    
    private float amount = 2.0f ;
    private string tag1 = "tag_1" ;
    private string tag2 = "tag_2" ;
    
    public Undecided()
    {
    }
    
    // IaddonBase
    protected override void initParam ( Dictionary<string, string> param )
    {
        if (param != null)
        {
            // Defaults are amount 2 and the tag keys "tag_1" and "tag_2"; each key present
            // replaces its default.
            if (param.ContainsKey("amount")) amount = float.Parse(param["amount"]);

            if (param.ContainsKey("tag1")) tag1 = param["tag1"];

            if (param.ContainsKey("tag2")) tag2 = param["tag2"];
        }
    }
    
    public override string getBattleTitle ()
    {
        DCLocalization loc = DCLocalization.instance;
        if (_chessman.inBattle)
        {
            if (getType() == UndecidedType.HolyLight)
            {
                return loc.Get("battleinfo_undecided_title_light").Replace("{num}" , amount.ToString());
            }
            
            return loc.Get("battleinfo_undecided_title_drak").Replace("{num}" , amount.ToString());
        }
        
        return loc.Get("battleinfo_undecided_title").Replace("{num}" , amount.ToString());
    }
    
    public override string getBattleDescription ()
    {
        DCLocalization loc = DCLocalization.instance;
        
        string tagFormat = loc.Get("tag_format");
        
        // These locals shadow the fields, so this. picks the fields; each tag is a localization
        // key wrapped in tag_format.
        string tag1 = string.Format(tagFormat , loc.Get(this.tag1));
        string tag2 = string.Format(tagFormat , loc.Get(this.tag2));
        
        return loc.Get("battleinfo_undecided_desc").Replace("{num}" , amount.ToString())
                .Replace("{tag_1}" , tag1).Replace("{tag_2}" , tag2);
    }
    
    // ChessmanComponent
    protected override void _activate ()
    {
        GamePlayManager component = GamePlayManager.instance;
        component.eventCenter.register(Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate ()
    {
        GamePlayManager component = GamePlayManager.instance;
        component.eventCenter.unregister(Type.DidEnterBattlefield, this);
    }
    
    public override bool shouldExecuteEvent(GPEvent e)
    {
        Chessman chessman = e.sender as Chessman;
        // Only this chessman's own entry counts, and only while it has hp above zero.
        return (chessman == _chessman && _chessman.hp > 0);
    }
    
    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;
        
        // effect & delay
        GameObject fx = gm.resourcePool.getNextObject("donut teleporter");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        yield return new WaitForSeconds(1.0f);
        
        // The count runs after the 1 s wait, so allies that entered meanwhile are included.
        setType(checkBattlefield(gm));
        yield return new WaitForSeconds(0.2f);
    }
    
    public UndecidedType getType ()
    {
        return undecidedType;
    }
    
    private void setType ( UndecidedType newType )
    {
        // Each call adds its two conditions on top of any already present; nothing added earlier
        // is removed.
        undecidedType = newType;

        Chessman chessman = _chessman;
        
        if (newType == UndecidedType.HolyLight)
        {
            ConditionData firstAttackData = new ConditionData();
            
            firstAttackData.name = "FirstAttack";

            ConditionData extraHpData = new ConditionData();
            
            extraHpData.name = "ExtraHp";
            extraHpData.param = new Dictionary<string, string>();
            extraHpData.param["additionMaxHp"] = amount.ToString();

            chessman.cm.addCondition(firstAttackData, chessman);
            chessman.cm.addCondition(extraHpData, chessman);
        }
        else
        {
            ConditionData stealthData = new ConditionData();
            
            stealthData.name = "Stealth";

            ConditionData extraPowerData = new ConditionData();
            
            extraPowerData.name = "ExtraPower";
            extraPowerData.param = new Dictionary<string, string>();
            extraPowerData.param["additionPower"] = amount.ToString();

            chessman.cm.addCondition(stealthData, chessman);
            chessman.cm.addCondition(extraPowerData, chessman);
        }
    }
    
    private UndecidedType checkBattlefield ( GamePlayManager gm )
    {
        // get ally list
        List<Chessman> allyList = gm.bf.unitController.getChessmanList(_componentContainer.camp , UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // get alive ally list
        allyList = gm.bf.unitController.filterZeroHp(allyList);

        // For example 2 allies with tag1 and 3 with tag2 gives Drak; 2 and 2, or no tags at all,
        // gives HolyLight.
        int sum1 = 0 , sum2 = 0;
        
        // counter the quantity of tag
        if (allyList != null)
        {
            for (int i = 0 ; i < allyList.Count ; i ++)
            {
                if (allyList[i].hasTag(tag1)) sum1 ++;
                if (allyList[i].hasTag(tag2)) sum2 ++;
            }
        }

        if (sum2 > sum1)
        {
            // second tag > first tag
            return UndecidedType.Drak;
        }
        else
        {
            // first tag >= second tag or no tag
            return UndecidedType.HolyLight;
        }
    }
}
