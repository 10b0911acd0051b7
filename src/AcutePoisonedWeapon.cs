/*
 * Whenever a chessman takes damage, checks whether this component's own chessman dealt the hit
 * through a combat addon. If so, and both chessmen are still alive, it adds an "AcutePoison"
 * condition to the damaged chessman, carrying this component's damage value. That value is read
 * from the component parameters in onAddToChessman and also fills the "{num}" slot of the
 * localized title and description. Events only arrive between _activate, which registers for
 * DidTakeDamage, and _deactivate, which unregisters.
 */
using System.Collections;

public class AcutePoisonedWeapon : ChessmanComponent , IDidTakeDamage
{
    // how many damage
    private float damage = 1;
    
    public AcutePoisonedWeapon()
    {
    }
    
    // AddonBase
    public override void onAddToChessman ( Chessman chessman , object data , IAddonSender sender )
    {
        base.onAddToChessman(chessman , data , sender);
        
        if (_componentData.param != null)
        {
            // If the key is missing, damage keeps its default of 1; text that float.Parse cannot
            // read throws instead.
            if (_componentData.param.ContainsKey("damage")) damage = float.Parse(_componentData.param["damage"]);
        }
    }

    public override string getBattleTitle ()
    {
        return DCLocalization.instance.Get("battleinfo_acute_poisoned_weapon_title").Replace("{num}" , damage.ToString());
    }
    
    public override string getBattleDescription ()
    {
        return DCLocalization.instance.Get("battleinfo_acute_poisoned_weapon_desc").Replace("{num}" , damage.ToString());
    }
    
    public override string getAddonIconName ()
    {
        return null;
    }

    // ChessmanAddon
    public override IEnumerator onReceiveEvent ( GPEvent e )
    {
        // 已經受到傷害的卡牌
        Chessman target = e.sender as Chessman;

        // Both sides must still have hp above zero, so a hit that kills the target leaves no
        // poison on it.
        if (e.type == Type.DidTakeDamage && _chessman.hp > 0 && target.hp > 0)
        {
            // 造成這個傷害事件的攻擊者
            Chessman attacker = null;
            
            if (e.data.Contains("attacker")) attacker = e.data["attacker"] as Chessman;
            
            IUnitCombat actionCombat = null;

            if (e.data.Contains("attackerAddon")) actionCombat = e.data["attackerAddon"] as IUnitCombat;

            // Poison needs this chessman to be the recorded attacker and the hit to come through
            // an IUnitCombat addon. Damage this chessman deals where "attackerAddon" is absent or
            // of another type adds nothing.
            if (_chessman == attacker && actionCombat != null)
            {
                // 我攻擊敵人, 就對敵人加上 Condition，造成 毒
                ConditionData acutePoisonData = new ConditionData();
                
                acutePoisonData.name = "AcutePoison";
                acutePoisonData.param = new System.Collections.Generic.Dictionary<string, string>();
                // The condition gets the number as text; for example damage 1.5 is stored as
                // "1.5".
                acutePoisonData.param["damage"] = damage.ToString();

                target.cm.addCondition(acutePoisonData , _chessman);
            }
        }
        
        yield return null;
    }

    // ChessmanComponent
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
}
