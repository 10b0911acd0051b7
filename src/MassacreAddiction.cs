/*
 * Behaves like `ManaAddiction`, except the attack is suppressed when the owner itself took part in
 * a `UnitCombat` event since the last battle end. Any leader-skill event no longer suppresses it.
 * The attack uses fire effects, and the projectile's rotation is not set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MassacreAddiction : ManaAddiction
{
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_massacre_addiction_title").Replace("{num}", power.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_massacre_addiction_desc").Replace("{num}", power.ToString());
	}

	protected override void _activate()
	{
		// The base `_activate` is not called, so only `BattleEnd` and `UnitCombat` are registered,
		// and not `OnLeaderSkill`.
		hasChangedInTurn = false;
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
		instance.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
		instance.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
	}

	protected override IEnumerator onOtherEvent(GamePlayManager gm, GPEvent e)
	{
		if (e.type == ChessmanComponent.Type.UnitCombat)
		{
			// The event's sender is treated as a component, and the flag is set only when that
			// component's chessman is the owner.
			ChessmanComponent chessmanComponent = e.sender as ChessmanComponent;
			Chessman chessman = chessmanComponent.getChessman();
			if (chessman == _chessman)
			{
				hasChangedInTurn = true;
			}
		}
		yield return null;
	}

	protected override IEnumerator attack(GamePlayManager gm, Chessman target)
	{
		Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point, 0f);
		Vector3 toPosition = gm.bf.pointToLocalPosition(target.point, 0f);
		GameObject preFx = gm.resourcePool.getNextObject("fire circle 01");
		preFx.placeIn(gm.bf.effectFolder, fromPosition);
		yield return new WaitForSeconds(0.7f);
		GameObject fx = gm.resourcePool.getNextObject("fireball ps");
		// Unlike the base attack, the fireball keeps whatever rotation `placeIn` leaves.
		fx.placeIn(gm.bf.effectFolder, fromPosition);
		float speed = 720f;
		// Same 720 units-per-second travel speed as the base class.
		float duration = Vector3.Distance(fromPosition, toPosition) / speed;
		DCTweenPosition.Begin(fx, duration, toPosition);
		yield return new WaitForSeconds(duration);
		fx.GetComponent<ParticleSystem>().Stop();
		preFx.GetComponent<ParticleSystem>().Stop();
		GameObject hitFx = gm.resourcePool.getNextObject("fire puff sharp 01");
		hitFx.placeIn(gm.bf.effectFolder, toPosition);
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
		damageData["power"] = power;
		yield return StartCoroutine(target.takeDamage(_chessman, damageData));
	}
}
