/*
 * At battle start, marks one random adjacent enemy with a "Shackled" condition and removes it
 * again at battle end or on deactivation. The flow plays the attack animation and a light effect,
 * then flies a shackle icon toward the target. The condition is added only when the icon lands.
 * The target and the Condition returned by addCondition are kept as a pair so releaseShackleTarget
 * can remove exactly that condition.
 */
using UnityEngine;
using System.Collections;

// 短柵欄:先出手的橫向相鄰敵方官員後行動
public class Shackle : ChessmanComponent, IBattleStart {
	
	/// <summary>
	/// Unit currently holding this component's condition, or null.
	/// </summary>
	private Chessman _shackleTarget;
	
	/// <summary>
	/// Handle returned by addCondition, passed back to removeCondition on release.
	/// </summary>
	private Condition _targetCondition;
	
	public Shackle() {}
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender){
		base.onAddToChessman(chessman, data, sender);
		
		var c = data as ChessmanComponentData;
		var param = c.param;
		
		if(param != null){
			
		}
	}
	
	public override string getBattleTitle (){
		return DCLocalization.instance.Get ("battleinfo_shackle_title");
	}

	public override string getBattleDescription (){
		return DCLocalization.instance.Get ("battleinfo_shackle_desc");
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e){
		if(e.type == ChessmanComponent.Type.BattleStart){
			// Any earlier shackle is lifted first, so at most one condition from this component is
			// active at a time.
			releaseShackleTarget();
			
			var target = getShackleTarget();
			
			if(target != null && _chessman.hp > 0){
				yield return StartCoroutine(shackleFlow(target));
			}
		}else if(e.type == ChessmanComponent.Type.BattleEnd){
			releaseShackleTarget();
		}
		
		yield return null;
	}
	
	protected override void _activate(){
		var gm = GamePlayManager.instance;
		
		gm.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
		gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
	}
	
	protected override void _deactivate(){
		var gm = GamePlayManager.instance;
		
		gm.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
		gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
		
		// Deactivating also lifts the condition, so it cannot outlive the component.
		releaseShackleTarget();
	}
	
	private Chessman getShackleTarget(){
		var gm = GamePlayManager.instance;
		// Candidates come from getNearEnemies for this camp and cell, and one is picked uniformly
		// at random.
		var list = gm.bf.unitController.getNearEnemies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if(list != null && list.Count > 0){
			return list[UnityEngine.Random.Range(0, list.Count)];
		}else{
			return null;
		}
	}
	
	private void releaseShackleTarget(){
		// With no recorded target, only the handle is cleared.
		if(_shackleTarget == null){
			_targetCondition = null;
			return;
		}
		
		_shackleTarget.cm.removeCondition(_targetCondition);
		
		_shackleTarget = null;
		_targetCondition = null;
	}
	
	private IEnumerator shackleFlow(Chessman target){
		var gm = GamePlayManager.instance;
		
		// The target is recorded before the animation, while the handle is filled only after the
		// icon lands.
		_shackleTarget = target;
		
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
		
		var fx = gm.resourcePool.getNextObject("circular light");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		
		yield return new WaitForSeconds(0.2f);
		
		// A temporary object carries the icon sprite. It is destroyed once the tween time has
		// passed.
		var flying = new GameObject();
		
		var fromPos = gm.bf.getLocalPositionByChessman(_chessman);
		var toPos = gm.bf.pointToLocalPosition(target.point) + new Vector3(32, 32);
		// Flight time comes from the UI controller's hand-play duration for this distance,
		// shortened to 70%. The destination is the target cell offset by (32,32).
		var duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(fromPos, toPos), DCPlayer.Camp.Hero) * 0.7f;
		
		flying.transform.parent = gm.bf.effectFolder;
		flying.transform.localScale = Vector3.one;
		flying.transform.localPosition = fromPos;
		
		var tauntSprite = flying.AddComponent<UISprite>();
		tauntSprite.atlas = ResourceLoader.instance.getAtlas("Atlas/ComponentIcon/component atlas");
		tauntSprite.spriteName = "state shackled";
		tauntSprite.depth = 54;
		tauntSprite.MakePixelPerfect();
		
		DCTweenPosition.Begin(flying, duration, toPos);
		
		TweenScale tweenSca = DCTweenScale.Begin(flying, duration, Vector3.one * 2);
		tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;
		
		yield return new WaitForSeconds(duration);
		
		Object.Destroy(flying);
		
		var cond = new ConditionData();
		cond.name = "Shackled";
		// The returned handle is stored so a later release removes this condition and no other.
		_targetCondition = target.cm.addCondition(cond, _chessman);
		
		fx.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		// The 0.21 s wait slightly outlasts the 0.2 s sprite revert.
		yield return new WaitForSeconds(0.21f);
	}
}
