/*
 * At battle start, if its unit is alive, heals each living nearby ally returned by getNearAllies
 * at the ImmuneLeaderSkill filter level. The amount depends on whether a castle with a style other
 * than None stands on the unit's own cell. onReceiveEvent chooses the amount, and heal plays the
 * animation, adds hp and shows a number on each target.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 在【友方回合开始时】大范围回复友方从者（量由addon参数决定）
/// </summary>
public class HealingTent : ChessmanComponent, IBattleStart
{
    /// <summary>
    /// Defaults are 2 with a castle and 1 without; onAddToChessman overrides them from the
    /// component parameters after the base call has run.
    /// </summary>
    private float amountWithCastle = 2;
    private float amountWithoutCastle = 1;

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAddToChessman(chessman, data, sender);

		if(null != _componentData.param)
        {
            if (_componentData.param.ContainsKey("amountWithCastle"))
            {
                amountWithCastle = float.Parse(_componentData.param["amountWithCastle"]);
            }

            if (_componentData.param.ContainsKey("amountWithoutCastle"))
            {
                amountWithoutCastle = float.Parse(_componentData.param["amountWithoutCastle"]);
            }
        }
	}

    public override string getBattleTitle()
    {
        string result = DCLocalization.instance.Get("battleinfo_healing_tent_title");
        return result.Replace("{amountWithCastle}", amountWithCastle.ToString());
    }

    public override string getBattleDescription()
    {
        string result = DCLocalization.instance.Get("battleinfo_healing_tent_desc");
        result = result.Replace("{amountWithCastle}", amountWithCastle.ToString());
        return result.Replace("{amountWithoutCastle}", amountWithoutCastle.ToString());
    }

    public override string getAddonIconName() { return null; }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;

        // Only BattleStart events act, and only while the unit's hp is above zero; any other case
        // falls through to the final yield.
        if (e.type == Type.BattleStart && _chessman.hp > 0)
        { 
            List<Chessman> nearAllyList = gm.bf.unitController.getNearAllies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
            // 去除被击败的英灵
            if(null != nearAllyList && nearAllyList.Count > 0)
            {                
                // Removes defeated allies, iterating backwards so RemoveAt does not shift entries
                // not yet visited.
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

                GamePlayCastle castle;
                // With the defaults, each target gains 2 hp on a castle whose style is not None,
                // and 1 hp with no castle or a None-style castle.
                if (gm.bf.castleController.tryGetCastle(_chessman.point, out castle) && castle.getStyle() != GamePlayCastle.Style.None)
                {
                    yield return StartCoroutine(heal(gm, nearAllyList, amountWithCastle));
                }
                else
                {
                    yield return StartCoroutine(heal(gm, nearAllyList, amountWithoutCastle));
                }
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

	private IEnumerator heal(GamePlayManager gm, List<Chessman> chessmanList, float healAmount) {
        
        // attackingDepth pairs with resetDepth, which is passed as the callback to
        // revertSpriteFolder at the end.
        _chessman.attackingDepth();

        // 播放技能效果
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
        
        GameObject fx = null;
        if (healAmount == amountWithCastle)
        {
            fx = gm.resourcePool.getNextObject("circular light");
        }
        else
        {
            fx = gm.resourcePool.getNextObject("circular light");
        }
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));

        // hp rises only after the 1.5-second effect wait, and the amount is added directly to each
        // unit's hp.
        yield return new WaitForSeconds(1.5f);
        for (int i = 0; i < chessmanList.Count; ++i)
        {   
            // 回复英灵生命值
            chessmanList[i].hp += healAmount;

            // 显示回复值
            GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
            number.transform.localPosition = gm.bf.pointToLocalPosition(chessmanList[i].point);
            number.label.text = String.Format("{0}", healAmount);
            number.jump();
        }
        // Stop(true) also stops child particle systems.
        fx.GetComponent<ParticleSystem>().Stop(true);

		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);

        // Waits 0.21 seconds so the 0.2-second sprite revert finishes before the coroutine
        // returns.
        yield return new WaitForSeconds(0.21f);

    }
}
