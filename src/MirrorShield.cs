/*
 * Gives its chessman a Shield condition on a leader skill event. If the chessman already holds a
 * Shield, it heals the chessman instead. shouldExecuteEvent checks neither camp nor leader, so any
 * leader skill event that carries a Chessman passes while this chessman is alive. hasShield looks
 * for a condition named Shield among the chessman's ILateModifyDamage conditions. The Shield's
 * "time" and the heal both use amount, 1 unless initParam reads an "amount" parameter. Both flows
 * play the attack animation, show their effects and finish by reverting the sprite and resetting
 * depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MirrorShield : ChessmanComponent, IOnLeaderSkill {
	protected float amount = 1f;
	
	protected override void initParam( Dictionary<string,string> param ) {
		if( param != null && param.ContainsKey( "amount" ) ) {
			amount = float.Parse( param[ "amount" ] );
		}
	}
	
	public override string getBattleTitle() {
		DCLocalization loc = DCLocalization.instance;
		string title = loc.Get( "battleinfo_mirror_shield_title" );
		title = title.Replace( "{num}", amount.ToString() );
		
		return title;
	}
	
	public override string getBattleDescription() {
		DCLocalization loc = DCLocalization.instance;
		// The shield title, with its own {num} filled in, is nested into the description's
		// {shield} placeholder.
		string shieldTitle = loc.Get( "battleinfo_shield_title" );
		shieldTitle = shieldTitle.Replace( "{num}", amount.ToString() );
		
		string descriptionTitle = loc.Get( "battleinfo_mirror_shield_desc" );
		descriptionTitle = descriptionTitle.Replace( "{num}", amount.ToString() );
		descriptionTitle = descriptionTitle.Replace( "{shield}", shieldTitle );
		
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
		// There is no camp test here, so events carrying a chessman of either camp pass.
		Chessman chessman = e.data[ "chessman" ] as Chessman;
		if( chessman != null && 
			_chessman.hp > 0 ) {	// chessman is not dead
			return true;
		}
		return false;
	}
	
	public override IEnumerator onReceiveEvent( GPEvent e ) {
		if( hasShield() ) {
			yield return StartCoroutine( healFlow() );
		} else {
			yield return StartCoroutine( shieldFlow() );
		}
	}
	
	protected bool hasShield() {
		List<ILateModifyDamage> list = _chessman.cm.getConditions<ILateModifyDamage>();
		if( list == null ) { return false; }
		for( int i = 0;i < list.Count;i++ ) {
			// Matches on the runtime type's simple name, so only a class named exactly Shield
			// counts.
			if( list[ i ].GetType().Name == "Shield" ) {
				return true;
			}
		}
		return false;
	}
	
	protected IEnumerator healFlow() {
		
		GamePlayManager gm = GamePlayManager.instance;

		// At full hp the flow ends at once, with no animation and no heal.
		if( _chessman.hp >= _chessman.maxHp ) { yield break; }

		_chessman.attackingDepth();
		yield return StartCoroutine( _chessman.playSpriteFolderAnimation( _chessman.attackAnimationName(), false ) );
		
		GameObject fx = gm.resourcePool.getNextObject( "circular light" );
		fx.placeIn( gm.bf.effectFolder, _chessman.transform.localPosition );
		yield return new WaitForSeconds( 0.9f );
		// hp rises 0.9 s after the effect is placed, when the heal number appears.
		_chessman.hp += amount;

		GamePlayNumber number = gm.prefabCenter.getNextNumber( GamePlayNumber.Style.Heal );
		number.transform.localPosition = gm.bf.pointToLocalPosition( _chessman.point );
		number.label.text = string.Format( "{0}", amount );
		number.jump();

		fx.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder( 0.2f, delegate() { 
			_chessman.resetDepth(); 
		} );
		
		// 0.21 s is just longer than the 0.2 s sprite revert, so the flow ends after the revert
		// time.
		yield return new WaitForSeconds( 0.21f );

	}
	
	protected IEnumerator shieldFlow() {
		GamePlayManager gm = GamePlayManager.instance;
		
		_chessman.attackingDepth();
		yield return StartCoroutine( _chessman.playSpriteFolderAnimation( _chessman.attackAnimationName(), false ) );
		
		// attack effect
		GameObject attackEffect = gm.resourcePool.getNextObject( "hit misc c" );
		attackEffect.placeIn( gm.bf.effectFolder, _chessman.transform.localPosition );
		
		// occupy effect
		GameObject occupyEffect = gm.resourcePool.getNextObject( "pick up diamond" );
		occupyEffect.placeIn( gm.bf.effectFolder, _chessman.transform.localPosition );
		
		ConditionData shieldData = new ConditionData();
		shieldData.name = "Shield";
		shieldData.param = new Dictionary<string, string>();
		// The duration is passed as text. For example, amount 2 becomes "2".
		shieldData.param[ "time" ] = amount.ToString();
		
		// The chessman is both the holder and the source of its own shield.
		_chessman.cm.addCondition( shieldData, _chessman );
		
		_chessman.revertSpriteFolder( 0.2f, delegate() {
			_chessman.resetDepth();
		} );
		yield return new WaitForSeconds( 0.4f );
	}
}
