/*
 * Summons retinues through the inherited SummonRetinue flow whenever a chessman of this
 * component's camp uses a leader skill and the owning chessman is alive. Deactivation unregisters
 * the listener and clears the tracked retinues.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// 徴兵
public class Conscription : SummonRetinue, IOnLeaderSkill {

	#region base
	public Conscription():base() {}

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_conscription_title");
    }

    public override string getBattleDescription() {
        // The number shown is the count of summonData entries, or "0" when summonData is null.
        return DCLocalization.instance.Get(battleDescKey).Replace("{num}", summonData == null ? "0" : summonData.Length.ToString());
    }
	#endregion

	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.OnLeaderSkill, this);
	}

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.OnLeaderSkill, this);

        retinues.Clear();
    }

    public override bool shouldExecuteEvent(GPEvent e) {
        // A Hashtable returns null for a missing key, so an event without a chessman entry is
        // rejected, and so is one from the other camp.
        Chessman chessman = e.data["chessman"] as Chessman;
        if (chessman != null && chessman.camp == _componentContainer.camp && _chessman.hp > 0) {
            return true;
        }
        return false;
    }
	
    public override IEnumerator onReceiveEvent(GPEvent e) {
        if (this.summonData != null) {
            GamePlayManager gm = GamePlayManager.instance;
            if (this.effect == "CircularLightWall") {
                yield return StartCoroutine(this.circularLightWallSummonFlow(gm));
            }
        }
        yield return null;
    }
}
