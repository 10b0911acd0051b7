/*
 * At battle end, a living owner shoots one random living enemy unless an `OnLeaderSkill` event has
 * arrived since the last handled battle end. `hasChangedInTurn` is the shared state. It is cleared
 * on activation, set by `onOtherEvent`, read by `onBattleEnd`, and cleared again after each battle
 * end handled while the owner is alive. `onOtherEvent` and `attack` are virtual, so
 * `MassacreAddiction` can change both the trigger that suppresses the attack and the visuals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManaAddiction : ChessmanComponent, IBattleEnd
{
	protected bool hasChangedInTurn;

	/// <summary>
	/// Defaults to 1. It is written into the damage data as "power" and replaces {num} in the text.
	/// </summary>
	protected float power = 1f;

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_mana_addiction_title").Replace("{num}", power.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_mana_addiction_desc").Replace("{num}", power.ToString());
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAddToChessman(chessman, data, sender);
		if (_componentData.param != null && _componentData.param.ContainsKey("power"))
		{
			power = float.Parse(_componentData.param["power"]);
		}
	}

	protected override void _activate()
	{
		hasChangedInTurn = false;
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
		instance.eventCenter.register(ChessmanComponent.Type.OnLeaderSkill, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
		instance.eventCenter.unregister(ChessmanComponent.Type.OnLeaderSkill, this);
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		GamePlayManager gm = GamePlayManager.instance;
		// A `BattleEnd` that arrives while the owner is dead goes to `onOtherEvent`, which ignores
		// it. The flag then stays as it was.
		if (e.type == ChessmanComponent.Type.BattleEnd && _chessman.hp > 0f)
		{
			yield return StartCoroutine(onBattleEnd(gm, e));
			// Cleared whether or not the attack ran, so one leader skill suppresses only the next
			// battle end.
			hasChangedInTurn = false;
		}
		else
		{
			yield return StartCoroutine(onOtherEvent(gm, e));
		}
		yield return null;
	}

	protected IEnumerator onBattleEnd(GamePlayManager gm, GPEvent e)
	{
		if (!hasChangedInTurn)
		{
			Chessman target = selectTarget(gm);
			if (target != null)
			{
				yield return StartCoroutine(attack(gm, target));
			}
		}
		yield return null;
	}

	protected virtual IEnumerator onOtherEvent(GamePlayManager gm, GPEvent e)
	{
		if (e.type == ChessmanComponent.Type.OnLeaderSkill)
		{
			hasChangedInTurn = true;
		}
		yield return null;
	}

	protected Chessman selectTarget(GamePlayManager gm)
	{
		DCPlayer.Camp againstCamp = gm.getPlayer(_chessman.camp).againstCamp;
		List<Chessman> allUnits = gm.bf.unitController.getChessmanList(againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (allUnits == null)
		{
			return null;
		}
		// Dead enemies are removed walking backwards, so removals do not skip entries.
		for (int num = allUnits.Count - 1; num >= 0; num--)
		{
			if (allUnits[num].hp <= 0f)
			{
				allUnits.RemoveAt(num);
			}
		}
		if (allUnits.Count == 0)
		{
			return null;
		}
		return allUnits[UnityEngine.Random.Range(0, allUnits.Count)];
	}

	protected virtual IEnumerator attack(GamePlayManager gm, Chessman target)
	{
		Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point, 0f);
		Vector3 toPosition = gm.bf.pointToLocalPosition(target.point, 0f);
		GameObject preFx = gm.resourcePool.getNextObject("ground burst01");
		preFx.placeIn(gm.bf.effectFolder, fromPosition);
		// A 0.7 s wind-up with the ground effect before the projectile starts.
		yield return new WaitForSeconds(0.7f);
		GameObject fx = gm.resourcePool.getNextObject("sonic");
		fx.placeIn(gm.bf.effectFolder, fromPosition);
		fx.transform.localRotation = Quaternion.LookRotation(fromPosition - toPosition, Vector3.back);
		float speed = 720f;
		// At 720 local units per second, a 360-unit gap takes 0.5 s.
		float duration = Vector3.Distance(fromPosition, toPosition) / speed;
		DCTweenPosition.Begin(fx, duration, toPosition);
		yield return new WaitForSeconds(duration);
		fx.GetComponent<ParticleSystem>().Stop();
		// The wind-up effect keeps playing until the projectile arrives, and both are stopped
		// together here.
		preFx.GetComponent<ParticleSystem>().Stop();
		GameObject hitFx = gm.resourcePool.getNextObject("hit");
		hitFx.placeIn(gm.bf.effectFolder, toPosition);
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
		damageData["power"] = power;
		yield return StartCoroutine(target.takeDamage(_chessman, damageData));
	}
}
