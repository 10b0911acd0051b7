/*
 * Raises the hero leaders' sp when its own chessman takes real damage. shouldExecuteEvent passes
 * only for a DidTakeDamage event sent by this active chessman where power plus critical is above
 * zero. onReceiveEvent plays an attack animation and a ground aura and waits a second. It then
 * adds amount to the sp of each non-null hero leader, showing a floating number, and restores the
 * sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 受到伤害时给己方队长增加火焰
public class Hone : ChessmanComponent, IDidTakeDamage {

    // 增加的火焰数量
	private float amount = 1;

    #region base
    public Hone():base() {}

	protected override void initParam(Dictionary<string, string> param) {
		if (param != null && param.ContainsKey("amount")) {
			this.amount = float.Parse(param["amount"]);
		}
	}
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_hone_title").Replace("{num}", this.amount.ToString());
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_hone_desc").Replace("{num}", this.amount.ToString());
	}
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidTakeDamage, this);
	}
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidTakeDamage, this);
	}
	#endregion
	#region IDidTakeDamage
	public override bool shouldExecuteEvent(GPEvent e) {
		Chessman v = e.sender as Chessman;
		if (v == null) {
			return false;
		}
		if (v != _chessman) {
			return false;
		}
		if (!NGUITools.GetActive(_chessman.gameObject)) {
			return false;
		}
		// The event data must hold boxed floats under "power" and "critical", or the casts throw.
		// For example, power 0 plus critical 0 sums to 0 and skips the effect.
		float damage = 0;
		damage += (float)e.data["power"];
		damage += (float)e.data["critical"];
		if (damage <= 0) {
			return false;
		}
		return true;
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;

		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));

		GameObject fx = gm.resourcePool.getNextObject("ground aura");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		
		yield return new WaitForSeconds(1f);
		
		// Only the Hero camp gains sp; a Dungeon chessman still plays the animation but gives
		// nothing.
		if (_chessman.camp == DCPlayer.Camp.Hero && gm.hero.leader != null) {
			for (int i=0; i<gm.hero.leader.Count; i++) {
				if (gm.hero.leader[i] == null) {
					continue;
				}
				GamePlayNumber n = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
				n.transform.localPosition = gm.bf.getLocalPositionByChessman(gm.hero.leader[i]);
				n.label.text = string.Format("{0}", amount);
				n.jump();
				
				gm.hero.leader[i].sp += amount;
			}
		}

		// The 0.21 second wait outlasts the 0.2 second revert, so the sprite is restored before
		// the handler returns.
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		yield return new WaitForSeconds(0.21f);
	}
	#endregion
}
