/*
 * Makes its chessman hurt itself whenever a leader skill event arrives. While active it listens
 * for OnLeaderSkill, and onReceiveEvent runs takeDamage. That method plays a tornado effect on the
 * chessman's cell, waits one second, then applies damage whose attacker and target are both the
 * chessman.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 反射(Lv.2；Lv.3)
public class Backfire : ChessmanComponent, IOnLeaderSkill {

    // 伤害量
    protected float damage = 1;

    #region base
    public Backfire():base() {}

    /// <summary>
    /// The optional "damage" parameter replaces the default of 1; float.Parse throws on a value
    /// that is not a number.
    /// </summary>
    protected override void initParam(Dictionary<string, string> param) {
        if (param != null && param.ContainsKey("damage")) {
            this.damage = float.Parse(param["damage"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_backfire_title").Replace("{num}", this.damage.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_backfire_desc").Replace("{num}", this.damage.ToString());
    }
    #endregion

    public override string getAddonIconName() {
        return null;
    }

    public override bool shouldExecuteEvent(GPEvent e) {
		// Only the chessman's hp is checked, so every leader skill event from either camp triggers
		// the self-damage while the chessman is alive.
		return _chessman.hp > 0;
    }
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		yield return StartCoroutine(this.takeDamage());
	}

	protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.OnLeaderSkill, this);
	}

	protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.OnLeaderSkill, this);
    }

    private IEnumerator takeDamage() {
        GamePlayManager gm = GamePlayManager.instance;

        Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, _chessman);
        damageData["power"] = this.damage;
        
        GameObject fx = gm.resourcePool.getNextObject("vortex tornado");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0f));
        
        yield return new WaitForSeconds(1);

        yield return StartCoroutine(_chessman.takeDamage(_chessman, damageData));
    }
}
