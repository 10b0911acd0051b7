/*
 * Six configurable chessman battle actions share the same ComponentImplement lifecycle. init
 * copies optional string parameters over the default SP cost and effect sizes. The title,
 * description, icon and SP getters feed the battle UI. canDoAction, getValidPoints and
 * getActionArea drive targeting. onConfirmPoint is a coroutine: it takes SP from Leader-type
 * casters, plays pooled effects and tweens, and then stuns, buffs, curses, damages or heals units.
 * Every single-target lookup uses the ImmuneLeaderSkill filter when the caster is in the Dungeon
 * camp and the Regular filter otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Fires a volley of light balls at one unit found with the caster's camp filter, then gives it a
/// "Stunned" condition.
/// </summary>
public class ImpAmazingStrike : ComponentImplement {
	
	/// <summary>
	/// SP taken from a Leader caster on confirm; an "actionSP" parameter can replace it.
	/// </summary>
	int costSP = 3;
	
	public ImpAmazingStrike () {}
	
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param) {
		
		base.init (chessman, action, param);
		
		// int.Parse throws on a non-numeric value, so a bad "actionSP" entry aborts init once
		// base.init has already run.
		if (param != null && param.ContainsKey("actionSP")) {
			
			costSP = int.Parse(param["actionSP"]);
		}
	}
	
	public override string getBattleTitle () {


		return DCLocalization.instance.Get ("battleinfo_amazing_strike_title");
	}
	
	public override string getBattleDescription () {
		
		return DCLocalization.instance.Get ("battleinfo_amazing_strike_desc");
	}
	
	public override string getIconSpriteName () {
		
		return "action amazing strike";
	}
	
	public override int getActionSP () {
		
		return this.costSP;
	}
	
	/// <summary>
	/// Uses the same camp-dependent filter as getValidPoints and onConfirmPoint, so the action is
	/// offered only when a target point can exist.
	/// </summary>
	public override bool canDoAction () {

		if (_chessman.camp == DCPlayer.Camp.Dungeon) {
			
			return GamePlayManager.instance.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count > 0;
		}
		
		return GamePlayManager.instance.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.Regular).Count > 0;
	}
	
	public override List<Vector3> getValidPoints () {
		
		if (_chessman.camp == DCPlayer.Camp.Dungeon) {
			
			return GamePlayManager.instance.bf.unitController.getChessmanPoints (UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}
		
		return GamePlayManager.instance.bf.unitController.getChessmanPoints (UnitController.CapabilityFilterLevel.Regular);
	}
	
	/// <summary>
	/// Single-target action: the highlighted area is just the chosen point.
	/// </summary>
	public override List<Vector3> getActionArea (Vector3 fromPoint) {
		
		List<Vector3> pointList = new List<Vector3> ();
		
		pointList.Add (fromPoint);
		
		return pointList;
	}
	
	public override string descriptionForCannotPlayDialog () {
		
		return DCLocalization.instance.Get ("you_cannot_do_it");
	}
	
	/// <summary>
	/// The SP is deducted before the target lookup, so it is spent even if no unit is found and
	/// only an error is logged.
	/// </summary>
	public override IEnumerator onConfirmPoint (Vector3 placeOn) {
		
		GamePlayManager gm = GamePlayManager.instance;
		
		int cost = this.getActionSP ();
		
		// Only Leader-type casters pay, and a cost of zero or less deducts nothing.
		if (this._chessman.type == Chessman.ChessmanType.Leader && cost > 0) {
			
			this._chessman.sp -= cost;
		}
		
		Chessman target = null;
		
		bool isChessmanGot = false;
		
		if (this._chessman.camp == DCPlayer.Camp.Dungeon) {
			
			isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}
		else {
			
			isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular);
		}
		
		// The stun is added only after the whole volley animation has finished, because the
		// animation coroutine is awaited first.
		if (isChessmanGot) {
			
			yield return gm.StartCoroutine(performAnimation(gm, target));
			
			ConditionData stunnedData = new ConditionData();
			
			stunnedData.name = "Stunned";
			
			target.cm.addCondition(stunnedData, this._chessman);
		}
		else {
			
			Debug.LogError("[ImpTurnedStrike] Cannot find any chessman on " + placeOn.ToString());
			
			yield return null;
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Starts five shots aimed at random offsets within 64 units of the target, 0.3 s apart and not
	/// awaited, then awaits a sixth shot aimed exactly at it. For a 360-unit distance each flight
	/// lasts 0.5 s, so the volley ends about 1.5 + 0.5 + 0.5 s (punch) after it starts.
	/// </summary>
	IEnumerator performAnimation (GamePlayManager gm, Chessman target) {
		
		Vector3 fromPosition = gm.bf.getLocalPositionByChessman(this._chessman);
		Vector3 toPosition = gm.bf.pointToLocalPosition(target.point, 0);
		
		WaitForSeconds delay = new WaitForSeconds(0.3f);
		
		int bulletNum = 6;
		
		// Flight time grows with distance at 720 units per second, e.g. 720 units gives 1 s.
		float duration = Vector3.Distance(fromPosition, toPosition) / 720;
		
		// Runs bulletNum - 1 times because the last bullet is fired separately below and awaited.
		for (int i = 0; i < bulletNum - 1; i++) {
			
			gm.StartCoroutine(shotOne(gm, target, fromPosition, toPosition + Random.insideUnitSphere * 64, duration));
			
			yield return delay;
		}
		
		// Waiting on this final shot makes the caller resume only after its hit effect and punch
		// are done.
		yield return gm.StartCoroutine(shotOne(gm, target, fromPosition, toPosition, duration));
	}
	
	/// <summary>
	/// Moves one pooled light-ball object from the caster to toPosition, stops its particles on
	/// arrival, drops a "hit light" effect there, and punches the target's sprite folder.
	/// </summary>
	IEnumerator shotOne (GamePlayManager gm, Chessman target, Vector3 fromPosition, Vector3 toPosition, float duration) {
		
		Vector3[] path = new Vector3[] { fromPosition, toPosition };
		
		GameObject fx = gm.resourcePool.getNextObject("light ball");
		
		fx.placeIn(gm.bf.effectFolder, fromPosition);
		
		Hashtable param = new Hashtable();
		
		param["position"] = toPosition;
		param["path"] = path;
		param["time"] = duration;
		param["easetype"] = iTween.EaseType.easeInSine;
		param["islocal"] = true;
		param["movetopath"] = false;
		
		// The two-point path with islocal set moves the ball in effect-folder local space over the
		// given duration.
		iTween.MoveTo(fx, param);
		
		yield return new WaitForSeconds(duration);
		
		// The particle system is only stopped, not deactivated; the object came from the resource
		// pool rather than being instantiated.
		fx.GetComponent<ParticleSystem>().Stop();
		
		GameObject hitFx = gm.resourcePool.getNextObject("hit light");
		
		hitFx.placeIn(gm.bf.effectFolder, toPosition);
		
		float punchDuration = 0.5f;
		
		// The punch pushes the sprite 0.08 along the shot direction, so scattered shots jolt it
		// from slightly different angles.
		Vector3 offset = (toPosition - fromPosition).normalized * 0.08f;
		
		iTween.PunchPosition(target.spriteFolder, offset, punchDuration);
		
		yield return new WaitForSeconds(punchDuration);
	}
}

/// <summary>
/// Hits one enemy for targetDamage, then damages every other unit of the opposing camp for
/// otherDamage in widening distance rings.
/// </summary>
public class ImpArcaneStorm : ComponentImplement {
	
	int costSP = 6;
	
	/// <summary>
	/// Power for the struck unit and for each other unit; the "target" and "other" parameters
	/// replace these, parsed with float.Parse under the current culture.
	/// </summary>
	float targetDamage = 5;
	
	float otherDamage = 1;
	
	public ImpArcaneStorm () {}
	
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param) {
		
		base.init (chessman, action, param);
		
		if (param != null) {
			
			if (param.ContainsKey("actionSP")) {
				
				costSP = int.Parse(param["actionSP"]);
			}
			
			if (param.ContainsKey("target")) {
				
				targetDamage = float.Parse(param["target"]);
			}
			
			if (param.ContainsKey("other")) {
				
				otherDamage = float.Parse(param["other"]);
			}
		}
	}
	
	public override string getBattleTitle () {

		return DCLocalization.instance.Get ("battleinfo_arcane_storm_title");
	}
	
	public override string getBattleDescription () {
		
		string desc = DCLocalization.instance.Get ("battleinfo_arcane_storm_desc");
		
		// Fills the {target} and {other} placeholders of the localized text with the configured
		// damage values.
		return desc.Replace("{target}", targetDamage.ToString()).Replace("{other}", otherDamage.ToString());
	}
	
	public override string getIconSpriteName () {
		
		return "action arcane storm";
	}
	
	public override int getActionSP () {
		
		return this.costSP;
	}
	
	/// <summary>
	/// Availability and legal points both come from the unit controller's one-enemy-skill queries
	/// for the caster's camp.
	/// </summary>
	public override bool canDoAction () {
		
		return GamePlayManager.instance.bf.unitController.canDoOneEnemySkill (_chessman.camp);
	}
	
	public override List<Vector3> getValidPoints () {
		
		return GamePlayManager.instance.bf.unitController.getValidPointsForOneEnemySkill (_chessman.camp);
	}
	
	/// <summary>
	/// Highlights every valid point rather than only the chosen one, since the blast reaches all
	/// opposing units.
	/// </summary>
	public override List<Vector3> getActionArea (Vector3 fromPoint) {
		
		return this.getValidPoints();
	}
	
	public override string descriptionForCannotPlayDialog () {
		
		return DCLocalization.instance.Get ("you_cannot_do_it");
	}
	
	/// <summary>
	/// Sequence: pay SP, wait 0.25 s, fly a dark ball to the point, show an explosion, remove the
	/// ball, then hit the unit there and ripple damage outward.
	/// </summary>
	public override IEnumerator onConfirmPoint (Vector3 placeOn) {
		
		GamePlayManager gm = GamePlayManager.instance;
		
		int cost = this.getActionSP ();
		
		if (this._chessman.type == Chessman.ChessmanType.Leader && cost > 0) {
			
			this._chessman.sp -= cost;
		}
		
		Vector3 fromPosition = gm.bf.getLocalPositionByChessman(this._chessman);
		
		Vector3 targetPosition = gm.bf.pointToLocalPosition(placeOn, 0);
		
		float speed = 8;
		
		// Distance is divided by 128 and by speed 8, i.e. by 1024: a 512-unit flight takes 0.5 s.
		float duration = Vector3.Distance(fromPosition, targetPosition) / 128 / speed;
		
		yield return new WaitForSeconds(0.25f);
		
		GameObject fx = gm.resourcePool.getNextObject("dark ball");
		
		fx.placeIn(gm.bf.effectFolder, fromPosition);
		
		DCTweenPosition.Begin(fx, duration, targetPosition);
		
		ParticleSystem particle = fx.GetComponent<ParticleSystem>();
		
		particle.Play(true);
		
		yield return new WaitForSeconds(duration);
		
		GameObject explosion = gm.resourcePool.getNextObject("hemi sphere");
		
		explosion.placeIn(gm.bf.effectFolder, targetPosition);
		
		// Switching the pooled explosion off and then on makes Unity disable and re-enable it,
		// even if it was still active from an earlier use.
		NGUITools.SetActiveSelf(explosion, false);
		
		NGUITools.SetActiveSelf(explosion, true);
		
		// Stopping and clearing the particles before hiding the ball leaves no leftover particles
		// when the pool hands it out again.
		particle.Stop(true);
		
		particle.Clear(true);
		
		NGUITools.SetActiveSelf(fx, false);
		
		bool isChessmanGot = false;
		
		Chessman targetChessman;
		
		// If no unit matches, the coroutine ends here without damage and without starting the
		// event center.
		if (this._chessman.camp == DCPlayer.Camp.Dungeon) {
			
			isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out targetChessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}
		else {
			
			isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out targetChessman, UnitController.CapabilityFilterLevel.Regular);
		}
		
		if (isChessmanGot) {
			
			// Default damage data from the event center, with power overridden by the configured
			// target damage.
			Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, targetChessman);
			
			damageData["power"] = targetDamage;
			
			// Others are the opposing camp's units under the ImmuneLeaderSkill filter, whatever
			// the caster's camp; the struck unit is removed so it is not hit twice.
			List<Chessman> others = gm.bf.unitController.getChessmanList (gm.getPlayer(this._chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			
			others.Remove (targetChessman);
			
			// Damage runs in parallel; the 0.5 s wait only spaces out the ripple, it does not wait
			// for the damage to end.
			gm.StartCoroutine(targetChessman.takeDamage(this._chessman, damageData));
			
			yield return new WaitForSeconds(0.5f);
			
			if (others.Count > 0) {
				
				yield return gm.StartCoroutine(explosionEffect(gm, targetChessman, others));
			}
			
			// Queued events are processed once after all ripple damage has been started.
			yield return gm.StartCoroutine(gm.eventCenter.startEvent());
		}
	}
	
	/// <summary>
	/// Damages others in order of distance from the struck unit, pausing 0.3 s each time the
	/// distance crosses a new multiple of sqrt(2).
	/// </summary>
	IEnumerator explosionEffect (GamePlayManager gm, Chessman target, List<Chessman> others) {
		
		Vector3 p = target.point;
		
		// Sorting nearest-first is required: the ring pauses below assume distances never
		// decrease.
		others.Sort(delegate (Chessman x, Chessman y) {
			
			return Vector3.Distance(x.point, p).CompareTo(Vector3.Distance(y.point, p));
		});
		
		// Diagonal of one cell, about 1.414, is the width of each damage ring.
		float one = Vector3.Distance(Vector3.zero, new Vector3(1, 1));
		
		float maxDistance = one;
		
		int lastM = 1;
		
		for (int i = 0; i < others.Count; i++) {
			
			float d = Vector3.Distance(others[i].point, p);
			
			Hashtable h = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, others[i]);
			
			// Example: d = 1 stays in ring 1 with no pause; d = 2 gives m = ceil(1.414) = 2, a 0.3
			// s pause and a new limit of 2.83; d = 5 then gives m = 4 and pauses 0.3 × 2 = 0.6 s.
			if (d > maxDistance) {
				
				int m = Mathf.CeilToInt(d / one);
				
				maxDistance = one * m;
				
				yield return new WaitForSeconds(0.3f * (m - lastM));
				
				lastM = m;
			}
			
			h["power"] = otherDamage;
			
			// Units already at zero hp are skipped; the struck unit is passed as the damage
			// source, not the caster.
			if (others[i].hp > 0) {
				
				gm.StartCoroutine(others[i].takeDamage(target, h));
			}
		}
		
		// Gives the last parallel damage coroutines time to play before the caller starts events.
		yield return new WaitForSeconds(0.6f);
	}
}

/// <summary>
/// Shoots a fireball at one unit for power damage; a hero caster that kills the unit gains
/// returnSP.
/// </summary>
public class ImpBigFireball : ComponentImplement {
	
	/// <summary>
	/// With the default of -1 the cost check in onConfirmPoint fails, so no SP is deducted unless
	/// "actionSP" sets a positive value.
	/// </summary>
	int costSP = -1;
	
	float power = 3;
	
	float returnSP = 1;
	
	public ImpBigFireball () {}
	
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param) {
		
		base.init (chessman, action, param);
		
		if (param != null) {
			
			if (param.ContainsKey("actionSP")) {
				
				costSP = int.Parse(param["actionSP"]);
			}
			
			if (param.ContainsKey("power")) {
				
				power = float.Parse(param["power"]);
			}
			
			if (param.ContainsKey("returnSP")) {
				
				// SP refunded to a hero caster whose fireball reduces the target to zero hp or
				// below.
				returnSP = float.Parse(param["returnSP"]);
			}
		}
	}
	
	public override string getBattleTitle () {
		
		return DCLocalization.instance.Get ("battleinfo_big_fireball_title");
	}
	
	public override string getBattleDescription () {
		
		string desc = DCLocalization.instance.Get ("battleinfo_big_fireball_desc");
		
		return desc.Replace("{num}", power.ToString()).Replace ("{returnSP}", returnSP.ToString());
	}
	
	public override string getIconSpriteName () {
		
		return "action fireball";
	}
	
	public override int getActionSP () {
		
		return this.costSP;
	}
	
	public override bool canDoAction () {
		
		GamePlayManager gm = GamePlayManager.instance;
		
		if (this._chessman.camp == DCPlayer.Camp.Dungeon) {
			
			return gm.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count > 0;
		}
		
		return gm.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.Regular).Count > 0;
	}
	
	public override List<Vector3> getValidPoints () {
		
		if (_chessman.camp == DCPlayer.Camp.Dungeon) {
			
			return GamePlayManager.instance.bf.unitController.getChessmanPoints (UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}
		
		return GamePlayManager.instance.bf.unitController.getChessmanPoints (UnitController.CapabilityFilterLevel.Regular);
	}
	
	public override List<Vector3> getActionArea (Vector3 fromPoint) {
		
		List<Vector3> pointList = new List<Vector3> ();
		
		pointList.Add (fromPoint);
		
		return pointList;
	}
	
	public override string descriptionForCannotPlayDialog () {
		
		return DCLocalization.instance.Get ("you_cannot_do_it");
	}
	
	/// <summary>
	/// Pays SP and then awaits perform, so the caller resumes only after the damage, any SP refund
	/// and the event processing are done.
	/// </summary>
	public override IEnumerator onConfirmPoint (Vector3 placeOn) {
		
		GamePlayManager gm = GamePlayManager.instance;
		
		int sp = this.getActionSP ();
		
		if (this._chessman.type == Chessman.ChessmanType.Leader && sp > 0) {
			
			this._chessman.sp -= sp;
		}
		
		yield return gm.StartCoroutine(perform(gm, placeOn));
	}
	
	IEnumerator perform (GamePlayManager gm, Vector3 placeOn) {
		
		Vector3 fromPosition = gm.bf.getLocalPositionByChessman(this._chessman);
		
		Vector3 toPosition = gm.bf.pointToLocalPosition(placeOn, 0);
		
		float speed = 500;
		
		// Constant speed of 500 units per second, e.g. a 250-unit shot flies for 0.5 s.
		float duration = Vector3.Distance(fromPosition, toPosition) / speed;
		
		GameObject fx = gm.resourcePool.getNextObject("fireball ps");
		
		fx.placeIn(gm.bf.effectFolder, fromPosition);
		
		DCTweenPosition.Begin(fx, duration, toPosition);
		
		yield return new WaitForSeconds(duration);
		
		// The pooled fireball's particles stop, and the variable is reused for the "fire puff
		// sharp 01" impact effect.
		fx.GetComponent<ParticleSystem>().Stop();
		
		fx = gm.resourcePool.getNextObject("fire puff sharp 01");
		
		fx.placeIn(gm.bf.effectFolder, toPosition);
		
		Chessman c = null;
		
		UnitController.CapabilityFilterLevel filter;
		
		if (this._chessman.camp == DCPlayer.Camp.Dungeon) {
			
			filter = UnitController.CapabilityFilterLevel.ImmuneLeaderSkill;
		}
		else {
			
			filter = UnitController.CapabilityFilterLevel.Regular;
		}
		
		// The target is looked up only after the flight; if nothing is there or it is already at
		// zero hp, no damage or events follow.
		if (gm.bf.unitController.tryGetChessman (placeOn, out c, filter)) {
			
			// Skips units already at zero hp so a dead unit is not damaged again.
			if (c.hp > 0) {
				
				Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, c);
				
				damageData["power"] = power;
				
				yield return gm.StartCoroutine(c.takeDamage(this._chessman, damageData));
				
				// Damage is awaited first, so the hp check sees the result of this hit; only the
				// Hero camp gets the refund.
				if (this._chessman.camp == DCPlayer.Camp.Hero && c != null && c.hp <= 0) {
					
					WaitForSeconds wait = new WaitForSeconds(0.7f);
					
					yield return wait;
					
					// The one WaitForSeconds instance paces both 0.7 s pauses around the refund
					// and the SP number popped at the caster's position.
					this._chessman.sp += returnSP;
					
					GamePlayNumber number = gm.prefabCenter.getNextNumber (GamePlayNumber.Style.SP);
					
					number.transform.localPosition = fromPosition;
					number.label.text = string.Format ("{0}", returnSP);
					number.jump ();
					
					yield return wait;
				}
				
				// Event processing runs after any refund display.
				yield return gm.StartCoroutine(gm.eventCenter.startEvent());
			}
		}
	}
}

/// <summary>
/// Heals every unit of the caster's camp in a 3×3 square around any map point by power.
/// </summary>
public class ImpBigHolyBeam : ComponentImplement {
	
	int costSP = 3;
	
	float power = 2;
	
	public ImpBigHolyBeam () {}
	
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param) {
		
		base.init (chessman, action, param);
		
		if (param != null) {
			
			if (param.ContainsKey("actionSP")) {
				
				costSP = int.Parse(param["actionSP"]);
			}
			
			if (param.ContainsKey("power")) {
				
				power = float.Parse(param["power"]);
			}
		}
	}
	
	public override string getBattleTitle () {
		
		return DCLocalization.instance.Get ("battleinfo_big_holybeam_title");
	}
	
	public override string getBattleDescription () {
		
		string desc = DCLocalization.instance.Get ("battleinfo_big_holybeam_desc");
		
		return desc.Replace ("{num}", power.ToString());
	}
	
	public override string getIconSpriteName () {
		
		return "action holy beam";
	}
	
	public override int getActionSP () {
		
		return this.costSP;
	}
	
	/// <summary>
	/// Always playable, because any map point is a valid target even when the square holds no unit.
	/// </summary>
	public override bool canDoAction () {
		
		return true;
	}
	
	public override List<Vector3> getValidPoints () {
		
		return GamePlayManager.instance.bf.unitController.getFullMapPoints();
	}
	
	/// <summary>
	/// Collects the 3×3 square centred on fromPoint and drops cells that isOutside rejects, so a
	/// point at the board's edge yields fewer than nine cells.
	/// </summary>
	public override List<Vector3> getActionArea (Vector3 fromPoint) {
		
		List<Vector3> pointList = new List<Vector3> ();
		
		for (float y = fromPoint.y - 1; y <= fromPoint.y + 1; y++) {
			
			for (float x = fromPoint.x - 1; x <= fromPoint.x + 1; x++) {
				
				Vector3 p = new Vector3(x, y);
				
				if (!GamePlayManager.instance.bf.isOutside(p)) {
					
					pointList.Add(p);
				}
			}
		}
		
		return pointList;
	}
	
	public override string descriptionForCannotPlayDialog () {
		
		return DCLocalization.instance.Get ("you_cannot_do_it");
	}
	
	public override IEnumerator onConfirmPoint (Vector3 placeOn) {
		
		GamePlayManager gm = GamePlayManager.instance;
		
		int cost = this.getActionSP ();
		
		if (this._chessman.type == Chessman.ChessmanType.Leader && cost > 0) {
			
			this._chessman.sp -= cost;
		}
		
		List<Vector3> area = this.getActionArea (placeOn);
		
		// Units are taken from the caster's own camp with the ImmuneLeaderSkill filter; the list
		// is fixed before the beam effect and its wait.
		List<Chessman> chessmanList = gm.bf.unitController.chessmanListFromPoints(area, this._chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		
		// Units already at zero hp are removed so they are not healed.
		chessmanList = gm.bf.unitController.filterZeroHp(chessmanList);
		
		GameObject fx = gm.resourcePool.getNextObject("big beam");
		
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(placeOn, 0));
		
		// Healing is applied 1.5 s after the beam appears.
		yield return new WaitForSeconds(1.5f);
		
		if (chessmanList != null && chessmanList.Count > 0) {
			
			for (int i = 0; i < chessmanList.Count; i++) {
				
				// Adds power straight to hp and shows a heal number at each unit's local position.
				chessmanList[i].hp += power;
				
				GamePlayNumber number = gm.prefabCenter.getNextNumber (GamePlayNumber.Style.Heal);
				
				number.transform.localPosition = chessmanList[i].transform.localPosition;
				number.label.text = string.Format ("{0}", power);
				number.jump ();
			}
		}
		
		yield return new WaitForSeconds(0.5f);
	}
}

/// <summary>
/// Flies a bless icon to one unit found with the caster's camp filter, then gives it "ExtraHp" and
/// "ExtraPower" conditions.
/// </summary>
public class ImpBless : ComponentImplement {
	
	int costSP = 6;
	
	/// <summary>
	/// Localization key for the title; "battleTitleKey" may replace it, so one class can appear
	/// under different names.
	/// </summary>
	string battleTitleKey = "battleinfo_cast_bless_title";
	
	float additionMaxHp = 2;
	float additionPower = 2;
	
	public ImpBless () {}
	
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param) {
		
		base.init (chessman, action, param);
		
		if (param != null) {
			
			// A title key is used as given, while "actionSP", "additionMaxHp" and "additionPower"
			// are parsed and throw on malformed text.
			if (param.ContainsKey("battleTitleKey")) {
				
				this.battleTitleKey = param["battleTitleKey"];
			}
			
			if (param.ContainsKey("actionSP")) {

				costSP = int.Parse(param["actionSP"]);
			}

			if (param.ContainsKey("additionMaxHp")) {
				
				this.additionMaxHp = float.Parse(param["additionMaxHp"]);
			}
			
			if (param.ContainsKey("additionPower")) {
				
				this.additionPower = float.Parse(param["additionPower"]);
			}
		}
	}
	
	public override string getBattleTitle () {
		
		return DCLocalization.instance.Get (this.battleTitleKey);
	}
	
	public override string getBattleDescription () {
		
		string desc = DCLocalization.instance.Get ("battleinfo_cast_bless_desc");
		
		desc = desc.Replace("{maxHp}", this.additionMaxHp.ToString()).Replace("{power}", this.additionPower.ToString());
		
		return desc;
	}
	
	public override string getIconSpriteName () {
		
		return "action bless";
	}
	
	public override int getActionSP () {
		
		return this.costSP;
	}
	
	public override bool canDoAction () {
		
		if (this._chessman.camp == DCPlayer.Camp.Dungeon) {
			
			return GamePlayManager.instance.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count > 0;
		}
		
		return GamePlayManager.instance.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.Regular).Count > 0;
	}
	
	public override List<Vector3> getValidPoints () {
		
		if (_chessman.camp == DCPlayer.Camp.Dungeon) {
			
			return GamePlayManager.instance.bf.unitController.getChessmanPoints (UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}
		
		return GamePlayManager.instance.bf.unitController.getChessmanPoints (UnitController.CapabilityFilterLevel.Regular);
	}
	
	public override List<Vector3> getActionArea (Vector3 fromPoint) {
		
		List<Vector3> pointList = new List<Vector3> ();
		
		pointList.Add (fromPoint);
		
		return pointList;
	}

	public override string descriptionForCannotPlayDialog () {
		
		return DCLocalization.instance.Get ("you_cannot_do_it");
	}
	
	public override IEnumerator onConfirmPoint (Vector3 placeOn) {
		
		GamePlayManager gm = GamePlayManager.instance;
		
		int cost = this.getActionSP ();
		
		if (this._chessman.type == Chessman.ChessmanType.Leader && cost > 0) {
			
			this._chessman.sp -= cost;
		}
		
		Chessman target = null;
		
		bool isChessmanGot = false;
		
		if (this._chessman.camp == DCPlayer.Camp.Dungeon) {
			
			isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}
		else {
			
			isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular);
		}
		
		// The conditions are added only after the icon animation has been awaited.
		if (isChessmanGot) {
			
			yield return gm.StartCoroutine(castAnimation(gm, target));
			
			// The buff amounts are passed to each condition as strings in its param dictionary.
			ConditionData extraHpData = new ConditionData();
			
			extraHpData.name = "ExtraHp";
			
			extraHpData.param = new Dictionary<string, string>();
			
			extraHpData.param["additionMaxHp"] = this.additionMaxHp.ToString();
			
			ConditionData extraPowerData = new ConditionData();
			
			extraPowerData.name = "ExtraPower";
			
			extraPowerData.param = new Dictionary<string, string>();
			
			extraPowerData.param["additionPower"] = this.additionPower.ToString();
			
			// Both conditions are credited to the caster as their source.
			target.cm.addCondition(extraHpData, this._chessman);
			
			target.cm.addCondition(extraPowerData, this._chessman);
		}
		else {
			
			Debug.LogError("[ImpBless] Cannot find any chessman on " + placeOn.ToString());
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Builds a temporary NGUI sprite in the effect folder, tweens it from caster to target while
	/// scaling it to double size, and destroys it when the tween time is up.
	/// </summary>
	IEnumerator castAnimation (GamePlayManager gm, Chessman target) {
		
		GameObject flying = new GameObject ();
		
		Vector3 fromPos = gm.bf.getLocalPositionByChessman(_chessman);
		
		// The end point is offset by (32, 32) local units from the target cell's position.
		Vector3 toPos = gm.bf.pointToLocalPosition(target.point, 0) + new Vector3(32, 32);
		
		// Duration is 70% of the hand-play duration for this distance, always computed for the
		// Hero camp whatever the caster's side.
		float duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(fromPos, toPos), DCPlayer.Camp.Hero) * 0.7f;
		
		flying.transform.parent = gm.bf.effectFolder;
		flying.transform.localScale = Vector3.one;
		
		flying.transform.localPosition = fromPos;
		
		UISprite tauntSprite = flying.AddComponent<UISprite> ();
		tauntSprite.atlas = ResourceLoader.instance.getAtlas ("Atlas/ComponentIcon/component atlas");
		tauntSprite.spriteName = "state bless";
		tauntSprite.depth = 54;
		tauntSprite.MakePixelPerfect ();
		
		DCTweenPosition.Begin(flying, duration, toPos);
		
		// The scale tween follows the play curve of the UI controller, not a linear ramp.
		TweenScale tweenSca = DCTweenScale.Begin(flying, duration, Vector3.one * 2);
		
		tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;
		
		yield return new WaitForSeconds(duration);
		
		// Destroyed after the same duration as the tweens, so the sprite disappears when it
		// reaches the target.
		Object.Destroy(flying);
	}
}

/// <summary>
/// Flies a chaos icon to one unit found with the caster's camp filter, then gives it a "Chaos"
/// condition.
/// </summary>
public class ImpCastChaos : ComponentImplement {
	
	int costSP = 3;
	
	public ImpCastChaos () {}
	
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param) {
		
		base.init (chessman, action, param);
		
		if (param != null) {
			
			if (param.ContainsKey("actionSP")) {
				
				costSP = int.Parse(param["actionSP"]);
			}
		}
	}
	
	public override string getBattleTitle () {
		
		return DCLocalization.instance.Get ("battleinfo_cast_chaos_title");
	}
	
	public override string getBattleDescription () {
		
		return DCLocalization.instance.Get ("battleinfo_cast_chaos_desc");
	}
	
	public override string getIconSpriteName () {
		
		return "action placeholder";
	}
	
	public override int getActionSP () {
		
		return this.costSP;
	}
	
	public override bool canDoAction () {
		
		if (this._chessman.camp == DCPlayer.Camp.Dungeon) {
			
			return GamePlayManager.instance.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count > 0;
		}
		
		return GamePlayManager.instance.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.Regular).Count > 0;
	}
	
	public override List<Vector3> getValidPoints () {
		
		if (_chessman.camp == DCPlayer.Camp.Dungeon) {

			return GamePlayManager.instance.bf.unitController.getChessmanPoints (UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}
		
		return GamePlayManager.instance.bf.unitController.getChessmanPoints (UnitController.CapabilityFilterLevel.Regular);
	}
	
	public override List<Vector3> getActionArea (Vector3 fromPoint) {
		
		List<Vector3> pointList = new List<Vector3> ();
		
		pointList.Add (fromPoint);
		
		return pointList;
	}
	
	public override string descriptionForCannotPlayDialog () {
		
		return DCLocalization.instance.Get ("you_cannot_do_it");
	}
	
	public override IEnumerator onConfirmPoint (Vector3 placeOn) {
		
		GamePlayManager gm = GamePlayManager.instance;
		
		int sp = this.getActionSP ();
		
		if (this._chessman.type == Chessman.ChessmanType.Leader && sp > 0) {
			
			this._chessman.sp -= sp;
		}
		
		yield return gm.StartCoroutine(castAnimation(gm, placeOn));
	}
	
	/// <summary>
	/// Looks up the target before any visuals; if none is found it logs an error and ends without
	/// animation or condition, after SP has already been paid.
	/// </summary>
	IEnumerator castAnimation (GamePlayManager gm, Vector3 placeOn) {
		
		bool isChessmanGot = false;
		
		Chessman targetChessman;
		
		if (this._chessman.camp == DCPlayer.Camp.Dungeon) {
			
			isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out targetChessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}
		else {
			
			isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out targetChessman, UnitController.CapabilityFilterLevel.Regular);
		}
		
		if (!isChessmanGot) {
			
			Debug.LogError("[ImpCastChaos][castAnimation] Cannot find target chessman on point " + placeOn);
			
			yield break;
		}
		
		GameObject flying = new GameObject ();
		
		Vector3 fromPos = gm.bf.getLocalPositionByChessman(_chessman);
		
		Vector3 toPos = gm.bf.pointToLocalPosition(placeOn, 0) + new Vector3(32, 32);
		
		float duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(fromPos, toPos), DCPlayer.Camp.Hero) * 0.7f;
		
		flying.transform.parent = gm.bf.effectFolder;
		flying.transform.localScale = Vector3.one;
		
		flying.transform.localPosition = fromPos;
		
		UISprite tauntSprite = flying.AddComponent<UISprite> ();
		tauntSprite.atlas = ResourceLoader.instance.getAtlas ("Atlas/ComponentIcon/component atlas");
		tauntSprite.spriteName = "state chaos";
		tauntSprite.depth = 54;
		tauntSprite.MakePixelPerfect ();
		
		DCTweenPosition.Begin(flying, duration, toPos);
		
		TweenScale tweenSca = DCTweenScale.Begin(flying, duration, Vector3.one * 2);
		
		tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;
		
		yield return new WaitForSeconds(duration);
		
		Object.Destroy(flying);
		
		// The condition is added after the sprite is destroyed, so the target is cursed only once
		// the icon has arrived.
		ConditionData chaosData = new ConditionData();
		
		chaosData.name = "Chaos";
		
		targetChessman.cm.addCondition(chaosData, this._chessman);
	}
}
