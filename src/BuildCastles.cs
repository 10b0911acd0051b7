/*
 * Builds a castle at its piece's point when that piece enters the battlefield alive. If the point
 * has no castle, a new one is created, initialised and summoned, then added to the castle
 * controller. If the castle there has Style.None, it is released, re-initialised with this
 * component's data, summoned again and marked taken by this piece. A castle of any other style is
 * left unchanged. Each build first plays a one-second aura effect.
 */
using UnityEngine;
using System.Collections;

public class BuildCastles : ChessmanComponent, IDidEnterBattlefield {
	
	/// <summary>
	/// Castle style and keep scores are configurable; the scores default to -1.
	/// </summary>
	private GamePlayCastle.Style style = GamePlayCastle.Style.Castle2;
		
	private float heroKeepScore = -1;
	private float dungeonKeepScore = -1;
	
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		
		base.onAddToChessman(chessman, data, sender);
		
		if (_componentData.param != null) {
			if (_componentData.param.ContainsKey("heroKeepScore")) {
				heroKeepScore = float.Parse(_componentData.param["heroKeepScore"]);
			}
			
			if (_componentData.param.ContainsKey("dungeonKeepScore")) {
				dungeonKeepScore = float.Parse(_componentData.param["dungeonKeepScore"]);
			}
			
			if (_componentData.param.ContainsKey("style")) {
				// The style name is matched case-insensitively; an unknown name makes Enum.Parse
				// throw.
				style = (GamePlayCastle.Style)System.Enum.Parse(typeof(GamePlayCastle.Style), _componentData.param["style"], true);
			}
		}
	}


	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_build_castles_title");
	}
	
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_build_castle_desc");
	}
	

	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
	}


	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
	}
	
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		
		var gm = GamePlayManager.instance;
		
		Chessman c = e.sender as Chessman;
		
		if (c == _chessman && _chessman.hp > 0) {
			
			GamePlayCastle castle = null;
			
			// tryGetCastle fills castle when one exists; the else branch relies on that to read
			// its style.
			if (!gm.bf.castleController.tryGetCastle(_chessman.point, out castle)) {
		
				yield return StartCoroutine(performAnimation(gm));
				
				// create new castle
				castle = gm.prefabCenter.createCastle();
				castle.init(getCastleData());
				
				yield return StartCoroutine(gm.uiController.summonCastle(castle, _chessman.point));
				
				gm.bf.castleController.tryAddCastle(castle, _chessman.point);
				
				
			} else if (castle.getStyle() == GamePlayCastle.Style.None) {
				
				yield return StartCoroutine(performAnimation(gm));
				
				castle.release();
				castle.init(getCastleData());
				
				yield return StartCoroutine(gm.uiController.summonCastle(castle, _chessman.point));
				// Rebuilt castle is marked taken by this piece; the newly created castle above is
				// taken as the castle controller adds it.
				castle.taken(_chessman);
			}
		}
		
		yield return null;
	}
	
	
	private IEnumerator performAnimation(GamePlayManager gm) {
		
		// fx
		GameObject fx = gm.resourcePool.getNextObject("power aura");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0f));
			
		yield return new WaitForSeconds(1.0f);
	}
	
	
	/// <summary>
	/// Packs the hero and dungeon keep scores, the style and this piece's point into the data both
	/// build paths use. The two remaining arguments are fixed at 0.
	/// </summary>
	private CastleData getCastleData() {

		CastleData castleData = new CastleData(heroKeepScore, 
			0, dungeonKeepScore, 0, style, _chessman.point);
		
		return castleData;
	}
}
