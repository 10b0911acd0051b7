/*
 * Stuns whatever its chessman hits. A DidTakeDamage event qualifies when this chessman and the
 * damaged one are both alive, this chessman is the recorded attacker and an IUnitCombat addon is
 * present. A Stunned condition is then added to the target, with this chessman as source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 砸地
public class Slam : ChessmanComponent, IDidTakeDamage {
	
    #region base
    public Slam():base() {
    }

    /// <summary>
    /// Only the base setup runs; Slam reads no parameters.
    /// </summary>
    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_slam_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_slam_desc");
    }
    #endregion
    #region IDidTakeDamage
    public override string getAddonIconName() {
        // 图标用本体的，这里返回null
        return null;
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        Chessman target = e.sender as Chessman;
        // The damaged chessman is the event sender and must be a Chessman.
        if (e.type == Type.DidTakeDamage && _chessman.hp > 0 && target.hp > 0) {
            Chessman attacker = null;
            if (e.data.Contains("attacker")) {
                attacker = e.data["attacker"] as Chessman;
            }
            IUnitCombat actionCombat = null;
            if (e.data.Contains("attackerAddon")) {
                actionCombat = e.data["attackerAddon"] as IUnitCombat;
            }
            // Damage whose event lacks an IUnitCombat addon, or comes from another attacker, does
            // not stun.
            if (_chessman == attacker && actionCombat != null) {
                // 施加眩晕状态
                ConditionData stunnedData = new ConditionData();
                stunnedData.name = "Stunned";
                target.cm.addCondition(stunnedData, _chessman);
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
