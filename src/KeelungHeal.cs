/*
 * Reuses `KeelungFirestorm`'s parameters, `eternal` handling and graveyard tracking. At battle
 * end, instead of damaging enemies, it fully heals up to `healNum` random damaged living allies,
 * or `newHealNum` of them once a tagged chessman is in a graveyard. The base class still decides
 * when `onBattleEnd` runs and skips it for a dead owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KeelungHeal : KeelungFirestorm
{
	private int healNum = 1;

	private int newHealNum = 2;

	public override string getBattleTitle()
	{
		if (eternal)
		{
			return DCLocalization.instance.Get("battleinfo_keelung_heal_eternal_title");
		}
		return DCLocalization.instance.Get("battleinfo_keelung_heal_title");
	}

	public override string getBattleDescription()
	{
		DCLocalization instance = DCLocalization.instance;
		// This text always uses the fixed tag key "tag_rainy_keelung_lead_actor", whatever
		// `targetTagName` holds.
		string newValue = string.Format(instance.Get("tag_format"), instance.Get("tag_rainy_keelung_lead_actor"));
		string text = instance.Get("battleinfo_keelung_heal_desc").Replace("{tag_rainy_keelung_lead_actor}", newValue).Replace("{num}", healNum.ToString()).Replace("{newNum}", newHealNum.ToString());
		if (eternal)
		{
			return text + instance.Get("battleinfo_no_dispel");
		}
		return text;
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		// The base call runs first, so `eternal`, `targetTagName` and the power ranges are set
		// before the heal counts.
		base.onAddToChessman(chessman, data, sender);
		if (_componentData.param != null)
		{
			Dictionary<string, string> param = _componentData.param;
			if (param.ContainsKey("healNum"))
			{
				healNum = int.Parse(param["healNum"]);
			}
			if (param.ContainsKey("newHealNum"))
			{
				newHealNum = int.Parse(param["newHealNum"]);
			}
		}
	}

	protected override IEnumerator onBattleEnd(GPEvent e)
	{
		GamePlayManager gm = GamePlayManager.instance;
		List<Chessman> targets = getHealingTargets(gm);
		// With nobody to heal, no animation plays.
		if (targets.Count > 0)
		{
			yield return StartCoroutine(performHeal(gm, targets));
		}
		yield return null;
	}

	private List<Chessman> getHealingTargets(GamePlayManager gm)
	{
		List<Chessman> list = new List<Chessman>();
		List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (chessmanList == null)
		{
			return list;
		}
		for (int num = chessmanList.Count - 1; num >= 0; num--)
		{
			// Allies that are dead or exactly at max hp are removed in place, walking backwards.
			if (chessmanList[num].hp <= 0f || chessmanList[num].maxHp == chessmanList[num].hp)
			{
				chessmanList.RemoveAt(num);
			}
		}
		// Targets are drawn without replacement until the count runs out or no allies remain. For
		// example, with the tag in a graveyard, `newHealNum` 2 and three damaged allies, two
		// distinct allies are chosen; with one damaged ally, only that one is chosen.
		for (int num2 = (isTargetInGraveyard ? newHealNum : healNum); num2 > 0 && chessmanList.Count > 0; num2--)
		{
			int index = UnityEngine.Random.Range(0, chessmanList.Count);
			list.Add(chessmanList[index]);
			chessmanList.RemoveAt(index);
		}
		return list;
	}

	private IEnumerator performHeal(GamePlayManager gm, List<Chessman> targets)
	{
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
		GameObject fx = gm.resourcePool.getNextObject("heal01");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(0.95f);
		for (int i = 0; i < targets.Count; i++)
		{
			// The gap is taken before hp is set to max, so the number shows the real gain; an ally
			// at 4/10 shows "6".
			float delta = targets[i].maxHp - targets[i].hp;
			targets[i].hp = targets[i].maxHp;
			GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
			number.transform.localPosition = gm.bf.pointToLocalPosition(targets[i].point, 0f);
			number.label.text = delta.ToString();
			number.jump();
		}
		fx.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		yield return new WaitForSeconds(0.21f);
	}
}
