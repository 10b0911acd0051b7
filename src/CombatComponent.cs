using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// What the unit combats (AttackNearOne, CrossOne, RemoteAttack, PenetrationAttack) share: each
/// answers the UnitCombat event it is the sender of by running its chessman's combat flow, hits
/// enemies in its action area with the chessman's power, strikes back when a condition lets the
/// unit, and splashes its Diffusion power onto the enemies around each target.
/// </summary>
public abstract class CombatComponent : ChessmanComponent, IUnitCombat
{
	protected int range;
	protected string effect;

	protected virtual int defaultRange()
	{
		return 1;
	}

	protected virtual string defaultEffect()
	{
		return "hit";
	}

	protected override void initParam(Dictionary<string, string> param)
	{
		range = defaultRange();
		effect = defaultEffect();
		if (param != null && param.ContainsKey("range"))
		{
			range = int.Parse(param["range"]);
		}
		if (param != null && param.ContainsKey("effect") && !string.IsNullOrEmpty(param["effect"]))
		{
			effect = param["effect"];
		}
	}

	protected override void _activate()
	{
		GamePlayManager.instance.eventCenter.register(Type.UnitCombat, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager.instance.eventCenter.unregister(Type.UnitCombat, this);
	}

	/// <summary>
	/// Every combat hears every UnitCombat event; only the one the event is about fights.
	/// </summary>
	public override bool shouldExecuteEvent(GPEvent e)
	{
		return e.sender == (object)this;
	}

	/// <summary>
	/// A strike back is queued when the hit is dealt and runs after it, so it still goes off when
	/// that hit was fatal.
	/// </summary>
	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		if (_chessman.inBattle && (_chessman.hp > 0 || (bool)e.data["isCounter"]))
		{
			yield return StartCoroutine(_chessman.combatFlow(this, e.data));
		}
	}

	#region IUnitCombat
	public int getRange()
	{
		return range;
	}

	public abstract List<Vector3> getActionArea(Vector3 fromPoint);

	/// <summary>
	/// The living units in the action area that this unit may fight.
	/// </summary>
	public List<Chessman> getTargetList(Hashtable combatData)
	{
		return targetsIn(getActionArea(_chessman.point));
	}

	/// <summary>
	/// One target, at random.
	/// </summary>
	public virtual List<Chessman> getCombatTargetList(List<Chessman> targetList)
	{
		if (targetList == null || targetList.Count == 0)
		{
			return targetList;
		}
		return new List<Chessman> { targetList[UnityEngine.Random.Range(0, targetList.Count)] };
	}

	/// <summary>
	/// The attacker, when it stands in this unit's action area.
	/// </summary>
	public virtual List<Chessman> getCounterTargetList(Chessman attacker)
	{
		List<Chessman> targets = getTargetList(null);
		return targets.Contains(attacker) ? new List<Chessman> { attacker } : new List<Chessman>();
	}

	public List<Hashtable> getDamageData(List<Chessman> combatTargetList)
	{
		GamePlayManager gm = GamePlayManager.instance;
		List<Hashtable> list = new List<Hashtable>(combatTargetList.Count);
		for (int i = 0; i < combatTargetList.Count; i++)
		{
			Hashtable data = gm.eventCenter.getDefaultDamageData(_chessman, this, combatTargetList[i]);
			data["power"] = _chessman.power;
			list.Add(data);
		}
		return list;
	}

	public virtual float willActionDelay()
	{
		return 0.3f;
	}

