/*
 * When its owner enters the battlefield alive, this component strikes the opposing camp with
 * lightning. A hero-camp owner first drains the sp of every hero leader and sums it into
 * totalHeroSp; other camps take a step that does nothing. MagicMissile.getBulletTargets then picks
 * targets for amount + totalHeroSp × bonus bullets. Each target gets a ground lightning effect and
 * a damage hit, 0.5s apart, while the screen shakes. initParam can override amount, damage and
 * bonus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class JusticeThunder : ChessmanComponent, IDidEnterBattlefield {
	/// <summary>
	/// This field is reset only inside performReduceHeroSp when the hero has a leader list;
	/// otherwise it keeps its previous value, which starts at 0.
	/// </summary>
	private float totalHeroSp = 0f;

	private int amount = 3;
	private float damage = 2f;
	private float bonus = 1f;

	protected override void initParam(Dictionary<string, string> param) {
		if (param != null) {
			if (param.ContainsKey("amount")) {
				amount = int.Parse(param["amount"]);
			}
			if (param.ContainsKey("damage")) {
				damage = float.Parse(param["damage"]);
			}
			if (param.ContainsKey("bonus")) {
				bonus = float.Parse(param["bonus"]);
			}
		}
	}

	#region implement Command
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_justice_thunder_title");
	}
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_justice_thunder_desc").Replace("{num}", amount.ToString()).Replace("{damage}", damage.ToString()).Replace("{bonus}", bonus.ToString());
	}
	#endregion
	#region implement GPComponent
	/// <summary>
	/// The event is executed only when its sender is this component's own chessman and that
	/// chessman is alive.
	/// </summary>
	public override bool shouldExecuteEvent(GPEvent e) {
		Chessman c = e.sender as Chessman;
		if (c != null && c == _chessman && c.hp > 0) {
			return true;
		}
		return false;
	}
	public override IEnumerator onReceiveEvent(GPEvent e) {
		Chessman c = e.sender as Chessman;
		GamePlayManager gm = GamePlayManager.instance;
		if (c == _chessman && _chessman.hp > 0) {
			if (_chessman.camp == DCPlayer.Camp.Hero) {
				yield return StartCoroutine(performReduceHeroSp(gm));
			} else {
				yield return StartCoroutine(performReduceDungeonSp(gm));
			}

			// For example, amount 3, drained sp 2 + 3 = 5 and bonus 1 give 8 bullets. With bonus
			// 0.5, the total 5.5 is truncated to 5 by the int cast.
			List<Chessman> enemies = MagicMissile.getBulletTargets(gm, gm.getPlayer(_chessman.camp).againstCamp, _chessman, this, (int)(amount + totalHeroSp * bonus), damage);

			if (enemies == null || enemies.Count == 0) {
				// With no targets, the screen still shakes for 1.5s and the handler waits for it.
				yield return gm.StartCoroutine(gm.uiController.shakeScreen(1.5f));
			} else {
				float timeForLast = 1f;
				float delay = 0.5f;
				// For 3 enemies, the shake lasts 0.5 × 3 + 1 = 2.5s; Mathf.Max keeps it at no less
				// than 1.5s. The shake is not awaited, so it runs alongside the strikes.
				float totalDuration = delay * enemies.Count + timeForLast;
				gm.StartCoroutine(gm.uiController.shakeScreen(Mathf.Max(1.5f, totalDuration)));

				for (int i = 0; i < enemies.Count; i++) {
					GameObject lightning = gm.resourcePool.getNextObject("lightning ground");
					lightning.placeIn(gm.bf.effectFolder, targetEffectPosition(gm, enemies[i]));
					// Each hit runs on the GamePlayManager and is not awaited; the 0.5s wait paces
					// the next strike.
					gm.StartCoroutine(attackOne(gm, this, enemies[i]));
					
					yield return new WaitForSeconds(delay);
				}
				yield return new WaitForSeconds(timeForLast);
			}
		}
		
		yield return null;
	}
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidEnterBattlefield, this);
	}
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
	}
	#endregion

	private IEnumerator performReduceHeroSp(GamePlayManager gm) {
		GameObject fx = gm.resourcePool.getNextObject("vortex tornado");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
		yield return new WaitForSeconds(0.5f);
		GameObject lightning = gm.resourcePool.getNextObject("lightning loop");
		lightning.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
		yield return new WaitForSeconds(1f);
		// A null leader list skips the drain, and null entries within the list are skipped one by
		// one.
		if (gm.hero.leader != null) {
			List<Chessman> leaders = gm.hero.leader;
			totalHeroSp = 0f;
			for (int i = 0; i < leaders.Count; i++) {
				if (leaders[i] != null) {
					GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
					number.transform.localPosition = gm.bf.getLocalPositionByChessman(leaders[i]);
					// The sp each leader loses is shown as a negative number before it is set to
					// zero.
					number.label.text = string.Format("-{0}", leaders[i].sp);
					number.jump();
					totalHeroSp += leaders[i].sp;
					leaders[i].sp = 0;
				}
			}
		}
		lightning.GetComponent<ParticleSystem>().Stop();
	}
	/// <summary>
	/// The non-hero path does nothing beyond yielding once.
	/// </summary>
	private IEnumerator performReduceDungeonSp(GamePlayManager gm) {
		yield return null;
	}
	private IEnumerator attackOne(GamePlayManager gm, IAddon attackerAddon, Chessman target) {
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, attackerAddon, target);
		damageData["power"] = damage;
		// The damage origin is one unit above the target's own position, not the attacker's.
		Vector3 fromPosition = gm.bf.pointToLocalPosition(target.point) + Vector3.up;
		yield return gm.StartCoroutine(target.takeDamage(fromPosition, damageData));
	}
	private Vector3 targetEffectPosition(GamePlayManager gm, Chessman target) {
		// A random offset within a radius of 64 scatters each bolt around the target's centre.
		Vector3 p = UnityEngine.Random.insideUnitSphere * 64f;
		return gm.bf.pointToLocalPosition(target.point) + p;
	}
}
