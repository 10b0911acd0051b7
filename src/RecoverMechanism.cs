/*
 * A DefendingMechanism variant whose action heals its own chessman by amount and whose addon is a
 * StealthOneTurn condition on that chessman. shouldExecuteEvent accepts an event when the chessman
 * is alive, is not in the Dungeon camp, and getLeaderIndexByEvent gives 1. perform plays the
 * attack animation and a light effect, raises hp and shows a heal number, then restores the sprite
 * and depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RecoverMechanism : DefendingMechanism {
    public override string getBattleTitle() {
		DCLocalization loc = DCLocalization.instance;
        string title = loc.Get( "battleinfo_recover_mechanism_title" );
		
        return title.Replace( "{num}", amount.ToString() );
	}
	
	public override string getBattleDescription() {
		DCLocalization loc = DCLocalization.instance;
		string descriptionTitle = loc.Get( "battleinfo_recover_mechanism_desc" );
		descriptionTitle = descriptionTitle.Replace( "{num}", amount.ToString() );
        // The stealth title goes into the description without a number.
        descriptionTitle = descriptionTitle.Replace( "{stealth_oneturn}", loc.Get( "battleinfo_stealth_oneturn_title" ) );
        
		return descriptionTitle;
	}
	
	public override bool shouldExecuteEvent( GPEvent e ) {
		if( _chessman.hp <= 0 ) {
			return false;
		}
		// Chessmen of the Dungeon camp never take this action.
		if( _chessman.camp == DCPlayer.Camp.Dungeon ) {
			return false;
		}
		// Any other leader index, including a failed lookup, is refused.
		if( getLeaderIndexByEvent( e ) == 1 ) {
			return true;
		}
		return false;
	}
	
	protected override IEnumerator perform( GamePlayManager gm ) {
		_chessman.attackingDepth();
		yield return StartCoroutine( _chessman.playSpriteFolderAnimation( _chessman.attackAnimationName(), false ) );
		
		GameObject fx = gm.resourcePool.getNextObject( "circular light" );
		fx.placeIn( gm.bf.effectFolder, _chessman.transform.localPosition );
		yield return new WaitForSeconds( 0.7f );
		// hp rises 0.7 s after the effect is placed, together with the heal number.
		_chessman.hp += amount;
		
		GamePlayNumber number = gm.prefabCenter.getNextNumber( GamePlayNumber.Style.Heal );
		number.transform.localPosition = gm.bf.pointToLocalPosition( _chessman.point );
		number.label.text = string.Format( "{0}", amount );
		number.jump();
		
		fx.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder( 0.2f, delegate() { 
			_chessman.resetDepth(); 
		} );
		
		// 0.21 s is just longer than the 0.2 s sprite revert.
		yield return new WaitForSeconds( 0.21f );
	}
	
	protected override void getAddon() {
		ConditionData conditionData = new ConditionData();
		// The condition is added without parameters, with the chessman as its own source.
		conditionData.name = "StealthOneTurn";
		_chessman.cm.addCondition( conditionData, _chessman );
	}
}
