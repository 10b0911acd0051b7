/*
 * Casts a one-turn defense buff on groups of living allies when a leader skill event arrives and
 * its chessman is alive. Three groups are built and made disjoint. The first holds the chessman's
 * near allies. The second holds units carrying a Protection component that are not near allies.
 * The third holds units near any Protection unit that are in neither of the first two groups. If
 * any group is non-empty, castDefenseOneTurn starts glow effects on the caster and the Protection
 * group. It gives every unit in all three groups a DefenseOneTurn condition with reduceAmount and
 * a diamond effect, then stops the glow. reduceAmount is 1 unless a "reduceAmount" parameter
 * overrides it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProtectingMagic : ChessmanComponent, IOnLeaderSkill {
	float reduceAmount = 1f;

	public override void onAddToChessman( Chessman chessman, object data, IAddonSender sender ) {
		base.onAddToChessman( chessman, data, sender );

		if( _componentData.param != null && _componentData.param.ContainsKey( "reduceAmount" ) ) {
			reduceAmount = float.Parse( _componentData.param[ "reduceAmount" ] );
		}
	}
	
	public override string getBattleTitle() {
		DCLocalization loc = DCLocalization.instance;
		string title = loc.Get( "battleinfo_protecting_magic_title" );
		title = title.Replace( "{num}", reduceAmount.ToString() );
		return title;
	}

	public override string getBattleDescription() {
		DCLocalization loc = DCLocalization.instance;
		string descriptionTitle = loc.Get( "battleinfo_protecting_magic_desc" );
		string defenseTitle = loc.Get( "battleinfo_defense_oneturn_title" );
		defenseTitle = defenseTitle.Replace( "{num}", reduceAmount.ToString() );
		// The one-turn defense title, with reduceAmount filled in, is nested into the
		// description's {defense_oneturn} placeholder.
		descriptionTitle = descriptionTitle.Replace( "{defense_oneturn}", defenseTitle );
		return descriptionTitle;
	}

	public override string getAddonIconName() { return null; }

	public override IEnumerator onReceiveEvent( GPEvent e ) {
		GamePlayManager gm = GamePlayManager.instance;

		if( e.type == Type.OnLeaderSkill && _chessman.hp > 0 ) {
			List<Chessman> nearAllyList = gm.bf.unitController.getNearAllies( _chessman.camp, 
            	_chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill );
			if( nearAllyList != null && nearAllyList.Count > 0 ) {
				// Dead near allies are dropped, walking backward so removals do not skip entries.
				for( int i = nearAllyList.Count - 1;i >= 0;i-- ) {
					if( nearAllyList[ i ].hp <= 0 ) {
						nearAllyList.RemoveAt( i );
					}
				}
			}

			List<Chessman> protectionList = getProtectionList( gm );
			if( protectionList != null && protectionList.Count > 0 ) { // exclude dead and near ally protection
				for( int i = protectionList.Count - 1;i >= 0;i-- ) {
					// Removing near allies here keeps any unit from receiving the condition twice.
					if( protectionList[ i ].hp <= 0 || nearAllyList.Contains( protectionList[ i ] ) ) {
						protectionList.RemoveAt( i );
					}
				}
			}

			List<Chessman> nearProtectionList = getNearProtectionList( gm );
			if( nearProtectionList != null && nearProtectionList.Count > 0 ) { // exclude dead, near ally and protectionList
				for( int i = nearProtectionList.Count - 1;i >= 0;i-- ) {
					// A unit near a Protection unit is kept only when it is in neither earlier
					// list, so the three lists stay disjoint.
					if( nearProtectionList[ i ].hp <= 0 || nearAllyList.Contains( nearProtectionList[ i ] ) || protectionList.Contains( nearProtectionList[ i ] ) ) {
						nearProtectionList.RemoveAt( i );
					}
				}
			}

			// getNearProtectionList returns null when there are no Protection units, so each list
			// is tested for null before its count.
			if( ( nearAllyList != null && nearAllyList.Count > 0 ) ||
				( protectionList != null && protectionList.Count > 0 ) ||
				( nearProtectionList != null && nearProtectionList.Count > 0 ) ) {
				// The order matters: castDefenseOneTurn reads index 1 as the Protection group that
				// gets the glow effect.
				List<Chessman>[] lists = new List<Chessman>[] { nearAllyList, protectionList, nearProtectionList };
				yield return StartCoroutine( castDefenseOneTurn( gm, lists ) );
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

	bool isProtection( Chessman chessman ) {
		// The Protection component is looked for among IBattleStart components and compared by
		// exact type, so a subclass of Protection does not match.
		List<IBattleStart> list = chessman.getComponents<IBattleStart>();
		if( list != null && list.Count > 0 ) {
			for( int i = 0; i < list.Count; i++ ) {
				if( list[ i ].GetType() == typeof( Protection ) ) {
					return true;
				}
			}
		}
		return false;
	}

	List<Chessman> getProtectionList( GamePlayManager gm ) {
		List<Chessman> protectionList = new List<Chessman>();
		// Every unit of the caster's camp at the ImmuneLeaderSkill filter level is checked,
		// possibly the caster too. The backward loop leaves the result in reverse order.
		List<Chessman> chessmanList = gm.bf.unitController.getChessmanList( _chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill );
		if( chessmanList != null && chessmanList.Count > 0 ) {
			for( int i = chessmanList.Count - 1; i >= 0; i-- ) {
				if( isProtection ( chessmanList[ i ] ) ) {
					protectionList.Add( chessmanList[ i ] );
				}
			}
		}
		return protectionList;
	}

	/// <summary>
	/// For each same-camp unit, this tests whether it is a near ally of any Protection unit.
	/// getNearAllies is called once per unit and Protection pair until a match is found. It returns
	/// null when there are no Protection units or no units at all.
	/// </summary>
	List<Chessman> getNearProtectionList( GamePlayManager gm ) {
		List<Chessman> protectionList = getProtectionList( gm );
		List<Chessman> chessmanList = gm.bf.unitController.getChessmanList( _chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill );
		if( protectionList != null && protectionList.Count > 0 && chessmanList != null && chessmanList.Count > 0 ) {
			List<Chessman> nearAllyList = new List<Chessman>();
			List<Chessman> temp = null;
			for( int i = chessmanList.Count - 1; i >= 0; i-- ) {
				for( int j = protectionList.Count - 1; j >= 0; j-- ) {
					temp = gm.bf.unitController.getNearAllies( _chessman.camp, 
					                                          	protectionList[ j ].point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill );
					if( temp.Contains( chessmanList[ i ] ) ) {
						nearAllyList.Add( chessmanList[ i ] );
						// Breaking at the first matching Protection unit adds each unit once, even
						// when it is near several of them.
						break;
					}
				}
			}
			return nearAllyList;
		}
		return null;
	}

	IEnumerator castDefenseOneTurn( GamePlayManager gm, List<Chessman>[] allyList ) {
		// The caster and every Protection unit glow while the buff is handed out.
		yield return StartCoroutine( startCasting( gm, allyList[ 1 ] ) );
		// One ConditionData, with reduceAmount as text, is shared by every addCondition call
		// below.
		ConditionData defenseOneTurnData = new ConditionData();
		defenseOneTurnData.name = "DefenseOneTurn";
		defenseOneTurnData.param = new Dictionary<string, string>();
		defenseOneTurnData.param[ "reduceAmount" ] = reduceAmount.ToString();
		if( allyList.Length > 0 ) {
			for( int i = 0;i < allyList.Length;i++ ) {
				if( allyList[ i ] != null && allyList[ i ].Count > 0 ) {
					for( int j = 0;j < allyList[ i ].Count;j++ ) {
						GameObject occupyEffect = gm.resourcePool.getNextObject( "pick up diamond" );
						occupyEffect.placeIn( gm.bf.effectFolder, gm.bf.pointToLocalPosition( allyList[ i ][ j ].point ) );
						// The caster is recorded as the source of each unit's condition.
						allyList[ i ][ j ].cm.addCondition( defenseOneTurnData, _chessman );
					}
				}
			}
		}
		yield return StartCoroutine( stopCasting( gm, allyList[ 1 ] ) );
	}

	IEnumerator startCasting( GamePlayManager gm, List<Chessman> protectionList ) {
		// attack animation
		_chessman.attackingDepth();
		yield return StartCoroutine( _chessman.playSpriteFolderAnimation( _chessman.attackAnimationName(), false ) );
		// ready effect
		List<Chessman> chessmanList = new List<Chessman>() { _chessman };
		if( protectionList != null && protectionList.Count > 0 ) {
			chessmanList.AddRange( protectionList );
		}
		for( int i = 0;i < chessmanList.Count;i++ ) {
			// A new EffectRotateAround is added to each glowing unit; stopCasting finds it again
			// with GetComponent.
			EffectRotateAround effectRotateAround = chessmanList[ i ].gameObject.AddComponent<EffectRotateAround>();
			// Index 0 is the caster, so its glow uses different settings, followed by a 0.3 s
			// pause; the Protection units then start together.
			if( i == 0 ) {
				effectRotateAround.startRotateEffect( "light glow pink", 3, 80, 120 );
				yield return new WaitForSeconds( 0.3f );
			} else {
				effectRotateAround.startRotateEffect( "light glow pink", 2, 80, -480 );
			}
		}
		yield return new WaitForSeconds( 0.7f );
	}

	IEnumerator stopCasting( GamePlayManager gm, List<Chessman> protectionList ) {
		// stopCasting gets the same list as startCasting, so it stops effects on exactly the units
		// that received them.
		yield return new WaitForSeconds( 0.7f );
		List<Chessman> chessmanList = new List<Chessman>() { _chessman };
		if( protectionList != null && protectionList.Count > 0 ) {
			chessmanList.AddRange( protectionList );
		}
		for( int i = 0;i < chessmanList.Count;i++ ) {
			chessmanList[ i ].GetComponent<EffectRotateAround>().stopEffect();
		}
		// This clears only the local list, not the caller's Protection list.
		chessmanList.Clear();
		_chessman.revertSpriteFolder( 0.2f, delegate() { 
			_chessman.resetDepth(); 
		} );
		// 0.21 s is just longer than the 0.2 s sprite revert.
		yield return new WaitForSeconds( 0.21f );
	}
}
