/*
 * At battle end, a living owner heals one random nearby ally that is alive and below its max hp by
 * a flat `amount`. The heal plays the owner's attack animation, a light effect and a heal number.
 * `amount` is read in `onAddToChessman` from the "amount" parameter. `getHealTarget` is virtual,
 * so subclasses can choose a different target from the same nearby-ally list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Heal : ChessmanComponent, IBattleEnd
{
	/// <summary>
	/// Defaults to 1. It is parsed with `int.Parse`, so text such as "1.5" throws.
	/// </summary>
	protected int amount = 1;

	public override string getBattleTitle()
	{
		string result = DCLocalization.instance.Get("battleinfo_heal_title");
		return result.Replace("{num}", Convert.ToString(amount));
	}

	public override string getBattleDescription()
	{
		string result = DCLocalization.instance.Get("battleinfo_heal_desc");
		return result.Replace("{num}", Convert.ToString(amount));
	}

	public override string getAddonIconName()
	{
		return null;
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAddToChessman(chessman, data, sender);
		ChessmanComponentData chessmanComponentData = data as ChessmanComponentData;
		Dictionary<string, string> param = chessmanComponentData.param;
		if (param != null && param.ContainsKey("amount"))
		{
			amount = int.Parse(param["amount"]);
		}
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		GamePlayManager gm = GamePlayManager.instance;
		Chessman healTarget = getHealTarget(getNearAllies(gm));
		// A target is chosen even when the healer is dead, but no heal happens in that case.
		if (healTarget != null && _chessman.hp > 0f)
		{
			yield return StartCoroutine(healFlow(gm, healTarget));
		}
		yield return null;
	}

	protected override void _activate()
	{
		GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
	}

	protected IEnumerator healFlow(GamePlayManager gm, Chessman target)
	{
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
		GameObject effect = gm.resourcePool.getNextObject("circular light");
		effect.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		// Together with the next wait, hp is applied 0.95 s after the light effect appears.
		yield return new WaitForSeconds(0.2f);
		yield return new WaitForSeconds(0.75f);
		// Raises hp by `amount` in one step. The number shown is always `amount`, whatever change
		// hp actually takes.
		target.hp += amount;
		GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
		number.transform.localPosition = gm.bf.pointToLocalPosition(target.point, 0f);
		number.label.text = $"{amount}";
		number.jump();
		effect.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		// Lasts just longer than the 0.2 s revert passed above.
		yield return new WaitForSeconds(0.21f);
	}

	protected List<Chessman> getNearAllies(GamePlayManager gm)
	{
		return gm.bf.unitController.getNearAllies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
	}

	/// <summary>
	/// Drops dead or full-hp allies from the passed list in place, walking backwards so removals do
	/// not skip entries. It then returns a random survivor, or null if none are left. The caller's
	/// list is changed as a side effect.
	/// </summary>
	protected virtual Chessman getHealTarget(List<Chessman> allise)
	{
		if (allise.Count > 0)
		{
			for (int num = allise.Count - 1; num >= 0; num--)
			{
				if (allise[num].hp <= 0f || allise[num].hp >= allise[num].maxHp)
				{
					allise.RemoveAt(num);
				}
			}
			if (allise.Count > 0)
			{
				return allise[UnityEngine.Random.Range(0, allise.Count)];
			}
		}
		return null;
	}
}
