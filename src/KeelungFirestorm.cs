/*
 * At battle end, a living owner shows an aura and a firestorm effect, then damages every living
 * enemy, each with its own random integer power. The range switches from `minPower`..`maxPower` to
 * `newMinPower`..`newMaxPower` once a chessman carrying `targetTagName` is in a graveyard. This is
 * checked on activation by scanning both graveyard stacks, and afterwards by listening for other
 * tagged chessmen leaving the battlefield. `eternal` blocks dispelling and changes the text.
 * `onBattleEnd` is virtual, so `KeelungHeal` reuses this graveyard tracking with a heal instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KeelungFirestorm : ChessmanComponent, IBattleEnd
{
	/// <summary>
	/// Recomputed from the graveyards on every activation. Between activations it only ever changes
	/// from false to true.
	/// </summary>
	protected bool isTargetInGraveyard;

	private float minPower;

	/// <summary>
	/// The default ranges are 0..1 and 1..2, both inclusive after truncation in `getPower`.
	/// </summary>
	private float maxPower = 1f;

	private float newMinPower = 1f;

	private float newMaxPower = 2f;

	protected bool eternal;

	/// <summary>
	/// An empty tag disables tracking: `findTargetInTransform` returns false, and no
	/// `LeaveBattlefield` listener is added.
	/// </summary>
	protected string targetTagName = "tag_rainy_keelung_lead_actor";

	public override bool canBeDispelled()
	{
		return !eternal;
	}

	public override string getAddonIconName()
	{
		return null;
	}

	public override string getBattleTitle()
	{
		if (eternal)
		{
			return DCLocalization.instance.Get("battleinfo_keelung_firestorm_eternal_title");
		}
		return DCLocalization.instance.Get("battleinfo_keelung_firestorm_title");
	}

	public override string getBattleDescription()
	{
		DCLocalization instance = DCLocalization.instance;
		string empty;
		// Without a tag, the text shows only the base range.
		if (string.IsNullOrEmpty(targetTagName))
		{
			empty = instance.Get("battleinfo_keelung_firestorm_no_tag").Replace("{min}", minPower.ToString()).Replace("{max}", maxPower.ToString());
		}
		else
		{
			// The localized tag name fills slot {0} of the "tag_format" pattern.
			string text = string.Format(instance.Get("tag_format"), instance.Get(targetTagName));
			// The placeholder is the tag key itself wrapped in braces, so it follows whatever
			// `targetTagName` is set to.
			empty = instance.Get("battleinfo_keelung_firestorm_desc").Replace("{" + targetTagName + "}", text).Replace("{min}", minPower.ToString()).Replace("{max}", maxPower.ToString())
				.Replace("{newMin}", newMinPower.ToString())
				.Replace("{newMax}", newMaxPower.ToString());
		}
		if (eternal)
		{
			return empty + instance.Get("battleinfo_no_dispel");
		}
		return empty;
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAddToChessman(chessman, data, sender);
		// Every key is optional. `bool.Parse` accepts "true" or "false" in any letter case, and
		// throws on anything else.
		if (_componentData.param != null)
		{
			Dictionary<string, string> param = _componentData.param;
			if (param.ContainsKey("eternal"))
			{
				eternal = bool.Parse(param["eternal"]);
			}
			if (param.ContainsKey("minPower"))
			{
				minPower = float.Parse(param["minPower"]);
			}
			if (param.ContainsKey("maxPower"))
			{
				maxPower = float.Parse(param["maxPower"]);
			}
			if (param.ContainsKey("newMinPower"))
			{
				newMinPower = float.Parse(param["newMinPower"]);
			}
			if (param.ContainsKey("newMaxPower"))
			{
				newMaxPower = float.Parse(param["newMaxPower"]);
			}
			if (param.ContainsKey("targetTagName"))
			{
				targetTagName = param["targetTagName"];
			}
		}
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		// A dead owner ignores both event types, so it cannot flip the flag either.
		if (_chessman.hp <= 0f)
		{
			yield break;
		}
		if (e.type == ChessmanComponent.Type.LeaveBattlefield)
		{
			Chessman chessman = e.sender as Chessman;
			// The owner's own departure is excluded; any other chessman with the tag leaving sets
			// the flag.
			if (chessman != _chessman && chessman.hasTag(targetTagName))
			{
				isTargetInGraveyard = true;
			}
		}
		else if (e.type == ChessmanComponent.Type.BattleEnd)
		{
			yield return StartCoroutine(onBattleEnd(e));
		}
		yield return null;
	}

	protected override void _activate()
	{
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
		// When a tagged chessman is already in a graveyard, the flag is already true, so no
		// `LeaveBattlefield` listener is added.
		isTargetInGraveyard = findTargetInGraveyard(instance);
		if (!isTargetInGraveyard && !string.IsNullOrEmpty(targetTagName))
		{
			instance.eventCenter.register(ChessmanComponent.Type.LeaveBattlefield, this);
		}
	}

	protected override void _deactivate()
	{
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
		if (!string.IsNullOrEmpty(targetTagName))
		{
			instance.eventCenter.unregister(ChessmanComponent.Type.LeaveBattlefield, this);
		}
	}

	protected bool findTargetInGraveyard(GamePlayManager gm)
	{
		return findTargetInTransform(gm.heroGraveyardStack.transform) || findTargetInTransform(gm.dungeonGraveyardStack.transform);
	}

	protected bool findTargetInTransform(Transform t)
	{
		if (string.IsNullOrEmpty(targetTagName))
		{
			return false;
		}
		// Passing true includes inactive children, so inactive graveyard objects are also scanned.
		Chessman[] componentsInChildren = t.GetComponentsInChildren<Chessman>(true);
		if (componentsInChildren != null)
		{
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (componentsInChildren[i].hasTag(targetTagName))
				{
					return true;
				}
			}
		}
		return false;
	}

	protected virtual IEnumerator onBattleEnd(GPEvent e)
	{
		GamePlayManager gm = GamePlayManager.instance;
		DCPlayer.Camp enemyCamp = gm.getPlayer(_chessman.camp).againstCamp;
		List<Chessman> enemies = gm.bf.unitController.getChessmanList(enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (enemies == null)
		{
			yield break;
		}
		enemies = gm.bf.unitController.filterZeroHp(enemies);
		// If no enemy is alive, neither the effect nor the damage runs.
		if (enemies.Count != 0)
		{
			yield return StartCoroutine(waitForFireStorm(gm));
			yield return StartCoroutine(runDamageFlow(gm, enemies));
		}
	}

	private IEnumerator waitForFireStorm(GamePlayManager gm)
	{
		GameObject fx = gm.resourcePool.getNextObject("magic aura b runic");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0f));
		yield return new WaitForSeconds(1f);
		GameObject effect = gm.resourcePool.getNextObject("firestorm");
		// The effect is parented under the effect folder with its scale reset to one. This
		// coroutine waits on `startEffect`'s result before hiding the effect.
		effect.transform.parent = gm.bf.effectFolder;
		effect.transform.localScale = Vector3.one;
		Firestorm firestorm = effect.GetComponent<Firestorm>();
		yield return firestorm.startEffect(gm.bf.effectFolder, gm.uiController.gameplayPanel.gameObject);
		NGUITools.SetActiveSelf(effect, false);
	}

	private IEnumerator runDamageFlow(GamePlayManager gm, List<Chessman> targets)
	{
		// Every power roll happens before any damage is dealt, one roll per target.
		List<Hashtable> dataList = new List<Hashtable>(targets.Count);
		for (int j = 0; j < targets.Count; j++)
		{
			Hashtable d = gm.eventCenter.getDefaultDamageData(_chessman, this, targets[j]);
			d["power"] = getPower();
			dataList.Add(d);
		}
		int lastIndex = targets.Count - 1;
		// All targets but the last take damage on coroutines owned by the manager, without
		// waiting. Only the last target is awaited, so this flow can finish while earlier hits are
		// still running. No attacker is passed.
		for (int i = 0; i < targets.Count - 1; i++)
		{
			gm.StartCoroutine(targets[i].takeDamage(null, dataList[i]));
		}
		yield return StartCoroutine(targets[lastIndex].takeDamage(null, dataList[lastIndex]));
	}

	private float getPower()
	{
		if (isTargetInGraveyard)
		{
			// The integer overload excludes its upper bound, hence the +1. The float bounds are
			// truncated first; for example, 1 and 2 yield 1 or 2, and a `maxPower` of 2.7 caps the
			// roll at 2.
			return UnityEngine.Random.Range((int)newMinPower, (int)newMaxPower + 1);
		}
		return UnityEngine.Random.Range((int)minPower, (int)maxPower + 1);
	}
}
