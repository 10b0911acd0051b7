/*
 * When its own chessman enters the battlefield alive, gets the nearby allies from the unit
 * controller, plays an effect and waits 1 s. If any ally was found it chooses Bear, which adds
 * Taunt and ExtraHp; otherwise it chooses Leopard, which adds FirstAttack and ExtraPower. Both
 * bonuses are worth the amount parameter read in onAddToChessman. The stored type picks the
 * in-battle title.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class WildRoar : ChessmanComponent , IDidEnterBattlefield
{
    public enum WildRoarType
    {
        Bear , Leopard
    }
    
    /// <summary>
    /// Starts as Bear, the first enum member, so an in-battle title read before the entry event
    /// shows the bear text.
    /// </summary>
    private WildRoarType wildRoarType ;
    
    // how many amounts change
    private float amount = 1;
    
    public WildRoar()
    {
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

    public override string getBattleTitle ()
    {
        DCLocalization loc = DCLocalization.instance;
        
        if (_chessman.inBattle)
        {
            if (getType() == WildRoarType.Bear)
            {
                return loc.Get("battleinfo_wild_roar_title_bear").Replace("{num}" , amount.ToString());
            }
            else
            {
                return loc.Get("battleinfo_wild_roar_title_leopard").Replace("{num}" , amount.ToString());
            }
        }
        
        return loc.Get("battleinfo_wild_roar_title").Replace("{num}" , amount.ToString());
    }
    
    public override string getBattleDescription ()
    {
        return DCLocalization.instance.Get("battleinfo_wild_roar_desc").Replace("{num}" , amount.ToString());
    }
    
    public override string getAddonIconName ()
    {
        return null;
    }

    public override IEnumerator onReceiveEvent ( GPEvent e )
    {
        GamePlayManager gm = GamePlayManager.instance;

        Chessman from = e.sender as Chessman;

        // The hp check keeps a chessman that entered already dead from getting either bonus.
        if (e.type == Type.DidEnterBattlefield && from == _chessman && _chessman.hp > 0)
        {
            // 己方單位, 不含瞬移
            List<Chessman> nearAllyList = gm.bf.unitController.getNearAllies(_chessman.camp , _chessman.point , UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

            // effect & delay
            GameObject fx = gm.resourcePool.getNextObject("donut teleporter");
            // The ally list was taken before this wait, so units that arrive during the second do
            // not change the choice.
            fx.placeIn(gm.bf.effectFolder , _chessman.transform.localPosition);
            yield return new WaitForSeconds(1.0f);

            //  【熊之吼】上場後，若格子的前、左、右有我方單位，該卡牌獲得 X1 嘲諷 & X1 硬化 ； 否則，該卡牌獲得 X1 刺激 & X1 先制 效果。
            if (nearAllyList != null && nearAllyList.Count > 0)
            {
                // A null list and an empty list both lead to Leopard; one ally or more gives Bear.
                setType(WildRoarType.Bear);
            }
            else
            {
                setType(WildRoarType.Leopard);
            }
            yield return new WaitForSeconds(0.2f);
        }

        yield return null;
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

    public WildRoarType getType ()
    {
        return wildRoarType;
    }
    
    /// <summary>
    /// according to type, add conditions
    /// </summary>
    private void setType ( WildRoarType newType )
    {
        wildRoarType = newType;
        
        // All four conditions are built on each call, but only the two for the chosen type are
        // added.
        ConditionData tauntData = new ConditionData();
        
        tauntData.name = "Taunt";
        
        ConditionData extraHpData = new ConditionData();
        
        extraHpData.name = "ExtraHp";
        extraHpData.param = new Dictionary<string, string>();
        // amount is passed as text; for example amount 2 becomes "2" for both ExtraHp and
        // ExtraPower.
        extraHpData.param["additionMaxHp"] = amount.ToString();
        
        ConditionData firstAttackData = new ConditionData();

        firstAttackData.name = "FirstAttack";
        
        ConditionData extraPowerData = new ConditionData();

        extraPowerData.name = "ExtraPower";
        extraPowerData.param = new Dictionary<string, string>();
        extraPowerData.param["additionPower"] = amount.ToString();
        
        if (newType == WildRoarType.Bear)
        {
            _chessman.cm.addCondition(tauntData , _chessman);
            _chessman.cm.addCondition(extraHpData , _chessman);
        }
        else
        {
            _chessman.cm.addCondition(firstAttackData , _chessman);
            _chessman.cm.addCondition(extraPowerData , _chessman);
        }
    }
}
