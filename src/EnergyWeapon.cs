/*
 * Gives its own chessman a one-turn power boost each time a leader skill event arrives. addPower
 * builds a PowerUpOneTurn condition carrying extraPower, plays a purple beam on the chessman's
 * cell, waits half a second and then adds the condition. The component also listens for BattleEnd,
 * but onReceiveEvent acts only on OnLeaderSkill, so that event just yields once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 能量武器(Lv.2；Lv.3)
///   队长技能发动时，下一回合内攻击力提升。
/// </summary>
public class EnergyWeapon : ChessmanComponent, IOnLeaderSkill {

    // 追加的力量
    float extraPower = 1;

    #region base
    public EnergyWeapon() : base() {}
    
    public override string getAddonIconName() {
        return null;
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_energy_weapon_title").Replace("{num}", this.extraPower.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_energy_weapon_desc").Replace("{num}", this.extraPower.ToString());
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
        
        // extraPower is read from the component data's "extraPower" entry when the component is
        // added; without it the default of 1 is kept.
        if (this._componentData.param != null && this._componentData.param.ContainsKey("extraPower")) {
            this.extraPower = float.Parse(this._componentData.param["extraPower"]);
        }
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        if (e.type == Type.OnLeaderSkill) {
            yield return StartCoroutine(this.addPower());
		}
		yield return null;
    }

	protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.OnLeaderSkill, this);
        gm.eventCenter.register(Type.BattleEnd, this);
	}
	
	protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.OnLeaderSkill, this);
        gm.eventCenter.unregister(Type.BattleEnd, this);
	}
    #endregion

    private IEnumerator addPower() {
        GamePlayManager gm = GamePlayManager.instance;

        ConditionData powerUpOneTurnData = new ConditionData();
        
        powerUpOneTurnData.name = "PowerUpOneTurn";
        powerUpOneTurnData.param = new Dictionary<string, string>();
        // The value goes back to text for the condition parameters, so an extraPower of 2 gives
        // the entry "2".
        powerUpOneTurnData.param["additionPower"] = this.extraPower.ToString();

        GameObject fx = gm.resourcePool.getNextObject("beam purple");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0f));
        
        yield return new WaitForSeconds(0.5f);

        // The chessman is both the holder and the source of the condition, which is added only
        // after the half-second effect.
        _chessman.cm.addCondition(powerUpOneTurnData, _chessman);
    }
}
