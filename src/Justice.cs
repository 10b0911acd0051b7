/*
 * When its owner enters the battlefield alive, this component looks for lines of length 3 from the
 * owner's point through PointMakeLine. If no line is found, globalFlow strikes every living enemy
 * of the opposing camp in shuffled order at globalPower. Otherwise lineFlow strikes living enemies
 * on the matched points, nearest first, at linePower. Both flows keep a lightning loop on the
 * owner and last at least atLeastPlay seconds. getTipPoints runs the same line check with masks,
 * and component params can override both powers when the component is added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Justice : ChessmanComponent, ISpecialTipAddon, IDidEnterBattlefield {
	/// <summary>
	/// This is the damage power of each strike in the global flow, replaced by the "globalPower"
	/// param when present.
	/// </summary>
	private float globalPower = 1f;
	/// <summary>
	/// This is the strike power in the line flow and the number shown in the title, replaced by the
	/// "linePower" param.
	/// </summary>
	private float linePower = 2f;
	/// <summary>
	/// This is the minimum number of seconds either flow takes, padded with a wait when the strikes
	/// finish sooner.
	/// </summary>
	private float atLeastPlay = 1.5f;

	#region implement IAddon
	public override bool canBeDispelled() { return true; }
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_justice_title").Replace("{linePower}", linePower.ToString());
	}
	public override string getBattleDescription() {
		string s = DCLocalization.instance.Get("battleinfo_justice_desc");
		s = s.Replace("{globalPower}", globalPower.ToString());
		s = s.Replace("{linePower}", linePower.ToString());
		return s;
	}
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		// A missing key keeps the default above; float.Parse throws on a value it cannot read.
		if (_componentData != null && _componentData.param != null) {
			Dictionary<string, string> param = _componentData.param;
			if (param.ContainsKey("globalPower")) {
				globalPower = float.Parse(param["globalPower"]);
			}
			if (param.ContainsKey("linePower")) {
				linePower = float.Parse(param["linePower"]);
			}
		}
	}
	public override string getAddonIconName() {
		return null;
	}
	#endregion
	#region implement IComponent
	public override Type getComponentType() {
		return Type.DidEnterBattlefield;
	}
	public override IEnumerator onReceiveEvent(GPEvent e) {
		Chessman c = e.sender as Chessman;
		// Only events sent by the owner itself count, and the owner must still be alive.
		// Registration limits these events to DidEnterBattlefield.
		if (c == _chessman && _chessman.hp > 0) {
			GamePlayManager gm = GamePlayManager.instance;
			yield return new WaitForSeconds(0.5f);
			// No masks are passed here; a null result means no line matched, which selects the
			// global flow.
			List<Vector3> points = checkLines(gm, _chessman.point, null);
			if (points == null) {
				yield return StartCoroutine(globalFlow(gm));
			} else {
				yield return StartCoroutine(lineFlow(gm, points));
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

	#region implement ISpecialTipAddon
	/// <summary>
	/// For tips, the same line check runs from an arbitrary fromPoint, and masks are passed through
	/// to PointMakeLine.
	/// </summary>
	public List<Vector3> getTipPoints(Vector3 fromPoint, List<Vector3> masks) {
		return checkLines(GamePlayManager.instance, fromPoint, masks);
	}
	#endregion
	private IEnumerator globalFlow(GamePlayManager gm) {
		List<Chessman> enemies = gm.bf.unitController.getChessmanList(gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		// Dead units are removed walking backwards so removals do not skip entries.
		for (int i = enemies.Count - 1; i >= 0; i--) {
			if (enemies[i].hp <= 0) {
				enemies.RemoveAt(i);
				continue;
			}
		}

		GameObject lightning = gm.resourcePool.getNextObject("lightning loop");
		lightning.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));

		// Even with no enemies, the lightning loop still plays for atLeastPlay seconds.
		if (enemies.Count == 0) {
			yield return new WaitForSeconds(atLeastPlay);
		} else {
			// Each slot is swapped with a randomly chosen slot, which randomizes the order of the
			// strikes.
			for (int i = 0; i < enemies.Count; i++) {
				int index = UnityEngine.Random.Range(0, enemies.Count);
				Chessman e = enemies[i];
				enemies[i] = enemies[index];
				enemies[index] = e;
			}
			yield return StartCoroutine(attackEnemies(gm, enemies, globalPower));
		}

		// Stopping the particle system ends the loop effect once the strikes or the minimum wait
		// are done.
		lightning.GetComponent<ParticleSystem>().Stop();
	}
	private IEnumerator lineFlow(GamePlayManager gm, List<Vector3> points) {
		// sort
		points.Sort(delegate(Vector3 x, Vector3 y) {
			// Points are sorted by distance from the owner in ascending order, so the nova strikes
			// spread outward.
			return Vector3.Distance(_chessman.point, x).CompareTo(Vector3.Distance(_chessman.point, y));
		});

		List<Chessman> enemies = new List<Chessman>();
		for (int i = 0; i < points.Count; i++) {
			Chessman e;
			// Line points may be empty or hold allies or dead units, so only living enemies are
			// kept.
			if (gm.bf.unitController.tryGetChessman(points[i], out e, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill) && e.hp > 0 && _chessman.isEnemy(e)) {
				enemies.Add(e);
			}
		}

		GameObject lightning = gm.resourcePool.getNextObject("lightning loop");
		lightning.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));

		if (enemies.Count == 0) {
			yield return new WaitForSeconds(atLeastPlay);
		} else {
			yield return StartCoroutine(attackEnemiesNovaStyle(gm, enemies, linePower));
		}

		lightning.GetComponent<ParticleSystem>().Stop();
	}

	/// <summary>
	/// Each hit is started without waiting, with 0.4s between hits. For example, 2 enemies give
	/// totalDelay 0.8, so 0.7s more is waited to reach 1.5; 4 enemies give 1.6 and no extra wait.
	/// </summary>
	private IEnumerator attackEnemies(GamePlayManager gm, List<Chessman> enemies, float power) {
		float delay = 0.4f;
		float totalDelay = 0f;
		WaitForSeconds waitForDelay = new WaitForSeconds(delay);

		for (int i = 0; i < enemies.Count; i++) {
			GameObject fx = gm.resourcePool.getNextObject("lightning circle");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(enemies[i].point));

			Hashtable h = gm.eventCenter.getDefaultDamageData(_chessman, this, enemies[i]);
			h["power"] = power;
			StartCoroutine(enemies[i].takeDamage(_chessman, h));
			totalDelay += delay;

			yield return waitForDelay;
		}

		if (totalDelay < atLeastPlay) {
			yield return new WaitForSeconds(atLeastPlay - totalDelay);
		}
		yield return null;
	}

	private IEnumerator attackEnemiesNovaStyle(GamePlayManager gm, List<Chessman> enemies, float power) {
		float delay = 0.3f;
		float totalDelay = 0f;
		// minDistance starts at 0, so the first enemy always gets a wait before its hit.
		float minDistance = 0f;

		WaitForSeconds waitForDelay = new WaitForSeconds(delay);

		for (int i = 0; i < enemies.Count; i++) {
			// next square
			{
				// A wait happens only when the distance grows, so enemies at the same distance are
				// hit together. For distances 1, 1, 2 there are two waits (0.6s), then 0.9s of
				// padding to reach 1.5s.
				float d = Vector3.Distance(_chessman.point, enemies[i].point);
				if (d > minDistance) {
					minDistance = d;
					totalDelay += delay;
					yield return waitForDelay;
				}
			}

			GameObject fx = gm.resourcePool.getNextObject("lightning circle");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(enemies[i].point));

			Hashtable h = gm.eventCenter.getDefaultDamageData(_chessman, this, enemies[i]);
			h["power"] = power;
			StartCoroutine(enemies[i].takeDamage(_chessman, h));
		}
		if (totalDelay < atLeastPlay) {
			yield return new WaitForSeconds(atLeastPlay - totalDelay);
		}
		yield return null;
	}

	private List<Vector3> checkLines(GamePlayManager gm, Vector3 fromPoint, List<Vector3> masks) {
		// The line length is fixed at 3 for both the effect and the tips.
		int lineLength = 3;
		Hashtable options = new Hashtable();
		options.Add("length", lineLength);
		options.Add("mask", masks);
		return PointMakeLine.getAllMatchPoints(gm, fromPoint, options);
	}
}
