/*
 * At battle end, a living owner teleports to a random cell and then shoots one nearby enemy. The
 * cell is drawn from the empty cells plus the owner's own cell, keeping only those within one
 * diagonal step of some living enemy. `onReceiveEvent` runs `moveFlow` and then `attackFlow` in
 * sequence, and skips both when no cell qualifies. The `power` and `effect` values can be
 * overridden from a string dictionary; `effect` names the pooled effect shown at the landing cell.
 * The `BattleEnd` listener is added in `_activate` and removed in `_deactivate`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Chase : ChessmanComponent, IBattleEnd
{
	/// <summary>
	/// Defaults to 3. It is written into the damage data as "power" and replaces {num} in the title
	/// and description.
	/// </summary>
	private float power = 3f;

	private string effect = "drop";

	/// <summary>
	/// Each key is optional, and a missing key keeps its default. A "power" value that is not a
	/// float makes `float.Parse` throw.
	/// </summary>
	protected override void initParam(Dictionary<string, string> param)
	{
		if (param != null)
		{
			if (param.ContainsKey("power"))
			{
				power = float.Parse(param["power"]);
			}
			if (param.ContainsKey("effect"))
			{
				effect = param["effect"];
			}
		}
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_chase_title").Replace("{num}", power.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_chase_desc").Replace("{num}", power.ToString());
	}

	protected override void _activate()
	{
		GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
	}

	/// <summary>
	/// A chessman with hp at or below zero neither moves nor attacks.
	/// </summary>
	public override bool shouldExecuteEvent(GPEvent e)
	{
		return _chessman.hp > 0f;
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		GamePlayManager gm = GamePlayManager.instance;
		Vector3 targetPoint;
		if (tryGetNextPosition(gm, out targetPoint))
		{
			yield return StartCoroutine(moveFlow(gm, targetPoint));
			yield return StartCoroutine(attackFlow(gm));
		}
		else
		{
			yield return null;
		}
	}

	/// <summary>
	/// Returns false with `targetPoint` left at zero when no cell qualifies, so the caller can skip
	/// the whole move-and-attack sequence.
	/// </summary>
	private bool tryGetNextPosition(GamePlayManager gm, out Vector3 targetPoint)
	{
		targetPoint = Vector3.zero;
		DCPlayer.Camp againstCamp = gm.getPlayer(_componentContainer.camp).againstCamp;
		List<Chessman> allUnits = gm.bf.unitController.getChessmanList(againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		allUnits = gm.bf.unitController.filterZeroHp(allUnits);
		// An empty list passes this check; the loop below then removes every cell, because
		// `distance` keeps its starting value of 99.
		if (allUnits == null)
		{
			return false;
		}
		List<Vector3> emptyPoints = gm.bf.unitController.getEmptyPoints();
		// Adding the owner's own cell lets it stay in place when an enemy is already within reach.
		emptyPoints.Add(_componentContainer.point);
		// This is the length of (1,1,0), about 1.414, so orthogonal and diagonal neighbours
		// qualify. For example, cell (2,3) against enemy (3,4) gives 1.414 and is kept, while
		// against enemy (4,3) it gives 2 and is not.
		float maxDistance = Vector3.Distance(Vector3.zero, new Vector3(1f, 1f));
		// Walking backwards lets `RemoveAt` drop entries without shifting the indices still to be
		// visited.
		for (int i = emptyPoints.Count - 1; i >= 0; i--)
		{
			float distance = 99f;
			// The loop stops at the first enemy within reach. Otherwise `distance` ends as the
			// distance to the last enemy, which is then above the limit.
			for (int j = 0; j < allUnits.Count; j++)
			{
				distance = Vector3.Distance(emptyPoints[i], allUnits[j].point);
				if (distance <= maxDistance)
				{
					break;
				}
			}
			if (distance > maxDistance)
			{
				emptyPoints.RemoveAt(i);
			}
		}
		if (emptyPoints.Count == 0)
		{
			return false;
		}
		// The integer overload of `Random.Range` excludes the upper bound, so `index` lies in [0,
		// Count).
		int index = UnityEngine.Random.Range(0, emptyPoints.Count);
		targetPoint = emptyPoints[index];
		return true;
	}

	/// <summary>
	/// The transform is snapped to the target between the disappear and appear animations. The unit
	/// controller's record of the position is updated only after the appear animation finishes.
	/// </summary>
	private IEnumerator moveFlow(GamePlayManager gm, Vector3 targetPoint)
	{
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation("chessman disappear", false));
		GameObject fx = gm.resourcePool.getNextObject(effect);
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(targetPoint, 0f));
		_chessman.transform.localPosition = gm.bf.pointToLocalPosition(targetPoint, 0f);
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation("chessman appear", true));
		gm.bf.unitController.moveChessman(_chessman, targetPoint);
		gm.bf.unitController.postUnitPositionChange();
	}

	private IEnumerator attackFlow(GamePlayManager gm)
	{
		// Enemies are looked up around the container's point as it stands after `moveFlow` has
		// run.
		List<Chessman> enemies = gm.bf.unitController.getNearEnemies(_componentContainer.camp, _componentContainer.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		enemies = gm.bf.unitController.filterZeroHp(enemies);
		if (enemies == null || enemies.Count <= 0)
		{
			yield break;
		}
		Chessman target = enemies[UnityEngine.Random.Range(0, enemies.Count)];
		Vector3 startPosition = gm.bf.pointToLocalPosition(_componentContainer.point, 0f);
		Vector3 endPosition = gm.bf.pointToLocalPosition(target.point, 0f);
		// Travel time is distance divided by 480 local units per second; for example, a 240-unit
		// gap takes 0.5 s.
		float speed = 480f;
		float duration = Vector3.Distance(startPosition, endPosition) / speed;
		GameObject fx = gm.resourcePool.getNextObject("sonic");
		fx.placeIn(gm.bf.effectFolder, startPosition);
		fx.transform.localRotation = Quaternion.LookRotation(startPosition - endPosition, Vector3.back);
		DCTweenPosition.Begin(fx, duration, endPosition);
		yield return new WaitForSeconds(duration);
		fx.GetComponent<ParticleSystem>().Stop();
		GameObject hitFx = gm.resourcePool.getNextObject("hit");
		hitFx.placeIn(gm.bf.effectFolder, endPosition);
		// The default damage data gets its "power" entry overwritten, and the coroutine waits for
		// the target's damage handling to finish.
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
		damageData["power"] = power;
		yield return StartCoroutine(target.takeDamage(_chessman, damageData));
	}
}
