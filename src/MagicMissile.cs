/*
 * Fires bulletNumber plasma bullets at randomly chosen enemies for damage each; these default to
 * 10 and 1 and come from the "number" and "damage" params. perform runs when this chessman's own
 * DidEnterBattlefield arrives while it has hp, and also through the SelfDieListener base for other
 * events. getBulletTargets simulates the damage ahead of time so that enemies expected to die stop
 * being picked. performAnimation then spreads the bullets in a ring, keeps the unfired ones
 * circling, and sends the closest unfired bullet at each target in turn. fireFlag is the state
 * shared by performAnimation, rotateBullets and getClosestBullet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MagicMissile : SelfDieListener, IDidEnterBattlefield {
	//bullets data
	private int bulletNumber = 10;
	private float damage = 1f;

	/// <summary>
	/// One entry per bullet, set true once that bullet is fired. It is null outside an animation,
	/// and rotateBullets stops looping when it is null or empty.
	/// </summary>
	private List<bool> fireFlag;

	public MagicMissile() {}

	public override bool canBeDispelled() {
		return true;
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		if(this._componentData.param != null) {
			Dictionary<string, string> param = _componentData.param;
			if(param.ContainsKey("number")) {
				this.bulletNumber = int.Parse(param["number"]);
			}
			if(param.ContainsKey("damage")) {
				this.damage = float.Parse(param["damage"]);
			}
		}
	}

	public override string getBattleTitle () {
		return DCLocalization.instance.Get("battleinfo_magic_missile_title").Replace("{num}", bulletNumber.ToString());
	}

	public override string getBattleDescription () {
		return DCLocalization.instance.Get("battleinfo_magic_missile_desc").Replace("{num}", bulletNumber.ToString()).Replace("{damage}", damage.ToString());
	}

	public override string getAddonIconName () {
		return null;
	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;
		if(e.type == ChessmanComponent.Type.DidEnterBattlefield) {
			Chessman c = e.sender as Chessman;
			if(c == this._chessman && this._chessman.hp > 0f) {
				yield return StartCoroutine(this.perform(gm, e));
			} else {
				yield return null;
			}
		} else {
			// Event types other than DidEnterBattlefield go to the base listener, run on gm.
			yield return gm.StartCoroutine(base.onReceiveEvent(e));
		}
	}

	protected override void _activate () {
		// The base registrations are kept, and DidEnterBattlefield is added on top of them.
		base._activate();
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidEnterBattlefield, this);
	}
	
	protected override void _deactivate () {
		base._deactivate();
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
	}

	protected override UnityEngine.GameObject getDeadFx (GamePlayManager gm) {
		return null;
	}

	protected override IEnumerator perform (GamePlayManager gm, GPEvent e) {
		List<Chessman> targets = getBulletTargets(gm, gm.getPlayer(this._chessman.camp).againstCamp, this._chessman, this, this.bulletNumber, this.damage);
		// With no targets, the method stops before any bullets are fetched.
		if(targets == null || targets.Count <= 0) {
			yield break;
		}
		yield return new WaitForSeconds(0.5f);
		// Fetches bulletNumber bullets, even though there may be fewer targets. Bullets that are
		// never fired keep circling until the particle stop at the end of performAnimation.
		List<GameObject> bullets = gm.resourcePool.getNextObject("plasma ball", this.bulletNumber);
		yield return gm.StartCoroutine(performAnimation(gm, bullets, targets));
		yield return null;
	}

	private IEnumerator performAnimation (GamePlayManager gm, List<GameObject> bullets, List<Chessman> targets) {
		Vector3 initPosition = gm.bf.pointToLocalPosition(this._chessman.point);
		Vector3 worldInitPosition;
		// When the chessman's object is inactive, its world position is found by parenting a
		// temporary object under unitFolder at the local point, reading its position, and then
		// destroying it.
		if(NGUITools.GetActive(_chessman.gameObject)) {
			worldInitPosition = _chessman.transform.position;
		} else {
			GameObject o = new GameObject();
			o.transform.parent = gm.bf.unitFolder;
			o.transform.localScale = Vector3.one;
			o.transform.localPosition = initPosition;
			worldInitPosition = o.transform.position;
			GameObject.Destroy(o);
		}
		
		for(int i = 0; i < bullets.Count; i++) {
			bullets[i].placeIn(gm.bf.effectFolder, initPosition);
		}
		
		// Spaces the bullets evenly in radians. With 10 bullets the step is 2π/10 ≈ 0.628 rad
		// (36°), so bullet 3 goes to 108° on a circle of radius 100 around initPosition.
		float avgDegree = (float)Math.PI * 2f / bullets.Count;
		float radius = 100f;
		float durationStep1 = 0.5f;
		for(int i = 0; i < bullets.Count; i++) {
			Vector3 nextPosition = initPosition;
			float degree = avgDegree * i;
			nextPosition += new Vector3(Mathf.Cos(degree) * radius, Mathf.Sin(degree) * radius, 0f);
			DCTweenPosition.Begin(bullets[i], durationStep1, nextPosition);
		}
		// The extra 0.1 s lets the spread tweens settle before the rotation starts.
		yield return new WaitForSeconds(durationStep1 + 0.1f);
		
		fireFlag = new List<bool>(bullets.Count);
		for(int i = 0; i < bullets.Count; i++) {
			fireFlag.Add(false);
		}
		
		// Not awaited; this keeps running until fireFlag is set to null below.
		gm.StartCoroutine(this.rotateBullets(bullets, worldInitPosition));
		
		float delay = 0.1f;
		WaitForSeconds wait = new WaitForSeconds(delay);
		int index = 0;
		// Every target except the last is fired at without waiting, 0.1 s apart. With 3 targets,
		// shots start at 0, 0.1 and 0.2 s, and only the third is awaited.
		while(index < targets.Count - 1) {
			// Each pick needs an active unfired bullet still in the list, because getClosestBullet
			// returns -1 when none is left. getBulletTargets never returns more than number
			// targets.
			int bulletIndex = this.getClosestBullet(targets[index], bullets);
			this.fireFlag[bulletIndex] = true;
			gm.StartCoroutine(shotBullet(gm, targets[index], bullets[bulletIndex], initPosition));
			yield return wait;
			index++;
		}
		//last bullet
		int nearIndex = getClosestBullet(targets[index], bullets);
		this.fireFlag[nearIndex] = true;
		yield return gm.StartCoroutine(shotBullet(gm, targets[index], bullets[nearIndex], initPosition));
		// Clearing and then nulling fireFlag ends rotateBullets on its next frame.
		this.fireFlag.Clear();
		this.fireFlag = null;
		
		// Stops the particles on every bullet that is still active, including the leftovers that
		// were never fired.
		for(int i = 0; i < bullets.Count; i++) {
			if(NGUITools.GetActive(bullets[i])) {
				bullets[i].GetComponent<ParticleSystem>().Stop();
			}
		}
		
		// These are the lists created in perform, emptied once the animation has finished.
		bullets.Clear();
		targets.Clear();
		
		yield return null;
	}

	private IEnumerator rotateBullets(List<GameObject> bullets, Vector3 center) {
		float rotateSpeed = 60f;
		while(fireFlag != null && fireFlag.Count > 0) {
			for(int i = 0; i < bullets.Count; i++) {
				if(!fireFlag[i]) {
					// RotateAround works in world space, which is why the world position is passed
					// as the centre instead of the local initPosition. Unfired bullets turn at 60
					// degrees per second.
					bullets[i].transform.RotateAround(center, Vector3.back, rotateSpeed * Time.deltaTime);
				}
			}
			yield return null;
		}
	}

	private IEnumerator shotBullet(GamePlayManager gm, Chessman target, GameObject bullet, Vector3 initPosition) {
		Vector3 destination = gm.bf.pointToLocalPosition(target.point);
		float speed = 480f;
		// At 480 units per second, a bullet 240 units from its target takes 0.5 s.
		float duration = Vector3.Distance(bullet.transform.localPosition, destination) / speed;
		
		Vector3[] path = new Vector3[3];
		path[0] = bullet.transform.localPosition;
		path[2] = destination;
		
		// The middle path point sits 1.5 times the bullet's offset from the chessman, along the
		// same direction. This makes the bullet swing outward before curving in toward the target.
		Vector3 vector = path[0] - initPosition;
		Vector3 n = path[0] + vector * 0.5f;
		path[1] = n;
		
		Hashtable param = new Hashtable();
		param["position"] = destination;
		param["path"] = path;
		param["time"] = duration;
		param["easetype"] = iTween.EaseType.linear;
		param["islocal"] = true;
		param["movetopath"] = false;
		param["ignoretimescale"] = false;
		iTween.MoveTo(bullet, param);
		
		yield return new WaitForSeconds(duration);
		bullet.GetComponent<ParticleSystem>().Stop();
		
		GameObject fx = gm.resourcePool.getNextObject("hit");
		fx.placeIn(gm.bf.effectFolder, destination);
		
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this, target);
		damageData["power"] = this.damage;
		// The bullet's launch position is passed as the damage source instead of the chessman.
		yield return gm.StartCoroutine(target.takeDamage(path[0], damageData));

	}

	/// <summary>
	/// Returns the index of the nearest active, unfired bullet, or -1 if there is none.
	/// </summary>
	private int getClosestBullet(Chessman target, List<GameObject> bullets) {
		Vector3 targetPosition = target.transform.localPosition;
		int nearIndex = -1;
		float nearDistance = float.MaxValue;
		for(int i = 0; i < bullets.Count; i++) {
			if(NGUITools.GetActive(bullets[i]) && !fireFlag[i]) {
				float distance = Vector3.Distance(bullets[i].transform.localPosition, targetPosition);
				if(distance < nearDistance) {
					nearIndex = i;
					nearDistance = distance;
				}
			}
		}
		return nearIndex;
	}

	/// <summary>
	/// Picks up to number targets at random from the live enemies, and the same enemy can be picked
	/// more than once. Returns null when the enemy list itself is null.
	/// </summary>
	public static List<Chessman> getBulletTargets(GamePlayManager gm, DCPlayer.Camp enemyCamp, Chessman attacker, IAddon attackerAddon, int number, float damage) {
		List<Chessman> candidates = gm.bf.unitController.getChessmanList(enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if(candidates == null) {
			return null;
		}
		List<Chessman> targets = new List<Chessman>(number);
		// remainHp runs parallel to candidates by index, and both are pruned together.
		List<float> remainHp = new List<float>(candidates.Count);
		for(int i = 0; i < candidates.Count; i++) {
			remainHp.Add(candidates[i].hp);
		}

		// preCalculateStart must run on every enemy before preCalculateDamage, and preCalculateEnd
		// must run after the loop.
		List<Chessman> enemies = gm.bf.unitController.getChessmanList(enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		for(int i = 0; i < enemies.Count; i++) {
			enemies[i].cm.preCalculateStart();
		}

		// As a do-while, the loop picks one target even when number starts at 0 or below, provided
		// a live candidate exists.
		do {
			// remove targets expected to be dead
			for(int i = remainHp.Count - 1; i >= 0; i--) {
				// Prunes enemies whose real or simulated hp is at 0 or below.
				if(remainHp[i] <= 0f) {
					remainHp.RemoveAt(i);
					candidates.RemoveAt(i);
				}
			}
			if(candidates.Count <= 0) {
				break;
			}
			int index = UnityEngine.Random.Range(0, candidates.Count);
			Chessman target = candidates[index];
			targets.Add(target);
			number--;

			Hashtable damageData = gm.eventCenter.getDefaultDamageData(attacker, attackerAddon, target);
			damageData["power"] = damage;
			damageData = target.cm.preCalculateDamage(damageData);
			float expectedDamage = 0f;
			// Expected damage is power unless the hit misses, plus critical. An enemy with 3 hp
			// taking power 1 and critical 0 is picked at most three times before it is pruned.
			if(!(bool)damageData["isMiss"]) {
				expectedDamage += (float)damageData["power"];
			}
			expectedDamage += (float)damageData["critical"];
			remainHp[index] -= expectedDamage;
		} while(number > 0);

		for(int i = 0; i < enemies.Count; i++) {
			enemies[i].cm.preCalculateEnd();
		}
		return targets;
	}

}
