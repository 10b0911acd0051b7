/*
 * Answers a leader skill event from its own camp by surrounding its chessman with obstruction
 * enchantments. shouldExecuteEvent accepts the event when that chessman is alive and stands on a
 * castle whose style is not None. _activate and _deactivate register and unregister the component
 * with the event center for OnLeaderSkill events. onReceiveEvent asks the enchantment controller
 * for the valid points around the chessman. On each of those points it shows a pooled hit effect
 * and places a new enchantment owned by the chessman's camp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Fortification : ChessmanComponent, IOnLeaderSkill {
	public override string getBattleTitle() {
		DCLocalization loc = DCLocalization.instance;
		string title = loc.Get( "battleinfo_fortification_title" );
		return title;
	}
	
	public override string getBattleDescription() {
		DCLocalization loc = DCLocalization.instance;
		string descriptionTitle = loc.Get( "battleinfo_fortification_desc" );
		// The localized obstruction name is put into the {obstruction} placeholder, so the text
		// follows the current language.
		descriptionTitle = descriptionTitle.Replace( "{obstruction}", loc.Get( "enchantment_name_obstruction" ) );
		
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
		// The chessman named by the event is matched against this component's camp. A value that
		// is not a Chessman becomes null through as, and the event is then refused.
		Chessman chessman = e.data[ "chessman" ] as Chessman;
		if( chessman != null &&
			chessman.camp == _componentContainer.camp &&
			_chessman.hp > 0 ) {
			
			GamePlayManager gm = GamePlayManager.instance;
			GamePlayCastle castle = null;
			// tryGetCastle returns false where there is no castle at the point, and a castle of
			// style None is refused as well.
			if( gm.bf.castleController.tryGetCastle( _chessman.point, out castle ) && castle.getStyle() != GamePlayCastle.Style.None ) {
				return true;
			}
		}
		return false;
	}
	
	public override IEnumerator onReceiveEvent( GPEvent e ) {
		GamePlayManager gm = GamePlayManager.instance;
        Chessman chessman = _chessman;
		
		ResourceLoader rl = ResourceLoader.instance;
		EnchantmentData data = rl.getEnchantmentData( "obstruction" );
		List<Vector3> validEnchantmentPoints = gm.bf.enchantmentController.getValidPointAround( chessman.point, data, false );
		// One pooled effect is fetched for each valid point, so fxList[i] belongs to
		// validEnchantmentPoints[i].
		List<GameObject> fxList = gm.resourcePool.getNextObject( "hit misc c", validEnchantmentPoints.Count );
		for( int i = 0;i < validEnchantmentPoints.Count;i++ ) {
			Vector3 localPosition = gm.bf.pointToLocalPosition( validEnchantmentPoints[ i ] );
			fxList[ i ].placeIn( gm.bf.effectFolder, localPosition );
			Enchantment enchantment = Enchantment.createEnchantment( data, gm.bf.enchantmentFolder, localPosition , chessman.camp );
			gm.bf.enchantmentController.placeOn( enchantment, validEnchantmentPoints[ i ] );
			// The show coroutine runs on the manager and is not awaited, so all enchantments
			// appear together.
			gm.StartCoroutine( enchantment.show() );
		}
		
		// The one-second wait happens even when no point was valid.
		yield return new WaitForSeconds( 1f );
	}
}
