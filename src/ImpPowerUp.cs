/*
 * Implements a targeted buff that gives a chosen unit an ExtraPower condition carrying
 * additionPower. A Dungeon caster may only choose units passing the ImmuneLeaderSkill filter,
 * while other casters may choose any unit, and the same split is used when resolving the target.
 * onConfirmPoint deducts SP, plays a short impact effect, then adds the condition. The fields and
 * the animation are protected, so subclasses can change the values or reuse the effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImpPowerUp : ComponentImplement
{
    /// <summary>
    /// Defaults, replaced by the actionSP and additionPower parameters when present.
    /// </summary>
    protected int costSP = 3;
    protected float additionPower = 2;

    override public void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        base.init(chessman, action, param);
        if (param != null)
        {
            if (param.ContainsKey("actionSP")) { costSP = int.Parse(param["actionSP"]); }
            if (param.ContainsKey("additionPower")) { additionPower = float.Parse(param["additionPower"]); }
        }
    }

    override public string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_power_up_title");
    }

    override public string getBattleDescription()
    {
        // {num} shows additionPower: 2 prints as 2, and 2.5 as 2.5.
        return DCLocalization.instance.Get("battleinfo_power_up_desc").Replace("{num}", additionPower.ToString());
    }

    override public string getIconSpriteName()
    {
        return "action power up";
    }

    override public int getActionSP()
    {
        return costSP;
    }

    override public bool canDoAction()
    {
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            return GamePlayManager.instance.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count > 0;
        }
        else
        {
            return GamePlayManager.instance.bf.unitController.getChessmanList().Count > 0;
        }
    }

    override public List<Vector3> getValidPoints()
    {
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            return GamePlayManager.instance.bf.unitController.getChessmanPoints(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        }
        else
        {
            return GamePlayManager.instance.bf.unitController.getChessmanPoints();
        }
    }

    override public List<Vector3> getActionArea(Vector3 fromPoint)
    {
        List<Vector3> points = new List<Vector3>();
        points.Add(fromPoint);
        return points;
    }

    public override string descriptionForCannotPlayDialog()
    {
        return DCLocalization.instance.Get("you_cannot_do_it");
    }

    override public IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        GamePlayManager gm = GamePlayManager.instance;

        int cost = getActionSP();
        if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0)
        {
            _chessman.sp -= cost;
        }

        Chessman target = null;
        bool isChessmanGot = false;
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        }
        else
        {
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target);
        }

        if (isChessmanGot)
        {
            // The condition is added only after the animation's roughly 0.8 seconds have passed.
            yield return gm.StartCoroutine(powerUpAnimation(gm, target));

           
            ConditionData extraPowerData = new ConditionData();
            extraPowerData.name = "ExtraPower";
            extraPowerData.param = new Dictionary<string, string>();
            extraPowerData.param.Add("additionPower", additionPower.ToString());
            target.cm.addCondition(extraPowerData, _chessman);
        }
        else
        {
            Debug.LogError("[ImpExtraPower] Cannot find any chessman on " + placeOn.ToString());
            yield return null;
        }
    }


    protected IEnumerator powerUpAnimation(GamePlayManager gm, Chessman target)
    {
        yield return new WaitForSeconds(0.3f);
        GameObject fx = gm.resourcePool.getNextObject("ground impact");
        // The effect is placed at the target's grid point converted to a local position, not at
        // its transform.
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));

        yield return new WaitForSeconds(0.5f);
    }
}
