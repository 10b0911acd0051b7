/*
 * Counterattacks when its own camp's first leader uses a leader skill. shouldExecuteEvent passes
 * only for a living, non-Dungeon chessman when the event's chessman is leader[0] of that camp.
 * onReceiveEvent runs perform, which shows a charge effect, picks a random enemy in the combat
 * area and sends a sonic projectile that deals amount damage. getAddon then grants the
 * FirstAttackOnce condition and a half-second pause follows. The condition is added even when
 * perform finds no enemy and ends early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 反击
public class DefendingMechanism : ChessmanComponent, IOnLeaderSkill {

	// 反击力
	protected float amount = 1f;
	
    #region base
    public DefendingMechanism():base() {}

    /// <summary>
    /// The optional "amount" parameter sets the counter damage, default 1.
    /// </summary>
    protected override void initParam(Dictionary<string, string> param) {
        if (param != null && param.ContainsKey("amount")) {
            this.amount = float.Parse(param["amount"]);
		}
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_defending_mechanism_title").Replace("{num}", this.amount.ToString());
    }

    public override string getBattleDescription() {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_defending_mechanism_desc").Replace("{num}", this.amount.ToString()).Replace("{first_attack_once}", loc.Get("battleinfo_firstattack_once_title"));
    }
    #endregion

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.OnLeaderSkill, this);
    }
	
    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.OnLeaderSkill, this);
    }

    #region IOnLeaderSkill
    public override bool shouldExecuteEvent(GPEvent e) {
        if (_chessman.hp <= 0) {
            return false;
        }
        if (_chessman.camp == DCPlayer.Camp.Dungeon) {
            // 地下城阵营无法发动
            return false;
        }
        // Index 1 (the second leader) and -1 both fail, so only the first leader's skill triggers
        // the counter.
        if (getLeaderIndexByEvent(e) == 0) {
            return true;
        }

        return false;
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        GamePlayManager gm = GamePlayManager.instance;

        yield return StartCoroutine(this.perform(gm));
        getAddon();

        yield return new WaitForSeconds(0.5f);
    }
    #endregion

    // 反击
    protected virtual IEnumerator perform(GamePlayManager gm) {
        // 先播放蓄力特效
        GameObject fx = gm.resourcePool.getNextObject("power aura");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);

        yield return new WaitForSeconds(0.3f);

        DCPlayer.Camp enemyCamp = gm.getPlayer(_chessman.camp).againstCamp;
        // Enemies are searched with the ImmuneLeaderSkill filter level; a null or empty result
        // ends perform without an attack.
        List<Chessman> enemies = gm.bf.unitController.getUnitsInCombatArea(_chessman, enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (enemies == null || enemies.Count == 0) {
            yield break;
        }

        Chessman target = enemies[DCUtility.RandomRange(0, enemies.Count)];

        Vector3 startPosition = gm.bf.pointToLocalPosition(_chessman.point, 0);
        Vector3 endPosition = gm.bf.pointToLocalPosition(target.point, 0);
        
        fx = gm.resourcePool.getNextObject("sonic");
        fx.placeIn(gm.bf.effectFolder, startPosition);
        fx.transform.localRotation = Quaternion.LookRotation(startPosition - endPosition, Vector3.back);
        // 这个速度感觉比较合理
        float speed = 480;                      // distance / second
        // Travel time grows with distance at a fixed 480 units per second. For example, cells 240
        // units apart give 240 / 480 = 0.5 seconds, and the wait below lasts the same time, so the
        // hit comes when the projectile arrives.
        float duration = Vector3.Distance(startPosition, endPosition) / speed;
        DCTweenPosition.Begin(fx, duration, endPosition);
        
        yield return new WaitForSeconds(duration);

        fx.GetComponent<ParticleSystem>().Stop(true);

        GameObject hitFx = gm.resourcePool.getNextObject("hit");
        hitFx.placeIn(gm.bf.effectFolder, endPosition);

        // 伤害
        Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
        damageData["power"] = this.amount;
        
        yield return StartCoroutine(target.takeDamage(_chessman, damageData));
    }

    // 获得Addon
    protected virtual void getAddon() {
        ConditionData cData = new ConditionData();
        cData.name = "FirstAttackOnce";

        _chessman.cm.addCondition(cData, _chessman);
    }

    // 从事件中获取队长Index
    protected int getLeaderIndexByEvent(GPEvent e) {
        // Returns 1 when the event's chessman is leader[1] of this chessman's camp and 0 when it
        // is leader[0]. It returns -1 for a missing entry, another camp or a null leader list.
        // Slot 1 is checked first, so a chessman held in both slots yields 1.
        Chessman effectChessman = null;
        if (e.data.Contains("chessman")) {
			effectChessman = e.data["chessman"] as Chessman;
		}

        if (effectChessman != null && effectChessman.camp == _chessman.camp) {
			GamePlayManager gm = GamePlayManager.instance;
			List<Chessman> leader = gm.getPlayer(effectChessman.camp).leader;

			if (leader == null) {
				return -1;
			}

            if (leader.Count > 1 && leader[1] == effectChessman) {
                return 1;
            }
            if (leader.Count > 0 && leader[0] == effectChessman) {
                return 0;
            }
		}

        return -1;
    }
}
