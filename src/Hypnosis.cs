/*
 * Hypnotizes the enemies in its chessman's combat area when a leader skill event from its own camp
 * arrives and the chessman is alive. Enemies that are not yet stunned receive the Stunned
 * condition. Enemies that already carry Stunned in the DisableCombat category take damage of
 * power, which is 3 unless a "power" parameter overrides it. filterStunnedTargets splits the
 * target list in place, so each enemy is either stunned or damaged, never both. A magical ring
 * effect and a one-second wait come first. The stuns follow, then the damage, and a final wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hypnosis : ChessmanComponent, IOnLeaderSkill {
	float power = 3f; // damage
	
	public override void onAddToChessman( Chessman chessman, object data, IAddonSender sender ) {
		// power is read after the base call and replaces the default 3 only when a "power" key is
		// present.
		base.onAddToChessman( chessman, data, sender );

		if( _componentData.param != null && _componentData.param.ContainsKey( "power" ) ) {
			power = float.Parse( _componentData.param[ "power" ] );
		}
	}
	
	public override string getBattleTitle() {
		DCLocalization loc = DCLocalization.instance;
		string title = loc.Get( "battleinfo_hypnosis_title" );
		title = title.Replace( "{num}", power.ToString() );
		
		return title;
	}
	
	public override string getBattleDescription() {
		DCLocalization loc = DCLocalization.instance;
		string descriptionTitle = loc.Get( "battleinfo_hypnosis_desc" );
		descriptionTitle = descriptionTitle.Replace( "{num}", power.ToString() );
		return descriptionTitle;
	}
	
	public override string getAddonIconName() { return null; }
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register( Type.OnLeaderSkill, this );
	}
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister( Type.OnLeaderSkill, this );
	}
	
	public override bool shouldExecuteEvent( GPEvent e ) {
		Chessman chessman = e.data[ "chessman" ] as Chessman;
		if( chessman != null &&
		   chessman.camp == _componentContainer.camp &&        // same camp
		   _chessman.hp > 0 ) {    // chessman is not dead
			return true;
		}
		return false;
	}
	
	public override IEnumerator onReceiveEvent( GPEvent e ) {
		GamePlayManager gm = GamePlayManager.instance;
        Chessman chessman = _chessman;
		
		List<Chessman> unitsToAddStunned = getTargetsInCombatArea( gm, chessman );
		// This moves already-stunned units out of unitsToAddStunned into the returned list. For
		// example, targets [A stunned, B] become unitsToAddStunned [B] and unitsToAttack [A].
		List<Chessman> unitsToAttack = filterStunnedTargets( unitsToAddStunned );
		// With nothing to stun or hit, the handler ends before any effect is shown.
		if( ( unitsToAddStunned == null || unitsToAddStunned.Count == 0 ) &&
		   ( unitsToAttack == null || unitsToAttack.Count == 0 ) ) {
			yield break;
		}

		WaitForSeconds wait = new WaitForSeconds( 1 );
		GameObject fx = gm.resourcePool.getNextObject( "magical ring" );
		fx.placeIn( gm.bf.effectFolder, gm.bf.pointToLocalPosition( chessman.point ) );
		yield return wait;

		if( unitsToAddStunned != null ) {
			// One ConditionData instance is passed to every addCondition call, with this chessman
			// as the source.
			ConditionData stunnedData = new ConditionData();
			stunnedData.name = "Stunned";
			for( int i = 0;i < unitsToAddStunned.Count;i++ ) {
				unitsToAddStunned[ i ].cm.addCondition( stunnedData, chessman );
			}
		}

		if( unitsToAttack != null && unitsToAttack.Count > 0 ) {
			// All but the last damage coroutine start without being awaited, so the hits play
			// together. Only the last is awaited, and the others may still be running when it
			// ends.
			for( int i = 0;i < unitsToAttack.Count - 1;i++ ) {
				Hashtable damageData = gm.eventCenter.getDefaultDamageData( chessman, this, unitsToAttack[ i ] );
				// Each target gets its own default damage data, with power written over the
				// "power" entry.
				damageData[ "power" ] = power;
				StartCoroutine( unitsToAttack[ i ].takeDamage( chessman, damageData ) );
			}
			int lastIndex = unitsToAttack.Count - 1;
			Hashtable lastDamageData = gm.eventCenter.getDefaultDamageData( chessman, this, unitsToAttack[ lastIndex ] );
			lastDamageData[ "power" ] = power;
			yield return StartCoroutine( unitsToAttack[ lastIndex ].takeDamage( chessman, lastDamageData ) );
		}
		
		yield return wait;
	}
	
	List<Chessman> getTargetsInCombatArea( GamePlayManager gm, Chessman attackingChessman ) {
		// Targets belong to the camp that the attacker's player is set against, at the
		// ImmuneLeaderSkill filter level.
		DCPlayer.Camp camp = gm.getPlayer( attackingChessman.camp ).againstCamp;
		return gm.bf.unitController.getUnitsInCombatArea( attackingChessman, camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill );
	}
	
	List<Chessman> filterStunnedTargets( List<Chessman> targets ) {
		if( targets == null ) {
			return null;
		}
		List<Chessman> list = new List<Chessman>();
		// Walking backward keeps RemoveAt from shifting indices not yet visited; as a result the
		// returned list is in reverse order.
		for( int i = targets.Count - 1;i >= 0;i-- ) {
			if( targets[ i ].cm.containsCondition( "Stunned", Condition.Category.DisableCombat ) ) {
				list.Add( targets[ i ] );
				targets.RemoveAt( i );
			}
		}
		return list;
	}
}
