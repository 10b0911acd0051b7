/*
 * When its chessman is alive at battle start, sends a travelling effect from that chessman's cell
 * to every other living unit on the board, then damages each of them with the power multiplier.
 * Each target gets its own path of single-cell grid steps, chosen at random but steered toward the
 * target. The effects are launched through iTween at staggered times. Each arrival calls
 * onEffectHit, which plays the hit visuals and lowers callbackCount. waitForEffect holds the
 * coroutine until that counter reaches zero, and only then is damage applied. Subclasses can swap
 * the projectile and hit effects through the virtual members at the end.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// 濾淨:放射電流把大家弄淨
public class Purgatory : ChessmanComponent, IBattleStart {
	
	/// <summary>
	/// Damage multiplier, 1 by default and replaced by the "power" parameter. It is shown in the
	/// title and description and written into each target's damage data.
	/// </summary>
	protected float power = 1f;
	
	/// <summary>
	/// Effects still in flight for the current run. It is set to the target count before any
	/// launch, lowered once per onEffectHit, and polled by waitForEffect.
	/// </summary>
	private int callbackCount;
	
	public Purgatory(){}
	
	protected override void initParam(Dictionary<string, string> param){
		// A missing key or a null map keeps the default of 1.
		if(param != null && param.ContainsKey("power")){
			power = float.Parse(param["power"]);
		}
	}
	
	public override string getBattleTitle(){
		return DCLocalization.instance.Get("battleinfo_purgatory_title").Replace("{num}", power.ToString());
	}
	
	public override string getBattleDescription(){
		return DCLocalization.instance.Get("battleinfo_purgatory_desc").Replace("{num}", power.ToString());
	}
	
	protected override void _activate(){
		var gm = GamePlayManager.instance;
		
		gm.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
	}
	
	protected override void _deactivate(){
		var gm = GamePlayManager.instance;
		
		gm.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
	}
	
	public override bool shouldExecuteEvent(GPEvent e){
		// Once this chessman has no hp left, the battle-start event is skipped entirely.
		return _chessman.hp > 0;
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e){
		var gm = GamePlayManager.instance;
		// Targets are every unit at the ImmuneLeaderSkill filter level with zero-hp units removed.
		// A null list ends the run with no effect.
		var targets = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		targets = gm.bf.unitController.filterZeroHp(targets);
		if(targets == null) yield break;
		
		// The caster is excluded so it never hits itself. If nobody else is left, nothing is
		// played.
		targets.Remove(_chessman);
		
		if(targets.Count == 0){
			yield break;
		}
		
		int count = targets.Count;
		
		// All paths are computed before any launch, so the launch loop below only spawns and
		// tweens.
		var paths = new List<Vector3[]>();
		for(int i=0 ; i<count ; ++i){
			paths.Add(getAnimationPath(gm, _chessman.point, targets[i].point));
		}
		
		var delay = new WaitForSeconds(0.4f);
		
		// The counter is filled before the first launch so every callback counts down from the
		// full number.
		callbackCount = count;
		
		// Targets 1 to count-1 are launched first, 0.4 s apart, and target 0 goes last without a
		// trailing delay. With 3 targets, launches happen at 0, 0.4 and 0.8 s.
		for(int i=1 ; i<count ; ++i){
			var fx = getEffectObject(gm, paths[i]);
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
			
			var hitData = new Hashtable();
			hitData.Add("point", targets[i].point);
			// A path begins at the caster's cell and ends at the target's cell, so the
			// second-to-last point is the cell the effect arrives from. onEffectHit uses it to
			// pick the hurt animation's direction.
			hitData.Add("fromPosition", paths[i][paths[i].Length - 2]);
			hitData.Add("effect", fx);
			
			var t = new Hashtable();
			// The path is already in local positions, hence islocal. The effect is already placed
			// at the first point, so movetopath is off. On completion iTween calls onEffectHit on
			// this object with hitData.
			t.Add("path", paths[i]);
			t.Add("movetopath", false);
			t.Add("islocal", true);
			t.Add("speed", 600f);
			t.Add("easetype", iTween.EaseType.linear);
			t.Add("ignoretimescale", false);
			t.Add("oncomplete", "onEffectHit");
			t.Add("oncompletetarget", gameObject);
			t.Add("oncompleteparams", hitData);
			iTween.MoveTo(fx, t);
			
			yield return delay;
		}
		
		{
			var fx = getEffectObject(gm, paths[0]);
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
			
			var hitData = new Hashtable();
			hitData.Add("point", targets[0].point);
			hitData.Add("fromPosition", paths[0][paths[0].Length - 2]);
			hitData.Add("effect", fx);
			
			var t = new Hashtable();
			t.Add("path", paths[0]);
			t.Add("movetopath", false);
			t.Add("islocal", true);
			t.Add("speed", 600f);
			t.Add("easetype", iTween.EaseType.linear);
			t.Add("ignoretimescale", false);
			t.Add("oncomplete", "onEffectHit");
			t.Add("oncompletetarget", gameObject);
			t.Add("oncompleteparams", hitData);
			iTween.MoveTo(fx, t);
		}
		
		// Resumes only after every effect has arrived, plus the 0.5 s tail inside waitForEffect.
		yield return StartCoroutine(waitForEffect());
		
		// Damage for the other targets is started without waiting, so it resolves alongside the
		// final awaited damage on target 0.
		for(int i=1 ; i<count ; ++i){
			var damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, targets[i]);
			damageData["power"] = power;
			StartCoroutine(targets[i].takeDamage(null, damageData));
		}
		
		var token = gm.eventCenter.getDefaultDamageData(_chessman, this, targets[0]);
		token["power"] = power;
		yield return StartCoroutine(targets[0].takeDamage(null, token));
	}
	
	/// <summary>
	/// Completion callback for one effect: it hides the projectile, spawns the hit effect at the
	/// destination cell and plays a hurt animation on whichever unit now stands there. The counter
	/// is lowered whether or not a unit was found.
	/// </summary>
	public void onEffectHit(Hashtable data){
		var gm = GamePlayManager.instance;
		
		NGUITools.SetActive(data["effect"] as GameObject, false);
		
		Vector3 point = (Vector3)data["point"];
		GameObject hitfx = gm.resourcePool.getNextObject(hitEffectName);
		hitfx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(point));
		
		Chessman target = null;
		// The unit is looked up again by cell, so if none is found at this filter level only the
		// animation is skipped.
		if(gm.bf.unitController.tryGetChessman(point, out target, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill)){
			var fromPosition = (Vector3)data["fromPosition"];
			// The offset from the target's own position toward the arrival cell selects which hurt
			// animation plays.
			var offset = target.offsetPointToOffsetVector(gm.bf.pointToLocalPosition(target.point), fromPosition);
			
			var behit = target.underAttackAnimationName(offset);
			
			target.attackingDepth();
			StartCoroutine(target.playSpriteFolderAnimation(behit, true));
		}
		
		callbackCount --;
	}
	
	/// <summary>
	/// Polls once per frame until every effect has reported in, then adds a fixed 0.5 s pause.
	/// </summary>
	private IEnumerator waitForEffect(){
		while(callbackCount > 0){
			yield return null;
		}
		
		yield return new WaitForSeconds(0.5f);
	}
	
	/// <summary>
	/// Builds a path of board points from start to end, one cell per step, then converts every
	/// point to a local position. Once the walker is within distance 1 of the end, it steps
	/// straight onto the end. After 20 iterations it logs an error and appends the end directly.
	/// For example, start (0,0) and end (2,1) could go (1,0), then (1,1), then jump to (2,1).
	/// </summary>
	private Vector3[] getAnimationPath(GamePlayManager gm, Vector3 start, Vector3 end){
		var list = new List<Vector3>();
		list.Add(start);
		
		Vector3 step = start;
	
		int loopSafe = 0;
		while(step != end){
			if(loopSafe >= 20){
				Debug.LogError ("[Purgatory][getAnimationPath] loopSafe overflow, check this function again");
				list.Add(end);
				break;
			}
			
			if(Vector3.Distance(step, end) <= 1){
				step = end;
				list.Add(step);
			}else{
				// The point two entries back is the cell just left, so the next step cannot
				// immediately undo the last one. On the first step the start itself is passed, and
				// it equals the current cell.
				step = getNextStep(gm, step, end, (list.Count>1)?list[list.Count-2]:start);
				list.Add(step);
			}
			
			loopSafe ++;
		}
		
		for(int i=0 ; i<list.Count ; ++i){
			list[i] = gm.bf.pointToLocalPosition(list[i]);
		}
		
		return list.ToArray();
	}
	
	/// <summary>
	/// Lists the candidate one-cell moves for the walker's position relative to the end. On a
	/// shared row or column it offers the move toward the end plus both perpendicular moves.
	/// Otherwise it offers the horizontal and vertical moves that close the gap. Off-board
	/// candidates and the cell just left are dropped, and one survivor is picked uniformly at
	/// random, so the order of the list does not decide the choice.
	/// </summary>
	private Vector3 getNextStep(GamePlayManager gm, Vector3 step, Vector3 end, Vector3 previousStep){
		var possibleSteps = new List<Vector3>();
		if(step.y == end.y){
			// 目的点在正左或右邊
			if(step.x < end.x){
				possibleSteps.Add(new Vector3(step.x+1, step.y)); //水平方向優先右方
			}else{
				possibleSteps.Add(new Vector3(step.x-1, step.y)); //水平方向優先左方
			}
			
			possibleSteps.Add(new Vector3(step.x, step.y+1)); //然後鉛直方向上方
			possibleSteps.Add(new Vector3(step.x, step.y-1)); //再來下方
		}else if(step.x == end.x){
			// 目的點在正上或正下方
			if(step.y < end.y){
				possibleSteps.Add(new Vector3(step.x, step.y+1)); //鉛直方向優先上方
			}else{
				possibleSteps.Add(new Vector3(step.x, step.y-1)); //鉛直方向優先下方
			}
			
			possibleSteps.Add(new Vector3(step.x+1, step.y)); //然後水平方向右方
			possibleSteps.Add(new Vector3(step.x-1, step.y)); //再來左方
		}else if(end.x > step.x && end.y > step.y){
			// 右上
			possibleSteps.Add(new Vector3(step.x+1, step.y)); //水平靠近
			possibleSteps.Add(new Vector3(step.x, step.y+1)); //鉛直靠近
		}else if(end.x < step.x && end.y > step.y){
			// 左上
			possibleSteps.Add(new Vector3(step.x-1, step.y)); //水平靠近
			possibleSteps.Add(new Vector3(step.x, step.y+1)); //鉛直靠近
		}else if(end.x > step.x && end.y < step.y){
			// 右下
			possibleSteps.Add(new Vector3(step.x+1, step.y)); //水平靠近
			possibleSteps.Add(new Vector3(step.x, step.y-1)); //鉛直靠近
		}else if(end.x < step.x && end.y < step.y){
			// 左下
			possibleSteps.Add(new Vector3(step.x-1, step.y)); //水平靠近
			possibleSteps.Add(new Vector3(step.x, step.y-1)); //鉛直靠近
		}else{
			// 邏輯錯誤
			Debug.LogError("[Purgatory][getNextStep] finding animation steps but got an incorrect result");
			Debug.LogError("step: "+step.ToString()+" end: "+end.ToString());
			// Returning the end lets the path still finish.
			return end;
		}
		
		// The loop walks backwards so RemoveAt does not shift entries that are still to be
		// checked.
		for(int i=possibleSteps.Count-1 ; i>=0 ; --i){
			if(gm.bf.isOutside(possibleSteps[i])){
				possibleSteps.RemoveAt(i);
			}else if(possibleSteps[i] == previousStep){
				possibleSteps.RemoveAt(i);
			}
		}
		
		// When every candidate is excluded, the walker jumps straight to the end.
		if(possibleSteps.Count == 0){
			return end;
		}else{
			return possibleSteps[UnityEngine.Random.Range(0, possibleSteps.Count)];
		}
	}
	
	/// <summary>
	/// Hook for subclasses. The base version ignores the path and takes a pooled object by
	/// effectName.
	/// </summary>
	protected virtual GameObject getEffectObject(GamePlayManager gm, Vector3[] path){
		return gm.resourcePool.getNextObject(effectName);
	}
	
	protected virtual string effectName{
		get{
			return "fireball ps";
		}
	}
	
	protected virtual string hitEffectName{
		get{
			return "fire puff sharp 01";
		}
	}
}
