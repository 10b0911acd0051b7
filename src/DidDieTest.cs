/*
 * Registers for DidDie events while active; on each event it stops at once unless the sender is
 * this chessman, and otherwise yields a single frame with no further effect.
 */
using System;
using System.Collections;
using UnityEngine;

public class DidDieTest : ChessmanComponent, IDidDie {
	public DidDieTest() {}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);

	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		if(!(e.sender is Chessman && (Chessman)e.sender == this._chessman)) {
			yield break;
		}
		yield return null;
	}

	protected override void _activate ()
	{
		GamePlayManager.instance.eventCenter.register(Type.DidDie, this);
	}
	
	protected override void _deactivate ()
	{
		GamePlayManager.instance.eventCenter.unregister(Type.DidDie, this);
	}
}