	public void startActionAnimation(List<Chessman> combatTargetList)
	{
		GamePlayManager gm = GamePlayManager.instance;
		Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point);
		Vector3 toPosition = gm.bf.pointToLocalPosition(combatTargetList[0].point);
		_chessman.attackingDepth();
		_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(_chessman.offsetPointToOffsetVector(fromPosition, toPosition)), (Action)null, true);
	}

	public void pauseActionAnimation()
	{
		_chessman.pauseSpriteFolderAnimation();
	}

	public void resumeActionAnimation()
	{
		_chessman.resumeSpriteFolderAnimation();
	}

	public void stopActionAnimation()
	{
		_chessman.revertSpriteFolder();
	}

	/// <summary>
	/// Each target takes its damage in turn, then the Diffusion power splashes around it.
	/// </summary>
	public IEnumerator continueAction(List<Chessman> combatTargetList, List<Hashtable> attackData)
	{
		for (int i = 0; i < combatTargetList.Count; i++)
		{
			Chessman target = combatTargetList[i];
			yield return StartCoroutine(deliver(target));
			yield return StartCoroutine(target.takeDamage(_chessman, attackData[i]));
		}
		yield return StartCoroutine(diffuse(combatTargetList));
	}

	public bool isCounterCombat()
	{
		return true;
	}

	public bool isAttackCombat()
	{
		return true;
	}
	#endregion

	/// <summary>
	/// What happens between the swing and the hit: the effect shows on the target. A ranged
	/// combat flies its effect there first.
	/// </summary>
	protected virtual IEnumerator deliver(Chessman target)
	{
		GamePlayManager gm = GamePlayManager.instance;
		GameObject fx = gm.resourcePool.getNextObject(effect);
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point, 0f));
		yield return null;
	}

	protected List<Chessman> targetsIn(List<Vector3> area)
	{
		UnitController uc = GamePlayManager.instance.bf.unitController;
		List<Chessman> targets = new List<Chessman>();
		for (int i = 0; i < area.Count; i++)
		{
			Chessman target = uc.getChessman(area[i], UnitController.CapabilityFilterLevel.All);
			if (target != null && target.hp > 0 && _chessman.cm.canBeCombatTarget(target))
			{
				targets.Add(target);
			}
		}
		return targets;
	}

	IEnumerator diffuse(List<Chessman> combatTargetList)
	{
		float diffusionPower = _chessman.cm.getDiffusionPower();
		if (diffusionPower <= 0f)
		{
			yield break;
		}
		GamePlayManager gm = GamePlayManager.instance;
		List<Chessman> hit = new List<Chessman>();
		for (int i = 0; i < combatTargetList.Count; i++)
		{
			List<Chessman> near = targetsIn(AttackNearOne.getActionArea(combatTargetList[i].point, 1));
			for (int j = 0; j < near.Count; j++)
			{
				if (!combatTargetList.Contains(near[j]) && !hit.Contains(near[j]))
				{
					hit.Add(near[j]);
				}
			}
		}
		for (int i = 0; i < hit.Count; i++)
		{
			// A power below zero spares the target.
			float power = _chessman.cm.updateDiffusionPower(hit[i], diffusionPower);
			if (power < 0f)
			{
				continue;
			}
			Hashtable data = gm.eventCenter.getDefaultDamageData(_chessman, this, hit[i]);
			data["power"] = power;
			yield return StartCoroutine(hit[i].takeDamage(_chessman, data));
		}
	}

	/// <summary>
	/// The points from fromPoint out to range along the given steps, inside the board.
	/// </summary>
	protected static List<Vector3> area(Vector3 fromPoint, int range, Vector3[] steps, bool fill)
	{
		List<Vector3> points = new List<Vector3>();
		if (fill)
		{
			for (int x = -range; x <= range; x++)
			{
				for (int y = -range; y <= range; y++)
				{
					addPoint(points, fromPoint + new Vector3(x, y), fromPoint);
				}
			}
			return points;
		}
		for (int i = 0; i < steps.Length; i++)
		{
			for (int n = 1; n <= range; n++)
			{
				addPoint(points, fromPoint + steps[i] * n, fromPoint);
			}
		}
		return points;
	}

	static void addPoint(List<Vector3> points, Vector3 p, Vector3 fromPoint)
	{
		if (p != fromPoint && p.x >= 0 && p.y >= 0 && p.x < BattlefieldConst.COLUMN_SIZE && p.y < BattlefieldConst.ROW_SIZE)
		{
			points.Add(p);
		}
	}

	protected static readonly Vector3[] crossSteps = { new Vector3(1, 0), new Vector3(0, 1), new Vector3(-1, 0), new Vector3(0, -1) };
}
