/*
 * At battle start, if its unit is alive, gives one randomly chosen living nearby ally a one-turn
 * max-hp increase. onReceiveEvent gathers allies with getNearAllies at the ImmuneLeaderSkill
 * filter level, drops those with hp at or below zero, and picks one. enhanceHp plays the cast and
 * target effects, then adds the HpUpOneTurn condition carrying additionMaxHp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 回合开始的时候，与自己（addon使用者）同阵营且在攻击范围的同伴任意一人临时HP增加1（war内）
/// Effect: 一般性HP上升 IN BATTLE
/// </summary>
public class HpEnhancer : ChessmanComponent, IBattleStart
{
	/// <summary>
	/// Bonus passed to the condition; it is 1 by default and is overridden by the additionMaxHp
	/// parameter after the base onAddToChessman call.
	/// </summary>
	private float additionMaxHp = 1f;

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAddToChessman(chessman, data, sender);
		
		if(null != _componentData.param)
        {
            if (_componentData.param.ContainsKey("additionMaxHp"))
            {
                additionMaxHp = float.Parse(_componentData.param["additionMaxHp"]);
            }
        }
	}   

    public override string getBattleTitle()
    {   
        string result = DCLocalization.instance.Get("battleinfo_hp_enhancer_title");
        return result.Replace("{num}", additionMaxHp.ToString());
    }

    public override string getBattleDescription()
    {
        string result = DCLocalization.instance.Get("battleinfo_hp_enhancer_desc");
        return result.Replace("{num}", additionMaxHp.ToString());
    }

    public override string getAddonIconName() { return null; }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;

        // Only BattleStart events act, and only while the unit's hp is above zero.
        if (e.type == Type.BattleStart && _chessman.hp > 0)
        { 
			List<Chessman> nearAllyList = gm.bf.unitController.getNearAllies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
            // 去除被击败的英灵
            if(null != nearAllyList && nearAllyList.Count > 0)
            {                
                // Backward iteration keeps RemoveAt from skipping entries.
                for (int i = nearAllyList.Count -1; i >= 0; --i)
                {
                    if(nearAllyList[i].hp <= 0)
                    {
                        nearAllyList.RemoveAt(i);
                    }
                }
            }
            
            // 存在目标时发动技能
            if (nearAllyList.Count > 0) {

				// Random.Range with int bounds excludes the upper bound, so every index from 0 to
				// Count - 1 can be picked; with three allies the pick is 0, 1 or 2 with equal
				// chance.
				Chessman target = nearAllyList[UnityEngine.Random.Range(0, nearAllyList.Count)]; // 随机选择一个从者
                yield return StartCoroutine(enhanceHp(gm, target));
            }
        }

        yield return null;
    }
    
    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
	}

	protected override void _deactivate()
	{
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
	}

	private IEnumerator enhanceHp(GamePlayManager gm, Chessman target) {
        
        _chessman.attackingDepth();

        // 播放技能效果
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));

        
        GameObject fx = gm.resourcePool.getNextObject("power aura");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        yield return new WaitForSeconds(0.5f);

        GameObject targetFx = gm.resourcePool.getNextObject("pickup smiley");
        targetFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
        // The condition is added only after both effect waits, 1.2 seconds in total after the cast
        // animation.
        yield return new WaitForSeconds(0.7f); 

        // 添加condition到任意角色
        ConditionData hpUpOneTurnData = new ConditionData();
        hpUpOneTurnData.name = "HpUpOneTurn";
        hpUpOneTurnData.param = new Dictionary<string, string>();
        // The bonus travels to the condition as a string parameter.
        hpUpOneTurnData.param["additionMaxHp"] = additionMaxHp.ToString();
        target.cm.addCondition(hpUpOneTurnData, _chessman);

        fx.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
        // Waits 0.21 seconds so the 0.2-second revert, whose callback resets depth, completes
        // first.
        yield return new WaitForSeconds(0.21f);

    }
}
