/*
 * At battle start this unit picks one random living adjacent ally. After an aura animation, it
 * gives that ally a PowerUpOneTurn condition carrying additionPower. onReceiveEvent chooses the
 * target, and enhancePower plays the effects and adds the condition. When no living neighbour
 * exists, nothing happens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 味方強化
// 召喚戦闘開始時、隣接する味方ユニットをランダムで一体選択し、このターンの間パワーを強化する

public class PowerEnhancer : ChessmanComponent, IBattleStart
{
	private float additionPower = 1.0f;

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAddToChessman(chessman, data, sender);
		// Reads additionPower from _componentData after base.onAddToChessman has run.
		if(_componentData.param != null && _componentData.param.ContainsKey("additionPower"))
		{
			additionPower = float.Parse(_componentData.param["additionPower"]);
		}
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_power_enhancer_title").Replace("{num}", additionPower.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_power_enhancer_desc").Replace("{num}", additionPower.ToString());
	}

	public override string getAddonIconName()
	{
		return null;
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		GamePlayManager gm = GamePlayManager.instance;
		if(e.type == Type.BattleStart && _chessman.hp > 0)
		{
			List<Chessman> nearAllyList = gm.bf.unitController.getNearAllies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			if(nearAllyList != null && nearAllyList.Count > 0)
			{
				// Walks backwards so RemoveAt does not shift entries that have not been checked
				// yet.
				for(int i = nearAllyList.Count - 1; i >= 0; i--)
				{
					if(nearAllyList[i].hp <= 0)
					{
						nearAllyList.RemoveAt(i);
					}
				}
			}
			if(nearAllyList != null && nearAllyList.Count > 0)
			{
				// Unity's integer Random.Range excludes its upper bound, so every remaining ally
				// is a valid pick.
				Chessman target = nearAllyList[Random.Range(0, nearAllyList.Count)];
				yield return StartCoroutine(enhancePower(gm, target));
			}
		}
		yield return null;
	}

	protected override void _activate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.BattleStart, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.BattleStart, this);
	}

	private IEnumerator enhancePower(GamePlayManager gm, Chessman target)
	{
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
		GameObject fx = gm.resourcePool.getNextObject("power aura");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(0.5f);
		GameObject targetFx = gm.resourcePool.getNextObject("ground impact");
		targetFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
		// The condition is added only after both effects and a combined 1.2 seconds of waiting.
		yield return new WaitForSeconds(0.7f);

		ConditionData powerUpOneTurnData = new ConditionData();
		powerUpOneTurnData.name = "PowerUpOneTurn";
		powerUpOneTurnData.param = new Dictionary<string, string>();
		powerUpOneTurnData.param["additionPower"] = additionPower.ToString();
		target.cm.addCondition(powerUpOneTurnData, _chessman);
		fx.GetComponent<UnityEngine.ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		// Slightly longer than the 0.2-second revert, so the sprite is restored before the event
		// ends.
		yield return new WaitForSeconds(0.21f);
	}
}
