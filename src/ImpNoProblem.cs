/*
 * Implements a targeted action that makes a chosen unit taunt and gain defense. Any unit on the
 * board can be chosen, except that a Dungeon caster is limited to units passing the
 * ImmuneLeaderSkill filter, and the same filter is reused when the target is resolved.
 * onConfirmPoint takes SP, then castAnimation looks up the target and plays an aura and a rising
 * smiley effect. Finally it adds a Taunt condition and a Defense condition carrying reduceAmount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImpNoProblem : ComponentImplement
{
    /// <summary>
    /// The default of -1 fails the positive-cost check, so no SP is taken unless actionSP sets a
    /// positive value.
    /// </summary>
    private int costSP = -1;
    private float reduceAmount = 1.0f;

    override public void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        base.init(chessman, action, param);
        if (param != null)
        {
            if (param.ContainsKey("actionSP")) { costSP = int.Parse(param["actionSP"]); }
            if (param.ContainsKey("reduceAmount")) { reduceAmount = float.Parse(param["reduceAmount"]); }
        }
    }

    override public string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_no_problem_title");
    }

    override public string getBattleDescription()
    {
        DCLocalization localization = DCLocalization.instance;
        string text = localization.Get("battleinfo_no_problem_desc");
        // {defense} is filled with the localized defense title and {num} with reduceAmount; for
        // example, 1.0 prints as 1.
        text = text.Replace("{defense}", localization.Get("battleinfo_defense_title"));
        text = text.Replace("{num}", reduceAmount.ToString());
        return text;
    }

    override public string getIconSpriteName()
    {
        return "action cast taunt";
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

        int sp = getActionSP();
        if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0)
        {
            _chessman.sp -= sp;
        }

        yield return gm.StartCoroutine(castAnimation(gm, placeOn));
    }

    IEnumerator castAnimation(GamePlayManager gm, Vector3 placeOn)
    {
        bool isChessmanGot = false;
        Chessman targetChessman;
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out targetChessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        }
        else
        {
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out targetChessman);
        }

        // If no qualifying unit stands on the point, an error is logged and no condition is
        // applied; SP already spent is not returned.
        if (!isChessmanGot)
        {
            Debug.LogError("[ImpCastTaount][castAnimation] Cannot find target chessman on point " + placeOn);
            yield break;
        }

        // One wait object serves both one-second pauses.
        WaitForSeconds wait = new WaitForSeconds(1.0f);

        GameObject fx1 = gm.resourcePool.getNextObject("magic aura c blue");
        fx1.placeIn(gm.bf.effectFolder, targetChessman.transform.localPosition);
        yield return wait;

        GameObject fx2 = gm.resourcePool.getNextObject("pickup smiley");
        fx2.placeIn(gm.bf.effectFolder, targetChessman.transform.localPosition);
        // The smiley rises 64 units above the target over one second, easing out.
        TweenPosition tween = DCTweenPosition.Begin(fx2, 1.0f, targetChessman.transform.localPosition + new Vector3(0.0f, 64.0f));
        tween.method = UITweener.Method.EaseOut;
        yield return wait;

        // Conditions are added only after both effects, about two seconds in; Taunt carries no
        // parameters.
        ConditionData tauntData = new ConditionData();
        tauntData.name = "Taunt";
        targetChessman.cm.addCondition(tauntData, _chessman);

        ConditionData defenseData = new ConditionData();
        defenseData.name = "Defense";
        defenseData.param = new Dictionary<string, string>();
        defenseData.param["reduceAmount"] = reduceAmount.ToString();
        targetChessman.cm.addCondition(defenseData, _chessman);
    }
}
