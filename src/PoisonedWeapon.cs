/*
 * Poisons units that its own chessman hits. On each DidTakeDamage event whose damaged chessman is
 * still alive, it checks that this chessman is the recorded attacker and that an IUnitCombat addon
 * is present. If so, it adds a ChronicPoison condition carrying damage to the target, with this
 * chessman as source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 毒器(中槍施加慢性毒液)
public class PoisonedWeapon : ChessmanComponent, IDidTakeDamage {
    // 毒的伤害
    private float damage = 1.0f;
	
    #region base
    public PoisonedWeapon():base() {
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
		
        // The optional "damage" parameter sets the poison strength, default 1. It is passed on as
        // text, so 1.5 becomes "1.5".
        if (_componentData.param != null && _componentData.param.ContainsKey("damage")) {
			this.damage = float.Parse(_componentData.param["damage"]);
		}
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_poisoned_weapon_title").Replace("{num}", this.damage.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_poisoned_weapon_desc").Replace("{num}", this.damage.ToString());
    }
    #endregion
    #region IDidTakeDamage
    public override string getAddonIconName() {
        // 图标用本体的，这里返回null
        return null;
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        Chessman target = e.sender as Chessman;
        // The sender must be a Chessman. Only the target's hp is checked, not the holder's.
        if (e.type == Type.DidTakeDamage && target.hp > 0) {
            Chessman attacker = null;
            if (e.data.Contains("attacker")) {
                attacker = e.data["attacker"] as Chessman;
            }
            IUnitCombat actionCombat = null;
            if (e.data.Contains("attackerAddon")) {
                actionCombat = e.data["attackerAddon"] as IUnitCombat;
            }
            // Damage from another attacker, or damage whose event lacks an IUnitCombat addon, adds
            // no poison.
            if (_chessman == attacker && actionCombat != null) {
                // 施加慢性中毒状态
                ConditionData chronicPoisonData = new ConditionData();
                chronicPoisonData.name = "ChronicPoison";
                chronicPoisonData.param = new Dictionary<string, string>();
                chronicPoisonData.param["damage"] = damage.ToString();

                target.cm.addCondition(chronicPoisonData, _chessman);
            }
        }
        yield return null;
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance as GamePlayManager;
        gm.eventCenter.register(Type.DidTakeDamage, this);
    }
	
    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance as GamePlayManager;
        gm.eventCenter.unregister(Type.DidTakeDamage, this);
    }
    #endregion
}
