/*
 * Flips its piece to the opposing camp from the moment it is attached until the BattleEnd event.
 * At that point it shows a flash, flips the camp again, removes itself and posts a unit position
 * change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Charmed : ChessmanComponent, IBattleEnd {
	
	public override bool canBeDispelled() {
		return true;
	}
	
	
	public override string getAddonIconName() {
		return null;
	}
	
	
	public override ChessmanComponent.Type getComponentType() {
		return ChessmanComponent.Type.BattleEnd;
	}
	
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_charmed_title");
	}
	
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_charmed_desc");
	}
	
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		var gm = GamePlayManager.instance;
		base.onAddToChessman(chessman, data, sender);
		
		// The camp becomes the opposing player's camp as soon as the component is attached, before
		// any event.
		_chessman.camp = gm.getPlayer(_chessman.camp)
			.againstCamp;
	}
	
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		
		var gm = GamePlayManager.instance;
		
		// fx
		GameObject fx = gm.resourcePool.getNextObject("flash");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0));
		yield return new WaitForSeconds(0.5f);
		
		// The second flip undoes the one made in onAddToChessman; removing the component
		// afterwards stops it from flipping again.
		_chessman.camp = gm.getPlayer(_chessman.camp)
			.againstCamp;
		
		_chessman.removeComponent(this);
		
		gm.bf.unitController.postUnitPositionChange();	
		yield return null;
	}
	
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
	}
	
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
	}
	
}
