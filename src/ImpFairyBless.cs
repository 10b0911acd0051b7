/*
 * Heals every living chessman of the caster's own camp by a set amount and gives each one a
 * PowerUpOneTurn condition. Any map point can be confirmed, because onConfirmPoint never reads the
 * point. onConfirmPoint charges SP, plays a storm aura at a fixed board point and waits, then
 * applies the heal and the condition to each target. The three tuning values start at defaults,
 * and init may overwrite them from the param strings.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ImpFairyBless : ComponentImplement
{
    /// <summary>
    /// These defaults apply when init gets no matching key. costSP is charged only when the caster
    /// is a Leader and the value is above zero.
    /// </summary>
    private int costSP = 5;
    private float amount = 2;
    private float additionPower = 1;

    public ImpFairyBless()
    {
    }

    #region implements

    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        base.init(chessman, action, param);
        // A null param keeps all the defaults. Any key that is present is parsed with int.Parse or
        // float.Parse, so a non-numeric value throws here.
        if (param != null)
        {
            if (param.ContainsKey("actionSP"))
            {
                costSP = int.Parse(param["actionSP"]);
            }
            if (param.ContainsKey("amount"))
            {
                amount = float.Parse(param["amount"]);
            }
            if (param.ContainsKey("additionPower"))
            {
                additionPower = float.Parse(param["additionPower"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_fairy_bless_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_fairy_bless_desc")
                .Replace("{amount}", amount.ToString()).Replace("{power}", additionPower.ToString());
    }

    public override string getIconSpriteName()
    {
        return "action fairy bless";
    }

    public override int getActionSP()
    {
        return costSP;
    }

    public override bool canDoAction()
    {
        return true;
    }

    public override List<Vector3> getValidPoints()
    {
        GamePlayManager gm = GamePlayManager.instance;
        return gm.bf.unitController.getFullMapPoints(); 
    }

    public override List<Vector3> getActionArea(Vector3 fromPoint)
    {
        return getValidPoints();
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

        GameObject fx = gm.resourcePool.getNextObject("storm aura");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(new Vector3(2,2)));

        // Waits 3.5 seconds so the aura plays before any healing is shown.
        yield return new WaitForSeconds(2 * 1.75f);

        List<Chessman> targetList = gm.bf.unitController.getChessmanList(_chessman.camp,
            UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (targetList != null && targetList.Count > 0)
        {
            // The loop walks backward so that RemoveAt does not shift entries not yet checked. A
            // list with hp 2, 0, 5 ends as 2, 5.
            for (int i = targetList.Count - 1; i >= 0; i--)
            {
                if (targetList[i].hp <= 0)
                {
                    targetList.RemoveAt(i);
                }
            }
        }

        if (targetList.Count > 0)
        {
            for (int i = 0; i < targetList.Count; ++i)
            {
                // hp is raised by amount as it is, and the heal number shows that same value.
                targetList[i].hp += amount;
                GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
                number.transform.localPosition = gm.bf.pointToLocalPosition(targetList[i].point);
                number.label.text = string.Format("{0}", amount);
                number.jump();

                // 添加狀態
                ConditionData powerUpOneTurnData = new ConditionData();
                powerUpOneTurnData.name = "PowerUpOneTurn";
                powerUpOneTurnData.param = new Dictionary<string, string>();
                // The bonus travels as a string in the condition's param map under the key
                // additionPower, and the caster is passed as the condition's source.
                powerUpOneTurnData.param["additionPower"] = additionPower.ToString();
                targetList[i].cm.addCondition(powerUpOneTurnData, _chessman);
            }
        }
    }

    #endregion
}
