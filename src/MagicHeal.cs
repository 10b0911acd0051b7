/*
 * Heals one randomly chosen near ally of its chessman when a leader skill event arrives. No
 * shouldExecuteEvent is overridden here, so onReceiveEvent itself checks the event type and that
 * its chessman is alive. Dead allies and allies already at or above maxHp are removed from the
 * candidates. If any remain, healTarget plays a heal effect on the healer, waits, adds amount to
 * the target's hp and shows a heal number over it. amount is 1 unless an "amount" parameter
 * overrides it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicHeal : ChessmanComponent, IOnLeaderSkill {
	float amount = 1f;

	public override void onAddToChessman( Chessman chessman, object data, IAddonSender sender ) {
		base.onAddToChessman( chessman, data, sender );

		if( _componentData.param != null && _componentData.param.ContainsKey( "amount" ) ) {
			amount = float.Parse( _componentData.param[ "amount" ] );
		}
	}
	
	public override string getBattleTitle() {
		DCLocalization loc = DCLocalization.instance;
		string title = loc.Get( "battleinfo_magic_heal_title" );
		title = title.Replace( "{num}", amount.ToString() );
		
		return title;
	}
	
	public override string getBattleDescription() {
		DCLocalization loc = DCLocalization.instance;
		string descriptionTitle = loc.Get( "battleinfo_magic_heal_desc" );
		descriptionTitle = descriptionTitle.Replace( "{num}", amount.ToString() );
		return descriptionTitle;
	}
	
	public override string getAddonIconName() { return null; }
	
	public override IEnumerator onReceiveEvent( GPEvent e ) {
		if( e.type == Type.OnLeaderSkill && _chessman.hp > 0 ) {
			GamePlayManager gm = GamePlayManager.instance;
			
			List<Chessman> friendList = gm.bf.unitController.getNearAllies( _chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill );
			
			if( friendList != null && friendList.Count > 0 ) {
				// The loop walks backward so RemoveAt does not skip entries.
				for( int i = friendList.Count - 1;i >= 0;i-- ) {
					if( friendList[ i ].hp <= 0 || friendList[ i ].hp >= friendList[ i ].maxHp ) {
						friendList.RemoveAt( i );
					}
				}
			}
			
			if( friendList.Count > 0 ) {
				// Unity's integer Random.Range excludes the upper bound. For example, with 3
				// candidates it picks index 0, 1 or 2.
				Chessman target = friendList[ Random.Range( 0, friendList.Count ) ];
				yield return StartCoroutine( healTarget( gm, target ) );
			}
		}
		yield return null;
	}
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register( Type.OnLeaderSkill, this );
	}
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister( Type.OnLeaderSkill, this );
	}
	
	IEnumerator healTarget( GamePlayManager gm, Chessman target ) {
		GameObject fx = gm.resourcePool.getNextObject( "heal01" );
		// The effect is placed on the healer's point, not the target's.
		fx.placeIn( gm.bf.effectFolder, gm.bf.pointToLocalPosition( _chessman.point ) );
		yield return new WaitForSeconds( 1.5f );
		// hp rises after the 1.5 s effect, at the same moment the heal number appears over the
		// target.
		target.hp += amount;

		GamePlayNumber number = gm.prefabCenter.getNextNumber( GamePlayNumber.Style.Heal );
		number.transform.localPosition = gm.bf.pointToLocalPosition( target.point  );
		number.label.text = string.Format( "{0}", amount );
		number.jump();

		// Stop(true) also stops the effect's child particle systems.
		fx.GetComponent<ParticleSystem>().Stop( true );
		yield return new WaitForSeconds( 0.5f );
	}
}
