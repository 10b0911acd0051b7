/*
 * Strikes an enemy that a friendly unit has just damaged, if the enemy is next to this chessman.
 * onReceiveEvent checks the DidTakeDamage event's attacker, its attack addon and the
 * neighbourhood. pincerAttack shows an alert for a second, sends a sonic projectile across at a
 * fixed speed and applies power damage to the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 夹击
public class PincerAttack : ChessmanComponent, IDidTakeDamage {
    // 夹击的伤害
    private float power = 1.0f;
	
    #region base
    public PincerAttack():base() {
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
		
        // The optional "power" parameter sets the damage, default 1.
        if (_componentData.param != null && _componentData.param.ContainsKey("power")) {
			this.power = float.Parse(_componentData.param["power"]);
		}
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_pincer_attack_title").Replace("{num}", this.power.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_pincer_attack_desc").Replace("{num}", this.power.ToString());
    }
    #endregion
    #region IDidTakeDamage
    public override string getAddonIconName() {
        // 图标用本体的，这里返回null
        return null;
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        GamePlayManager gm = GamePlayManager.instance as GamePlayManager;
        Chessman target = e.sender as Chessman;
        // The damaged chessman comes from the event sender and must be a Chessman. Both it and
        // this chessman must be alive, and hits on this chessman itself are excluded.
        if (e.type == Type.DidTakeDamage && _chessman != target && target.hp > 0 && _chessman.hp > 0) {
            Chessman attacker = null;
            if (e.data.Contains("attacker")) {
                attacker = e.data["attacker"] as Chessman;
            }
            IUnitCombat actionCombat = null;
            if (e.data.Contains("attackerAddon")) {
                actionCombat = e.data["attackerAddon"] as IUnitCombat;
            }
            // Only hits from an ally other than this chessman count, and only when the event
            // carries an IUnitCombat addon; damage without such an addon does not set off the
            // pincer.
            if (attacker != null && attacker.camp == _chessman.camp && 
                attacker != _chessman && actionCombat != null) {

                // 攻击者为自己的友军
                // 夹击
                var nearChessmen = gm.bf.unitController.getNearChessman(_chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
                // The target must be among the chessmen near this chessman's cell, searched with
                // the ImmuneLeaderSkill filter level.
                if (nearChessmen.Contains(target)) {
                    yield return StartCoroutine(pincerAttack(gm, target));
                }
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

    private IEnumerator pincerAttack(GamePlayManager gm, Chessman target) {
        Vector3 startPosition = gm.bf.pointToLocalPosition(_chessman.point, 0);
        Vector3 endPosition = gm.bf.pointToLocalPosition(target.point, 0);
        
        GameObject exclamation = gm.resourcePool.getNextObject("alert");
        // The alert appears 32 units right of and above the chessman and is hidden again after one
        // second.
        exclamation.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition + new Vector3(32, 32));
        exclamation.GetComponent<Animation>().Play("alert");
        
        yield return new WaitForSeconds(1f);

        NGUITools.SetActiveSelf(exclamation, false);

        GameObject fx = gm.resourcePool.getNextObject("sonic");
        fx.placeIn(gm.bf.effectFolder, startPosition);
        fx.transform.localRotation = Quaternion.LookRotation(startPosition - endPosition, Vector3.back);
        // 这个速度感觉比较合理
        float speed = 480;                      // distance / second
        // Flight time is distance over 480 units per second; cells 960 units apart give 2 seconds,
        // and the wait below matches it.
        float duration = Vector3.Distance(startPosition, endPosition) / speed;
        DCTweenPosition.Begin(fx, duration, endPosition);
        
        yield return new WaitForSeconds(duration);

        fx.GetComponent<ParticleSystem>().Stop(true);

        GameObject hitFx = gm.resourcePool.getNextObject("hit");
        hitFx.placeIn(gm.bf.effectFolder, endPosition);

        // 伤害
        Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
        damageData["power"] = power;

        yield return StartCoroutine(target.takeDamage(_chessman, damageData));
    }
}
