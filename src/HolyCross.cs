/*
 * Heals living allies of its own camp on the cross-shaped points around its chessman (the centre
 * excluded) when a leader skill event from that camp arrives while the chessman is alive. The heal
 * size is amount, 1 unless the component's "amount" parameter overrides it. onReceiveEvent first
 * runs anyValidTarget, so no animation plays when nobody can be healed. perform then shows the
 * caster's effects and plays its attack animation. It then works through the points nearest first,
 * pausing each time the distance grows. Finally it stops the effects and restores the sprite and
 * depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HolyCross : ChessmanComponent, IOnLeaderSkill {
	/// <summary>
	/// Heal added to each target's hp; it also fills the {num} placeholder in the title and
	/// description.
	/// </summary>
	float amount = 1f;
	
	protected override void initParam( Dictionary<string,string> param ) {
		if( param != null && param.ContainsKey( "amount" ) ) {
			// float.Parse throws on text that is not a number; without the key the default of 1
			// stays.
			amount = float.Parse( param[ "amount" ] );
		}
	}
	
	public override string getBattleTitle() {
		DCLocalization loc = DCLocalization.instance;
		string title = loc.Get( "battleinfo_holy_cross_title" );
		// For example, amount 2 shows as "2" and 1.5 as "1.5".
		title = title.Replace( "{num}", amount.ToString() );
		
		return title;
	}
	
	public override string getBattleDescription() {
		DCLocalization loc = DCLocalization.instance;
		string descriptionTitle = loc.Get( "battleinfo_holy_cross_desc" );
		descriptionTitle = descriptionTitle.Replace( "{num}", amount.ToString() );
		
		return descriptionTitle;
	}
	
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
		
		List<Vector3> points = gm.bf.getSpecialRangePoints( chessman.point, Battlefield.SpecialAddonRange.CrossExceptCenter );
		if( anyValidTarget( gm, chessman, points ) ) {
			// The handler does not finish until the whole heal sequence has played.
			yield return StartCoroutine( perform( gm, chessman, points ) );
		} else {
			// With no valid target, the handler only yields one frame.
			yield return null;
		}
	}
	
	IEnumerator perform( GamePlayManager gm, Chessman chessman, List<Vector3> points ) {
		WaitForSeconds delay = new WaitForSeconds( 0.4f );
		
		GameObject selfFx = gm.resourcePool.getNextObject( "sky rays" );
		selfFx.placeIn( gm.bf.effectFolder, chessman.transform.localPosition );
		yield return delay;
		
		chessman.attackingDepth();
		yield return StartCoroutine( chessman.playSpriteFolderAnimation( chessman.attackAnimationName(), false ) );
		
		GameObject selfFxCircle = gm.resourcePool.getNextObject( "heal01" );
		selfFxCircle.placeIn( gm.bf.effectFolder, chessman.transform.localPosition );
		yield return delay;
		
        // Sorting nearest first makes the heals spread outward from the caster.
        points.Sort( delegate( Vector3 x, Vector3 y ) {
			return Vector3.Distance( chessman.point, x ).CompareTo( Vector3.Distance( chessman.point, y ) );
		} );
		
		// Starting at -1 makes the first point always trigger a pause. For example, with points at
		// distances 1, 1, 2, 2 there is a pause before the first and before the third point, so
		// points at equal distance heal at the same moment.
		float minDistance = -1;
		for( int i = 0;i < points.Count;i++ ) {
			float d = Vector3.Distance( chessman.point, points[ i ] );
			if( d > minDistance ) {
				minDistance = d;
				yield return delay;
			}
			// The hit effect plays on every cross point, whether or not a unit stands there.
			Vector3 localPosition = gm.bf.pointToLocalPosition( points[ i ] );
			GameObject fx = gm.resourcePool.getNextObject( "hit misc c" );
			fx.placeIn( gm.bf.effectFolder, localPosition );

			Chessman c = null;
			// This uses the same test as anyValidTarget: an occupant found at the
			// ImmuneLeaderSkill filter level, alive and in the caster's camp.
			if( gm.bf.unitController.tryGetChessman( points[ i ], out c, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill ) &&
				c.hp > 0 && c.camp == chessman.camp ) {
				c.hp += amount;

				GamePlayNumber number = gm.prefabCenter.getNextNumber( GamePlayNumber.Style.Heal );
				number.transform.localPosition = localPosition;
				number.label.text = string.Format( "{0}", amount );
				number.jump();
			}
		}
		
		// The two particle systems from the start are stopped only after every point has been
		// handled.
		selfFx.GetComponent<ParticleSystem>().Stop();
		selfFxCircle.GetComponent<ParticleSystem>().Stop();
		// This undoes attackingDepth once the 0.2 s sprite revert ends.
		chessman.revertSpriteFolder( 0.2f, delegate() { chessman.resetDepth(); } );
		
		yield return delay;
	}
	
	/// <summary>
	/// Returns true at the first living same-camp unit on the points, using the same filter level
	/// as perform.
	/// </summary>
	bool anyValidTarget( GamePlayManager gm, Chessman chessman, List<Vector3> points ) {
		for( int i = 0;i < points.Count;i++ ) {
			Chessman c = null;
			if( gm.bf.unitController.tryGetChessman( points[ i ], out c, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill ) &&
				c.camp == chessman.camp && c.hp > 0 ) {
				return true;
			}
		}
		return false;
	}
}
