/*
 * Strips one chosen piece of its components and conditions after a flash effect on its cell.
 * onConfirmPoint charges SP, waits 0.25 s, shows the flash, and waits 0.5 s. It then clears the
 * piece found under the camp-dependent filter and pauses another 0.5 s, about 1.25 s in all.
 * Availability and valid points use the same filter, so only pieces the confirm step can find are
 * offered.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ImpDispel : ComponentImplement {
    /// <summary>
    /// The default cost of 3 is replaced by "actionSP" in init, and int.Parse throws on a value
    /// that is not a number.
    /// </summary>
    private int costSP = 3;

    public ImpDispel() : base() {
    }

    #region implements

    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param) {
        base.init(chessman, action, param);
        if (param != null) {
            if (param.ContainsKey("actionSP"))
                costSP = int.Parse(param["actionSP"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_dispel_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_dispel_desc");
    }

    public override string getIconSpriteName() {
        return "action dispel";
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
        // Leaders pay only a positive cost; with the default, 8 SP becomes 5.
        if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0) {
            _chessman.sp -= cost;
        }

        yield return new WaitForSeconds(0.25f);

        Vector3 targetPosition = gm.bf.pointToLocalPosition(placeOn);
        GameObject fx = gm.resourcePool.getNextObject("flash");
        fx.placeIn(gm.bf.effectFolder, targetPosition);

        // The flash plays for half a second before the clear takes effect.
        yield return new WaitForSeconds(0.5f);

        Chessman target = null;
        bool isChessmanGot = false;
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        else
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular);
        // With no piece under the filter, nothing is cleared and no error is logged, and the final
        // pause still runs.
        if (isChessmanGot == true) {
            target.clearComponents(false);
            target.cm.clearConditions(false);
        }

        yield return new WaitForSeconds(0.5f);
        yield break;
    }
    #endregion
}
