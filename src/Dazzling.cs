/*
 * At battle start, while its unit is alive, stuns each living enemy whose order value passes the
 * configured threshold. Enemies come from the opposing camp at the ImmuneLeaderSkill filter level,
 * with zero-hp units removed. If none remain, no effects play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 当角色存活的场合，若敌方存在N格内单位的话，对最近的1格敌人施加眩晕1回合效果。眩晕效果中，对方不能行动。(N格由addon的N来决定)
public class Dazzling : ChessmanComponent, IBattleStart
{
    /// <summary>
    /// Threshold read from the "order" parameter and shown as {num} in the title and description.
    /// </summary>
    protected int order = 1;

    protected override void initParam(Dictionary<string, string> param)
    {
        if(null != param)
        {
            if(param.ContainsKey("order"))
            {
                order = int.Parse(param["order"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_dazzling_title").Replace("{num}", order.ToString());
    }

    public override string getBattleDescription()
    {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_dazzling_desc").Replace("{num}", order.ToString());
    }
    
    protected override void _activate()
    {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
    }

    public override bool shouldExecuteEvent(GPEvent e)
    {
        return _chessman.hp > 0;
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;

        // 根据阵营获取敌方单位
        DCPlayer.Camp enemyCamp = gm.getPlayer(_chessman.camp).againstCamp;
         
        // 获取N格内的敌人列表
        List<Chessman>  targets = gm.bf.unitController.getChessmanList(enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill); 

        //移除击败的目标
        targets = gm.bf.unitController.filterZeroHp(targets);
        // filterZeroHp may return null, which ends the coroutine with no effect.
        if (null == targets)
        {
            yield break; 
        }
        for(int i = targets.Count - 1; i >= 0; --i)
        {
            // 距离为1， 但需要减1
            if(targets[i].order + 1 > order)
            {
                targets.RemoveAt(i);
            }
        }

        if (targets.Count <= 0)
        {
            yield break;
        }

        // 对目标施加状态
        ConditionData stunned = new ConditionData();
        stunned.name = "Stunned";
       
        // One 1-second wait object is reused for both pauses.
        WaitForSeconds delay = new WaitForSeconds(1);  


        // 播放技能发动动画, 等待
        gm.resourcePool.getNextObject("sacrifice aura").placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        yield return delay; 


        // 播放技能效果动画, 等待
        List<GameObject> fxList = gm.resourcePool.getNextObject("beam yellow", targets.Count);
        // One beam effect is fetched per target and placed on it, and the same ConditionData
        // instance is passed to every addCondition call.
        for (int i = 0; i < targets.Count; ++i)
        {
            fxList[i].placeIn(gm.bf.effectFolder, targets[i].transform.localPosition);

            // 施加眩晕效果
            targets[i].cm.addCondition(stunned, _chessman);
        }
        yield return delay;
    }
}
