/*
 * A caster picks one piece, pays SP if it is a leader, and after a pickup effect and a one-second
 * pause that piece gains a Defense condition that carries reduceAmount. init reads the SP cost and
 * the amount from the parameters, and the description and the condition both reuse reduceAmount.
 * canDoAction, getValidPoints and onConfirmPoint all use the ImmuneLeaderSkill filter for the
 * Dungeon camp and the Regular filter otherwise. The points offered and the piece found on confirm
 * therefore come from the same filtered set.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ImpCastDefense : ComponentImplement {
    /// <summary>
    /// These defaults hold when init gets no parameters or a key is missing; "actionSP" and
    /// "reduceAmount" override them, and Parse throws on a value that is not a number.
    /// </summary>
    private int costSP = 3;
    private float reduceAmount = 1;

    public ImpCastDefense() : base() {
    }

    #region implements
    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param) {
        base.init(chessman, action, param);
        if (param != null) {
            if (param.ContainsKey("actionSP"))
                costSP = int.Parse(param["actionSP"]);
            if (param.ContainsKey("reduceAmount"))
                reduceAmount = float.Parse(param["reduceAmount"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_cast_defense_title");
    }

    public override string getBattleDescription() {
        // The {num} placeholder shows reduceAmount as text, so an amount of 1.5 appears as "1.5".
        return DCLocalization.instance.Get("battleinfo_cast_defense_desc").Replace("{num}", reduceAmount.ToString());
    }

    public override string getIconSpriteName() {
        return "action cast defense";
    }

    public override int getActionSP() {
        return costSP;
    }

    public override bool canDoAction() {
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
            return GamePlayManager.instance.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count > 0;
        else
            return GamePlayManager.instance.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.Regular).Count > 0;
    }

    public override List<Vector3> getValidPoints() {
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
            return GamePlayManager.instance.bf.unitController.getChessmanPoints(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        else
            return GamePlayManager.instance.bf.unitController.getChessmanPoints(UnitController.CapabilityFilterLevel.Regular);
    }

    public override List<Vector3> getActionArea(Vector3 fromPoint) {
        // Only the chosen point is highlighted, so the skill affects a single piece.
        List<Vector3> result = new List<Vector3>();
        result.Add(fromPoint);
        return result;
    }

    public override string descriptionForCannotPlayDialog() {
        return DCLocalization.instance.Get("you_cannot_do_it");
    }

    public override IEnumerator onConfirmPoint(Vector3 placeOn) {
        GamePlayManager gm = GamePlayManager.instance;

        int cost = getActionSP();
        // Only leaders pay, and only when the cost is positive: a leader with 10 SP and the
        // default cost of 3 ends at 7. SP comes off before the lookup below, so it is spent even
        // when no piece is found.
        if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0) {
            _chessman.sp -= cost;
        }

        Chessman target = null;
        bool isChessmanGot = false;
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        else
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular);
        if (isChessmanGot == true) {
            GameObject fx = gm.resourcePool.getNextObject("pick up diamond");
            fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
            yield return new WaitForSeconds(1.0f);

            ConditionData defenseData = new ConditionData();
            defenseData.name = "Defense";
            defenseData.param = new Dictionary<string, string>();
            // The amount is passed as a string, so the Defense condition receives reduceAmount in
            // its text form rather than as the float.
            defenseData.param["reduceAmount"] = reduceAmount.ToString();

            target.cm.addCondition(defenseData, _chessman);
        }
        else {
            Debug.LogError("[ImpCastDefense] Cannot find any chessman on " + placeOn.ToString());
            yield return null;
        }

        yield return null;
    }

    #endregion
}
