using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaritix;

// 死时执行perform
public class SelfDieListener : ChessmanComponent, IDidDie {
	/// <summary>
	/// Set when the death animation starts and cleared by stopDeadFx.
	/// </summary>
	protected GameObject deadFx;

	public SelfDieListener() : base() {
	}

	public override ChessmanComponent.Type getComponentType() {
		return ChessmanComponent.Type.DidDie;
	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		if (e.type == Type.DidDie) {
			// Every DidDie reaches registered listeners, so only this unit's own death continues.
			if (e.sender == this._chessman) {
				GamePlayManager gm = GamePlayManager.instance;

				yield return gm.StartCoroutine(this.perform(gm, e));

				if (deadFx != null) {
					yield return gm.StartCoroutine(this.stopDeadFx(gm));
				}
			}
		}

		yield return null;
	}

	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidDie, this);
		NotificationCenter.DefaultCenter().onNotification("death animation", null, this.onDeathAnimation);
	}

	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidDie, this);
		NotificationCenter.DefaultCenter().offNotification("death animation", this.onDeathAnimation);
	}

	protected bool onDeathAnimation(string notification, object sender, Dictionary<string, object> info) {
		if (info != null && info.ContainsKey("target")) {
			Chessman target = (Chessman)info["target"];
			if (target == _chessman) {
				GamePlayManager gm = GamePlayManager.instance;

				this.placeDeadFx(gm);
			}
		}
		return true;
	}

	// place
	protected virtual void placeDeadFx(GamePlayManager gm) {
		// An effect still active from an earlier placement is hidden before the reference is
		// replaced.
		if (deadFx != null && NGUITools.GetActive(deadFx)) {
			Debug.LogWarning("DeadFx reference is already active");
			NGUITools.SetActiveSelf(deadFx, false);
		}

		deadFx = this.getDeadFx(gm);

		if (deadFx != null) {
			deadFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
		}
	}

	// stop
	protected virtual IEnumerator stopDeadFx(GamePlayManager gm) {
		if (deadFx != null) {
			yield return new WaitForSeconds(0.5f);
			// Stopping the ParticleSystem needs that component on the effect object; the reference
			// is dropped afterwards so a later death starts fresh.
			deadFx.GetComponent<ParticleSystem>().Stop();
			deadFx = null;
		}

		yield return null;
	}

	protected virtual GameObject getDeadFx(GamePlayManager gm) {
		return gm.resourcePool.getNextObject("sky rays");	// [Defect] hard-coded
	}

	protected virtual IEnumerator perform(GamePlayManager gm, GPEvent e) {
		yield return null;
	}
}
