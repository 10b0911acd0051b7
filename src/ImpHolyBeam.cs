/*
 * Heals one chessman chosen by point. A beam effect plays at the point, and after half a second
 * power is added to the chessman's hp and a heal number is shown. The caster's camp picks the
 * filter, ImmuneLeaderSkill for Dungeon and Regular otherwise, and canDoAction, getValidPoints and
 * the lookup in onConfirmPoint all use that same choice.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ImpHolyBeam : ComponentImplement
{
    /// <summary>
    /// These defaults apply when init's param lacks a key. costSP is deducted only from a Leader,
    /// and only when it is above zero.
    /// </summary>
    private int costSP = 3;
    private float power = 2;

    public ImpHolyBeam()
    {
    }

    #region implements

    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        base.init(chessman, action, param);
        if (param != null)
        {
            if (param.ContainsKey("actionSP"))
            {
                costSP = int.Parse(param["actionSP"]);
            }
            if (param.ContainsKey("power"))
            {
                power = float.Parse(param["power"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_holybeam_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_holybeam_desc")
               .Replace("{num}", power.ToString());
    }

    public override string getIconSpriteName()
    {
        return "action holy beam";
    }

    public override int getActionSP()
    {
        return costSP;
    }

    public override bool canDoAction()
    {
        GamePlayManager gm = GamePlayManager.instance;
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            return gm.bf.unitController.getChessmanList(
                UnitController.CapabilityFilterLevel.ImmuneLeaderSkill
            ).Count > 0;
        }
        else
        {
            return gm.bf.unitController.getChessmanList(
                UnitController.CapabilityFilterLevel.Regular
            ).Count > 0;
        }
    }

    public override List<Vector3> getValidPoints()
    {
        GamePlayManager gm = GamePlayManager.instance;
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            return gm.bf.unitController.getChessmanPoints(
                UnitController.CapabilityFilterLevel.ImmuneLeaderSkill
                );
        }
        else
        {
            return gm.bf.unitController.getChessmanPoints(
                UnitController.CapabilityFilterLevel.Regular
                );
        }
    }

    /// <summary>
    /// The area is a single cell, so only the confirmed point is affected.
    /// </summary>
    public override List<Vector3> getActionArea(Vector3 fromPoint)
    {
        List<Vector3> list = new List<Vector3>();
        list.Add(fromPoint);
        return list;
    }

    public override string descriptionForCannotPlayDialog()
    {
        return DCLocalization.instance.Get("you_cannot_do_it");
    }


    public override IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        GamePlayManager gm = GamePlayManager.instance;
        int cost = getActionSP();
        if(_chessman.type == Chessman.ChessmanType.Leader && cost > 0)
        {
            _chessman.sp -= cost;
        }

        Vector3 targetPosition = gm.bf.pointToLocalPosition(placeOn);
        GameObject fx = gm.resourcePool.getNextObject("beam");
        fx.placeIn(gm.bf.effectFolder, targetPosition);
        yield return new WaitForSeconds(0.5f);

        Chessman target = null;
        bool isChessmanGot = false;
        // The chessman is looked up after the first wait, so the result reflects the board at that
        // moment rather than at selection.
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target,
                UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        }
        else
        {
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target,
                UnitController.CapabilityFilterLevel.Regular);
        }

        if (isChessmanGot)
        {
            // A chessman at zero hp or less is not healed. The early exit also skips the closing
            // half-second wait.
            if (target.hp <= 0)
            {
                yield break;
            }
            // power is added straight to hp. With hp 4 and power 2, the chessman ends at 6 and the
            // label reads 2.
            target.hp += power;
            GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
            number.transform.localPosition = gm.bf.pointToLocalPosition(target.point);
            number.label.text = string.Format("{0}", power);
            number.jump();
        }
        // This wait also runs when no chessman was found, so the beam still takes a full second in
        // total.
        yield return new WaitForSeconds(0.5f);
    }

    #endregion
}
